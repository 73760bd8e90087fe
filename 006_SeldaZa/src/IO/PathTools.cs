using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace SeldaZa.IO
{
/// <summary>
/// Shortens paths for display and removes the user-profile prefix.
/// </summary>
public static class PathTools
{
	/// <summary>
	/// Format flags for CompactPath.
	/// </summary>
	[ Flags]
	public enum CompactPathFormatFlags
	{
		/// <summary>
		/// Default behaviour for CompactPath.
		/// </summary>
		Default = GlyphOverhangPadding,

		// (MSDN) The overhang padding provided by the operating system is applied (default).
		GlyphOverhangPadding = 0,

		// (MSDN) The text is wrapped at word boundaries.
		// Tabs are expanded, and characters that are beyond the formatting rectangle are clipped.
		// This value cannot be combined with SingleLine or PathEllipsis.
		WordBreak = 0x00000010,

		// (MSDN) Text is displayed on a single line only. Carriage returns and linefeeds do not break the line.
		SingleLine = 0x00000020,

		// (MSDN) Text is not clipped, so characters that are beyond the formatting rectangle are drawn outside the rectangle.
		// The default behavior is to clip text to the result rectangle.
		NoClipping = 0x00000100,

		// (MSDN) Includes the font external leading in line height.
		ExternalLeading = 0x00000200,

		// (MSDN) The ampersand (&) prefix is not interpreted as an accelerator prefix character.
		NoPrefix = 0x00000800,

		// (MSDN) Uses the system font to calculate text metrics.
		Internal = 0x00001000,

		// MSDN: Use the standard formatting for single-line text boxes 
		// (both horizontal and vertical margins of three pixels each).
		TextBoxControl = 0x00002000,


		/// <summary>
		/// Matches the TextFormatFlags value because CompactPath casts this enum to
		/// TextFormatFlags.
		/// </summary>
		PathEllipsis = 0x00004000,
		EndEllipsis = 0x00008000,

		// Modify the passed path string
		ModifyString = 0x00010000,

		/// <summary>
		/// The values must stay equal to TextFormatFlags, since the cast keeps the bits as they
		/// are.
		/// </summary>
		WordEllipsis = 0x00040000,

		// (MSDN) Graphics clipping bounds not set on Graphics object before drawing the text.
		PreserveGraphicsClipping = 0x01000000,

		// (MSDN) Graphics transforms not rest on Graphics object before drawing the text.
		PreserveGraphicsTranslateTransform = 0x02000000,

		// (MSDN) The control adds no extra padding.
		// Use to aligh the text with other text that does not have extra padding inserted.
		// For example, normal tool tip text has no padding.
		NoPadding = 0x10000000,

		// (MSDN) Inserts a padding of 1 pixel at the beginning of each line,
		// and fills in the right bearing overhang of the last character.
		LeftAndRightPadding = 0x20000000,
	}

	/// <summary>
	/// Compact path as a decorative text using System.Windows.Forms.TextRenderer or System.Drawing.Graphics
	/// and its measuring functions.
	/// Based on TextMeasurement.cs from VS.NET C# Breadcrumb Sample.
	/// </summary>
	/// <param name="path">Path to be compacted.</param>
	/// <param name="maxWidth">Max width</param>
	/// <param name="font">Font for measuring</param>
	/// <param name="formatFlags">Format flags</param>
	/// <returns></returns>
	public static String CompactPath( String path, Int32 maxWidth, Font font, CompactPathFormatFlags formatFlags )
	{
		String fixedPath;
		String dir;


		if( string.IsNullOrEmpty( path ) ) return path;

		// ModifyString makes TextRenderer write the shortened text into this string's memory. The
		// copy keeps the caller's string, and interned literals, from being changed.
		fixedPath = String.Copy( path );

		dir = Path.GetDirectoryName( fixedPath );

		// Add default flags: NoPrefix to ignore ampersand as prefix
		// and PathEllipsis to cut text from the center of the path.
		// Passing invalid filename with PathEllipsis may throw an exception.
		formatFlags = formatFlags | CompactPathFormatFlags.NoPrefix | CompactPathFormatFlags.PathEllipsis
			| CompactPathFormatFlags.ModifyString;

		// The values are cast bit for bit, so each member must match TextFormatFlags.
		TextFormatFlags textFormatFlags = ( TextFormatFlags ) formatFlags;

		// (MSDN) If the DrawTextOptions.Bottom value is specified, 
		// DT_SINGLELINE must also be specifed.
		if( ( textFormatFlags & TextFormatFlags.ExpandTabs ) ==
			TextFormatFlags.ExpandTabs ) textFormatFlags ^= TextFormatFlags.ExpandTabs;
		// These alignment and prefix bits are cleared because the result is only measured and the
		// shortened text is read back.
		if( ( textFormatFlags & TextFormatFlags.HidePrefix ) ==
			TextFormatFlags.HidePrefix ) textFormatFlags ^= TextFormatFlags.HidePrefix;
		if( ( textFormatFlags & TextFormatFlags.PrefixOnly ) ==
			TextFormatFlags.PrefixOnly ) textFormatFlags ^= TextFormatFlags.PrefixOnly;
		if( ( textFormatFlags & TextFormatFlags.HorizontalCenter ) ==
			TextFormatFlags.HorizontalCenter ) textFormatFlags ^= TextFormatFlags.HorizontalCenter;
		if( ( textFormatFlags & TextFormatFlags.NoFullWidthCharacterBreak ) ==
			TextFormatFlags.NoFullWidthCharacterBreak ) textFormatFlags ^= TextFormatFlags.NoFullWidthCharacterBreak;
		if( ( textFormatFlags & TextFormatFlags.Bottom ) ==
			TextFormatFlags.Bottom ) textFormatFlags ^= TextFormatFlags.Bottom;
		if( ( textFormatFlags & TextFormatFlags.Right ) ==
			TextFormatFlags.Right ) textFormatFlags ^= TextFormatFlags.Right;
		if( ( textFormatFlags & TextFormatFlags.VerticalCenter ) ==
			TextFormatFlags.VerticalCenter ) textFormatFlags ^= TextFormatFlags.VerticalCenter;

		// Without SingleLine, or with no directory part, the whole path is shortened in one pass.
		if( ( formatFlags & CompactPathFormatFlags.SingleLine ) == 0 || String.IsNullOrEmpty( dir ) )
		{
			// If it falls into this condition:
			//	- The path has no directories
			//	- Not SingleLine
			// compact the whole string.
			// Not quite exactly, but length is still fixed.
			TextRenderer.MeasureText( fixedPath, font, new Size( maxWidth, 0 ), textFormatFlags );

			// The shortened text ends at the first NUL written into the buffer; the length of the
			// string itself never changes.
			if( fixedPath.Contains( '\0'.ToString() ) )
			{
				return fixedPath.Substring( 0, fixedPath.IndexOf( '\0' ) );
			}
		}

		else
		{
			// The file name is measured at full width so that only the directory gets shortened.
			String filename = Path.GetFileName( fixedPath );

			// If the size of the filename is larger than the maxwidth
			// we should ignore the whole 
			Size fileSize = TextRenderer.MeasureText( Path.DirectorySeparatorChar + filename,
				font, new Size( maxWidth, 0 ) );

			// If the file name is wider than maxWidth, the width given here is negative.
			TextRenderer.MeasureText( dir, font,
				new Size( maxWidth - fileSize.Width, 0 ), textFormatFlags );

			// The second null character will only reveal if the first one exists.
			if( dir.Contains( '\0'.ToString() ) )
			{
				dir = dir.Substring( 0, dir.IndexOf( '\0' ) );
			}

			// Reattach filename
			fixedPath = Path.Combine( dir, filename );

			// Everything does not measure up:
			// eg: GPU_SiticoneNewSkins1080.cs
			// Yeah we know, we still can't run with such small space.
			// The result of CompactPath above were "GPU_SiticoneNe...cs - N"
			// That's for compacting the filename. But we re-append back,
			// but we found it exceeded the maxWidth required... Oh eww...
			// If this really happened, then we have to shut up and let
			// MeasureText handle it.
			if( TextRenderer.MeasureText( fixedPath, font,
				new Size( maxWidth, 0 ) ).Width > maxWidth )
			{
				// Fall back to a fresh copy with an ellipsis at the end, because the combined text
				// would not fit.
				fixedPath = String.Copy( path );

				TextRenderer.MeasureText( fixedPath, font,
					new Size( maxWidth, 0 ), textFormatFlags | TextFormatFlags.EndEllipsis );

				if( fixedPath.Contains( '\0'.ToString() ) )
				{
					return fixedPath.Substring( 0, fixedPath.IndexOf( '\0' ) );
				}

				// If no NUL was written, the text fitted and comes back unchanged.
				return fixedPath;
			}

			return fixedPath;
		}

		return fixedPath;
	}

	/// <summary>
	/// Retrieve the position of a string to be rendered into decorative text using
	/// System.Windows.Forms.TextRenderer or System.Drawing.Graphics. And its measuring functions.
	/// Based on TextMeasurement.cs from VS.NET C# Breadcrumb Sample.
	/// </summary>
	/// <param name="path">Path to be compacted.</param>
	/// <param name="maxWidth">Max width</param>
	/// <param name="font">Font for measuring</param>
	/// <param name="formatFlags">Format flags</param>
	/// <returns></returns>
	public static String CompactPath( Graphics graphics, String path, Int32 maxWidth, Font font,
		CompactPathFormatFlags formatFlags )
	{
		String fixedPath;
		String dir;

		if( string.IsNullOrEmpty( path ) ) return path;

		fixedPath = String.Copy( path );
		dir = Path.GetDirectoryName( fixedPath );

		// Add default flags: NoPrefix to ignore ampersand as prefix
		// and PathEllipsis to cut text from the center of the path.
		// Passing invalid filename with PathEllipsis may throw an exception.
		formatFlags = formatFlags | CompactPathFormatFlags.NoPrefix | CompactPathFormatFlags.PathEllipsis
			| CompactPathFormatFlags.ModifyString;

		TextFormatFlags textFormatFlags = ( TextFormatFlags ) formatFlags;

		// (MSDN) If the DrawTextOptions.Bottom value is specified, 
		// DT_SINGLELINE must also be specifed.
		if( ( textFormatFlags & TextFormatFlags.ExpandTabs ) ==
			TextFormatFlags.ExpandTabs ) textFormatFlags ^= TextFormatFlags.ExpandTabs;
		if( ( textFormatFlags & TextFormatFlags.HidePrefix ) ==
			TextFormatFlags.HidePrefix ) textFormatFlags ^= TextFormatFlags.HidePrefix;
		if( ( textFormatFlags & TextFormatFlags.PrefixOnly ) ==
			TextFormatFlags.PrefixOnly ) textFormatFlags ^= TextFormatFlags.PrefixOnly;
		if( ( textFormatFlags & TextFormatFlags.HorizontalCenter ) ==
			TextFormatFlags.HorizontalCenter ) textFormatFlags ^= TextFormatFlags.HorizontalCenter;
		if( ( textFormatFlags & TextFormatFlags.NoFullWidthCharacterBreak ) ==
			TextFormatFlags.NoFullWidthCharacterBreak ) textFormatFlags ^= TextFormatFlags.NoFullWidthCharacterBreak;
		if( ( textFormatFlags & TextFormatFlags.Bottom ) ==
			TextFormatFlags.Bottom ) textFormatFlags ^= TextFormatFlags.Bottom;
		if( ( textFormatFlags & TextFormatFlags.Right ) ==
			TextFormatFlags.Right ) textFormatFlags ^= TextFormatFlags.Right;
		if( ( textFormatFlags & TextFormatFlags.VerticalCenter ) ==
			TextFormatFlags.VerticalCenter ) textFormatFlags ^= TextFormatFlags.VerticalCenter;

		// This overload checks SingleLine after the flag cast, which gives the same bit as the
		// other overload.
		if( ( textFormatFlags & TextFormatFlags.SingleLine ) == 0 || String.IsNullOrEmpty( dir ) )
		{
			// Same steps as the overload without Graphics, but measured with the given device
			// context.
			TextRenderer.MeasureText( graphics, fixedPath, font, new Size( maxWidth, 0 ), textFormatFlags );

			if( fixedPath.Contains( '\0'.ToString() ) )
			{
				return fixedPath.Substring( 0, fixedPath.IndexOf( '\0' ) );
			}
		}

		else
		{
			String filename = Path.GetFileName( fixedPath );

			// If the size of the filename is larger than the maxidth
			// we should ignore the whole 
			Size filenameLen = TextRenderer.MeasureText( graphics, Path.DirectorySeparatorChar + filename,
				font, new Size( maxWidth, 0 ) );

			TextRenderer.MeasureText( graphics, dir, font,
				new Size( maxWidth - filenameLen.Width, 0 ), textFormatFlags );

			// The second null character will only reveal if the first one exists.
			if( dir.Contains( '\0'.ToString() ) )
			{
				dir = dir.Substring( 0, dir.IndexOf( '\0' ) );
			}

			// Reattach filename
			fixedPath = Path.Combine( dir, filename );

			// Everything do not measure up:
			// eg: GPU_SiticoneNewSkins1080.cs
			// Yeah we know, we can still can't survive with such small space.
			// The result of CompactPath above were "GPU_SiticoneNe...cs - N"
			// That's for compacting the filename. We re-append back,
			// Oh... We forgot it contains extended extension .cs  - N
			// Remove it if the filename didn't measure up... 
			if( TextRenderer.MeasureText( graphics, fixedPath, font,
				new Size( maxWidth, 0 ) ).Width > maxWidth )
			{
				// Start again from the caller's path, because the earlier pass changed fixedPath
				// in place.
				fixedPath = String.Copy( path );

				TextRenderer.MeasureText( graphics, fixedPath, font,
					new Size( maxWidth, 0 ), textFormatFlags | TextFormatFlags.EndEllipsis );

				if( fixedPath.Contains( '\0'.ToString() ) )
				{
					return fixedPath.Substring( 0, fixedPath.IndexOf( '\0' ) );
				}

				return fixedPath;
			}

			return fixedPath;
		}

		return fixedPath;
	}

	/// <summary>
	/// Compact path as a decorative text using System.Windows.Forms.TextRenderer or System.Drawing.Graphics
	/// and its measuring functions.
	/// Example of use: For semi file system label for control e.g. breadcrumb.
	/// Currently support for SingleLine only.
	/// Based on TextMeasurement.cs from VS.NET C# Breadcrumb Sample.
	/// </summary>
	/// <param name="path">Path to be compacted.</param>
	/// <param name="maxwidth">Max width</param>
	/// <param name="font">Font for measuring</param>
	public static String CompactPath( String path, Int32 maxwidth, Font font )
	{
		return CompactPath( path, maxwidth, font, CompactPathFormatFlags.SingleLine );
	}

	/// <summary>
	/// Compact path as a decorative text using System.Windows.Forms.TextRenderer or System.Drawing.Graphics
	/// and its measuring functions.
	/// Example of use: For semi file system label for control e.g. breadcrumb.
	/// Currently support for SingleLine only.
	/// Based on TextMeasurement.cs from VS.NET C# Breadcrumb Sample.
	/// </summary>
	/// <param name="path">Path to be compacted.</param>
	/// <param name="maxwidth">Max width</param>
	/// <param name="formatflags">Format flags</param>
	public static String CompactPath( String path, Int32 maxwidth, CompactPathFormatFlags formatflags )
	{
		// SystemFonts.MessageBoxFont is used for measuring when no font is given.
		return CompactPath( path, maxwidth, SystemFonts.MessageBoxFont, formatflags );
	}

	/// <summary>
	/// Compact path as a decorative text using System.Windows.Forms.TextRenderer or System.Drawing.Graphics
	/// and its measuring functions.
	/// Example of use: For semi file system label for control e.g. breadcrumb.
	/// Currently support for SingleLine only.
	/// Based on TextMeasurement.cs from VS.NET C# Breadcrumb Sample.
	/// </summary>
	/// <param name="path">Path to be compacted.</param>
	/// <param name="maxwidth">Max width</param>
	public static String CompactPath( String path, Int32 maxwidth )
	{
		return CompactPath( path, maxwidth, SystemFonts.MessageBoxFont, CompactPathFormatFlags.SingleLine );
	}

	/// <summary>
	/// Shortens path. Remove all directory that related to User Profile.
	/// </summary>
	/// <param name="path">Path to be shortened.</param>
	/// <returns>Shortened path (not guaranteed).</returns>
	public static String ShortPath( String path )
	{
		return ShortPath( path, 0 );
	}

	/// <summary>
	/// Shortens path. Remove all directory that related to User Profile.
	/// </summary>
	/// <param name="path">Path to be shortened.</param>
	/// <param name="maxWidth">Max width of the path.</param>
	/// <returns>Shortened path (not guaranteed).</returns>
	public static String ShortPath( String path, Int32 maxWidth )
	{
		// The prefix check is case-sensitive and does not check for a separator boundary, so
		// "C:\Users\Bobby" also matches the profile "C:\Users\Bob".
		String userProfile = Environment.GetFolderPath( Environment.SpecialFolder.UserProfile );

		if( path.StartsWith( userProfile ) )
		{
			// The + 1 removes the separator after the profile; a path equal to the profile becomes
			// empty.
			path = path.Remove( 0, Math.Min( userProfile.Length + 1, path.Length ) );
		}

		// 0 or less means the path is not compacted; only the profile prefix is removed.
		if( maxWidth > 0 )
		{
			return CompactPath( path, maxWidth );
		}

		return path;
	}
}
}
