using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Sims4.GameData.Component;

namespace Sims4.GameData.Resources
{
    /// <summary>
    /// Writes the tuning instance of a SimData resource as XML. The root element is the first
    /// named table's first row; each column is a child element named after the column. A plain
    /// value goes in its <c>data_value</c> attribute, an object becomes a child element named after
    /// its schema, a vector of objects one such child per item, and a vector of plain values a
    /// CDATA text "Vector[n] --- value, value, ...".
    /// </summary>
    public class DataParserXMLConverter
    {
        /// <summary>
        /// Converts the resource.
        /// </summary>
        /// <param name="parser">The resource read.</param>
        /// <param name="indent">True to indent the text.</param>
        /// <param name="rootColumns">The only root columns written; null writes them all.</param>
        /// <returns>The XML text, or "" when the resource has no rows.</returns>
        public string ToXml(DataParser parser, bool indent, string[] rootColumns)
        {
            int table = Array.FindIndex(parser.Tables, k => k.Name != null);
            if (table < 0 || parser.TableData[table].Row.Length == 0)
                return "";

            var row = parser.TableData[table].Row[0];
            var root = new XElement(XmlConvert.EncodeLocalName(parser.Tables[table].Name));
            root.Add(ToElements(row, rootColumns));
            return root.ToString(indent ? SaveOptions.None : SaveOptions.DisableFormatting);
        }

        private static XElement[] ToElements(TableRow row, string[] columns)
        {
            var cells = (object[])row.Value;
            return row.Schema.Columns
                .Select((column, k) => new { column.Name, Value = cells[k] })
                .Where(k => columns == null || columns.Contains(k.Name))
                .Select(k => ToElement(k.Name, k.Value))
                .ToArray();
        }

        private static XElement ToElement(string name, object value)
        {
            var element = new XElement(XmlConvert.EncodeLocalName(name));
            if (value is TableRow row)
            {
                element.Add(ToObject(row));
            }
            else if (value is DataParser.VectorReference vector)
            {
                if (vector.Items.Length > 0 && vector.Items[0].Schema != null)
                    element.Add(vector.Items.Select(ToObject));
                else
                    element.Add(new XCData(vector + " --- " + string.Join(", ", vector.Items.Select(k => Format(k.Value)))));
            }
            else if (value != null)
            {
                element.SetAttributeValue("data_value", Format(value));
            }
            return element;
        }

        private static XElement ToObject(TableRow row)
        {
            return new XElement(XmlConvert.EncodeLocalName(row.Schema.Name ?? "Object"), ToElements(row, null));
        }

        /// <summary>
        /// Numbers in decimal, text keys as 0x-hex, resource keys as type-group-instance in 0x-hex.
        /// </summary>
        private static string Format(object value)
        {
            switch (value)
            {
                case LocalizationKey key:
                    return "0x" + key.Key.ToString("X8");
                case ResourceKeyInstanceFirst key:
                    return string.Format("0x{0:X8}-0x{1:X8}-0x{2:X16}", key.Type, key.Group, key.Instance);
                case float[] floats:
                    return string.Join(" ", floats.Select(k => k.ToString(CultureInfo.InvariantCulture)));
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value?.ToString();
            }
        }
    }
}
