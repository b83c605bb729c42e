/*
 * A goal command that moves its object's world position from where it is to a fixed target over a
 * set time, optionally shaped by an animation curve. RunInternal starts the Movement coroutine on
 * parent. When the movement ends, the command calls Complete and then the optional callback with
 * its type name and the moved object.
 */
using System;
using System.Collections;
using PRIBEVAN.Commands;
using UnityEngine;

namespace PRIBEVAN
{
    public class MovementPosition : AbstractTriggerableGoalCommand
    {
        private Vector3 _targetValue;
        private float _time;
        private Action<string, GameObject> _onCompleteCallback;

        private bool _useCurve;
        private AnimationCurve _animCurve;

        public MovementPosition(GameObject originalGameObject, Vector3 targetValue, float time, bool useCurve, AnimationCurve animCurve,
            Action<string, GameObject> onCompleteCallback) : base(originalGameObject)
        {
            _onCompleteCallback = onCompleteCallback;
            _targetValue = targetValue;
            _time = time;
            _useCurve = useCurve;
            _animCurve = animCurve;
        }
        //Coroutine
        //Move object to target
        private IEnumerator Movement(GameObject _target)
        {
            WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();
            float _origTime = _time;
            float _totalTime = _origTime;
            Vector3 _targetDestination = _targetValue;
            Vector3 _originalValue = _target.transform.position;


            do
            {
                _origTime -= Time.deltaTime;


                // With a curve, the fraction is passed through the curve, and Lerp clamps the
                // curve's output to 0..1.
                if (_totalTime > 0)
                {
                    //lerp different ways for curve.
                    if (_useCurve)
                        _target.transform.position = Vector3.Lerp(_originalValue, _targetDestination, _animCurve.Evaluate((_totalTime - _origTime) / _totalTime));
                    else
                        _target.transform.position = Vector3.Lerp(_originalValue, _targetDestination, (_totalTime - _origTime) / _totalTime);
                }
                else
                {
                    _target.transform.position = _targetDestination;
                }

                yield return endOfFrame;
            } while (_origTime > 0f);

            _origTime = _totalTime;

            Complete();

            if (_onCompleteCallback != null)
            {
                _onCompleteCallback.Invoke(this.GetType().Name, _target);
            }
        }

        protected override void RunInternal()
        {
            // A null object starts nothing, so Complete and the callback are not called.
            if (gameObject != null)
            {
                parent.StartCoroutine(Movement(gameObject));
            }
        }
    }
}
