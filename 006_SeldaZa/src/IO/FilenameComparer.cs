using System;
using System.Collections.Generic;
using System.Globalization;

namespace SeldaZa.IO
{
	/// <summary>
	/// Comparer to sort strings like Windows Explorer does.
	/// Set the comparer to sort your ArrayList/Array
	/// <example>
	/// <code>
	/// String[] sa = new String[] { "A 1", "A 11", "A 2", "A 21", "a0","a10", "b1"};
	/// Array.Sort(sa, new FilenameComparer());
	/// </code>
	/// </example>
	/// </summary>
	public class FilenameComparer : System.Collections.Generic.IComparer<string>
	{
		/// <summary>
		///a comparer class instance used for default comparing. If you use STL/Generics, pass this to your sort/binarysearch
		/// </summary>
		static public FilenameComparer Comparer
		{
			// Lazily creates one shared instance without locking; the comparer keeps no state, so
			// a duplicate made by a race does no harm.
			get
			{
				if( comparer == null )
				{
					comparer = new FilenameComparer();
				}
				return comparer;
			}
		}

		private static FilenameComparer comparer;

		#region IComparer Members
		/// <summary>
		///  'Sort' method used internally by Array.Sort and ArrayList/Arrays/BinarySearch
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		/// <returns>A negative value if x &lt; y; 0 if x == y; a positive value if x > y </returns>
		public int Compare( string x, string y )
		{
			// posX and posY advance together except inside whitespace runs and number runs, where
			// each side skips its own length.
			int lenX, lenY, returnVal, posX, posY;
			int signX = 1, startX = 0, startY = 0;
			int signY = 1;

			// Two nulls are equal; a null sorts before any non-null string.
			if( String.Equals( x, y ) ) return 0;
			if( x == null ) return -1;
			if( y == null ) return 1;

			lenX = x.Length;
			lenY = y.Length;
			returnVal = 0;

			// An empty x goes straight to the case-insensitive String.Compare, which puts it
			// before any non-empty y.
			if( lenX > 0 )
			{
				for( posX = 0, posY = 0; posX < lenX && posY < lenY; posX++, posY++ )
				{
					// A whitespace run on both sides counts as one space whatever its length, so
					// "A  1" and "A 1" compare equal. The counters stop on the last whitespace
					// character because the loop increment moves past it.
					if( char.IsWhiteSpace( x[posX] ) && char.IsWhiteSpace( y[posY] ) )
					{
						posX++;
						posY++;
						while( posX < lenX && char.IsWhiteSpace( x[posX] ) ) ++posX;
						while( posY < lenY && char.IsWhiteSpace( y[posY] ) ) ++posY;
						--posX;
						--posY;
						continue;
					}

					// positionally determine if a string is a number
					if( char.IsNumber( x[posX] ) )
					{
						if( char.IsNumber( y[posY] ) )
						{
							// If we got this far. Both are digit; compare them as digits
							int tmpX = posX, tmpY = posY;
							while( tmpX < lenX && char.IsNumber( x[tmpX] ) ) ++tmpX;
							while( tmpY < lenY && char.IsNumber( y[tmpY] ) ) ++tmpY;
							// Digit runs are compared character by character on numeric value after
							// leading zeros, so runs of any length and non-ASCII numerals work.
							// Numbers are compared by value, so "A 2" comes before "A 11", and
							// "01" equals "1".
							returnVal = CompareDigitRuns( x, posX, tmpX, y, posY, tmpY );
							if( returnVal != 0 )
							{
								break;
							}
							// Move back one character so the loop increment lands just after the
							// digit run.
							posX = tmpX - 1;
							posY = tmpY - 1;
						}
						else
						{
							// A digit against a non-digit compares by lower-cased character code,
							// so digits usually sort before letters.
							returnVal = CultureInfo.InvariantCulture.TextInfo.ToLower( x[posX] ).CompareTo( CultureInfo.InvariantCulture.TextInfo.ToLower( y[posY] ) );
							break;
						}
					}
					else
					{
						returnVal = CultureInfo.InvariantCulture.TextInfo.ToLower( x[posX] ).CompareTo( CultureInfo.InvariantCulture.TextInfo.ToLower( y[posY] ) );
						if( returnVal != 0 )
						{
							break;
						}
					}
				}
				if( returnVal == 0 )
				{
					// If every compared part matched, the string with characters left over sorts
					// later, so "a1" comes before "a1b".
					returnVal = ( posX < lenX ? 1 : 0 ) - ( posY < lenY ? 1 : 0 );
				}
				return returnVal;
			}
			else
			{
				return String.Compare( x, y, true );
			}
		}

		private static int CompareDigitRuns( string x, int startX, int endX, string y, int startY, int endY )
		{
			while( startX < endX - 1 && char.GetNumericValue( x[startX] ) == 0 ) ++startX;
			while( startY < endY - 1 && char.GetNumericValue( y[startY] ) == 0 ) ++startY;
			int lenDiff = ( endX - startX ) - ( endY - startY );
			if( lenDiff != 0 ) return lenDiff;
			for( ; startX < endX; ++startX, ++startY )
			{
				int c = char.GetNumericValue( x[startX] ).CompareTo( char.GetNumericValue( y[startY] ) );
				if( c != 0 ) return c;
			}
			return 0;
		}

		#endregion
	}
}
