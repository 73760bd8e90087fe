/*
 * Uses reflection to replace the cursors held in private static fields of the WinForms Cursors
 * class, and can clear them again later. The hand field gets a system cursor handle, and the
 * hSplit and vSplit fields get the SizeWE and SizeNS cursors. Each fix and the restore first pass
 * a cached OS check, so nothing changes outside Win32NT with major version 5 or higher. Per-field
 * flags make each fix run at most once until RestoreAllCursors resets them.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
	/// <summary>
	/// A utility class that fixes the internal Microsoft.Windows private cursors fields.
	/// </summary>
	public static class GlobalCursorFixer
	{

		static ConstructorInfo ctorCursor;

		static int _hand = 0;

		static bool osCheckSet = false;

		private static bool runOnXP = false;

		private static bool runOnVistaOrBetter = false;

		private static bool handCursorSet = false;

		private static bool hSplitCursorSet = false;

		private static bool vSplitCursorSet = false;

		/// <summary>
		/// Computed once. Major version 5 sets the XP flag and 6 or above sets the Vista flag; any
		/// other platform or version, such as major 4, leaves both false.
		/// </summary>
		private static bool RunOnXpOrBetter
		{
			get
			{
				if ( !osCheckSet )
				{
					if ( Environment.OSVersion.Platform == PlatformID.Win32NT )
					{

						int majorVersion = Environment.OSVersion.Version.Major;

						if ( majorVersion == 5 )
						{
							runOnXP = true;
						} else
						if ( majorVersion >= 6 )
						{
							runOnVistaOrBetter = true;
						}
					}
					osCheckSet = true;
				}
				return ( runOnXP || runOnVistaOrBetter );
			}
		}

		public static void FixHandCursor()
		{
			if ( RunOnXpOrBetter && !handCursorSet )
			{

				var field = typeof( Cursors ).GetField(
					"hand",
					BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic
				);

				if ( runOnVistaOrBetter )
				{

					// Vista and plus
					_hand = 65567; // 0x1001f

				} else {

					// On XP the handle is read once from a temporary cursor built from resource id
					// 32649, and the integer is kept after that cursor is disposed.
					if ( _hand == 0 )
					{
						var cursor = CreateCursor( 32649 );
						_hand = cursor.Handle.ToInt32();
						cursor.Dispose();
					}
				}
				SetCursorCore( field, _hand, 32649, true );

				handCursorSet = true;
			}
		}

		public static void FixHSplitCursor()
		{
			if ( RunOnXpOrBetter && !hSplitCursorSet )
			{

				var field = typeof( Cursors ).GetField(
						"hSplit",
						BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic
					);

				SetCursorCore( field, Cursors.SizeWE, false );

				hSplitCursorSet = true;
			}
		}

		public static void FixVSplitCursor()
		{
			if ( RunOnXpOrBetter && !vSplitCursorSet )
			{

				var field = typeof( Cursors ).GetField(
						"vSplit",
						BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic
					);

				SetCursorCore( field, Cursors.SizeNS, false );

				vSplitCursorSet = true;
			}
		}

		public static void FixAllCursors()
		{
			FixHandCursor();
			FixHSplitCursor();
			FixVSplitCursor();
		}

		public static void RestoreAllCursors()
		{
			if ( RunOnXpOrBetter )
			{
				var field = typeof( Cursors ).GetField(
						"hand",
						BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic
					);

				// A null cursor with restore set resolves to the Cursor overload, which clears the
				// field whenever it holds a cursor.
				SetCursorCore( field, null, true );
				handCursorSet = false;

				field = typeof( Cursors ).GetField(
					"hSplit",
					BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic
				);

				SetCursorCore( field, null, true );
				hSplitCursorSet = false;

				field = typeof( Cursors ).GetField(
					"vSplit",
					BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.NonPublic
				);

				SetCursorCore( field, null, true );
				vSplitCursorSet = false;
			}
		}

		/// <summary>
		/// Without the flag, this checks whether the cursor in the hand field carries the fixed
		/// handle 65567.
		/// </summary>
		public static bool IsHandCursorFixed()
		{
			if ( handCursorSet )
				return true;

			var field = typeof( Cursors ).GetField(
					"hand",
					BindingFlags.Public |
					BindingFlags.Static |
					BindingFlags.Instance |
					BindingFlags.NonPublic |
					BindingFlags.DeclaredOnly
				);
			if ( field != null )
			{
				var cursor = (Cursor)field.GetValue( null );
				if ( cursor != null && cursor.Handle == (IntPtr)65567 )
					return true;
			}

			return false;
		}

		/// <summary>
		/// The non-public two-int Cursor constructor is looked up once and cached. Each call passes
		/// the resource id and 0, and returns null if no such constructor exists.
		/// </summary>
		private static Cursor CreateCursor( int resourceId )
		{

			if ( ctorCursor == null )
			{
				ctorCursor = typeof( Cursor )
					.GetConstructor(
						BindingFlags.Public |
						BindingFlags.Instance | BindingFlags.NonPublic,
						null,
						new Type[] { typeof( int ), typeof( int ) },
						null
					);
			}

			if ( ctorCursor != null )
			{
				return (Cursor)ctorCursor.Invoke( new object[] { resourceId, 0 } );
			}

			return null;

		}

		/// <summary>
		/// Where possible this patches the Cursor already stored in the field, so that same object
		/// carries the new handle. An empty field is filled from resourceId unless restoring. A
		/// restore clears and disposes the stored cursor only when its handle equals cursorHandle.
		/// </summary>
		static void SetCursorCore( FieldInfo fieldInfo, int cursorHandle, int resourceId, bool core, bool restore = false )
		{
			if ( fieldInfo == null ) return;
			Cursor newCursor;

			var oldCursor = (Cursor)fieldInfo.GetValue( null );

			if ( oldCursor == null )
			{
				if ( !restore )
				{
					newCursor = CreateCursor( resourceId );
					fieldInfo.SetValue( null, newCursor );
				}
				return;
			}

			if ( restore )
			{

				if ( oldCursor.Handle.ToInt32() == cursorHandle )
				{
					fieldInfo.SetValue( null, null );
					oldCursor.Dispose(); // destroy handle
					oldCursor = null;
				}
				return;
			}

			if ( oldCursor.Handle.ToInt32() == cursorHandle ) return;

			if ( oldCursor.Handle == System.IntPtr.Zero )
			{
				newCursor = CreateCursor( resourceId );
				fieldInfo.SetValue( null, newCursor );
				return;
			}

			// The old native handle is destroyed before the private handle field is overwritten
			// with cursorHandle.
			ReflectionHelper.CallMethod( typeof( Cursor ), "DestroyHandle", oldCursor );
			ReflectionHelper.SetFieldValue( typeof( Cursor ), "handle", oldCursor, new IntPtr( cursorHandle ) );
		}

		/// <summary>
		/// Returns true when the field was set, cleared or already empty. Returns false when
		/// nothing changed, such as a restore with a different cursor or a fix whose handle already
		/// matches.
		/// </summary>
		static bool SetCursorCore( FieldInfo fieldInfo, Cursor newCursor, bool restore = false )
		{

			if ( fieldInfo == null ) return false;
			var oldCursor = (Cursor)fieldInfo.GetValue( null );

			if ( oldCursor == null )
			{
				if ( !restore )
				{
					fieldInfo.SetValue( null, newCursor );
				}
				return true;
			}

			if ( restore )
			{
				if ( newCursor == null || oldCursor.Handle == newCursor.Handle )
				{
					fieldInfo.SetValue( null, null );
					return true;
				}
			} else {
				if ( newCursor == null ) throw new ArgumentNullException( "newCursor" );
				if ( oldCursor.Handle != newCursor.Handle )
				{
					fieldInfo.SetValue( null, newCursor );
					return true;
				}
			}
			return false;
		}

		private static Cursor nativeHandCursor;

		/// <summary>
		/// Cached after the first read, falling back to Cursors.Hand when CreateCursor returns
		/// null.
		/// </summary>
		public static Cursor NativeHand
		{
			get
			{
				if ( nativeHandCursor == null )
					nativeHandCursor = ( CreateCursor( 32649 ) ?? Cursors.Hand );
				return nativeHandCursor;
			}
		}

	}
}
