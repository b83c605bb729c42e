/*
 * Holds one named, typed value that can be built in code or loaded from JSON, and keeps it to int,
 * float, bool, string or an enum. Constructors and the storage hooks all pass through Initialise.
 * Initialise runs ValidateValue to coerce the raw value and infer its type, reconciles that type
 * with an optional alias, and then calls SetupInternal to store name, value, type and a new change
 * event. Set, Add and Toggle check read-only access and type agreement before UpdateInternal
 * stores the value and RaiseValueChanged calls monitors and then event listeners. Get reads the
 * value back, and the Evaluate overloads compare it against conditions by switching on Type.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using PRIBEVAN.Storage;
using Model;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Events;

namespace PRIBEVAN {
    [DataModel(1, DataModelMode.Save)]
    public class GameProperty : IGameProperty, IEqualityComparer<GameProperty> {
        /// <summary>
        /// Backing field for Type, written only through the Type setter so that TypeAliasName stays
        /// in step with it.
        /// </summary>
        [JsonIgnore] private Type _type;
        /// <summary>
        /// Created by SetupInternal on every Initialise, so listeners registered before a later
        /// Initialise (for example between PreProcess and Process) are attached to a discarded
        /// event and no longer fire.
        /// </summary>
        [NonSerialized] [JsonIgnore] protected PropertyChangedEvent _onValueChanged;
        /// <summary>
        /// Lazily created; each predicate is called with this property on every raise, and its
        /// boolean result is not used.
        /// </summary>
        [JsonIgnore] private List<Predicate<GameProperty>> _monitors;

        /// <summary>
        /// Required on read, so JSON without a Name fails to load; Order -4 writes it first.
        /// </summary>
        [JsonProperty(Order = -4, Required = Required.Always)]
        public string Name { get; set; }

        /// <summary>
        /// IgnoreAndPopulate omits a null value when writing and leaves it null when reading;
        /// numbers read back as double or long until OverrideDeserialisedValue narrows them.
        /// </summary>
        [JsonProperty(Order = -2,  DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public object Value { get; protected set; }

        /// <summary>
        /// Not serialised; after loading it is rebuilt from TypeAliasName when PreProcess or
        /// Process runs Initialise.
        /// </summary>
        [JsonIgnore]
        public Type Type {
            get => _type;
            // Every assignment looks up the alias so TypeAliasName is written under "Type"; on a
            // miss an error is logged, _type is still stored and TypeAliasName keeps its previous
            // value.
            protected set {
                Log.ErrorIf(Log.Property, value == null, $"'{Name}' Type was invalid");
                _type = value;
                if (TypeAlias.TryGetAlias(value, out var alias)) {
                    TypeAliasName = alias;
                    return;
                }

                Log.Error(Log.Property,
                    $"{Name} did not find alias for type: {value?.GetType()?.ToString()}");
            }
        }

        [JsonProperty]
        public string NiceName { get; set; }

        /// <summary>
        /// Serialised under the JSON key "Type" and passed to Initialise as the propertyType alias
        /// on load.
        /// </summary>
        [JsonProperty( "Type", DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        protected string TypeAliasName { get; set; }

        /// <summary>
        /// When this is PropertyAccess.Read, CanSet refuses every write that isn't forced;
        /// constructors without an access argument leave the enum's default.
        /// </summary>
        [JsonProperty(Order = 0, DefaultValueHandling = DefaultValueHandling.IgnoreAndPopulate)]
        public PropertyAccess Access { get; protected set; }

        /// <summary>
        /// Weak references handed in through Link; excluded from both serialisers.
        /// </summary>
        [NonSerialized] [JsonIgnore] private List<WeakReference> _linkedRefs = new List<WeakReference>();

        /// <summary>
        /// Recreates the list if the field is null, so Link can add without a null check.
        /// </summary>
        private List<WeakReference> LinkedReferences {
            get {
                if (_linkedRefs == null) {
                    _linkedRefs = new List<WeakReference>();
                }

                return _linkedRefs;
            }
        }

        /// <summary>
        /// Leaves Type unset and the change event null until PreProcess or Process calls
        /// Initialise.
        /// </summary>
        protected GameProperty() {
            // For Json deserialisation
        }
            
        public GameProperty(string name) => Initialise(name, null, null);
        public GameProperty(string name, object value) => Initialise(name, value, null);

        /// <summary>
        /// Access is assigned before Initialise so the access level is already in place when the
        /// value is stored.
        /// </summary>
        public GameProperty(string name, object value, PropertyAccess access) {
            Access = access;
            Initialise(name, value, null);
        }

        public GameProperty(string name, object value, string propertyType) =>
            Initialise(name, value, propertyType);

        public GameProperty(string name, object value, PropertyAccess access, string propertyType) {
            Access = access;
            Initialise(name, value, propertyType);
        }


        /// <summary>
        /// Duplicates are kept and each copy runs on every raise; a null entry is accepted here but
        /// logged and skipped when raised.
        /// </summary>
        public void AddMonitor(Predicate<GameProperty> monitor) {
            if (_monitors == null) {
                _monitors = new List<Predicate<GameProperty>>();
            }

            _monitors.Add(monitor);
        }

        /// <summary>
        /// A property counts as set only after SetupInternal has assigned a Type; until then
        /// writes, comparisons and Evaluate calls are refused and Get returns default.
        /// </summary>
        public bool IsSet() => !(Type == null || (object) Type == System.Type.Missing);

        public bool IsSet(bool willError) {
            bool set = IsSet();
            Log.ErrorIf(Log.Property, !set && willError, $"{Name} did not have a value, the property was not setup/processed");
            return set;
        }

        /// <summary>
        /// Reports only whether the text parses to the same type as Type; Value is left unchanged.
        /// With Type int, "42" infers int and returns true, while "3.5" infers float and returns
        /// false.
        /// </summary>
        public bool ParseValueToPresetType(string value) {
            if (!IsSet(true)) {
                Log.Error(Log.Property, "Type was not already preset");
                return false;
            }
            
            if (!TryParseValue(value, out var type, out var boxedValue)) {
                return false;
            }

            if (type != Type) {
                Log.Error(Log.Property, $"{Name} of type {Type} did not match the type of the parsed value: {type} value was: {boxedValue}");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The weak reference's target becomes the boxed Value current at link time, and the
        /// reference is kept in LinkedReferences; a reference tracking resurrection is only logged,
        /// and the link still goes ahead.
        /// </summary>
        public bool Link(WeakReference linkReference) {
            if (linkReference == null) {
                Log.Error(Log.Property, $"Can't link the reference to the property value of '{Name}', since the weak reference was null");
                return false;
            }
            
            Log.ErrorIf(Log.Property, linkReference.TrackResurrection, $"Weak references should be forgotten and cleared from memory after they're finalised!");
            linkReference.Target = Value;
            LinkedReferences.Add(linkReference);
            return true;
        }

        /// <summary>
        /// Removing first means registering the same observer twice leaves one subscription; this
        /// needs the event created by Initialise, otherwise _onValueChanged is null.
        /// </summary>
        public void Register(UnityAction<GameProperty> propertyObserver) {
            _onValueChanged.RemoveListener(propertyObserver);
            _onValueChanged.AddListener(propertyObserver);
        }
        
        public void Deregister(UnityAction<GameProperty> propertyObserver) {
            _onValueChanged.RemoveListener(propertyObserver);
        }
        
        public void DeregisterAll() {
            _onValueChanged.RemoveAllListeners();
        }

        /// <summary>
        /// Tries the types in a fixed order so the narrowest match wins: "true" gives bool, "5"
        /// gives int, "2.5" or "1e3" gives float via double narrowing. The number parsers use the
        /// current culture. Text that matches none stays a string, except that a trailing % divides
        /// the number by 100. It returns false only when the text before a % does not parse.
        /// </summary>
        public static bool TryParseValue(string value, out Type type, out object boxedValue) {
            	if (bool.TryParse(value, out var boolValue)) {
		            type = typeof(bool);
		            boxedValue = boolValue;
	            }
	            else if (int.TryParse(value, out var intValue)) {
		            type = typeof(int);
		            boxedValue = intValue;
	            }
	            else if (double.TryParse(value, out var floatDoubleValue)) {
		            type = typeof(float);
		            boxedValue = (float) floatDoubleValue;
	            } else if (float.TryParse(value, out float floatValue)) {
					type = typeof(float);
		            boxedValue = floatValue;
	            } 
	            else {
					type = typeof(string);
		            // Null text is treated as an empty string of type string and counts as a
		            // successful parse.
		            if(value == null) {
						boxedValue = "";
						return true;
		            }
		            
		            // Percent text such as "50%" becomes 0.5f; "abc%" logs, outputs 0f and returns
		            // false.
		            if (value.EndsWith("%")) {
			            value = value.Substring(0, value.Length-1);
			            type = typeof(float);
			            if(float.TryParse(value, out floatValue)) {
							boxedValue = floatValue * 0.01f;
			            } else {
				            Log.Error(Log.Property, "Failed to parse percentage value");
							boxedValue = 0f;
							return false;
			            }

			            return true;
		            }
		            
		            boxedValue = value;
	            }

	            return true;
        }
        
        /// <summary>
        /// Normalises an incoming object to a stored type: null becomes "" typed string, long
        /// becomes int, double becomes float, and int, float, bool and enums pass through. Strings
        /// are re-parsed, so "3" is stored as int 3. Any other type is logged and rejected with
        /// false.
        /// </summary>
        protected bool ValidateValue(object value, out object outValue, out Type outType) {
            if(value == null) {
            	outValue = "";
            	outType = typeof(string);
            	return true;
            }

            Type type = value.GetType();

			// Convert.ToInt32 throws OverflowException for longs outside the int range; for
			// example 7L becomes int 7.
			if (type == typeof(long)) {
				outType = typeof(int);
				long longValue = (long) value;
				outValue = Convert.ToInt32(longValue);
			}
			else if (type == typeof(int)) {
				outValue = value;
				outType = typeof(int);
			}
			else if(type == typeof(double)) {
				outType = typeof(float);
				outValue = (float)((double) value);
			}
            else if (type == typeof(float)) {
	            outValue = value;
				outType = typeof(float);
            }
            else if (type == typeof(bool)) {
	            outValue = value;
				outType = typeof(bool);
            }
            else if (type.IsEnum) {
	            outValue = value;
	            outType = type;
            } 
            else if (type == typeof(string)) {
	            // A string parse fails only for malformed percent text, so this error branch is
	            // reached only by inputs such as "x%".
	            if (TryParseValue((string) value, out var parsedType, out var parsedValue)) {
		            outType = parsedType;
		            outValue = parsedValue;
	            }
	            else {
					Log.Error(Log.Property, Name + " failed to parse non-null string value, unexpected");
					outType = typeof(string);
					outValue = parsedValue;
					return false;
	            }
            }
			else {
				Log.Error("Unhandled property type: " + type);
				outType = type;
				outValue = value;
				return false;
			}
			
			return true;
        }

        /// <summary>
        /// On a validation failure it returns before SetupInternal, so a new property stays unset.
        /// Without an alias the inferred type is used. With an alias, the alias type takes
        /// priority, falling back to the inferred type when the alias is unknown.
        /// </summary>
        protected virtual void Initialise(string name, object value, string propertyType = null, string niceName = null) {
            if(!ValidateValue(value, out var validatedValue, out var typeFromValue)) {
	            Log.Error(Log.Property, $"{name} failed to initialise property since the value was not validated. See earlier log");
	            return;
            }

			if (string.IsNullOrEmpty(propertyType)) {
				SetupInternal(name, validatedValue, typeFromValue, niceName);
			}
			else {
				if(!TypeAlias.TryGetType(propertyType, out var typeForAlias)) {
					// Constructors can throw and fail the static constructor, so this is only a warning. 
					Log.Warn(Log.Property, $"{name} could not find the type alias: {propertyType}. Using the inferred type instead");
					typeForAlias = typeFromValue;
				}

				// An enum alias with string text parses the raw string into that enum, so a stored
				// "Open" becomes the enum member Open instead of a string; the parse result is
				// used even when parsing reports failure.
				if (typeForAlias != null && typeForAlias.IsEnum && typeFromValue == typeof(string)) {
					// This is an odd case. Handle this case #MAGIC
					if(!Util.TryParseEnum((string)value, typeForAlias, out var parsedEnum)) {
						Log.Error(Log.Property, $"{name} failed to parse its value to the enum type. Defaulting to first value {typeForAlias}");
					}
					
					SetupInternal(name, parsedEnum, typeForAlias, niceName);
					return;
				}

				// A mismatch is only logged; the alias type is stored as Type while Value keeps
				// the validated value and its own runtime type.
				Log.ErrorIf(Log.Property, typeForAlias != typeFromValue, $"{name} value and the alias types were different: {typeFromValue.Name} vs {typeForAlias.Name}");
				SetupInternal(name, validatedValue, typeForAlias, niceName);
			}
        }

        /// <summary>
        /// Calls Equals on x, so x must not be null.
        /// </summary>
        public bool Equals(GameProperty x, GameProperty y) => x.Equals((IGameProperty) y);

        public int GetHashCode(GameProperty obj) => obj.GetHashCode();

        /// <summary>
        /// XORs the hashes of name, value and type, so all three must be non-null; call it only on
        /// a set property.
        /// </summary>
        public override int GetHashCode() => Name.GetHashCode() ^ Value.GetHashCode() ^ Type.GetHashCode();
        
        /// <summary>
        /// Returns false, with a logged error, unless both properties are set and share a Type.
        /// </summary>
        public bool Equals(IGameProperty other) {
            if (!IsComparable(other))
                return false;
            
            // Compares two boxed values by their value equality, so separately boxed equal numbers
            // compare as equal.
            return object.Equals(Value, other.Value);
        }

        // Deserialised numbers come back as double or long; they are stored as float and int.
        protected void OverrideDeserialisedValue() {
            // Newtonsoft reads JSON numbers as long or double, so 3 arrives as long 3 and becomes
            // int 3, and 0.5 arrives as double and becomes float 0.5f, which ValidateValue and
            // later casts expect.
            if (Value != null) {
                if (Value.GetType() == typeof(double)) {
                    Value = System.Convert.ToSingle(Value);
                }
                else if(Value.GetType() == typeof(long)) {
					Value = Convert.ToInt32(Value);
	            }
            }
        }

        #region IStorage
        /// <summary>
        /// This is where a JSON-loaded property first gets its Type and change event; an empty
        /// NiceName is filled from Name first.
        /// </summary>
        public virtual void PreProcess() {
	        OverrideDeserialisedValue();

	        if(string.IsNullOrEmpty(NiceName)) {
				NiceName = Name;
	        }

	        Initialise(Name, Value, TypeAliasName, NiceName);
        }

        /// <summary>
        /// Runs Initialise again, which replaces the change event, so observers should register
        /// after this step.
        /// </summary>
        public virtual void Process() {
	        OverrideDeserialisedValue();
			Initialise(Name, Value, TypeAliasName, NiceName);
        }

        public virtual void PostProcess() {
	        // Nothing
        }
        #endregion
        
        #region Debug Overrides
        public override string ToString() {
	        return $"Name: {Name}, Value: {Value}, Type {Type}";
        }
        #endregion

	    /// <summary>
	    /// The condition must name this property. Types must match, with one exception: an enum
	    /// property may take a string condition, where an empty string means the enum's default and
	    /// other text is parsed case-insensitively. Enums are then compared through an int cast, so
	    /// the enum's underlying type must be int.
	    /// </summary>
	    public bool Evaluate(IGamePropertyCondition condition) {
	        if (condition == null) {
		        Log.Error(Log.Property, $"Unable to evaluate null object condition with property {Name}");
		        return false;
	        }

	        if (Name != condition.Name) {
		        Log.Error(Log.Property, $"Condition was for a different property '{Name}' target was: '{condition.Name}");
		        return false;
	        }

	        if (Type != condition.Type) {
		        if(Type.IsEnum && condition.Type == typeof(string)) {
			        try {
						var other = string.IsNullOrEmpty((string) condition.Value) 
					        ? TypeUtil.GetDefaultValue(Type) 
					        : Enum.Parse(Type, (string) condition.Value, true);
					        
					        return EvaluateEnum(condition.Operator, (int) other);
		        	} catch(Exception e) {
						Log.Error(Log.Property, $"Error parsing value: '{condition.Value}' to enum of type {Type}");
						return false;
	        		}
			        
		        }
		        
		        Log.Error(Log.Property, $"Property '{Name}'s type: {Type} did not match the condition type: {condition}'");
		        return false;
	        }

	        // A value-type mismatch is only logged; the cast chosen by Type below then throws, and
	        // that is caught and returned as false.
	        if (condition.Value.GetType() != Value.GetType()) {
		        Log.Error(Log.Property, $"{ToString()}'s value not of the same type '{Value.GetType()}' as the condition: {condition.ToString()} value type: '{condition.Value.GetType()}'");
	        }

	        try {
		        if (Type == typeof(float)) {
			        return Evaluate(condition.Operator, (float) condition.Value);
		        }

		        if (Type == typeof(int)) {
			        return Evaluate(condition.Operator, (int) condition.Value);
		        }

		        if (Type == typeof(string)) {
			        return Evaluate(condition.Operator, (string) condition.Value);
		        }

		        if (Type == typeof(bool)) {
			        return Evaluate(condition.Operator, (bool) condition.Value);
		        }

		        if (Type.IsEnum) {
					return Evaluate(condition.Operator, condition.Value);
		        }
		        
		        Log.Error(Log.Property, $"Type unsupported: {Type}");
		        return false;
	        } catch (Exception e) {
		        Log.Error(Log.Property, $"Error applying condition: '{condition.ToString()}': {e}");
		        return false;
	        }
        }

		/// <summary>
		/// Uses Convert.ChangeType on the given input, not on Value, so input must be convertible
		/// to T; a failure is logged and yields default with false.
		/// </summary>
		public bool TryConvertType<T>(object input, out T cast) {
			try {
				cast = (T) Convert.ChangeType(input, typeof(T));
				return true;
			}
			catch(Exception e) {
				Log.Error(Log.Property, $"Failed to convert property {Name} to type: {typeof(T)}. {e}");
				cast = default;
				return false;
			}
		}

		/// <summary>
		/// Same conversion as TryConvertType, but a failure is logged and default(T) is returned,
		/// with no way to tell it apart from a real default value.
		/// </summary>
		public T ConvertType<T>(object input) {
			try {
				return (T) Convert.ChangeType(input, typeof(T));
			}
			catch(Exception e) {
				Log.Error(Log.Property, $"Failed to convert property {Name} to type: {typeof(T)}. {e}");
				return default;
			}
		}

        /// <summary>
        /// Parses the operand as Type before comparing, using the invariant culture for int and
        /// float, so "0.5" always reads as one half. Any parse exception is caught and returns
        /// false.
        /// </summary>
        public bool Evaluate(string condition, string other) {
	        try {
				if (Type == typeof(int)) {
					int intValue = int.Parse(other, CultureInfo.InvariantCulture);
					return Evaluate(condition, intValue);
				}

				if (Type == typeof(float)) {
					float floatValue = float.Parse(other, CultureInfo.InvariantCulture);
					return Evaluate(condition, floatValue);
				}
				
				if (Type == typeof(string)) {
					return Evaluate<string>(condition, other);
				}

				if (Type == typeof(bool)) {
					bool boolValue = bool.Parse(other);
					return Evaluate(condition, boolValue);
				}

				if (Type.IsEnum) {
					return EvaluateEnum(condition, other);
				}

				Log.Error(Log.Property, $"Type unsupported: {Type}");
				return false;
			} 
	        catch {
				Log.Error(Log.Property, $"Error parsing value: '{other}'");
				return false;
			}			
        }

        /// <summary>
        /// Operators other than two characters long are trimmed, so " &lt; " becomes "&lt;";
        /// two-character strings are left unchanged.
        /// </summary>
        public bool Evaluate<T>(string condition, T other) {
            // COMPATIBILITY - This is backwards compatibility with the old style of comparative operators.
            if (condition.Length != 2) {
	            condition = condition.Trim();
            }
            
	        // T must equal Type unless the property is an enum. For an enum, the operand's text is
	        // parsed case-insensitively, accepting a member name or a numeric string, and compared
	        // as an int.
	        if (Type != typeof(T) && !Type.IsEnum) {
		        Log.Error(Log.Property, $"Property is not type: {typeof(T)}");
		        return false;
	        }
			
			if (Type.IsEnum) {
				try {
					object boxedValue = Enum.Parse(Type, other.ToString(), true);
					Type type = boxedValue.GetType();
					if (type.IsEnum) {
						return EvaluateEnum(condition, (int)boxedValue);
					}
				} catch(Exception e) {
					Log.Error(Log.Property, $"Error parsing value: '{other}' to enum of type {Type}");
					return false;
				}
			}
			else {
				if (Type == typeof(bool)) {
					return EvaluateBool(condition, (bool) (object) other);
				}

				if (Type == typeof(int)) {
					return EvaluateInt(condition, (int) (object) other);
				}

				if (Type == typeof(float)) {
					return EvaluateFloat(condition, (float) (object) other);
				}

				if (Type == typeof(string)) {
					return EvaluateString(condition, (string) (object) other);
				}


				Log.Error(Log.Property, $"Type is not supported: {typeof(T)}");
			}

			return false;
        }

        /// <summary>
        /// Same dispatch as the string-operator overload, driven by the ConditionalOperator enum
        /// instead of operator text.
        /// </summary>
        public bool Evaluate<T>(ConditionalOperator op, T other) {
	        if (Type != typeof(T) && !Type.IsEnum) {
		        Log.Error(Log.Property, $"Property is not type: {typeof(T)}");
		        return false;
	        }
			
			if (Type.IsEnum) {
				try {
					object boxedValue = Enum.Parse(Type, other.ToString(), true);
					Type type = boxedValue.GetType();
					if (type.IsEnum) {
						return EvaluateEnum(op, (int)boxedValue);
					}
				} catch(Exception e) {
					Log.Error(Log.Property, $"Error parsing value: '{other}' to enum of type {Type}");
					return false;
				}
			}
			else {
				if (Type == typeof(bool)) {
					return EvaluateBool(op, (bool) (object) other);
				}

				if (Type == typeof(int)) {
					return EvaluateInt(op, (int) (object) other);
				}

				if (Type == typeof(float)) {
					return EvaluateFloat(op, (float) (object) other);
				}

				if (Type == typeof(string)) {
					return EvaluateString(op, (string) (object) other);
				}

				Log.Error(Log.Property, $"Type is not supported: {typeof(T)}");
			}

			return false;
        }

        /// <summary>
        /// Only equality operators apply to bools; ordering operators log and return false.
        /// </summary>
        private bool EvaluateBool(string condition, bool other) {
	        switch (condition) {
		        case "==":
			        return (bool) Value == other;
		        case "!=":
			        return !((bool) Value == other);
		        default:
			        Log.Error(Log.Property, $"Not a valid condition: {condition}");
			        return false;
	        }
        }
        
        private bool EvaluateBool(ConditionalOperator op, bool other) {
	        switch (op) {
		        case ConditionalOperator.Equal:
			        return (bool) Value == other;
		        case ConditionalOperator.Unequal:
					return !((bool) Value == other);
		        default:
			        Log.Error(Log.Property, $"Not a valid condition: {op}");
			        return false;
	        }
        }

        /// <summary>
        /// Ordering operators compare string lengths, not alphabetical order: "zz" &gt; "a" is
        /// true, and "b" &lt; "a" is false because both have length 1.
        /// </summary>
        private bool EvaluateString(string condition, string other) {
	        switch (condition) {
		        case "==":
			        return (string) Value == other;
		        case "!=":
			        return (string) Value != other;
		        case "<":
			        return ((string) Value).Length < other.Length;
		        case "<=":
			        return ((string) Value).Length <= other.Length;
		        case ">":
			        return ((string) Value).Length > other.Length;
		        case ">=":
			        return ((string) Value).Length >= other.Length;
		        default:
			        Log.Error(Log.Property, $"Not a valid condition: {condition}");
			        return false;
	        }
        }
        
        private bool EvaluateString(ConditionalOperator op, string other) {
	        switch (op) {
		        case ConditionalOperator.Equal:
			        return (string) Value == other;
		        case ConditionalOperator.Unequal:
			        return (string) Value != other;
		        case ConditionalOperator.LessThan:
			        return ((string) Value).Length < other.Length;
		        case ConditionalOperator.LessThanOrEqual:
			        return ((string) Value).Length <= other.Length;
		        case ConditionalOperator.MoreThan:
			        return ((string) Value).Length > other.Length;
		        case ConditionalOperator.MoreThanOrEqual:
			        return ((string) Value).Length >= other.Length;
		        default:
			        Log.Error(Log.Property, $"Not a valid condition: {op}");
			        return false;
	        }
        }

        /// <summary>
        /// Casts Value to int, so it relies on Value holding a boxed int.
        /// </summary>
        private bool EvaluateInt(string condition, int other) {
	        switch (condition) {
		        case "==":
			        return (int) Value == other;
		        case "!=":
			        return !((int) Value == other);
		        case "<":
			        return (int) Value < other;
		        case "<=":
			        return (int) Value <= other;
		        case ">":
			        return (int) Value > other;
		        case ">=":
			        return (int) Value >= other;
		        default:
			        Log.Error(Log.Property, $"Not a valid condition: {condition}");
			        return false;
	        }
        }
        
        private bool EvaluateInt(ConditionalOperator op, int other) {
	        switch (op) {
		        case ConditionalOperator.Equal:
			        return (int) Value == other;
		        case ConditionalOperator.Unequal:
			        return !((int) Value == other);
		        case ConditionalOperator.LessThan:
			        return (int) Value < other;
		        case ConditionalOperator.LessThanOrEqual:
			        return (int) Value <= other;
		        case ConditionalOperator.MoreThan:
			        return (int) Value > other;
		        case ConditionalOperator.MoreThanOrEqual:
			        return (int) Value >= other;
		        default:
			        Log.Error(Log.Property, $"Not a valid condition: {op}");
			        return false;
	        }
        }
        
        /// <summary>
        /// Enums support only equality, comparing the underlying int of Value with the operand.
        /// </summary>
        private bool EvaluateEnum(string condition, int other) {
	        switch (condition) {
		        case "==":
			        return (int) Value == other;
		        case "!=":
			        return !((int) Value == other);
		        default:
			        Log.Error(Log.Property, $"Not a valid condition: {condition}");
			        return false;
	        }
        }
        
        /// <summary>
        /// Parses the member name case-insensitively; an unknown name is logged and gives false.
        /// </summary>
        private bool EvaluateEnum(string condition, string value) {
	        try {
				object boxedValue = Enum.Parse(Type, value, true);
				return EvaluateEnum(condition, (int)boxedValue);
			} catch(Exception e) {
				Log.Error(Log.Property, $"Error parsing value: '{value}' to enum of type {Type}");
				return false;
			}

        }
        
        private bool EvaluateEnum(ConditionalOperator op, int other) {
	        switch (op) {
		        case ConditionalOperator.Equal:
			        return (int) Value == other;
		        case ConditionalOperator.Unequal:
			        return !((int) Value == other);
		        default:
			        Log.Error(Log.Property, $"Not a valid condition: {op}");
			        return false;
	        }
        }

		
        /// <summary>
        /// The tolerance is float.Epsilon, the smallest positive float, so == holds only when the
        /// difference is zero.
        /// </summary>
        private bool EvaluateFloat(string condition, float other) {
	        switch (condition) {
		        case "==":
			        return Math.Abs((float) Value - other) < float.Epsilon;
		        case "!=":
			        return Math.Abs((float) Value - other) > float.Epsilon;
		        case "<":
			        return (float) Value < other;
		        case "<=":
			        return (float) Value <= other;
		        case ">":
			        return (float) Value > other;
		        case ">=":
			        return (float) Value >= other;
		        default:
			        Log.Error(Log.Property, $"Not a valid condition: {condition}");
			        return false;
	        }
        }
        
        private bool EvaluateFloat(ConditionalOperator op, float other) {
	        switch (op) {
		        case ConditionalOperator.Equal:
			        return Math.Abs((float) Value - other) < float.Epsilon;
		        case ConditionalOperator.Unequal:
			        return Math.Abs((float) Value - other) > float.Epsilon;
		        case ConditionalOperator.LessThan:
			        return (float) Value < other;
		        case ConditionalOperator.LessThanOrEqual:
			        return (float) Value <= other;
		        case ConditionalOperator.MoreThan:
			        return (float) Value > other;
		        case ConditionalOperator.MoreThanOrEqual:
			        return (float) Value >= other;
		        default:
			        Log.Error(Log.Property, $"Not a valid condition: {op}");
			        return false;
	        }
        }
        
        /// <summary>
        /// Requires both properties to be set and to share a Type, then adds without forcing, so a
        /// read-only property refuses.
        /// </summary>
        public bool Add(IGameProperty other) {
	        if (!IsComparable(other))
		        return false;
			
	        return AddInternal(other.Value, other.Type, false);
        }

        /// <summary>
        /// Compares hash codes of the value read as T and of the argument; for ints, whose hash is
        /// the value itself, 5 matches 5.
        /// </summary>
        public virtual bool HasValue<T>(T value) => Get<T>().GetHashCode() == value.GetHashCode();
        
        /// <summary>
        /// Logs and returns false when either side is unset or the Types differ; other must not be
        /// null.
        /// </summary>
        public virtual bool IsComparable(IGameProperty other) {
	        if (!IsSet()) {
		        Log.Error(Log.Property, "This game property has not been set, cannot compare with that object");
		        return false;
	        }

	        if (!other.IsSet()) {
		        Log.Error(Log.Property, $"The other game property has not been set, cannot compare with this object");
		        return false;
	        }

	        if (Type != other.Type) {
		        Log.Error(Log.Property, $"Type-mismatch - these two properties have different value types: {Type} vs {other.Type}");
		        return false;
	        }

	        return true;
        }

        public bool Add<T>(T value) => Add(value, false);

        /// <summary>
        /// Takes the type from the runtime value, so value must not be null.
        /// </summary>
        public bool Add<T>(T value, bool force) {
	        Type type = value.GetType();
	        return AddInternal(value, type, force);
        }

		/// <summary>
		/// Requires the declared type to equal Type and the runtime type to equal that of the
		/// current Value, which catches a Type/Value mismatch left by Initialise.
		/// </summary>
		private bool CanSetValue(object value, Type valueType) {
			if (!IsSet()) {
	            Log.Error(Log.Property, "Could not update property, since is was not setup." + ToString());
	            return false;
	        }

	        if (valueType != Type) {
		        Log.Error(Log.Property, "Type mismatched, tried to set property with a value of : '" + valueType + "' but the property was: " + ToString());
				return false;
	        }
	        
	        if (value.GetType() != Value.GetType()) {
		        Log.Error(Log.Property, $"Something slipthrough... {Name}'s incoming values ({value}) type: {value.GetType()} is not EQUAL to type: {Value.GetType()}");
		        return false;
	        }

	        return true;
        }
        
        /// <summary>
        /// Sums ints, concatenates strings, and adds floats clamped to 0..1, so 0.75 + 0.5 gives
        /// 1.0. For bool and enum, cache keeps the current Value, so UpdateInternal finds equal
        /// hashes and returns true without a change.
        /// </summary>
        private bool AddInternal(object value, Type valueType, bool force) {
	        var cache = Value;
			if (!CanSet(force, true)) {
				return false;
			}

			if (!CanSetValue(value, valueType)) {
				return false;
			}

			if (valueType == typeof(int)) {
		        cache = (int) Value + (int) value;
	        }
	        else if (valueType == typeof(float)) {
		        cache = Mathf.Clamp((float) Value + (float) value, 0f, 1f);
	        } else if (valueType == typeof(string)) {
		        cache = (string) Value + (string) value;
	        }

	        return UpdateInternal(cache, valueType);
        }

		public bool Toggle() => Toggle(false);
        
        /// <summary>
        /// Flips only bool values, but listeners are notified and true is returned for any set,
        /// writable property.
        /// </summary>
        public bool Toggle(bool force) {
	        if (!IsSet()) {
		        Log.Warn(Log.Property, "Game property was not setup");
		        return false;
	        }

	        if (!CanSet(force)) {
		        Log.Error(Log.Property, $"Property '{Name}' could not be set because it was read-only");
		        return false;
	        }

	        if (Type == typeof(bool)) {
		        Value = !(bool) Value;
	        }

	        
	        RaiseValueChanged();

	        return true;
        }

        public bool Set(IGameProperty other) => Set(other, false);

        /// <summary>
        /// Copies both Value and NiceName from other, and raises the change only when the value's
        /// hash differs from before.
        /// </summary>
        public virtual bool Set(IGameProperty other, bool force) {
	        if (!CanSet(force, true)) {
		        return false;
	        }

	        if (!IsComparable(other))
		        return false;

	        var cache = Value;

	        Value = other.Value;
	        NiceName = other.NiceName;

	        if (cache.GetHashCode() != Value.GetHashCode()) {
		        RaiseValueChanged();
	        }

	        return true;
        }

        public virtual bool Set<T>(T value) => Set(value, false);

        /// <summary>
        /// Only Access Read blocks a write, and force overrides it; the error is logged only when
        /// willError is true.
        /// </summary>
        protected bool CanSet(bool force, bool willError = false) {
	        var invalidCondition = Access == PropertyAccess.Read && !force;
	        
	        Log.ErrorIf(Log.Property, willError && invalidCondition, $"Property '{Name}' could not be set because it was read-only");
	        return !invalidCondition;
        }
        
        /// <summary>
        /// The incoming type decides the path. A double is narrowed to float and set again. A
        /// primitive or string written to an enum property is parsed case-insensitively by name or
        /// number, and an unknown name makes Enum.Parse throw out of this method. Other primitives
        /// and strings go to UpdateInternal as they are, so the text "5" cannot be written to an
        /// int property.
        /// </summary>
        public virtual bool Set<T>(T value, bool force) {
	        // Right here we have a value. Make sure that each element is valid and represent each type.
	        if (!CanSet(force, true)) {
		        return false;
	        }

	        Type type = value.GetType();

	        if (type == typeof(double)) {
		        return Set((float) (double) ((object) value));
	        }
	        
	        if (type.IsPrimitive || type == typeof(string)) {
				if(Type.IsEnum) {
					var parsedEnum = Enum.Parse(Type, value.ToString(), true);
					var parsedEnumType = parsedEnum.GetType();

					if(parsedEnumType.IsEnum) {
						return UpdateInternal(parsedEnum, parsedEnumType);
					}
	            }

				return UpdateInternal(value, type);
	        }

	        if (type.IsEnum) {
				return UpdateInternal(value, type);
	        }
	        if (type.IsValueType) {
				return UpdateInternal(value, type);
			}

	        // We don't support complex json serialisation, since the none specified crumbles the JSON reader.
	        Log.Error(Log.Property, "Cannot serialise nullable class/references types as GameProperties, got type: '" + type + "'");
	        return false;
        }

        /// <summary>
        /// Doubles are rejected because stored numbers are floats; any other value type or string
        /// is accepted.
        /// </summary>
        public static bool IsValidPropertyType<T>() {
			Type t = typeof(T);
			if(t == typeof(double)) {
				return false;
			}
			return t.IsValueType || t == typeof(string);
		}

        /// <summary>
        /// Builds a property named from the type with default(T) as value; default(string) is null
        /// and so becomes "" through ValidateValue.
        /// </summary>
        public static GameProperty GetDefaultValue<T>() {
	        if (!IsValidPropertyType<T>()) {
		        Log.Error(Log.Property, "Cannot serialise nullable class/references types as GameProperties, got type: '" + typeof(T) + "'");
		        return null;
	        }
	        string name = TypeUtil.GetUnqualifiedTypeName(typeof(T));
	        return new GameProperty("Default" + name.Capitalize(), default(T));
        }

        public virtual T Get<T>() {
	        Get(out T value);
	        return value;
        }

        /// <summary>
        /// An unset property returns true with default(T) and only a warning. A matching type
        /// converts Value with ChangeType. An enum request on a string property strips whitespace
        /// and matches names case-insensitively, so "Very Slow" reads as member VerySlow.
        /// </summary>
        public virtual bool Get<T>(out T value) {
	        Type t = typeof(T);

	        if(!IsSet()) {
		        Log.Warn(Log.Property, "Failed to get property value, since it was not set yet");
		        value = default;
		        return true;
	        }
	        
	        if (t == Type) {
		        // Bypasses unboxing exception that can arise from the unnecessary cast to an object
		        value = (T) Convert.ChangeType(Value, t);
		        return true;
	        }

	        if (t.IsEnum && Type == typeof(string)) {
		        var noWhitespaceString = ((string) Value).RemoveWhitespace();
		        if (Enum.GetNames(t).Contains(noWhitespaceString, StringComparer.OrdinalIgnoreCase)) {
			        value = (T) Enum.Parse(t, noWhitespaceString, true);
			        return true;
		        }

		        Log.Error(Log.Property, $"{Name}'s value '{Value}' is not a type of enum '{t}'. Valid types are: {string.Join(", ", Enum.GetNames(t))}");
		        value = default;
		        return false;
	        }

	        Log.Error(Log.Property, $"Failed to get property '{Name}', since output type '{t}' was not assignable from the property: {ToString()}");
	        value = default;
	        return false;
        }


        /// <summary>
        /// The event is created before the name check, so even a failed setup replaces it; an empty
        /// name returns false with nothing else stored. Assigning Type also updates TypeAliasName.
        /// </summary>
        protected bool SetupInternal(string name, object value, Type type, string niceName = null) {
	        _onValueChanged = new PropertyChangedEvent();

	        if (string.IsNullOrEmpty(name)) {
		        Log.Error(Log.Property, $"First time creation of property failed, since the name was specified as null");
		        return false;
	        }
	        
	        Name = name;
	        Value = value;
	        Type = type;

			if(string.IsNullOrEmpty(niceName)) {
				niceName = name;
			}

			NiceName = niceName;

			return true;
        }

		/// <summary>
		/// Returns true without notifying when the new value's hash equals the old one, so repeated
		/// writes of the same value raise nothing.
		/// </summary>
		private bool UpdateInternal(object value, Type type) {
			if (!IsSet()) {
	            Log.Error(Log.Property, "Could not update property, since is was not setup." + ToString());
	            return false;
	        }

	        if (type != Type) {
		        Log.Error(Log.Property, "Type mismatched, tried to set property with a value of : '" + type + "' but the property was: " + ToString());
				return false;
	        }
	        
	        if (value.GetType() != Value.GetType()) {
		        Log.Error(Log.Property, $"Something slipthrough... {Name}'s incoming values ({value}) type: {value.GetType()} is not EQUAL to type: {Value.GetType()}");
		        return false;
	        }

	        if (value.GetHashCode() == Value.GetHashCode()) {
		        return true;
	        }

	        Value = value;
	        RaiseValueChanged();
	        Log.InfoRelease(Log.LogVerbosity.INFO, Log.Property, $"Setting property {Name} to value \"{Value?.ToString()}\"");
	        return true;
        }

        /// <summary>
        /// Notifies monitors and listeners without changing the value.
        /// </summary>
        public void PulseListeners() {
	        RaiseValueChanged();
        }

        /// <summary>
        /// Monitors run first, in the order added, then event listeners; this needs the event
        /// created by Initialise.
        /// </summary>
        protected void RaiseValueChanged() {
	        if (_monitors == null) {
		        _monitors = new List<Predicate<GameProperty>>();
	        }

	        foreach (var monitor in _monitors) {
		        if (monitor == null) {
			        Log.Error($"Predicate property has changed for '{Name} at Time: {DialogueService.Instance.GetDebugPosition()}");
			        continue;
		        }

		        monitor(this);
	        }

	        _onValueChanged.Invoke(this);
        }
    }
}
