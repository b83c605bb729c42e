/*
 * Inspector-configured handler that builds position, rotation, scale and snap commands for one
 * object. Each is aimed either at a destination Transform or at Vector3 values set in the
 * inspector. The timed movement commands share the duration, the optional speed curve and
 * CompletedCommand as their completion callback, and one variant uses _speed instead of a time.
 * Run picks the object to act on before handing control to the base class.
 */
using System.Collections.Generic;
using PRIBEVAN.Events;
using UnityEngine;
using UnityEngine.Serialization;
using Audio;


namespace PRIBEVAN.Commands
{
	public class MovementCommand : AbstractCommandHandler
	{
		[Header("Command Params")]
		[SerializeField] private bool _usePlayer = false;
		[Tooltip("The gameobject that is to be changed"), SerializeField, MenuMethod("ClearEvent"), FormerlySerializedAs("_gameObject")] private GameObject _gameObjectToMove;
		[Tooltip("The time in seconds the operation will take"), SerializeField] private float _time;
		[Tooltip("The speed of movement"), SerializeField] private float _speed;
		[Tooltip("Whether rotation behaviour user spherical or linear paterns"), Context(UsedInContext = "Rotation*"), SerializeField] private bool _sphericalInterpolation;
		[Tooltip("Using an other gameobject as target for you change"), Context(UsedInContext = "Transform/*"), SerializeField, FormerlySerializedAs("_targetObject")] private Transform _destination;
		[Tooltip("The target Positon"), Context(UsedInContext = "Vector3/Positon"), SerializeField, FormerlySerializedAs("_targetPosition")] private Vector3 _destinationPosition;
		[Tooltip("The target rotation (EulerAngles)"), Context(UsedInContext = "Vector3/Rotation"), SerializeField, FormerlySerializedAs("_targetRotation")] private Vector3 _destinationRotation;
		[Tooltip("The target Scale"), Context(UsedInContext = "Vector3/Scale"), SerializeField, FormerlySerializedAs("_targetScale")] private Vector3 _destinationScale;
		[Tooltip("Use the animation curve Bellow"), SerializeField] private bool _useAnimationCurve;
		[Tooltip("The Animation Curve to follow"), SerializeField, FormerlySerializedAs("_curve")] private AnimationCurve _movementSpeedByCurve;
		[Tooltip("The gameobjects to be notified when completed"), SerializeField] private List<GameObject> _callbackTargets;

		protected override Dictionary<string, ICommand> CreateCommandList()
		{
			var defaultCommands = base.CreateCommandList();

			// Transform targets are read from _destination when the list is built, so later moves
			// of that Transform are not followed. With no destination they stay at zero, scale
			// included.
			Vector3 _targetPosition = new Vector3();
			Vector3 _targetRotation = new Vector3();
			Vector3 _targetScale = new Vector3();
			if (_destination != null)
			{
				_targetPosition = _destination.position;
				// Rotation uses world Euler angles and position uses world space, but scale is
				// copied from localScale.
				_targetRotation = _destination.eulerAngles;
				_targetScale = _destination.localScale;
			}

			// Snap takes _destination itself, which may be null, rather than the copied values.
			defaultCommands.Add("Transform/Snap", new SnapTransformTriggerable(_destination));
			defaultCommands.Add("Transform/Position", new MovementPosition(_gameObjectToMove, _targetPosition, _time, _useAnimationCurve, _movementSpeedByCurve, CompletedCommand));
			defaultCommands.Add("Transform/Rotation", new MovementRotation(_gameObjectToMove, _targetRotation, _sphericalInterpolation, _time, _useAnimationCurve, _movementSpeedByCurve, CompletedCommand));
			defaultCommands.Add("Transform/PositionAndRotation", new MovementPositionAndRotation(_gameObjectToMove, _targetPosition, _targetRotation, _sphericalInterpolation, _time, _useAnimationCurve, _movementSpeedByCurve, CompletedCommand));
			defaultCommands.Add("Transform/Scale", new MovementScale(_gameObjectToMove, _targetScale, _time, _useAnimationCurve, _movementSpeedByCurve, CompletedCommand));
			defaultCommands.Add("Vector3/Position", new MovementPosition(_gameObjectToMove, _destinationPosition, _time, _useAnimationCurve, _movementSpeedByCurve, CompletedCommand));
			defaultCommands.Add("Vector3/Rotation", new MovementRotation(_gameObjectToMove, _destinationRotation, _sphericalInterpolation, _time, _useAnimationCurve, _movementSpeedByCurve, CompletedCommand));
			defaultCommands.Add("Vector3/Scale", new MovementScale(_gameObjectToMove, _destinationScale, _time, _useAnimationCurve, _movementSpeedByCurve, CompletedCommand));
			// Only the Transform target has a speed-based variant; it moves at _speed rather than
			// finishing in _time.
			defaultCommands.Add("Transform/Speed/Position", new MovementPositionSpeed(_gameObjectToMove, _targetPosition, _speed, _useAnimationCurve, _movementSpeedByCurve, CompletedCommand));

			return defaultCommands;
		}
		public override void Run(GameObject obj)
		{
            // Target order: _gameObjectToMove if set, else the object passed in, and _usePlayer
            // overrides both with Game.PlayerObject.
            var targetObj = _gameObjectToMove == null ? obj : _gameObjectToMove;
            if (_usePlayer)
            {
                targetObj = Game.PlayerObject;
            }
            base.Run(targetObj);
		}

		/// <summary>
		/// Passed as the callback to every timed movement command. It forwards the goal name and
		/// the moved object to each listed callback target as GoalCompletedWithTarget.
		/// </summary>
		public void CompletedCommand(string goalName, GameObject target)
		{
			// An unset or empty callback list means completion is reported to no one.
			if (_callbackTargets.IsNullOrEmpty()) { return; }

			Dispatch<GoalCompletedWithTarget>(_callbackTargets, goalName, target);
		}
	}
}
