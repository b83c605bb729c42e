/*
 * Holds one named, typed property value as serialized fields, with a separate field for each
 * supported type. Value exposes the field chosen by _type, and Type exposes that field's CLR type.
 * Clear, which Reset also calls, returns everything to an empty Integer property. For Enum
 * properties the type is not stored here: it is looked up by name in the global properties
 * registry, while the value itself stays a string.
 */
using System;
using PRIBEVAN.Storage;
using UnityEngine;

namespace PRIBEVAN
{
	public abstract class AbstractGamePropertyInspectorAdapter : INamed
	{
        [GlobalProperty]
		[SerializeField]
		protected string _name;

		[SerializeField]
		protected PropertyType _type;

        [SerializeField]
		private float _floatValue;

		[SerializeField]
		private string _stringValue;
        
        [SerializeField]
		private bool _boolValue;
        
        [SerializeField]
		private int _intValue;

        [SerializeField]
		private string _enumStringValue;

		public void Reset()
		{
            Clear();
        }

        public virtual void Clear()
        {
            _name = String.Empty;
            // Integer is the reset default, so a cleared adapter's Value reads 0.
            _type = PropertyType.Integer;
            
            _floatValue = 0f;
            _stringValue = String.Empty;
            _boolValue = false;
            _intValue = 0;
            _enumStringValue = String.Empty;
		}

		// Accessors
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public PropertyType PropertyType { get { return _type; } }

        public Type Type
		{
			get
			{
				switch (_type) {
					case PropertyType.Boolean: return typeof(bool);
					case PropertyType.Integer: return typeof(int);
					case PropertyType.Decimal: return typeof(float);
					case PropertyType.Text: return typeof(string);
                    case PropertyType.Enum:
                        // An enum name unknown to the global registry yields null rather than a
                        // guessed type, so callers must handle a null Type.
                        if (!AbstractGameProperties<GlobalProperties>.Contains(_name))
                        {
                            return null; // Don't assume strictly
                        }
                        return AbstractGameProperties<GlobalProperties>.Instance[_name].Type;
					default:
						Log.Error("Property", "Type '"+_type.ToString()+"' is not implemented yet");
						return null;
				}
			}
		}

        [HideInInspector]
		[SerializeField]
		public object Value
		{
			get
			{
				switch (_type) {
					case PropertyType.Boolean: return _boolValue;
					case PropertyType.Integer: return _intValue;
					case PropertyType.Decimal: return _floatValue;
					case PropertyType.Text: return _stringValue;
                    // Enum values come back as the stored string, not converted to the enum type
                    // that Type reports.
                    case PropertyType.Enum: return _enumStringValue;
					default:
						Log.Error("Property", "Type '"+_type.ToString()+"' is not implemented yet");
						return null;
				}
			}
		}

	}
}
