/*
 * Holds editor-facing settings for trigger types: a list of per-type entries, each with a name,
 * visibility, colour and an optional icon path. Initialise resets the asset, marks it initialised,
 * then runs the OnInitialise hook, in that order. IsValid is true only when at least one type
 * entry exists. Each entry's path getters fall back to a caller-given default when no icon path is
 * set.
 */
namespace PRIBEVAN
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using UnityEngine;
	using PRIBEVAN.Storage;

	public class TriggerAttribute : BaseAttribute
	{
		
	}

	public class TriggerSettings : ScriptableObject, IInitialiseWithArgs
	{
		public class TriggerTypes
		{
			public const string Area = "Area";
		}
		public const string PRIBEVANLogo = "PRIBEVAN/pribevan_logo";
		public const string DefaultTrigger = "Gizmos/DefaultTrigger";
		public const string DefaultAreaTrigger = "Gizmos/DefaultAreaTrigger";

		public List<TriggerTypeSetting> TriggerTypeSettings;

		public void Reset()
		{
		}

		/// <summary>
		/// Because of the Conditional attribute, calls to this method are compiled in only when
		/// UNITY_EDITOR is defined.
		/// </summary>
		[Conditional("UNITY_EDITOR")]
		public void OnEditorPrefGUI()
		{
			if (TriggerTypeSettings.IsNullOrEmpty())
			{
				return;
			}

			foreach (var trigger in TriggerTypeSettings)
			{
			}
		}

		#region Init
		public bool Initialised { get; set; }
		public void Initialise(params object[] args)
		{
			Reset();

			// Set before OnInitialise so the hook already sees the asset as initialised.
			Initialised = true;
			OnInitialise();
		}

		public bool IsValid()
		{
			return !TriggerTypeSettings.IsNullOrEmpty();
		}

		public void OnInitialise()
		{

		}
		#endregion
	}

	[Serializable]
	public class TriggerTypeSetting : INamed
	{
		public string TypeName;
		public string IconResourcePath;
		public bool IsVisible;
		public Color TypeColor;

		#region Implementation of INamed

		public string Name
		{
			get { return TypeName; }
			set { TypeName = value; }
		}

		[Conditional("UNITY_EDITOR")]
		public void OnEditorPrefGUI(TriggerSettings settingsInstance)
		{
		}

		public string GetIconResourcePath(string defaultPath = null)
		{
			if (!string.IsNullOrEmpty(IconResourcePath))
			{
				return IconResourcePath;
			}

			return defaultPath;
		}

		public string GetGizmoIconPath(string defaultPath = null)
		{
			if (!string.IsNullOrEmpty(IconResourcePath))
			{
				// Removes every "Gizmos/" part of the path, so "Gizmos/DefaultTrigger" becomes
				// "DefaultTrigger"; the default path is returned unchanged.
				return IconResourcePath.Replace("Gizmos/", "");
			}

			return defaultPath;
		}

		#endregion
	}
}
