/*
 * A goal command that turns an object's Euler angles to a fixed target over a set time. It uses
 * Lerp with an optional animation curve, or Vector3.Slerp without one. The Movement coroutine ends
 * by calling Complete and then the optional callback with its type name and the object.
 */
using System;
using System.Collections;
using PRIBEVAN.Commands;
using UnityEngine;

namespace PRIBEVAN
{
    public class MovementRotation : AbstractTriggerableGoalCommand
    {
        private Action<string, GameObject> _onCompleteCallback;
        private Vector3 _targetValue;
        private float _time;
        private bool _slerp;
        private bool _useCurve;
        private AnimationCurve _animCurve;

        public MovementRotation(GameObject originalGameObject, Vector3 targetValue, bool slerp, float time, bool useCurve,
            AnimationCurve animCurve, Action<string, GameObject> onCompleteCallback) : base(originalGameObject)
        {
            _onCompleteCallback = onCompleteCallback;
            _targetValue = targetValue;
            _time = time;
            _slerp = slerp;
            _useCurve = useCurve;
            _animCurve = animCurve;
        }
        //Coroutine
        //Rotate object to target
        private IEnumerator Movement(GameObject _target)
        {
            WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();

            float _origTime = _time;
            float _totalTime = _origTime;

            Vector3 _targetDestination = _targetValue;
            Vector3 _originalValue = _target.transform.eulerAngles;

            do
            {
                _origTime -= Time.deltaTime;

                if (_totalTime > 0)
                {
                    // The slerp branch treats the angle vectors as directions with linearly
                    // blended lengths and ignores the curve.
                    if (!_slerp)
                    {
                        //lerp different ways for curve.
                        if (_useCurve)
                            _target.transform.eulerAngles = Vector3.Lerp(_originalValue, _targetDestination, _animCurve.Evaluate((_totalTime - _origTime) / _totalTime));
                        else
                            _target.transform.eulerAngles = Vector3.Lerp(_originalValue, _targetDestination, (_totalTime - _origTime) / _totalTime);
                    }
                    else
                        _target.transform.eulerAngles = Vector3.Slerp(_originalValue, _targetDestination, (_totalTime - _origTime) / _totalTime);
                }
                else
                {
                    _target.transform.eulerAngles = _targetDestination;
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
