using System.Collections.Generic;
using UnityEngine;

// This is a super basic method of ignoring collisions. Colliders have the properties that
// 1. They will never collide with other colliders of the same GameObject.
// 2. They will attract other colliders of different gameobjects, but never repel them,
// so collisions that are happening that look wrong are caused by the colliders looking
// for new objects on the object positions and resizing around those positions.
// some roundoff error from lower fps can cause this - this script works around that.
public class IgnoreCollisions : MonoBehaviour
{
	[SerializeField]
	private Collider[] _ignoreColliders;
	private Collider[] _myColliders;

	[SerializeField]
	private LayerMask _layerMask = -1;

	private List<Collider> _runtimeIgnoreColliders;

	void Awake()
	{
		// GetComponents covers only this object, not its children. It is read once, so colliders
		// added later are not paired with the ignore lists.
		_myColliders = GetComponents<Collider>();

		// We need to make sure the lists exist before we access them, else the game will crash on awake 
		// no matter the order in the execution chain.
		_runtimeIgnoreColliders = new List<Collider>();

		DisableCollisionWithLists();
	}

	void OnEnable()
	{
		DisableCollisionWithLists();
	}

	private void DisableCollisionWithLists()
	{
		int ignoreColLength = _ignoreColliders.Length;
		int ignoreRuntimeColLength = _runtimeIgnoreColliders.Count;

		for (int i = 0; i < ignoreColLength; i++)
		{
			DisableCollisionWithSpecificCollider(_ignoreColliders[i]);
		}

		for (int i = 0; i < ignoreRuntimeColLength; i++)
		{
			DisableCollisionWithSpecificCollider(_runtimeIgnoreColliders[i]);
		}
	}

	private void AddAndDisableSpecificCollider(Collider collider)
	{
		// Used to add colliders at runtime.
		_runtimeIgnoreColliders.Add(collider);
		DisableCollisionWithSpecificCollider(collider);
	}

	private void DisableCollisionWithSpecificCollider(Collider collider)
	{
		int allColliderNum = _myColliders.Length;

		for (int i = 0; i < allColliderNum; i++)
		{
			// Unity resets an ignored pair when either collider is deactivated. Keeping both lists
			// lets the pairs be applied again.
			Physics.IgnoreCollision(_myColliders[i], collider);
		}
	}

	/// <summary>
	/// The first contact has already been resolved by the time this runs. Only later contacts with
	/// that collider are ignored.
	/// </summary>
	private void OnCollisionEnter(Collision collision)
	{
		Collider collider = collision.collider;
		if (LayerMaskHelper.Contains(_layerMask, collider.gameObject.layer))
		{
			AddAndDisableSpecificCollider(collider);
		}
	}
}
