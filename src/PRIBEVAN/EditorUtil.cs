/*
 * Bitwise helpers for StaticFlag masks, plus editor calls that here only log: the mask setters
 * warn and compile away outside UNITY_EDITOR, and the HasFlags queries log an error and return
 * true.
 */
using System.Diagnostics;

namespace PRIBEVAN
{
	public static class EditorUtil
	{
		public static bool IsFlagged( StaticFlag staticFlags, StaticFlag flags )
		{
			// True when every bit of flags is set; e.g. staticFlags 0b101 with flags 0b100 gives
			// true, with 0b110 false.
			return (staticFlags & flags) == flags;
		}

		public static bool IsUnflagged( StaticFlag staticFlags, StaticFlag flags )
		{
			// True when staticFlags has no bits outside flags; e.g. 0b101 with flags 0b111 gives
			// true, with 0b001 false.
			return (staticFlags & ~flags) == 0;
		}

		public static StaticFlag CreateMask( params StaticFlag[] flags )
		{
			var mask = StaticFlag.None;

			// A first element of zero returns None even if later elements set bits, e.g. (None, A)
			// gives None.
			if (flags == null || flags.Length == 0 || flags[ 0 ] == 0)
			{
				return mask;
			}

			for (var i = 0; i < flags.Length; i++)
			{
				mask |= flags[ i ];
			}

			return mask;
		}

		public static StaticFlag SetFlag( StaticFlag staticFlags, StaticFlag flags )
		{
			return (staticFlags | flags);
		}

		public static StaticFlag ClearFlag( StaticFlag staticFlags, StaticFlag flags )
		{
			return (staticFlags & ~flags);
		}

		[Conditional( "UNITY_EDITOR" )]
		public static void SetMask( UnityEngine.GameObject gameObject, StaticFlag mask )
		{
			Log.Warn( "Editor", "Setting flags on gameobject: " + mask, gameObject );
		}

		[Conditional( "UNITY_EDITOR" )]
		public static void SetMaskInChildren( UnityEngine.GameObject parent, StaticFlag mask )
		{
			Log.Warn( "Editor", "Setting flags on the gameobject and its children: " + mask, parent );
		}


		public static bool HasFlagsSet( UnityEngine.GameObject gameObject, StaticFlag mask )
		{
			Log.Error( "Editor", "Cannot perform editor command outside of the unity editor!" );
			return true;
		}

		public static bool HasFlags( UnityEngine.GameObject gameObject, StaticFlag mask, params StaticFlag[] others )
		{
			Log.Error( "Editor", "Cannot perform editor command outside of the unity editor!" );
			return true;
		}

		public static bool HasFlagsInChildren( UnityEngine.GameObject parent, StaticFlag mask, params StaticFlag[] others )
		{
			// A null parent returns true without logging.
			if (parent == null)
			{
				return true;
			}

			Log.Error( "Editor", "Cannot perform editor command outside of the unity editor!" );
			return true;
		}
	}
}
