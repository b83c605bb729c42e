/*
 * A goal command that moves an object's world position and Euler angles to fixed targets together
 * over one duration. Rotation is blended either by Lerp, optionally through an animation curve, or
 * by Vector3.Slerp, which ignores the curve. Position always uses Lerp and follows the curve only
 * in the non-slerp case. When the Movement coroutine finishes, it calls Complete and then the
 * optional callback.
 */
using System;
using System.Collections;
using PRIBEVAN.Commands;
using UnityEngine;

namespace PRIBEVAN
{
    public class MovementPositionAndRotation : AbstractTriggerableGoalCommand
    {
        private Action<string, GameObject> _onCompleteCallback;
        private Vector3 _targetRotationValue;
        private Vector3 _targetPositionValue;
        private float _time;
        private bool _slerp;
        private bool _useCurve;
        private AnimationCurve _animCurve;

        public MovementPositionAndRotation(GameObject originalGameObject, Vector3 targetPositionValue,
            Vector3 targetRotationValue, bool slerp, float time, bool useCurve, AnimationCurve animCurve, Action<string, GameObject> onCompleteCallback) : base(originalGameObject)
        {
            _onCompleteCallback = onCompleteCallback;
            _targetRotationValue = targetRotationValue;
            _targetPositionValue = targetPositionValue;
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

            Vector3 _targetRotationDestination = _targetRotationValue;
            Vector3 _originalRotationValue = _target.transform.eulerAngles;

            Vector3 _targetPositionDestination = _targetPositionValue;
            Vector3 _originalPositionValue = _target.transform.position;

            do
            {
                _origTime -= Time.deltaTime;

                if (_totalTime > 0)
                {
                    // Euler angles blend component by component, so going from 350 to 10 on one
                    // axis runs back through 180 rather than crossing 0.
                    if (!_slerp)
                    {
                        if (_useCurve)
                        {
                            _target.transform.position = Vector3.Lerp(_originalPositionValue, _targetPositionDestination, _animCurve.Evaluate((_totalTime - _origTime) / _totalTime));
                            _target.transform.eulerAngles = Vector3.Lerp(_originalRotationValue, _targetRotationDestination, _animCurve.Evaluate((_totalTime - _origTime) / _totalTime));
                        }
                        else
                        {
                            _target.transform.position = Vector3.Lerp(_originalPositionValue, _targetPositionDestination, (_totalTime - _origTime) / _totalTime);
                            _target.transform.eulerAngles = Vector3.Lerp(_originalRotationValue, _targetRotationDestination, (_totalTime - _origTime) / _totalTime);
                        }
                    }
                    else
                    {
                        _target.transform.position = Vector3.Lerp(_originalPositionValue, _targetPositionDestination, (_totalTime - _origTime) / _totalTime);
                        // Vector3.Slerp treats the two Euler vectors as directions and blends
                        // their lengths linearly, rather than turning through a quaternion.
                        _target.transform.eulerAngles = Vector3.Slerp(_originalRotationValue, _targetRotationDestination, (_totalTime - _origTime) / _totalTime);
                    }
                }
                else
                {
                    _target.transform.position = _targetPositionDestination;
                    _target.transform.eulerAngles = _targetRotationDestination;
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
            // Hands the coroutine to parent, so it runs across frames on that component.
            parent.StartCoroutine(Movement(gameObject));
        }
    }
}
