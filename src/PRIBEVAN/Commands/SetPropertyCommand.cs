/*
 * Commands that write to GlobalProperties, either a whole GameProperty or a named bool value.
 */
using UnityEngine;

namespace PRIBEVAN.Commands
{

	public class SetGamePropertyCommand : AbstractCommand
	{
		private GameProperty _property;
		
		public SetGamePropertyCommand(GameProperty property)
			: base(null)
		{
			_property = property;

            // An unset property is processed once, here at construction, not each time the command
            // runs.
            if (!property.IsSet())
            {
                property.Process();
            }
		}

		protected override void RunInternal()
		{
            GlobalProperties.Set(_property);
		}
	}


	public class SetBoolPropertyCommand : AbstractCommand
	{
		[GlobalProperty(typeof(bool))]
		private string _propertyName;
		private bool _value;
		
		public SetBoolPropertyCommand(string propertyName, bool value)
			: base(null)
		{
			_propertyName = propertyName;
			_value = value;
		}

		protected override void RunInternal()
		{
            GlobalProperties.Set(_propertyName, _value);
		}

		protected override bool CanRun()
		{
            // Unknown names log an error and block the run; known names go on to the base class
            // check.
            if (!GlobalProperties.Contains(_propertyName))
            {
                Log.Error("Can't set property " + _propertyName + " since the name doesn't exist");
                return false;
            }
            return base.CanRun();
		}
	}
}
