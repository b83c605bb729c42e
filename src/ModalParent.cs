/*
 * Component that registers itself with Game both by type and under its inspector-set, scene-unique
 * name.
 */
using PRIBEVAN;
using PRIBEVAN.Storage;
using UnityEngine;

public class ModalParent : ManagedBehaviour, INamed
{
	[UniquelyNamed(typeof(ModalParent), true, UniquelyNamedType.Scene)]
	[SerializeField]
	protected string _name;

	protected override void OnRegister()
	{
		base.OnRegister();
		Game.Register<ModalParent>(this, false);
		Game.RegisterByName<ModalParent>(this, false);
	}

	public string Name
	{
		get { return _name; }
		// The name can only be set in the inspector, which keeps the registered name in sync.
		set { throw new System.InvalidOperationException("Cant rename ModalParent name through code");  }
	}
}
