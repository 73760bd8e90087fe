using System;
using System.Collections.Generic;

using System.Linq;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Drawing;

namespace SeldaZa.IO
{

    public static class PathHelper
    {

        /// <summary>
        /// Combines an array of paths to absolute string.
        /// The first argument of array will never be altered.
        /// Only the other arguments will cause to remove the directory
        /// separator (backslash: "\") at the start 
        /// of the path before attempting to combine.
        /// </summary>
        /// <param name="paths">An array of paths.</param>
        public static string Combine( params string[] paths )
        {
            // paths must hold at least one element, or this throws IndexOutOfRangeException.
            string tocombine = paths[ 0 ];
            for( Int32 i = 1; i < paths.Length; i++ )
            {
                // Only later parts lose leading separators; a rooted later part would otherwise
                // make Path.Combine drop everything before it, so Combine("C:\a", "\b") gives
                // "C:\a\b".
                tocombine = Path.Combine( tocombine, ( !paths[ i ].StartsWith( Path.DirectorySeparatorChar.ToString() ) ? paths[ i ] : paths[ i ].TrimStart( Path.DirectorySeparatorChar ) ) );
            }
            return tocombine;
        }

        /// <summary>
        /// Combines an array of path to absolute string.
        /// </summary>
        /// <param name="paths">An array of paths.</param>
        /// <param name="keepabsolute">
        /// Set to false to remove the first occurrences of backslash character (\) at the start
        /// of the path for any of: path2 to pathX arguments.
        /// Backslash at path1 will never be removed.
        /// This is to ensure path1 combines with path2 to pathX 
        /// to produce absolute path.
        /// </param>
        public static string Combine( string[] paths, bool keepabsolute )
        {
            // With keepabsolute true, a rooted later part replaces what was combined so far, as
            // Path.Combine does.
            string tocombine = paths[ 0 ];
            for( Int32 i = 1; i < paths.Length; i++ )
            {
                if( keepabsolute ||
                    !paths[ i ].StartsWith( Path.DirectorySeparatorChar.ToString() ) )
                {
                    tocombine = Path.Combine( tocombine, paths[ i ] );
                }
                else
                {
                    tocombine = Path.Combine( tocombine, paths[ i ].TrimStart( Path.DirectorySeparatorChar ) );
                }
            }
            return tocombine;
        }

        /// <summary>
        /// Combines an array of path to absolute string.
        /// </summary>
        /// <param name="paths">An array of paths.</param>
        /// <param name="keepabsolute">
        /// Set to false to remove the first occurrences of backslash character (\) at the start
        /// of the path for any of: path2 to pathX arguments.
        /// Backslash at path1 will never be removed.
        /// This is to ensure path1 combines with path2 to pathX 
        /// to produce absolute path.
        /// </param>
        public static string Combine( string[] paths, bool keepabsolute, bool nullpath1 )
        {
            // nullpath1 is not read here; this behaves like the overload without it.
            string tocombine = paths[ 0 ];
            for( Int32 i = 1; i < paths.Length; i++ )
            {
                if( keepabsolute ||
                    !paths[ i ].StartsWith( Path.DirectorySeparatorChar.ToString() ) )
                {
                    tocombine = Path.Combine( tocombine, paths[ i ] );
                }
                else
                {
                    tocombine = Path.Combine( tocombine, paths[ i ].TrimStart( Path.DirectorySeparatorChar ) );
                }
            }
            return tocombine;
        }

        /// <summary>
        /// Combines tree path to absolute path.
        /// </summary>
        /// <param name="path1">The first combing path.</param>
        /// <param name="path2">The second combing path.</param>
        /// <param name="path3">The third combing path.</param>
        /// <param name="keepabsolute">
        /// False to remove the occurrence of backslash character (\) at the start
        /// of the path at either path2 or path3.
        /// <example>
        /// <code>
        /// PathHelper.Combine( "C:\path1", "\\path2", "path3", false ) == 
        /// "C:\path1\path2\path3" and not "path3"
        /// </code>
        /// </example>
        /// </param>
        public static string Combine( string path1, string path2, string path3,
            bool keepabsolute )
        {
            //
            // path1 should never be null
            //
            if( !keepabsolute )
            {
                // TrimStart removes every leading separator, not only the first one.
                if( path2.StartsWith( Path.DirectorySeparatorChar.ToString() ) ) { path2 = path2.TrimStart( Path.DirectorySeparatorChar ); }
                if( path3.StartsWith( Path.DirectorySeparatorChar.ToString() ) ) { path3 = path3.TrimStart( Path.DirectorySeparatorChar ); }
            }

            // A null path2 or path3 throws on StartsWith only when keepabsolute is false; with
            // true, Path.Combine receives the null.
            return Path.Combine( Path.Combine( path1, path2 ), path3 );
        }

        /// <summary>
        /// Combines tree path to absolute path.
        /// </summary>
        /// <param name="nullpath1">Return empty string instead of exception if path1 (first
        /// argument) turned out to be empty or null.</param>
        /// <seealso cref="PathHelper.Combine( string,string,string,bool )"/>
        public static string Combine( string path1, string path2, string path3, bool keepabsolute, bool nullpath1 )
        {
            // An empty or null path1 returns an empty string whatever nullpath1 holds.
            if( string.IsNullOrEmpty( path1 ) ) { return string.Empty; }
            if( !keepabsolute )
            {
                if( path2.StartsWith( Path.DirectorySeparatorChar.ToString() ) ) { path2 = path2.TrimStart( Path.DirectorySeparatorChar ); }
                if( path3.StartsWith( Path.DirectorySeparatorChar.ToString() ) ) { path3 = path3.TrimStart( Path.DirectorySeparatorChar ); }
            }

            return Path.Combine( Path.Combine( path1, path2 ), path3 );
        }

        /// <summary>
        /// Combines path1 and path2 into absolute path.
        /// </summary>
        /// <param name="path1">The first combining path</param>
        /// <param name="path2">The second combining path</param>
        /// <param name="keepabsolute">
        /// False to remove the occurrence of backslash character (\) at the start
        /// of path2 if it starts with backslash (\).
        /// <example>
        /// <code>
        /// PathHelper.Combine( "C:\path1", "\\path2", false ) == "C:\path1\path2"
        /// and not "path2"
        /// </code>
        /// </example>
        /// </param>
        public static string Combine( string path1, string path2, bool keepabsolute )
        {
            if( !keepabsolute )
            {
                if( path2.StartsWith( Path.DirectorySeparatorChar.ToString() ) ) { path2 = path2.TrimStart( Path.DirectorySeparatorChar ); }
            }

            return Path.Combine( path1, path2 );
        }

        /// <summary>
        /// Combines path1 and path2 into absolute path.
        /// </summary>
        /// <param name="nullpath1">Return empty string instead of exception if path1
        /// (first argument) is empty or null.</param>
        /// <seealso cref="PathHelper.Combine( string,string,bool )"/>
        public static string Combine( string path1, string path2, bool keepabsolute, bool nullpath1 )
        {
            // Returns before path2 is looked at, so path2 may be null when path1 is empty.
            if( string.IsNullOrEmpty( path1 ) ) { return string.Empty; }
            if( !keepabsolute )
            {
                if( path2.StartsWith( Path.DirectorySeparatorChar.ToString() ) ) { path2 = path2.TrimStart( Path.DirectorySeparatorChar ); }
            }

            return Path.Combine( path1, path2 );
        }

        /// <summary>
        /// Replace all illegal character for filename with underscore (_).
        /// </summary>
        /// <param name="filename">Filename for replacing illegal character with underscore (_).</param>
        /// <returns>A valid filename with all illegal characters replaced with underscore (_).</returns>
        public static string FixInvalidFileName( string filename )
        {
            return FixInvalidFileName( filename, "_" );
        }

        /// <summary>
        /// Replace all illegal character for filename with the specified replacement.
        /// </summary>
        /// <param name="replacement">String to replace the illegal character (not limited to).</param>
        /// <returns> A valid filename with all illegal characters replaced by the specified replacement.</returns>
        public static string FixInvalidFileName( string filename, string replacement )
        {
            string dirname = string.Empty;
            string tmpfilename;

            // Remove directory name from filename and store the result on 'dirname'
            if( filename.Contains( Path.DirectorySeparatorChar ) ||
                filename.Contains( Path.AltDirectorySeparatorChar ) )
            {
                // Splits off the directory so its separators and the drive colon are not replaced.
                // A path such as "C:\" gives a null dirname here, and the next line then throws.
                dirname = Path.GetDirectoryName( filename );
                // Remove leading backslash:
                tmpfilename = Path.GetFileName( filename );
            }
            else
            {
                tmpfilename = filename;
            }

            // Tab, CR and LF are replaced too, and so are separators left in the name part. Other
            // characters that Windows forbids in file names are not replaced.
            return Path.Combine( dirname,
                Regex.Replace( tmpfilename, @"[\\/:*?""<>|\t\r\n]"
                , replacement ) );
        }

        /// <summary>
        /// Moves path to the drive or root of newroot and keeps the rest. If path already starts
        /// with that root (ignoring case), or either has no root, path comes back unchanged.
        /// </summary>
        public static string ChangePathRoot( string path, string newroot )
        {
            if( string.IsNullOrEmpty( newroot ) || string.IsNullOrEmpty( path ) ) { return path; }
            string samplePathRoot, diffPathRoot;
            samplePathRoot = Path.GetPathRoot( newroot );

            if( string.IsNullOrEmpty( samplePathRoot ) ) { return path; }
            diffPathRoot = Path.GetPathRoot( path );

            if( string.IsNullOrEmpty( diffPathRoot ) ) { return path; }
            // TrimEnd lets "C:" match both "C:\x" and "C:x".
            if( path.StartsWith( samplePathRoot.TrimEnd( Path.DirectorySeparatorChar ), StringComparison.OrdinalIgnoreCase ) ) { return path; }

            if( !samplePathRoot.EndsWith( Path.DirectorySeparatorChar.ToString() ) ) { samplePathRoot += Path.DirectorySeparatorChar; }

            // Example: path "D:\a\b" with newroot "C:\z" gives "C:\a\b".
            return Path.Combine( samplePathRoot, path.Substring( diffPathRoot.Length ) );
        }

        private static class NativeMethods
        {
            [DllImport( "shlwapi.dll", CharSet = CharSet.Unicode, ExactSpelling = true, BestFitMapping = false, ThrowOnUnmappableChar = true )]
            public static extern Int32 SHLoadIndirectString( String pszSource, StringBuilder pszOutBuf, Int32 cchOutBuf, IntPtr ppvReserved );
        }

        /// <summary>
        /// Strings starting with "@" are resource references that the Shell resolves. If the call
        /// fails, the text comes back unchanged.
        /// </summary>
        public static String LoadIndirectString( String path )
        {
            if( path.StartsWith( "@" ) )
            {
                // Longer results are cut to fit the 1024-character buffer.
                StringBuilder sb = new StringBuilder( 1024 );
                Int32 result = NativeMethods.SHLoadIndirectString( path, sb, sb.Capacity, IntPtr.Zero );
                if( result == 0 ) { return sb.ToString(); }
            }

            return path;
        }

        /// <summary>
        /// Get 'Collision Path' string for adding to a filename.
        /// </summary>
        /// <param name="filename">Filename to be converted.</param>
        /// <returns>'Collision Path' string.</returns>
        public static String CollisionPathFormat( String filename )
        {
            // Index 0 drops the "(n)" part, which gives the first-copy name without a number.
            return CollisionPathFormat( GetPathCollisionString( out Boolean isPrefix ), isPrefix, filename, 0, false );
        }

        /// <summary>
        /// Get 'Collision Path' string for adding to a filename.
        /// </summary>
        /// <param name="filename">Filename to be converted.</param>
        /// <param name="index">Index for collision index format ({n}).</param>
        /// <returns>'Collision Path' string.</returns>
        public static String CollisionPathFormat( String filename, Object index )
        {
            return CollisionPathFormat( GetPathCollisionString( out Boolean isPrefix ), isPrefix, filename, index, false );
        }

        /// <summary>
        /// Gets 'Collision Path' string for adding to a filename.
        /// </summary>
        /// <param name="filename">Filename to be converted.</param>
        /// <param name="noExtension">True for ignoring extension processing.</param>
        /// <returns>'Collision Path' string.</returns>
        public static String CollisionPathFormat( String filename, Boolean noExtension )
        {
            return CollisionPathFormat( GetPathCollisionString( out Boolean isPrefix ), isPrefix, filename, 0, noExtension );
        }

        /// <summary>
        /// Gets 'Collision Path' string for adding to a filename.
        /// </summary>
        /// <param name="filename">Filename to be converted.</param>
        /// <param name="index">Index for collision index format ({n}).</param>
        /// <param name="noExtension">True for ignoring extension processing.</param>
        /// <returns>'Collision Path' string.</returns>
        public static String CollisionPathFormat( String filename, Object index, Boolean noExtension )
        {
            return CollisionPathFormat( GetPathCollisionString( out Boolean isPrefix ), isPrefix, filename, index, noExtension );
        }

        /// <summary>
        /// Same as the overload with an index, using index 0.
        /// </summary>
        private static String CollisionPathFormat( String collisionString, Boolean isPrefix, String filename, Boolean noExtension )
        {
            return CollisionPathFormat( collisionString, isPrefix, filename, 0, noExtension );
        }

        /// <summary>
        /// Gets 'Collision Path' string with the specified format.
        /// </summary>
        /// <param name="collisinString"></param>
        /// <param name="isPrefix"></param>
        /// <param name="filename">Filename to be converted.</param>
        /// <param name="index">
        /// Index for collision index format ({0}). Set to 0 to remove.
        /// </param>
        /// <returns>'Collision Path' string with the specified format.</returns>
        private static String CollisionPathFormat( String collisionString, Boolean isPrefix, String filename, Object index, Boolean noExtension )
        {
            // The template uses %s for the name and %n for the index. The directory is split off
            // here and added back at the end.
            StringBuilder collisionPath = new StringBuilder( collisionString );
            String directory = Path.GetDirectoryName( filename );

            // Only an Int32 at or below 0 removes the bracket; other objects, such as "*" for a
            // wildcard, go into %n through ToString.
            if( index is Int32 && (Int32)index <= 0 )
            {
                // Searching for the area assumptly {0}. The first \p{Ps} is ( while the last \p{Pe} is )
                Int32 start = 0, end = 0;
                for( Int32 i = 0; i < collisionPath.Length; i++ )
                {
                    if( Char.GetUnicodeCategory( collisionPath[ i ] ) == UnicodeCategory.OpenPunctuation )
                    {
                        start = i;
                        end = i + 1;
                        // The template must have a closing bracket after the opening one, or this
                        // walks past the end and throws.
                        while( Char.GetUnicodeCategory( collisionPath[ end ] ) != UnicodeCategory.ClosePunctuation ) { ++end; }
                        // eg: 'MyDocument (2)', safe, 'MyDocument(2)', unsafe
                        if( start - 1 >= 0 && Char.GetUnicodeCategory( collisionPath[ start - 1 ] ) == UnicodeCategory.SpaceSeparator ) { --start; }
                        break;
                    }
                }

                // end is still 0 when there is no bracket, so nothing is removed.
                if( end > 0 && end - start + 1 > 0 ) { collisionPath.Remove( start, end - start + 1 ); }
            }

            collisionPath.Replace( "%n", index.ToString() )
                .Replace( "%s", ( noExtension ? Path.GetFileName( filename ) : Path.GetFileNameWithoutExtension( filename ) ) );
            // With noExtension the whole filename was put in %s, so no extension is added again.
            if( !noExtension ) { collisionPath.Append( Path.GetExtension( filename ) ); }

            // An unrooted bare name gives an empty directory, but a root path gives null, and
            // .Length then throws.
            if( directory.Length > 0 )
            {
                return Path.Combine( directory, collisionPath.ToString() );
            }

            return collisionPath.ToString();
        }

        /// <summary>
        /// Builds a pattern that splits a name into the base (group filename) and the copy marker.
        /// The copy marker is an optional bracketed index in group index, taken from the current
        /// collision template.
        /// </summary>
        private static String CollisionPathRegexPattern()
        {
            Boolean isPrefix;
            StringBuilder pattern;

            String collisionString = GetPathCollisionString( out isPrefix ).Replace( "%s", string.Empty )
                .Replace( "%n", string.Empty );

            // {0} prefix text, {1}/{2} brackets, {3} the marker with no bracket, {4} text after
            // the bracket. Brackets are inserted with a backslash before them, but prefix text is
            // inserted without escaping.
            if( isPrefix ) { pattern = new StringBuilder( @"^(?<subfix>(?<pre>{0})(?<bracket1>\{1})(?<index>\d+)(?<bracket2>\{2}){4}|(?<pre>{3}))(?<filename>.+)$" ); }
            else { pattern = new StringBuilder( @"^(?<filename>.+)(?<subfix>(?<pre>{0})(?<bracket1>\{1})(?<index>\d+)(?<bracket2>\{2}){4}|(?<pre>{3}))$" ); }

            CharacterRange pre = new CharacterRange();
            CharacterRange bracket = new CharacterRange();
            CharacterRange bracket2 = new CharacterRange();

            Int32 start = 0, end = 0;
            for( Int32 i = 0; i < collisionString.Length; i++ )
            {
                if( Char.GetUnicodeCategory( collisionString[ i ] ) == UnicodeCategory.OpenPunctuation )
                {
                    start = i;
                    end = i + 1;
                    while( Char.GetUnicodeCategory( collisionString[ end ] ) != UnicodeCategory.ClosePunctuation ) { ++end; }
                    break;
                }
            }

            pre.First = 0;
            pre.Length = start;

            bracket.First = start;
            // The closing bracket is included, so Length is end - start + 1.
            bracket.Length = end - start + 1;

            bracket2.First = end + 1;
            bracket2.Length = collisionString.Length - ( end + 1 );

            if( pre.Length > 0 )
            {
                String pre2 = collisionString.Remove( bracket.First, bracket.Length );
                // filename - Copy => []. *
                // Index 0 to ''
                // Not Safe!!
                if( isPrefix )
                {
                    // Drops the space before the bracket in the marker without a number. The check
                    // uses "> 0", not ">= 0", so a space at position 0 stays.
                    if( bracket.Length > 0 && bracket.First - 1 > 0 && Char.GetUnicodeCategory( pre2[ bracket.First - 1 ] ) == UnicodeCategory.SpaceSeparator ) { pre2 = pre2.Remove( bracket.First - 1, 1 ); }
                }

                else { pre2 = pre2.TrimEnd(); }

                pattern.Replace( "{0}", collisionString.Substring( pre.First, pre.Length ) )
                    .Replace( "{3}", pre2 );
            }

            if( bracket.Length > 0 )
            {
                // Only the first and last bracket characters are kept; the text inside was %n and
                // was blanked above.
                pattern.Replace( "{1}", collisionString.Substring( bracket.First, 1 ) )
                    .Replace( "{2}", collisionString.Substring( bracket.First + bracket.Length - 1, 1 ) );
            }

            if( bracket2.Length > 0 ) { pattern.Replace( "{4}", String.Format( "(?<sub>{0})", collisionString.Substring( bracket2.First, bracket2.Length ) ) ); }
            else { pattern.Replace( "{4}", String.Empty ); }
            return pattern.ToString();
        }

        /// <summary>
        /// Returns the template used for copy names. The first Windows branch uses the Shell's
        /// localized resource string. isPrefix is true on major version 5 and lower, where "Copy
        /// of" comes before the name.
        /// </summary>
        private static String GetPathCollisionString( out Boolean isPrefix )
        {
            String windows_collisionString;

            if( ( Environment.OSVersion.Platform == PlatformID.Win32NT || Environment.OSVersion.Platform == PlatformID.Win32Windows ) )
            {
                windows_collisionString = LoadIndirectString( "@shell32.dll,-4178" );
                isPrefix = ( Environment.OSVersion.Version.Major <= 5 );
                if( isPrefix )
                {
                    windows_collisionString += " %s";
                }
            }
            else
            {
                isPrefix = false;
                // Fixed English template used outside Windows.
                return "%s - Copy (%n)";
            }

            // The resource holds "()" with nothing inside, so the index placeholder is put in
            // here.
            return windows_collisionString.Replace( "()", "(%n)" );
        }

        /// <summary>
        /// Get non-existing directory path by appending localized string for (%n = 2).
        /// <example>
        /// C:/Users/Username/abc -> C:/Users/Username/abc - Copy
        /// C:/Users/Username/abc - Copy -> C:/Users/Username/abc - Copy(2)
        /// </example>
        /// </summary>
        /// <param name="path">Directory to be checked.</param>
        /// <returns>Non-existing directory.</returns>
        public static String GetDirectoryOnCollision( String path )
        {
            // Using bool isPrefix returned from GetPathCollisionString( filename, isPrefix )
            // Regex Should using string filename instead of directory to change
            try
            {
                // Gives back a directory name that does not exist yet, made by adding the copy
                // marker. A path that does not exist, or any exception, returns path unchanged.
                if( Directory.Exists( path ) )
                {
                    String parentDir = Path.GetDirectoryName( path );
                    // The extension is split off and added again later, so a dot in a folder name
                    // stays outside the marker.
                    String filename = Path.GetFileNameWithoutExtension( path );
                    String ext = Path.GetExtension( path );
                    Boolean b1 = false;

                    Boolean isPrefix;
                    String collisionString = GetPathCollisionString( out isPrefix );

                    // Sometimes it will generate invalid format, thus collision detection failed
                    Regex p = new Regex( CollisionPathRegexPattern(), RegexOptions.Singleline );
                    Match m = p.Match( filename );

                    // The name has no marker yet, so the unnumbered copy name is tried first, then
                    // number 2.
                    if( !m.Success )
                    {
                        // If the second filename does not exists
                        if( !Directory.Exists( Path.Combine( parentDir, CollisionPathFormat( collisionString, isPrefix, filename, true ) + ext ) ) )
                        {
                            filename = CollisionPathFormat( collisionString, isPrefix, filename, true );
                            // b1 means a free unnumbered name was found, so the number search is
                            // skipped.
                            b1 = true;
                        }
                        // if yes
                        else
                        {
                            filename = CollisionPathFormat( collisionString, isPrefix, filename, 2, true );
                        }
                    }
                    else
                    {
                        // The name already has a marker without an index, so move to index 2.
                        if( !m.Groups[ "index" ].Success )
                        {
                            filename = CollisionPathFormat( collisionString, isPrefix, m.Groups[ "filename" ].Value, 2, true );
                        }
                    }

                    // It was 'filename - Copy' and it did not exist
                    if( !b1 )
                    {
                        m = p.Match( filename );
                        if( m.Success )
                        {
                            // Name - Copy (2)
                            // 2 is not exist, use this!
                            List<String> dirs = new List<String>();
                            // Lists siblings that match the template with "*" as the index, so all
                            // numbered copies are found.
                            dirs.AddRange( Directory.GetDirectories( parentDir, CollisionPathFormat( collisionString, isPrefix, m.Groups[ "filename" ].Value, "*", true ) + ext ) );
                            dirs.Sort();

                            List<Int32> collisionFileNumbers = new List<Int32>();
                            foreach( String x in dirs )
                            {
                                String fpath = Path.GetFileNameWithoutExtension( x );
                                Match y = p.Match( fpath );
                                if( y.Success && y.Groups[ "index" ].Success )
                                {
                                    Int32 z;
                                    if( Int32.TryParse( y.Groups[ "index" ].Value, NumberStyles.Integer, null, out z ) )
                                    {
                                        collisionFileNumbers.Add( Int32.Parse( y.Groups[ "index" ].Value ) );
                                    }
                                }
                            }
                            collisionFileNumbers.Sort();

                            // Takes the lowest free number from 2 upward. Example: 2, 3 and 5
                            // exist, so 4 is used.
                            Int32 index = 2;
                            foreach( Int32 n in collisionFileNumbers )
                            {
                                if( n != index ) { break; }
                                ++index;
                            }

                            // filename without extension
                            // Not safe! parentDir\ does not exist!
                            return Path.Combine( parentDir, CollisionPathFormat( collisionString, isPrefix, m.Groups[ "filename" ].Value, index, true ) + ext );
                        }
                    }

                    return Path.Combine( parentDir, filename + ext );

                }
                else
                {
                    return path;
                }
            }
            catch { return path; }
        }

        /// <summary>
        /// Always throws; callers must not use this yet.
        /// </summary>
        public static String GetFilenameOnCollision( String path )
        {
            throw new Exception( "[Warning] CollisionPathRegexPattern() is broken and must be fixed!" );
        }
    }
}
