/*
 * Supplies open-hand and closed-hand cursors built from embedded resource bytes. Each is loaded
 * lazily into a static field and loaded again when the cached Cursor's private handle field reads
 * as zero. LoadCursor first parses the bytes as a cursor file, then tries decoding them as a
 * bitmap image.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using SeldaZa.Drawing;
using SeldaZa.Properties;

namespace SeldaZa.Windows.Forms
{
	/// <summary>
	/// An extension class that complements the Cursors class.
	/// </summary>
	public static class CursorsExtra
	{

		private static Cursor openHandCursor;

		public static Cursor OpenHandCursor
		{
			get
			{
				if ( openHandCursor == null )
				{
					openHandCursor = LoadCursor( Resources.CursorOpenHand );
				} else {
					// A cached Cursor can be non-null yet hold no handle, such as after disposal;
					// a zero handle forces a fresh load from the same resource.
					var handle = ReflectionHelper.GetFieldValue<IntPtr>( typeof( Cursor ), "handle", openHandCursor );
					if ( handle == IntPtr.Zero )
					{
						openHandCursor = LoadCursor( Resources.CursorOpenHand );
					}
				}
				return openHandCursor;
			}
		}

		private static Cursor closedHandCursor;

		public static Cursor ClosedHandCursor
		{
			get
			{
				if ( closedHandCursor == null )
				{
					closedHandCursor = LoadCursor( Resources.CursorClosedHand );
				} else {
					var handle = ReflectionHelper.GetFieldValue<IntPtr>( typeof( Cursor ), "handle", closedHandCursor );
					if ( handle == IntPtr.Zero )
					{
						closedHandCursor = LoadCursor( Resources.CursorClosedHand );
					}
				}
				return closedHandCursor;
			}
		}

		/// <summary>
		/// Returns null when both attempts throw. If the first parse returns null without throwing,
		/// that null is returned and the bitmap path is not tried.
		/// </summary>
		private static Cursor LoadCursor( byte[] data )
		{
			using ( Stream stream = new MemoryStream( data ) )
			{
				try
				{
					var cursorIcon = new WindowsCursor( stream );
					var cursor = cursorIcon.ToCursor();

					if ( cursor != null )
					{
						// Needed to call the destroy method when disposed.
						ReflectionHelper.SetFieldValue( typeof( Cursor ), "ownHandle", cursor, true );
					}

					return cursor;
				} catch { }

				try
				{
					using ( var bitmap = Image.FromStream( stream ) )
					{
						var cursor = new Cursor( ( (Bitmap)bitmap ).GetHicon() );
						ReflectionHelper.SetFieldValue( typeof( Cursor ), "ownHandle", cursor, true );
						return cursor;
					}
				} catch { }

				return null;
			}
		}

	}
}
