/*
 * Commands that enable, disable, toggle, recycle into GameObjectPool, or destroy either one
 * GameObject or a collection of them, plus a handler that exposes all of them under GameObject/,
 * GameObjects/ and Children/ keys. Single-object commands pass their target to the base class and
 * act on its gameObject. Collection commands pass null, keep their own enumerable, and apply the
 * same operation to each element in order. The handler resolves its targets when it builds the
 * list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;


namespace PRIBEVAN.Commands
{
	public class GameObjectCommand : AbstractCommandHandler
	{
		[Header("Command Params")]
		[Tooltip("The gameobject used by GameObject Commands (Uses the current GameObject unless specified)"), SerializeField, Context(UsedInContext = "GameObject")] private GameObject _gameObject;
		[Tooltip("The list of gameobjects used by GameObject Commands"), SerializeField, Context(UsedInContext = "GameObjects")] private List<GameObject> _gameObjects;

		protected override Dictionary<string, ICommand> CreateCommandList()
		{
			var defaultCommands = base.CreateCommandList();

			// The single-object target is fixed here: _gameObject if it is set, otherwise the
			// object this handler sits on.
			var go = _gameObject != null ? _gameObject : gameObject;

			defaultCommands.Add("GameObject/Enable", new EnableGameObjectCommand(go));
			defaultCommands.Add("GameObject/Disable", new DisableGameObjectCommand(go));
			defaultCommands.Add("GameObject/Toggle", new ToggleGameObjectCommand(go));
			defaultCommands.Add("GameObject/Pool", new PoolGameObjectCommand(go));
			defaultCommands.Add("GameObject/Destroy", new DestroyGameObjectCommand(go));

			// The serialized list is passed on as it is. It must hold a list by the time one of
			// these commands runs, because RunInternal enumerates it.
			defaultCommands.Add("GameObjects/Enable", new EnableGameObjectsCommand(_gameObjects));
			defaultCommands.Add("GameObjects/Disable", new DisableGameObjectsCommand(_gameObjects));
			defaultCommands.Add("GameObjects/Toggle", new ToggleGameObjectsCommand(_gameObjects));
			defaultCommands.Add("GameObjects/Pool", new PoolGameObjectsCommand(_gameObjects));
			defaultCommands.Add("GameObjects/Destroy", new DestroyGameObjectsCommand(_gameObjects));

			// Children always come from this handler's own object, not from _gameObject.
			// GetChildren is called separately for each of the five commands.
			defaultCommands.Add("Children/Enable", new EnableGameObjectsCommand(gameObject.GetChildren()));
			defaultCommands.Add("Children/Disable", new DisableGameObjectsCommand(gameObject.GetChildren()));
			defaultCommands.Add("Children/Toggle", new ToggleGameObjectsCommand(gameObject.GetChildren()));
			defaultCommands.Add("Children/Pool", new PoolGameObjectsCommand(gameObject.GetChildren()));
			defaultCommands.Add("Children/Destroy", new DestroyGameObjectsCommand(gameObject.GetChildren()));

			return defaultCommands;
		}

		/// <summary>
		/// An assigned _gameObject replaces the object passed to Run before the base class handles
		/// it.
		/// </summary>
		public override void Run(GameObject gameObject)
		{
			if (_gameObject != null)
			{
				gameObject = _gameObject;
			}
			base.Run(gameObject);
		}
	}


	public class EnableGameObjectCommand : AbstractTriggerableCommand
	{
		public EnableGameObjectCommand(GameObject target)
			: base(target)
		{
		}

		protected override void RunInternal()
		{
			gameObject.SetActive(true);
		}
	}

	public class EnableGameObjectsCommand : AbstractCommand
	{
		private IEnumerable<GameObject> _targets;

		public EnableGameObjectsCommand(IEnumerable<GameObject> targets)
			: base(null)
		{
			this._targets = targets;
		}

		protected override void RunInternal()
		{
			// The enumerable is walked at run time, not at construction, so its contents at that
			// moment decide which objects are affected.
			foreach (var target in _targets)
			{
				target.SetActive(true);
			}
		}
	}


	public class DisableGameObjectCommand : AbstractTriggerableCommand
	{
		public DisableGameObjectCommand(GameObject target)
			: base(target)
		{
		}

		protected override void RunInternal()
		{
			gameObject.SetActive(false);
		}
	}
	public class DisableGameObjectsCommand : AbstractCommand
	{
		private IEnumerable<GameObject> _targets;

		public DisableGameObjectsCommand(IEnumerable<GameObject> targets)
			: base(null)
		{
			this._targets = targets;
		}

		protected override void RunInternal()
		{
			foreach (var target in _targets)
			{
				target.SetActive(false);
			}
		}
	}


	public class ToggleGameObjectCommand : AbstractCommand
	{
		public ToggleGameObjectCommand(GameObject target)
			: base(target)
		{
		}

		protected override void RunInternal()
		{
			// Toggling reads activeSelf, the object's own flag, so a child under an inactive
			// parent still flips its own state.
			gameObject.SetActive(!gameObject.activeSelf);
		}
	}
	public class ToggleGameObjectsCommand : AbstractCommand
	{
		private IEnumerable<GameObject> _targets;

		public ToggleGameObjectsCommand(IEnumerable<GameObject> targets)
			: base(null)
		{
			this._targets = targets;
		}

		protected override void RunInternal()
		{
			foreach (var target in _targets)
			{
				// Each element is flipped on its own, so a mixed list stays mixed, with every
				// state inverted.
				target.SetActive(!target.activeSelf);
			}
		}
	}


	public class PoolGameObjectCommand : AbstractCommand
	{
		public PoolGameObjectCommand(GameObject target)
			: base(target)
		{
		}

		protected override void RunInternal()
		{
			GameObjectPool.Recycle(gameObject);
		}
	}
	public class PoolGameObjectsCommand : AbstractCommand
	{
		private IEnumerable<GameObject> _targets;

		public PoolGameObjectsCommand(IEnumerable<GameObject> targets)
			: base(null)
		{
			this._targets = targets;
		}

		protected override void RunInternal()
		{
			foreach (var target in _targets)
			{
				GameObjectPool.Recycle(target);
			}
		}
	}


	public class DestroyGameObjectCommand : AbstractCommand
	{
		public DestroyGameObjectCommand(GameObject target)
			: base(target)
		{
		}

		protected override void RunInternal()
		{
			// Object.Destroy takes effect at the end of the current frame, so code that runs later
			// in this frame can still use the object.
			UnityEngine.Object.Destroy(gameObject);
		}
	}
	public class DestroyGameObjectsCommand : AbstractCommand
	{
		private IEnumerable<GameObject> _targets;

		public DestroyGameObjectsCommand(IEnumerable<GameObject> targets)
			: base(null)
		{
			this._targets = targets;
		}

		protected override void RunInternal()
		{
			foreach (var target in _targets)
			{
				UnityEngine.Object.Destroy(target);
			}
		}
	}
}
