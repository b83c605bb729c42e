namespace PRIBEVAN
{
	using System;
	using System.Text;
	using UnityEngine;

	/// <summary>
	/// Represents a game property which is immutable, and cannot have its value changed.
	/// </summary>
	public class GamePropertyCondition : GameProperty, IGamePropertyCondition
	{
		/// <summary>
		/// The conditional operator of this conditional property.
		/// </summary>
		public ConditionalOperator Operator
		{
			get; set;
		}

		/// <summary>
		/// Default constructor.
		/// </summary>
		public GamePropertyCondition() { }

		/// <summary>
		/// Construct a conditional property.
		/// </summary>
		/// <param name="property">The <see cref="IGameProperty"/> to use as a condition.</param>
		/// <param name="condition">The condition to apply.</param>
		public GamePropertyCondition(GameProperty property, string condition)
			: base(property.Name, property.Value, property.Access, property.Type.Name)
		{
			// The source property's own access is not kept; the base gets it, but this class
			// treats conditions as read only regardless.
			PreProcess();

			// Parsing ignores case, so "equal" and "EQUAL" both work; an unknown name throws from
			// Enum.Parse before Operator is set.
			Operator = (ConditionalOperator)Enum.Parse(typeof(ConditionalOperator), condition, true);
		}

		/// <summary>
		/// Construct a conditional property.
		/// </summary>
		/// <param name="property">The <see cref="IGameProperty"/> to use as a condition.</param>
		/// <param name="condition">The condition to apply.</param>
		public GamePropertyCondition(GameProperty property, ConditionalOperator condition)
			: base(property.Name, property.Value, property.Access, property.Type.Name)
		{
			PreProcess();

			Operator = condition;
		}

		/// <summary>
		/// Construct a conditional property.
		/// </summary>
		/// <param name="name">The name to use as a condition.</param>
		public GamePropertyCondition(string name) : base(name, null, PropertyAccess.Read) { }

		/// <summary>
		/// Construct a conditional property.
		/// </summary>
		/// <param name="name">The name to use as a condition.</param>
		/// <param name="value">The value of the conditional property.</param>
		public GamePropertyCondition(string name, object value) : base(name, value, PropertyAccess.Read) { }

		/// <summary>
		/// Construct a conditional property.
		/// </summary>
		/// <param name="name">The name to use as a condition.</param>
		/// <param name="op">The conditional operator.</param>
		/// <param name="value">The value of the conditional property.</param>
		public GamePropertyCondition(string name, ConditionalOperator op, object value) : base(name, value, PropertyAccess.Read)
		{
			Operator = op;
		}

		/// <summary>
		/// Construct a conditional property.
		/// </summary>
		/// <param name="name">The name to use as a condition.</param>
		/// <param name="op">The conditional operator.</param>
		/// <param name="value">The value of the conditional property.</param>
		/// <param name="access">Ignored, conditional properties have play access.</param>
		public GamePropertyCondition(string name, ConditionalOperator op, object value, PropertyAccess access) : base(name, value, PropertyAccess.Read)
		{
			Operator = op;

			// The given access is never used; the base always receives Read, and this only logs
			// when a caller asked for something else.
			Log.ErrorIf("Property", access != PropertyAccess.Read, $"Condition property access has been set to '{PropertyAccess.Read.ToString()}'. Conditions are immutable, and are not allowed to be changed at runtime");
		}

		/// <summary>
		/// Try to get the condition property with the given name.
		/// </summary>
		/// <param name="name">The name of the condition property to get.</param>
		/// <param name="op">The conditional operator to use.</param>
		/// <param name="value">The value of the conditional property.</param>
		/// <returns>A ConditionalProperty other null if not found.</returns>
		public static GamePropertyCondition Parse(string name, string op, string value)
		{
			ConditionalOperator compareType;
			// An unknown operator is logged with the full list of valid names and yields null, as
			// does a name that is not a global property.
			if (Util.TryParseEnum(op, out compareType))
			{
				if (!GlobalProperties.Contains(name))
				{
					return null;
				}

				// The value is kept as the raw string; no conversion to the global property's type
				// happens here.
				return new GamePropertyCondition(name, compareType, value);
			}

			Log.Error("Property", "Failed to parse value operator '" + op + "' does not exist: " + op + ". Valid values are: " + string.Join(", ", Enum.GetNames(typeof(ConditionalOperator))));
			return null;
		}

		/// <summary>
		/// Sets the value to the property if valid.
		/// </summary>
		/// <param name="other">The other property to set from.</param>
		/// <param name="force">Should the value be forced regardless of access</param>
		/// <returns>True if the value was set.</returns>
		public override bool Set(IGameProperty other, bool force)
		{
			GamePropertyCondition condition = other as GamePropertyCondition;

			// The access check runs before the type check, so a non-forced set on a read-only
			// condition fails without comparing types.
			if (!CanSet(force, true))
			{
				return false;
			}

			if (!IsComparable(other))
			{
				return false;
			}

			object old = Value;
			Value = other.Value;
			// Assumes other is a GamePropertyCondition once IsComparable passes; a plain property
			// would leave condition null here.
			Operator = condition.Operator;
			NiceName = condition.NiceName;

			// Change is detected by hash code only, so two different values with equal hashes
			// raise no event; a null value counts as differing from any non-null value.
			if (old?.GetHashCode() != Value?.GetHashCode())
			{
				RaiseValueChanged();
			}

			return true;
		}

		/// <summary>
		/// Converts the conditional operator into a string.
		/// </summary>
		/// <param name="op">The conditional operator to convert.</param>
		/// <returns>The string representation of the conditional operator.</returns>
		public static string OperatorToConditionalString(ConditionalOperator op)
		{
			switch (op)
			{
				case ConditionalOperator.Equal:
					return "==";
				case ConditionalOperator.Unequal:
					return "!=";
				case ConditionalOperator.LessThan:
					return "<";
				case ConditionalOperator.LessThanOrEqual:
					return "<=";
				case ConditionalOperator.MoreThan:
					return ">";
				case ConditionalOperator.MoreThanOrEqual:
					return ">=";
			}

			Log.Error("Property", $"Not a valid {nameof(ConditionalOperator)}: {op}");
			// An unknown operator gives an empty string after logging, so ToString still produces
			// output.
			return string.Empty;
		}

		/// <summary>
		/// Gets the string version of this instance.
		/// </summary>
		/// <returns>The string version of this instance.</returns>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Name: ");
			sb.Append(Name);
			sb.Append(", Condition: ");
			sb.Append(OperatorToConditionalString(Operator));
			sb.Append(", Value: ");
			// A null Value, as after the name-only constructor, appends nothing.
			sb.Append(Value?.ToString());

			return sb.ToString();
		}
	}

	/// <summary>
	/// Class used to represent a conditional value on a game property which can be seen inside the inspector.
	/// </summary>
	[Serializable]
	public class GamePropertyConditionalValue
	{
		[SerializeField]
		public PropertyType Type;
		[SerializeField]
		public int IntVar;
		[SerializeField]
		public float FloatVar;
		[SerializeField]
		public string StringVar;
		[SerializeField]
		public bool BoolVar;

		[Type(SubTypeOf = typeof(Enum), Matching = "PRIBEVAN|Lantaro|!Editor")]
		[SerializeField]
		public string EnumType;

		/// <summary>
		/// Create a condiitonal property from a name and this struct.
		/// </summary>
		/// <param name="name">The name to use as a condition.</param>
		/// <param name="op">The conditional operator.</param>
		/// <param name="value">The conditional value.</param>
		/// <returns>The created conditional property.</returns>
		public static GamePropertyCondition CreateConditional(string name, ConditionalOperator op, GamePropertyConditionalValue value)
		{
			object settableValue = null;

			switch (value.Type)
			{
				case PropertyType.Boolean:
					settableValue = value.BoolVar;
					break;
				case PropertyType.Decimal:
					settableValue = value.FloatVar;
					break;
				case PropertyType.Enum:
					try
					{
						if (string.IsNullOrEmpty(value.StringVar))
						{
							// An empty StringVar picks the enum's default value rather than
							// failing the parse.
							settableValue = TypeUtil.GetDefaultValue(System.Type.GetType(value.EnumType));
						}
						else
						{
							settableValue = Enum.Parse(System.Type.GetType(value.EnumType), value.StringVar, true);
						}
					}
					catch (Exception e)
					{
						// Errors are logged once per property name, and settableValue stays null
						// so the condition is still built.
						Log.ErrorOnce("Property", name + "PropertySerializedTypeError", "The game property condition for '" + name + "''s serialized enum type '" + value.EnumType + "' encountered the exception: " + e);
					}
					break;
				case PropertyType.Integer:
					settableValue = value.IntVar;
					break;
				case PropertyType.Text:
					settableValue = value.StringVar;
					break;
				default:
					// Types outside the five handled ones are a hard failure rather than a
					// null-valued condition.
					throw new NotImplementedException("Property type is not implemented for conditional: " + value?.ToString());
			}

			return new GamePropertyCondition(name, op, settableValue);
		}
	}
}
