/*
 * A goal command that scales an object's local scale to a fixed target over a set time, optionally
 * shaped by an animation curve. The Movement coroutine runs on parent and finishes by calling
 * Complete, then the optional callback with its type name and the object.
 */
using System;
using System.Collections;
using PRIBEVAN.Commands;
using UnityEngine;

namespace PRIBEVAN
{
    public class MovementScale : AbstractTriggerableGoalCommand
    {
        private Vector3 _targetValue;
        private float _time;
        private Action<string, GameObject> _onCompleteCallback;

        private bool _useCurve;
        private AnimationCurve _animCurve;

        public MovementScale(GameObject originalGameObject, Vector3 targetValue, float time, bool useCurve, AnimationCurve animCurve, 
            Action<string, GameObject> onCompleteCallback) : base(originalGameObject)
        {
            _onCompleteCallback = onCompleteCallback;
            _targetValue = targetValue;
            _time = time;
            _useCurve = useCurve;
            _animCurve = animCurve;
        }
        //Coroutine
        //Scale a object to target
        private IEnumerator Movement(GameObject _target)
        {
            WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();

            float _origTime = _time;
            float _totalTime = _origTime;

            Vector3 _originalValue = gameObject.transform.localScale;

            do
            {
                _origTime -= Time.deltaTime;

                if (_totalTime > 0)
                {
                    //lerp different ways for curve.
                    if (_useCurve)
                        _target.transform.localScale = Vector3.Lerp(_originalValue, _targetValue, _animCurve.Evaluate((_totalTime - _origTime) / _totalTime));
                    else
                        _target.transform.localScale = Vector3.Lerp(_originalValue, _targetValue, (_totalTime - _origTime) / _totalTime);
                }
                else
                {
                    _target.transform.localScale = _targetValue;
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
            parent.StartCoroutine(Movement(gameObject));
        }
    }
}
