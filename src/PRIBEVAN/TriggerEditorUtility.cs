/*
 * Looks up hierarchy icon textures for trigger types through the loaded TriggerSettings asset,
 * loading each from Resources by path and caching it in a lazily created static dictionary; a
 * missing or unloadable icon path falls back to the caller's default path.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PRIBEVAN
{
	public class TriggerEditorUtility
	{
		// EDITOR utility, totally fine to hardcode here.
		public static readonly float EditorHierarchyIconSize = 15.0f;
		private static Dictionary<string, Texture2D> _cachedTextures;
		private static Dictionary<string, Texture2D> CachedTextures => _cachedTextures ?? (_cachedTextures = new Dictionary<string, Texture2D>());

		public static Texture2D GetIcon(string name, string defaultResourcePath)
		{
			var triggerSettings = ScriptableObjectFactory.Load<TriggerSettings>();

			// Our settings asset should always have this file during development...
			if (triggerSettings == null || triggerSettings.TriggerTypeSettings.IsNullOrEmpty())
			{
				return null;
			}

			if (!string.IsNullOrEmpty(name))
			{
				var setting = triggerSettings.TriggerTypeSettings.FindNamed(name);
				if (setting == null)
				{
					// An unknown non-empty name yields no icon rather than the default.
					return null;
				}

				return GetTextureFromCacheOrLoad(setting.IconResourcePath, defaultResourcePath);
			}
			// An empty or null name goes straight to the default path.
			return GetTextureFromCacheOrLoad(defaultResourcePath);
		}

		// Internal utility function - don't use me unless you are sure of what you are doing.
		public static Texture2D GetTextureFromCacheOrLoad(string resourcePath, string defaultTextureResourcePath = null)
		{
			if (string.IsNullOrEmpty(resourcePath))
			{
				if (string.IsNullOrEmpty(defaultTextureResourcePath))
				{
					return null;	
				}

				resourcePath = defaultTextureResourcePath;
			}

			Dictionary<string, Texture2D> cache = CachedTextures;

			// A cached entry that compares equal to null, such as a destroyed texture, is loaded
			// again.
			if (!cache.ContainsKey(resourcePath) || cache[resourcePath] == null)
			{
				Texture2D texture = Resources.Load<Texture2D>(resourcePath);
				if (texture != null)
				{
					cache[resourcePath] = texture;
					return texture;
				}
				else
				{
					if (!string.IsNullOrEmpty(defaultTextureResourcePath))
					{
						// Falls back only once: the recursive call passes no default, so it cannot
						// recurse further.
						return GetTextureFromCacheOrLoad(defaultTextureResourcePath, null);
					}
					return null;
				}
			}
			return cache[resourcePath];
		}
	}
}
