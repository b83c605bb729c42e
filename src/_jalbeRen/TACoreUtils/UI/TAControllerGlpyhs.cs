/*
 * Singleton table that maps a Rewired joystick hardware map and an element identifier to a sprite.
 * GetGlyph scans the controller entries in order and uses the first entry whose map Guid equals
 * the given Guid. It then returns that entry's sprite for the element. It returns null when the
 * instance, the table, a matching controller or a matching element is absent. GlyphEntry returns
 * the same sprite whatever axisRange is passed.
 */
using System;
using Rewired;
using UnityEngine;
using _jalbeRen.TACoreUtils.Core;

namespace _jalbeRen.TACoreUtils.UI
{
    public class TAControllerGlpyhs : PersistentSingleton<TAControllerGlpyhs>
	{
		[SerializeField]
		private ControllerEntry[] controllers;

		public static Sprite GetGlyph(Guid joystickGuid, int elementIdentifierId, AxisRange axisRange)
		{
			if (Instance == null)
			{
				return null;
			}

			if (Instance.controllers == null)
			{
				return null;
			}

			for (int i = 0; i < Instance.controllers.Length; i++)
			{

				if (Instance.controllers[i] == null || Instance.controllers[i].joystick == null || Instance.controllers[i].joystick.Guid != joystickGuid)
				{
					continue;
				}

				// Only the first matching controller entry is consulted. If that entry has no
				// glyph for the element, the result is null and later entries are not tried.
				return Instance.controllers[i].GetGlyph(elementIdentifierId, axisRange);
			}

			return null;
		}

		[Serializable]
		private class ControllerEntry
		{
			public string name;
			public Rewired.Data.Mapping.HardwareJoystickMap joystick;
			public GlyphEntry[] glyphs;

			public Sprite GetGlyph(int elementIdentifierId, AxisRange axisRange)
			{
				if (glyphs == null)
				{
					return null;
				}

				for (int i = 0; i < glyphs.Length; i++)
				{
					if (glyphs[i] == null || glyphs[i].elementIdentifierId != elementIdentifierId)
					{
						continue;
					}

					return glyphs[i].GetGlyph(axisRange);
				}
				return null;
			}
		}

		[Serializable]
		private class GlyphEntry
		{
			public int elementIdentifierId;
			public Sprite glyph;

			public Sprite GetGlyph(AxisRange axisRange)
			{
				return glyph;
			}
		}
	}
}
