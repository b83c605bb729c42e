using System.Collections.Generic;
using PRIBEVAN;
using PRIBEVAN.Events;
using UnityEngine;
using PRIBEVAN.Scenes;

/// <summary>
/// Enum-based messenger dispatching for game scripts.
/// This is a speed increase in performance over the string-based message dispatching on the Unity engine.
/// Including it as an extension helps to ensure that the messaging interface can be used wherever we want.
/// Otherwise, limitations such as 'IMessageDispatcher cannot be used with non-static members' would prevent use.
/// </summary>
public static class MessengerExtensions
{
	#region GameObject Extensions.

	/// <summary>
	/// Used when a message should be broadcast to every MessageReceiver in the game.
	/// Useful for situations such as menus, units going back and forth between hierarchies etc.
	/// Not to be overused for every situation as this has performance implications.
	/// </summary>
	/// <typeparam name="TMessage"></typeparam>
	/// <param name="gameObject"></param>
	/// <param name="args"></param>
	public static void Broadcast<TMessage>(this GameObject gameObject, params object[] args) where TMessage : class, IMessageDispatcher, new()
	{
		// The calling object is never passed on, so a broadcast reaches every receiver no matter
		// which object calls it.
		MessageManager.BroadcastStatic<TMessage>(args);
	}
	
	/// <summary>
	/// Resolves the targets from the DispatchMode relative to this object. Broadcast, Self and Root
	/// return early. The other modes build one list that is sent in a single Dispatch call. A mode
	/// that no branch handles sends nothing.
	/// </summary>
	public static void Dispatch<TMessage>(this GameObject gameObject, DispatchMode mode, params object[] args) where TMessage : class, IMessageDispatcher, new()
	{
		// Logic is disorganized at a glance here. This is how things go. What we're doing is matching the reference
		// object that the dispatcher function is called from, so that we can pass it to the MessageManager. This allows for new behaviour
		// such as 'referenced dispatch-to-parent' where the parent used to dispatch may vary per object;
		if (mode == DispatchMode.Broadcast)
		{
			Broadcast<TMessage>(gameObject, args);
			return;
		}
		else if (mode == DispatchMode.Self)
		{
			Dispatch<TMessage>(gameObject, args);
			return;
		}
		else if (mode == DispatchMode.Root)
		{
			// Unity's GetComponentInParent checks this object before its ancestors, so an object
			// that carries an AbstractSceneRoot itself is its own root.
			Component parent = gameObject.GetComponentInParent(typeof(AbstractSceneRoot));
			if (parent != null)
			{
				Dispatch<TMessage>(parent.gameObject, args);
				return;
			}
			else
			{
				// Without a scene root nothing is dispatched; the error log is the only effect.
				Log.Error("ManagedBehaviour", "GameObject '" + gameObject.name + "' does not have a 'SceneRoot' parent! This is important for scene management.", gameObject);
				return;
			}
		}
		
		List<GameObject> sendTo = null;
		
		switch (mode)
		{
			case DispatchMode.SelfAndChildren:
				sendTo = gameObject.GetSelfAndChildren();
				break;
			case DispatchMode.ParentAndChildren:
				// A top-level object has no parent. Both parent modes then log and send nothing
				// rather than falling back to this object.
				if(gameObject.transform.parent == null)
				{
					Log.Error("Message", "Cannot dispatch message to parent, parent was null on gameobject '" + gameObject.name + "'", gameObject);
					return;
				}

				// The list is built from the parent, not from this object.
				sendTo = gameObject.transform.parent.gameObject.GetSelfAndChildren();
				break;
			case DispatchMode.Parent:
				if(gameObject.transform.parent == null)
				{
					Log.Error("Message", "Cannot dispatch message to parent, parent was null on gameobject '" + gameObject.name + "'", gameObject);
					return;
				}

				// Parent mode targets the parent alone, without its other children.
				sendTo = new List<GameObject>();
				sendTo.Add(gameObject.transform.parent.gameObject);
				break;
		}
		
		// sendTo is still null only when the mode matched none of the cases above.
		if (sendTo != null)
			MessageManager.GetDispatcherStatic<TMessage>().Dispatch(sendTo, args);
	}
	
	/// <summary>
	/// Used when a message should be broadcast to a specific group of message receivers in the game.
	/// For example, this is used in the Trigger system to bundle objects of a specific dispatch type into a group. We can then dispatch messages
	/// to that group at a specific time, such as when running a transition, 'when do i show back button?' type of branches, etc.
	/// </summary>
	/// <typeparam name="TMessage"></typeparam>
	/// <param name="gameObject"></param>
	/// <param name="groupName"></param>
	/// <param name="args"></param>
	public static void DispatchToGroup<TMessage>(this GameObject gameObject, string groupName, params object[] args) where TMessage : class, IMessageDispatcher, new()
	{
		// The group is looked up by name in MessageManager; the calling object plays no part in
		// who receives the message.
		MessageManager.DispatchStatic<TMessage>(groupName, args);
	}

	public static void DispatchToSelf<TMessage>(this GameObject gameObject, params object[] args) where TMessage : class, IMessageDispatcher, new()
	{
		// A GameObject[] binds to the IEnumerable overload in normal form, which wins over the
		// params-only overload. Only this object receives the message.
		gameObject.Dispatch<TMessage>(new GameObject[] { gameObject }, args);
	}

	public static void DispatchTo<TMessage>(this GameObject gameObject, GameObject otherGameObject, params object[] args) where TMessage : class, IMessageDispatcher, new()
	{
		// The calling object is not a target. The message goes only to otherGameObject.
		otherGameObject.Dispatch<TMessage>(otherGameObject, args);
	}

	public static void AddToDispatchGroup(this GameObject gameObject, string groupName)
	{
		// Registers this object under a top-level group name.
		UnmanagedSingleton<MessageManager>.Instance.AddDispatchGroup(groupName, gameObject);
	}

	public static void AddToDispatchGroup(this GameObject gameObject, string parentGroupName, string groupName)
	{
		// The two-name form goes through the parentGroupName indexer, so groupName is created or
		// extended inside that parent group.
		UnmanagedSingleton<MessageManager>.Instance[parentGroupName].AddDispatchGroup(groupName, gameObject);
	}
	#endregion

	#region Component Extensions.
	public static void Broadcast<TMessage>(this Component component, params object[] args) where TMessage : class, IMessageDispatcher, new()
	{
		component.gameObject.Broadcast<TMessage>(args);
	}

	/// <summary>
	/// Private. Outside this class, components reach mode-based dispatch through DispatchTargetted.
	/// </summary>
	private static void Dispatch<TMessage>(this Component component, DispatchMode mode, params object[] args) where TMessage : class, IMessageDispatcher, new()
	{
		component.gameObject.Dispatch<TMessage>(mode, args);
	}

	/// <summary>
	/// Used when a message should be broadcast to a specific group of message receivers in the game.
	/// For example, this is used in the Trigger system to bundle objects of a specific dispatch type into a group. We can then dispatch messages
	/// to that group at a specific time, such as when running a transition, 'when do i show back button?' type of branches, etc.
	/// </summary>
	/// <typeparam name="TMessage"></typeparam>
	/// <param name="component"></param>
	/// <param name="groupName"></param>
	/// <param name="args"></param>
	public static void DispatchToGroup<TMessage>(this Component component, string groupName, params object[] args) where TMessage : class, IMessageDispatcher, new()
	{
		component.gameObject.DispatchToGroup<TMessage>(groupName, args);
	}

	public static void DispatchToSelf<TMessage>(this Component component, params object[] args) where TMessage : class, IMessageDispatcher, new()
	{
		component.gameObject.DispatchToSelf<TMessage>(args);
	}

	public static void DispatchTo<TMessage>(this Component component, Component otherComponent, params object[] args) where TMessage : class, IMessageDispatcher, new()
	{
		component.gameObject.DispatchTo<TMessage>(otherComponent.gameObject, args);
	}

	public static void AddToDispatchGroup(this Component component, string groupName)
	{
		component.gameObject.AddToDispatchGroup(groupName);
	}

	public static void AddToDispatchGroup(this Component component, string parentGroupName, string groupName)
	{
		component.gameObject.AddToDispatchGroup(parentGroupName, groupName);
	}
	#endregion

	/// <summary>
	/// Picks the origin object for mode-based dispatch: this component's own object, the object its
	/// IDispatchTarget names, or one of the fixed objects held by Game.
	/// </summary>
	public static void DispatchTargetted<TMessage>(this Component component, DispatchMode mode, DispatchTargetting target, params object[] args) where TMessage : class, IMessageDispatcher, new()
	{
		GameObject self = component.gameObject;

		switch (target)
		{
			case DispatchTargetting.This:
				self.Dispatch<TMessage>(mode, args);
				break;
			case DispatchTargetting.SpecificGameObject:
				if (component is IDispatchTarget dispatchTarget)
				{
					dispatchTarget.GetDispatchTarget().Dispatch<TMessage>(mode, args);
				}
				else
				{
					Log.Error("Message", "Component '" + component.name + "' did not implement the interface IDispatchTarget. No way to resolve what the dispatch target is?");
				}
				break;
			case DispatchTargetting.Player:
				Game.PlayerObject.Dispatch<TMessage>(mode, args);
				break;
			case DispatchTargetting.WorldCamera:
				Game.WorldCameraObject.Dispatch<TMessage>(mode, args);
				break;
			case DispatchTargetting.UICamera:
				Game.UICameraObject.Dispatch<TMessage>(mode, args);
				break;
		}
	}

	/// <summary>
	/// Creates a group on a given groupName that has access to the specified list of gameobjects;
	/// </summary>
	/// <param name="gameObject"></param>
	/// <param name="groupName"></param>
	/// <param name="gameObjects"></param>
	public static void AddDispatchGroup(this GameObject gameObject, string parentGroupName, string groupName, params GameObject[] gameObjects)
	{
		UnmanagedSingleton<MessageManager>.Instance[parentGroupName].AddDispatchGroup(groupName, gameObjects);
	}

	/// <summary>
	/// Creates a group on a given groupName that has access to the specified list of gameobjects;
	/// </summary>
	/// <param name="behaviour"></param>
	/// <param name="groupName"></param>
	/// <param name="gameObjects"></param>
	public static void AddGlobalDispatchGroup(this GameObject behaviour, string groupName, params GameObject[] gameObjects)
	{
		// Global groups sit at the top level, beside the parent groups used by the indexer forms.
		UnmanagedSingleton<MessageManager>.Instance.AddDispatchGroup(groupName, gameObjects);
	}

	public static void AddToAllDispatchGroups(this GameObject gameObject, params GameObject[] gameObjects)
	{
		UnmanagedSingleton<MessageManager>.Instance.AddToDispatchGroup(gameObjects);
	}

	public static void AddSelfToDispatchGroup(this GameObject gameObject, string parentGroupName, string groupName)
	{
		UnmanagedSingleton<MessageManager>.Instance[parentGroupName].AddDispatchGroup(groupName, new [] { gameObject });
	}

	public static void AddSelfToGlobalDispatchGroup(this GameObject gameObject, string groupName)
	{
		UnmanagedSingleton<MessageManager>.Instance.AddDispatchGroup(groupName, new[] { gameObject });
	}

	public static void AddSelfToAllDispatchGroups(this GameObject gameObject)
	{
		UnmanagedSingleton<MessageManager>.Instance.AddToDispatchGroup(new[] { gameObject });
	}

	/// <summary>
	/// Sends to the named group; self is not among the targets unless it belongs to that group.
	/// </summary>
	internal static void Dispatch<TMessage>(this GameObject self, string groupName, params object[] args) where TMessage : class, IMessageDispatcher, new()
	{
		MessageManager.DispatchStatic<TMessage>(groupName, args);
	}

	internal static void Dispatch<TMessage>(this GameObject self, GameObject gameObject, params object[] args) where TMessage : class, IMessageDispatcher, new()
	{
		IMessageDispatcher dispatcher = MessageManager.GetDispatcherStatic<TMessage>();
		GameObject[] properGameObjectArray = { self };
		// A null dispatcher from GetDispatcherStatic makes this a silent no-op.
		dispatcher?.Dispatch(properGameObjectArray, args);
	}

	internal static void Dispatch<TMessage>(this GameObject self, params object[] args) where TMessage : class, IMessageDispatcher, new()
	{
		// Routes through the GameObject overload with self as the only target.
		self.Dispatch<TMessage>(self, args);
	}
	
	internal static void Dispatch<TMessage>(this GameObject self, IEnumerable<GameObject> gameObjects, params object[] args) where TMessage : class, IMessageDispatcher, new()
	{
		IMessageDispatcher dispatcher = MessageManager.GetDispatcherStatic<TMessage>();
		// Every object in gameObjects gets the same args in a single dispatcher call.
		dispatcher?.Dispatch(gameObjects, args);
	}
}
