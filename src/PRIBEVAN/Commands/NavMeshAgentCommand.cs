/*
 * Handler and commands for a NavMeshAgent: teleporting it with Warp and enabling or disabling the
 * component. The handler maps the Triggerable/Teleport, Enable and Disable keys. The teleport
 * command gets only a destination and finds the agent on its gameObject at run time, while Enable
 * and Disable act on _gameObject.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;


namespace PRIBEVAN.Commands
{
	public class NavMeshAgentCommand : AbstractCommandHandler
	{
		[Header("Command Params")]
		[Tooltip("The TargetObject to change"), Context(UsedInContext = "Enable*|Disable*"), SerializeField] private GameObject _gameObject;
		[Tooltip("Destination for NavMesh Teleport"), SerializeField] private Transform _destinationTransform;

		protected override Dictionary<string, ICommand> CreateCommandList()
		{
			var defaultCommands = base.CreateCommandList();

			//Setting NavMashAgent
			defaultCommands.Add("Triggerable/Teleport", new TeleportTriggerable(_destinationTransform));
			defaultCommands.Add("Triggerable/Enable", new NavMeshEnable(_gameObject));
			defaultCommands.Add("Triggerable/Disable", new NavMeshDisable(_gameObject));

			return defaultCommands;
		}
	}

	/////////////////////////////////////////////NavMeshTeleports/////////////////////////////

	public class Teleport : AbstractCommand
	{
		Transform _destinationTransform;

		NavMeshAgent _agent;
		/// <summary>
		/// This variant looks up the agent once, in the constructor, so the GameObject needs its
		/// NavMeshAgent before the command is built.
		/// </summary>
		public Teleport(GameObject gameObject, Transform destinationTransform)
			: base(null)
		{
			_agent = gameObject.GetComponent<NavMeshAgent>();
			_destinationTransform = destinationTransform;
		}

		protected override void RunInternal()
		{
			// Warp returns false when the agent cannot be placed at that position, and the failure
			// is only logged.
			if (!_agent.Warp(_destinationTransform.position))
			{
				Log.Error("AGENT", "FAILED teleporting NavMeshAgent " + _agent.name + " to " + _destinationTransform.position.ToString());
			}
		}
	}
	public class TeleportTriggerable : AbstractTriggerableCommand
	{
		Transform _destinationTransform;
		public TeleportTriggerable(Transform destinationTransform)
			: base(null)
		{
			_destinationTransform = destinationTransform;
		}

		protected override void RunInternal()
		{
			var agent = gameObject.GetComponent<NavMeshAgent>();
			if (!agent.Warp(_destinationTransform.position))
			{
				Log.Error("AGENT", "FAILED teleporting NavMeshAgent " + agent.name + " to " + _destinationTransform.position.ToString());
			}
		}
	}


	public class NavMeshEnable : AbstractTriggerableCommand
	{
		public NavMeshEnable(GameObject OrigCaller)
			: base(OrigCaller)
		{
		}

		protected override void RunInternal()
		{
			// GetComponent is called on every run, so the object must carry a NavMeshAgent by
			// then.
			gameObject.GetComponent<NavMeshAgent>().enabled = true;
		}
	}


	public class NavMeshDisable : AbstractTriggerableCommand
	{
		public NavMeshDisable(GameObject OrigCaller)
			: base(OrigCaller)
		{
		}

		protected override void RunInternal()
		{
			gameObject.GetComponent<NavMeshAgent>().enabled = false;
		}
	}
}
