using System.Collections.Generic;

namespace System.Xml.Linq
{
    /// <summary>
    /// Null-tolerant accessors: a null element yields null, an empty sequence or the default value
    /// instead of throwing.
    /// </summary>
    public static class XElementExtensions
    {
        /// <summary>
        /// Gets the <see cref="XElement"/> that match the specified XName.
        /// </summary>
        /// <param name="element">The element which <see cref="XElement"/>s are to be gotten.</param>
        /// <param name="name">The XName to match.</param>
        /// <param name="createIfNotExists">Indicates if a new <see cref="XElement"/> should be created unless it already exists.</param>
        /// <returns>A <see cref="XElement"/> with the matching name or <see langword="null"/> if not found and not created.</returns>
        public static XElement GetElement(this XElement element, XName name, bool createIfNotExists = false)
        {
            if (element == null)
            {
                return null;
            }

            XElement result = element.Element(name);

            // The new child is added only when asked, and is returned so callers can fill it
            // straight away.
            if (result == null && createIfNotExists)
            {
                element.Add(result = new XElement(name));
            }

            return result;
        }

        /// <summary>
        /// Returns a filtered collection of the child elements of this element, in document order. Only elements that have a matching <see cref="XName"/> are included in the collection.
        /// </summary>
        /// <param name="element">The element which elements are to be retrieved.</param>
        /// <param name="name">The <see cref="XName"/> to match</param>
        /// <returns>An <see cref="Collections.Generic.IEnumerable&lt;XElement&gt;"/> of <see cref="XElement"/> with the matching <see cref="XName"/> or an empty collecton if none were found.</returns>
        public static IEnumerable<XElement> GetElements(this XElement element, XName name)
        {
            if (element == null)
            {
                // An empty array stands in for a missing element, so callers can enumerate without
                // a null check.
                return new XElement[0];
            }

            return element.Elements(name);
        }

        /// <summary>
        /// Returns the value of the the specified child element.
        /// </summary>
        /// <param name="element">The element which child element value is to be retrieved.</param>
        /// <param name="name">The name of the child element for which the value to be retrieved.</param>
        /// <returns>A <see cref="String"/> containing the value of the child element or <see langword="null"/> if no child element matching can be found.</returns>
        public static string GetElementValue(this XElement element, XName name)
        {
            // A missing child gives null and nothing is created.
            return element.GetElementValue(name, null, false);
        }

        /// <summary>
        /// Returns the value of the the specified child element.
        /// </summary>
        /// <param name="element">The element which child element value is to be retrieved.</param>
        /// <param name="name">The name of the child element for which the value to be retrieved.</param>
        /// <param name="defaultValue">The value to be returned if <paramref name="name"/> cannot be found.</param>
        /// <param name="createIfNotExists">Indicates if if a new <see cref="XElement"/> should be created unless it already exists.</param>
        /// <returns>A <see cref="String"/> containing the value of the child element or <paramref name="defaultValue"/> if no child element matching can be found.</returns>
        public static string GetElementValue(this XElement element, XName name, string defaultValue, bool createIfNotExists = false)
        {
            if (element == null)
            {
                return defaultValue;
            }

            XElement child = element.Element(name);

            if (child == null)
            {
                // The created child holds defaultValue as its text, or stays empty when
                // defaultValue is null, so a later call returns "" rather than null.
                if (createIfNotExists)
                {
                    if (defaultValue == null)
                    {
                        element.Add(new XElement(name));
                    }

                    else
                    {
                        element.Add(new XElement(name, defaultValue));
                    }
                }

                return defaultValue;
            }

            // An existing but empty child returns "", not defaultValue.
            return child.Value;
        }

        /// <summary>
        /// Returns the <see cref="Linq.XAttribute"/> of the specified element.
        /// </summary>
        /// <param name="element">The element which attribute is to be retrieved.</param>
        /// <param name="name">The name of attribute to retrieve.</param>
        /// <returns>A <see cref="String"/> containing the value of the specified <see cref="Linq.XAttribute"/> or an empty string if no matching attribute can be found.</returns>
        public static string GetAttributeValue(this XElement element, XName name)
        {
            // A missing attribute gives an empty string, not null.
            return element.GetAttributeValue(name, String.Empty, false);
        }

        /// <summary>
        /// Returns the <see cref="Linq.XAttribute"/> of the specified element.
        /// </summary>
        /// <param name="element">The element which attribute is to be retrieved.</param>
        /// <param name="name">The name of attribute to retrieve.</param>
        /// <param name="defaultValue">The value to be returned if the specified attribute cannot be found.</param>
        /// <returns>A <see cref="String"/> containing the value of the specified <see cref="Linq.XAttribute"/> or <paramref name="defaultValue"/> if no matching attribute can be found.</returns>
        public static string GetAttributeValue(this XElement element, XName name, string defaultValue)
        {
            // The call is passed on with false for creation.
            return element.GetAttributeValue(name, defaultValue, false);
        }

        /// <summary>
        /// Returns the <see cref="Linq.XAttribute"/> of the specified element.
        /// </summary>
        /// <param name="element">The element which attribute is to be retrieved.</param>
        /// <param name="name">The name of attribute to retrieve.</param>
        /// <param name="defaultValue">The value to be returned if the specified attribute cannot be found.</param>
        /// <param name="createIfNotExists">Indicates if if a new <see cref="XAttribute"/> should be created unless it already exists.</param>
        /// <returns>A <see cref="String"/> containing the value of the specified <see cref="Linq.XAttribute"/> or <paramref name="defaultValue"/> if no matching attribute can be found.</returns>
        public static string GetAttributeValue(this XElement element, XName name, string defaultValue, bool createIfNotExists = false)
        {
            if (element == null)
            {
                return defaultValue;
            }

            XAttribute attribute = element.Attribute(name);

            if (attribute == null)
            {
                // No attribute is created for a null default, because XAttribute does not accept a
                // null value.
                if (createIfNotExists && defaultValue != null)
                {
                    element.Add(new XAttribute(name, defaultValue));
                }

                return defaultValue;
            }

            return attribute.Value;
        }
    }
}
