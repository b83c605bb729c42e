using UnityEngine;
using PRIBEVAN;

/// <summary>
/// Holder for Animator and Animation Extentions, which set 
/// <see cref="IGameProperty"/> as specified type
/// </summary>
public static partial class AnimationExtensions
{
	/// <summary>
	/// Sets the variable in the animator as specified by the <see cref="IGameProperty"/>,
	/// the set is based on the <see cref="IGameProperty.Type"/>
	/// </summary>
	public static bool SetVar(this Animator animator, IGameProperty property)
	{
		if (property.Type == typeof(int))
		{
			// The casts throw if Value's runtime type differs from Type, for example a boxed
			// double declared as float.
			animator.SetInteger(property.Name, (int)property.Value);
		}
		else if (property.Type == typeof(float))
		{
			animator.SetFloat(property.Name, (float)property.Value);
		}
		else if (property.Type == typeof(bool))
		{
			animator.SetBool(property.Name, (bool)property.Value);
		}
		// Triggers are passed without type, or with type string, indicating no type.
		else if (property.Type == typeof(string) || property.Type == null)
		{
			animator.SetTrigger(property.Name);
		}
		else
		{
			Log.Error("Events", $"Animation Variable '{property.Name}' had an invalid type: <{property.Type}> " +
				$"Animator can only take 'Bools, Integers, Floats and Strings(Triggers)'");
			return false;
		}

		// True means the parameter was set; false follows only a logged type error.
		return true;
	}

	/// <summary>
	/// Adds A value to the var in the <paramref name="animator"/>, does not work with<see langword="bool"/> types
	/// </summary>
	public static bool AddToVar(this Animator animator, IGameProperty property)
	{
		if (property.Type == typeof(int))
		{
			// Reads the current value and writes back the sum: 3 plus a Value of 2 stores 5.
			animator.SetInteger(property.Name, animator.GetInteger(property.Name) + (int)property.Value);
		}
		else if (property.Type == typeof(float))
		{
			animator.SetFloat(property.Name, animator.GetFloat(property.Name) + (float)property.Value);
		}
		else if (property.Type == typeof(bool))
		{
			Log.Error("Events", $"Animation Variable of type Boolean, can't be added to");
			return false;
		}
		else if (property.Type == typeof(string) || property.Type == null)
		{
			Log.Error("Events", $"Animation Trigger, can't be added to. It can only be Set/Invoked");
			return false;
		}
		else
		{
			Log.Error("Events", $"Animation Variable '{property.Name}' had an invalid type: <{property.Type}> " +
				$"Animator can only add to 'Integers and Floats'");
			return false;
		}

		return true;
	}
	/// <summary>
	/// Toggles the value of the Bool 'Toggle' variable in the animator with the same name
	/// </summary>
	public static bool ToggleVar(this Animator animator, string name)
	{
		// Only a Bool parameter with this exact name passes; a Trigger or Int with the same name
		// fails.
		if (!System.Array.Exists(animator.parameters, p => p.name == name && p.type == AnimatorControllerParameterType.Bool))
		{
			Log.Error("Events", $"Animation Variable of type Boolean does not exist");
			return false;
		}
		// Toggle bool
		animator.SetBool(name, !animator.GetBool(name));
		return true;
	}
}
