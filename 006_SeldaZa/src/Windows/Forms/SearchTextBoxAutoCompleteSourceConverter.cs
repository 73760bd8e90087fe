using System;
using System.Collections;
using System.ComponentModel;

namespace SeldaZa.Windows.Forms
{
	/// <summary>
	/// Enum converter that hides the ListItems value from the standard values.
	/// </summary>
	public class SearchTextBoxAutoCompleteSourceConverter : EnumConverter
	{
		/// <summary>
		/// Creates a new instance of this class.
		/// </summary>
		/// <param name="type">The type we're converting</param>
		public SearchTextBoxAutoCompleteSourceConverter(Type type) : base(type)
		{
		}

		/// <summary>
		/// Gets the standard values for this converter.
		/// </summary>
		/// <param name="context">Additional context for the method to use</param>
		/// <returns>All enum values except ListItems that we can convert</returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			// First get the values from the base
			StandardValuesCollection baseCollection = base.GetStandardValues(context);

			// Now create an ArrayList since we can't
			// modify the other array.
			ArrayList list = new ArrayList();

			// Create a new list and ignore anything
			// we are supposed to ignore.
			int count = baseCollection.Count;
			// The base collection is read by index because StandardValuesCollection has no remove
			// operation; order of the remaining values is kept.
			for (int i = 0; i < count; i++)
			{
				// Matching is by the value's name, so this hides any enum member named ListItems
				// whatever its numeric value; if no member has that name, every value passes
				// through.
				if (!baseCollection[i].ToString().Equals("ListItems"))
				{
					list.Add(baseCollection[i]);
				}
			}

			// Finally, return our collection of values.
			return new StandardValuesCollection(list);
		}
	}
}
