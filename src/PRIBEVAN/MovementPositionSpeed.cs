/*
 * A goal command that moves an object to a fixed world position at a constant speed instead of
 * over a set time. The Movement coroutine advances a travelled distance each frame, then calls
 * Complete and the optional callback.
 */
using System;
using System.Collections;
using PRIBEVAN.Commands;
using UnityEngine;

namespace PRIBEVAN
{
    public class MovementPositionSpeed : AbstractTriggerableGoalCommand
    {
        private Vector3 _targetValue;
        private float _speed;
        private Action<string, GameObject> _onCompleteCallback;

        private bool _useCurve;
        private AnimationCurve _animCurve;

        public MovementPositionSpeed(GameObject originalGameObject, Vector3 targetValue, float speed, bool useCurve, AnimationCurve animCurve, Action<string, GameObject> onCompleteCallback) : base(originalGameObject)
        {
            _onCompleteCallback = onCompleteCallback;
            _targetValue = targetValue;
            _speed = speed;
            _useCurve = useCurve;
            _animCurve = animCurve;
        }

        //Coroutine
        //Move object to target
        private IEnumerator Movement(GameObject _target)
        {
            WaitForEndOfFrame endOfFrame = new WaitForEndOfFrame();
            Vector3 _originalValue = _target.transform.position;
            Vector3 _targetDestination = _targetValue;

            float _distance = Vector3.Distance(_originalValue, _targetValue);
            float _curDistance = 0;

            do
            {
                _curDistance += _speed * Time.deltaTime;

                if (_curDistance > _distance)
                {
                    _curDistance = _distance;
                }

                _target.transform.position = Vector3.Lerp(_originalValue, _targetDestination, _distance > 0f ? _curDistance / _distance : 1f);

                yield return endOfFrame;
            } while (_curDistance < _distance);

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
