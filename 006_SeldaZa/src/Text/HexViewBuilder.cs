/*
 * Builds an indented plain-text dump of named fields in one shared StringBuilder, writing integers
 * as hex plus decimal, byte arrays as hex rows with a character column, and sequences as
 * comma-separated rows. Each Append, AppendData, AppendList or AppendBinary call builds its entry
 * in a local StringBuilder, starting with the current block indent. It then copies the entry into
 * the shared buffer, ends it with a line break and returns the builder so calls can be chained.
 * BeginBlock and EndBlock calls are paired: a stack and a counter save and restore the block
 * indent, so nested braces line up, and a block with nothing in it closes on its own line as "{
 * }". The Title property keeps a title line at the start of the buffer, HexViewSetting objects
 * supply widths and limits, and ToString returns the whole text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;

namespace SeldaZa.Text
{
    public partial class HexViewBuilder
    {
        /// <summary>
        /// When true, Append writes the type name after scalar values, for example "0x00000010 (16)
        /// uint". Only Append reads it, so the list and binary writers ignore it.
        /// </summary>
        private bool _AppendType;
        /// <summary>
        /// Only BytesToString compares this with Code, so it affects only byte arrays written
        /// through Append. In Code format the hex rows are shifted right and a closing brace line
        /// is added after them.
        /// </summary>
        private HexViewBuilderBytesFormat _BytesFormat;
        /// <summary>
        /// Text currently kept as the first line of the buffer. The setter uses its length to cut
        /// the old title out before it writes a new one.
        /// </summary>
        private string _Title;
        /// <summary>
        /// True while at least one block opened by BeginBlock or BeginBlockIndex is still open.
        /// EndBlock and EndBlockIndex return at once when it is false, so an unmatched close writes
        /// nothing.
        /// </summary>
        private bool _beginBlock;
        /// <summary>
        /// Number of blocks still open. Each close lowers it and clears _beginBlock when the last
        /// block closes.
        /// </summary>
        private int _beginBlockCount;
        /// <summary>
        /// Spaces placed before every line written inside blocks. An opener sets it to the opening
        /// line's indent plus 2, so block contents sit two columns right of their brace line.
        /// </summary>
        private int _blockIndent;
        /// <summary>
        /// Buffer length just after the last opening brace line was written. If a close finds the
        /// buffer still at this length, nothing was written inside, and the block is closed on the
        /// same line.
        /// </summary>
        private int _lastBeginBlockEnd;
        /// <summary>
        /// Settings used when a call passes none. DefaultFieldLength and DefaultItemsPerRow read
        /// and write this object.
        /// </summary>
        private HexViewSetting _DefaultSetting;
        /// <summary>
        /// Saves the block indent in force before each opener, so closing a block returns to it
        /// even when the opener added an extra indent of its own.
        /// </summary>
        private Stack<int> _blockIndentStack = new Stack<int>();
        /// <summary>
        /// The chained constructor runs first and sets the bytes format and default setting, so the
        /// title goes into the empty buffer as its first line.
        /// </summary>
        public HexViewBuilder(string title, HexViewBuilderBytesFormat bytesFormat) : this(bytesFormat)
        {
            this.Title = title;
        }

        public HexViewBuilder(string title) : this()
        {
            this.Title = title;
        }

        /// <summary>
        /// Holds all written text. Every append method adds complete lines, each ending with a line
        /// break.
        /// </summary>
        private StringBuilder _InnerStringBuilder = new StringBuilder();
        /// <summary>
        /// en-US culture for float items and for list items converted with Convert.ToString.
        /// Decimal points in that output do not follow the current thread culture.
        /// </summary>
        private CultureInfo culture = CultureInfo.CreateSpecificCulture("en-US");

        /// <summary>
        /// The default setting must be created here, because the Default* properties and the
        /// AppendData and AppendList overloads read it without a null check.
        /// </summary>
        public HexViewBuilder(HexViewBuilderBytesFormat bytesFormat)
        {
            this._BytesFormat = bytesFormat;
            this._DefaultSetting = new HexViewSetting();
        }
        /// <summary>
        /// BytesFormat keeps the enum's default value, so byte arrays are written without the
        /// Code-format braces.
        /// </summary>
        public HexViewBuilder()
        {
            this._DefaultSetting = new HexViewSetting();
        }
        public bool AppendType
        {
            get
            {
                return _AppendType;
            }
            set
            {
                this._AppendType = value;
            }
        }
        /// <summary>
        /// Read only by BytesToString. AppendBinary, which AppendData uses for byte arrays, writes
        /// its rows without looking at this format.
        /// </summary>
        public HexViewBuilderBytesFormat BytesFormat
        {
            get
            {
                return _BytesFormat;
            }
            set
            {
                _BytesFormat = value;
            }
        }
        private StringBuilder InnerStringBuilder
        {
            get
            {
                return _InnerStringBuilder;
            }
        }
        /// <summary>
        /// The setter rewrites the start of the buffer, so the title stays first even when it is
        /// set after fields have been appended. Setting the same value again does nothing.
        /// </summary>
        public string Title
        {
            get
            {
                return _Title;
            }
            set
            {
                if (value != _Title)
                {
                    // Cuts out the old title together with the two characters of the line break
                    // that follows it.
                    if (!string.IsNullOrEmpty(_Title))
                    {
                        InnerStringBuilder.Remove(0, _Title.Length + 2);
                    }
                    // Inserting the break before the value, both at index 0, leaves the value in
                    // front. For example, the buffer "a : 1\r\n" with Title "T" becomes "T\r\na :
                    // 1\r\n".
                    if (_InnerStringBuilder.Length > 0)
                    {
                        _InnerStringBuilder.Insert(0, "\r\n");
                        _InnerStringBuilder.Insert(0, value);
                    }
                    else
                    {
                        // With an empty buffer the title simply becomes the first line.
                        InnerStringBuilder.AppendLine(value);
                    }

                    this._Title = value;
                }
            }
        }
        /// <summary>
        /// 默认字段长度
        /// </summary>
        public int DefaultFieldLength
        {
            get
            {
                // A stored -1 means the width is unset and reads as 0. The other methods map a
                // setting's -1 to this property, so such entries get no padding from it.
                if (_DefaultSetting.fieldLength == -1)
                {
                    return 0;
                }
                return _DefaultSetting.fieldLength;
            }
            set
            {
                // The setter rejects negatives, so -1 can only reach the setting through the
                // setting object itself.
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("DefaultFieldLength");
                }
                this._DefaultSetting.fieldLength = value;
            }
        }
        public int DefaultItemsPerRow
        {
            get
            {
                return _DefaultSetting.ItemsPerRow;
            }
            set
            {
                if (value < 0)
                {
                    throw new ArgumentOutOfRangeException("DefaultItemsPerRow");
                }
                // 0 is taken to mean the default of 8 items per row.
                if (value == 0)
                {
                    value = 8;
                }
                this._DefaultSetting.ItemsPerRow = value;
            }
        }
        public int Length
        {
            get
            {
                // Counts the whole buffer, including the title line and all line breaks.
                return _InnerStringBuilder.Length;
            }
        }
        public HexViewBuilder Append(string fieldName, object value)
        {
          
            // Uses the default field width, no extra indent and 8 list items per row.
            return Append(fieldName, value, null, this.DefaultFieldLength,0,8);
        }
        public HexViewBuilder Append(string fieldName, object value, string comment)
        {
            return Append(fieldName, value, comment, this.DefaultFieldLength, 0, 8);
        }
        public HexViewBuilder Append(string fieldName, object value, int fieldNameLen)
        {
            return Append(fieldName, value, null, fieldNameLen, 0, 8);
        }
        public HexViewBuilder Append(string fieldName, object value, int fieldNameLen, int indent = 0, int itemsPerRow = 8)
        {
            return Append(fieldName, value, null, fieldNameLen, indent, itemsPerRow);
        }
        /// <summary>
        /// Writes one entry as block indent plus indent, the name padded to fieldNameLen, then " :
        /// " and the value formatted by its runtime type, then an optional comment. The order of
        /// the type checks matters. A string must be caught before IEnumerable, and byte[] and
        /// float[] before IList. Continuation lines of lists and dumps start at the column after "
        /// : ", which is max(name length, fieldNameLen) + indent + 3. For example, with block
        /// indent 2, fieldNameLen 10 and the int 16, the entry is "  Size       : 0x00000010 (16)".
        /// </summary>
        public HexViewBuilder Append(string fieldName, object value, string comment, int fieldNameLen, int indent = 0, int itemsPerRow = 8)
        {
            int blockIndentTemp = _blockIndent + indent;
            StringBuilder sb = blockIndentTemp > 0 ? new StringBuilder(new string(' ', blockIndentTemp)) : new StringBuilder();
            sb.Append(fieldName);
            // A name longer than fieldNameLen is not cut; the line just grows by the difference.
            if (fieldName.Length < fieldNameLen)
            {
                sb.Append(new string(' ', fieldNameLen - fieldName.Length));
            }
            sb.Append(" : ");
            if (value is int || value is uint)
            {
                // The hex part shows the two's-complement bits, so the int -1 is written as
                // "0xffffffff (-1)".
                sb.AppendFormat("0x{0:x8} ({0})", value);
                if (this._AppendType)
                {
                    sb.Append(value is int ? " int" : " uint");
                }
            }
            else if (value is byte)
            {
                // Two hex digits, so 255 is written as "0xff (255)".
                sb.AppendFormat("0x{0:x2} ({0})", value);
                if (this._AppendType)
                {
                    sb.Append(" byte");
                }
            }
            else if (value is short || value is ushort)
            {
                sb.AppendFormat("0x{0:x4} ({0})", value);

                if (this._AppendType)
                {
                    sb.Append(value is short ? " short" : " ushort");
                }
            }
            else if (value is long || value is ulong)
            {
                sb.AppendFormat("0x{0:x16} ({0})", value);
                if (this._AppendType)
                {
                    sb.Append(value is long ? " long" : " ulong");
                }
            }
            else if (value is string)
            {
                sb.Append('\'');
                // Drops everything from the first NUL character onward. It then splits on CR and
                // LF and discards empty pieces, so blank lines inside the text disappear.
                string[] ss = ((value as string).Contains('\0') ? (value as string).Substring(0, (value as string).IndexOf('\0')) : value as string).Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                int iii = 0;
                foreach (string s in ss)
                {
                    if (iii > 0)
                    {
                        if (ss.Length > 1 && iii < ss.Length)
                        {
                            sb.Append("\r\n");
                        }
                        // Each later line is padded to start one column past the opening quote:
                        // fieldNameLen + indent + 3 for " : " + 1 for the quote. With fieldNameLen
                        // 8 and no indent, continuation lines start at column 12.
                        sb.Append(s.PadLeft(s.Length + fieldNameLen + blockIndentTemp + 3 + 1));
                    }
                    else
                    {
                        sb.Append(s);
                    }
                    iii++;
                }
                sb.Append('\'');
            }
            else if (value is Byte[])
            {
                // The itemsPerRow argument is not used here: dumps always take 16 bytes per row
                // and stop at the default setting's BinaryValueMaximum.
                BytesToString(sb, value as Byte[], Math.Max(fieldName.Length, fieldNameLen) + blockIndentTemp + 3, 16, _DefaultSetting.BinaryValueMaximum);
            }
            else if (value is float[])
            {
                if (culture == null)
                    this.culture = CultureInfo.CreateSpecificCulture("en-US");
                // Floats are written only in decimal, in the en-US culture. Unlike a single float,
                // they get no hex bits.
                var array = (from k in (value as float[])
                             select k.ToString(culture)).ToArray<string>();
                JoinList(sb, array, Math.Max(fieldName.Length, fieldNameLen) + blockIndentTemp + 3, itemsPerRow);
            }
            else if (value is IList)
            {
                var array = (from k in (value as IList).Cast<object>()
                             select k.ToString()).ToArray<string>();
                // Each element's ToString gives one item. Rows of itemsPerRow items are separated
                // by ", " plus a line break.
                JoinList(sb, array, Math.Max(fieldName.Length, fieldNameLen) + blockIndentTemp + 3, itemsPerRow);
            }
            else if (value is IEnumerable)
            {
                // Convert.ToString turns a null element into an empty string instead of throwing.
                var array = (from k in (value as IEnumerable).Cast<object>()
                             select Convert.ToString(k)).ToArray<string>();
                JoinList(sb, array, Math.Max(fieldName.Length, fieldNameLen) + blockIndentTemp + 3, itemsPerRow);
            }
            else if (value is Enum)
            {
                // A flags combination prints as "A, B", so splitting on ", " makes each flag its
                // own list item. A single value gives one item.
                var array = value.ToString().Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries);
                JoinList(sb, array, Math.Max(fieldName.Length, fieldNameLen) + blockIndentTemp + 3, itemsPerRow);
            }
            else if (value is float)
            {
                if (culture == null)
                    this.culture = CultureInfo.CreateSpecificCulture("en-US");
                var s = (float)value;
                sb.Append("0x");
                // The float's raw IEEE bits are read back as a uint, so 1.0f is written as
                // "0x3f800000 (1)".
                sb.Append(BitConverter.ToUInt32(BitConverter.GetBytes(s), 0).ToString("x8"));
                sb.AppendFormat(" ({0})", s.ToString(culture));
                if (this._AppendType)
                {
                    sb.Append(" float");
                }
            }
            else if (value is double)
            {
                // DoubleToInt64Bits gives the raw bits, so 1.0 shows as 0x3ff0000000000000. The
                // decimal part is formatted with the current culture, not the en-US field.
                sb.AppendFormat("0x{0:x16} ({1})", BitConverter.DoubleToInt64Bits((double)value), value);
                if (this._AppendType)
                {
                    sb.Append(" double");
                }
            }
            else if (value is decimal)
            {
                // A decimal has no fixed bit layout to show, so only its value is written.
                sb.AppendFormat("{0}", value);

                if (this._AppendType)
                {
                    sb.Append(" decimal");
                }
            }
            else if (value is Color)
            {
                Color color = (Color)value;
                // The packed ARGB value comes first, then its four components; Color.Red gives
                // "0xffff0000 (A=255,R=255,G=0,B=0) Color". The word "Color" is written whether or
                // not AppendType is set.
                sb.AppendFormat(string.Format("0x{0:x8} (A={1},R={2},G={3},B={4}) Color", color.ToArgb(), color.A, color.R, color.G, color.B));

            }
            else
            {
                // Any other type is written through its ToString.
                sb.Append(value);
                if (this._AppendType)
                {
                    sb.Append(" ");
                    sb.Append(value.GetType().Name);
                }
            }
            // Leading spaces in the comment widen the gap before "  // ", so callers can push
            // comments to the right.
            if (!string.IsNullOrEmpty(comment))
            {
                // Only "\r\n" splits the comment into lines; a lone "\n" stays inside one comment
                // line.
                string[] comments = comment.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                int space = 0;
                for (int i = 0; i < comment.Length; i++)
                {
                    if (comment[i] != ' ')
                    {
                        break;
                    }
                    space++;
                }
                if (comments.Length == 1)
                {
                    if (space > 0)
                    {
                        sb.Append(new string(' ', space));
                    }
                    sb.Append("  // ");
                    sb.Append(comment.TrimStart(' '));
                }
                else
                {
                    // Measures the entry's last line so far, so that each later comment line
                    // starts in the same column as the first "//". If the last line is "a : 1",
                    // later lines begin with 5 spaces.
                    int spaceLen = 0;
                    for (int i = sb.Length - 1; i > -1; i--)
                    {
                        if (sb[i] == '\n' || sb[i] == '\r')
                        {
                            break;
                        }
                        spaceLen++;
                    }
                    if (space > 0)
                    {
                        sb.Append(new string(' ', space));
                    }
                    sb.Append("  // ");
                    sb.Append(comments[0].TrimStart(' '));
                    for (int i = 1; i < comments.Length; i++)
                    {
                        sb.AppendLine();
                        sb.Append(new string(' ', spaceLen));
                        if (space > 0)
                        {
                            sb.Append(new string(' ', space));
                        }
                        sb.Append("  // ");
                        sb.Append(comments[i].TrimStart(' '));
                    }
                }

            }
            // The entry reaches the shared buffer only when it is complete. Callers that read
            // Length between calls therefore never see half an entry.
            InnerStringBuilder.Append(sb);
            _InnerStringBuilder.AppendLine();
            return this;
        }
        /// <summary>
        /// Writes a size header, then rows of itemsPerRow bytes in hex, with a space after every
        /// second byte. Two spaces and a character column follow each row, where bytes 0 to 31 show
        /// as '.'. At most maximum bytes are written; when the array is longer, a skipped-data
        /// marker line follows.
        /// </summary>
        private void BytesToString(StringBuilder sb, byte[] buffer, int indent, int itemsPerRow = 16, int maximum = 0)
        {
            int extIndent = 0;
            sb.AppendFormat("System.Byte[] // Size 0x{0:x8} ({0})", buffer.Length);
            if (_BytesFormat == HexViewBuilderBytesFormat.Code)
            {

                extIndent = itemsPerRow;
                sb.Insert(indent + (extIndent - 2), "{ ");
            }
            string ss = new string(' ', indent + extIndent);


            // A maximum of 0 means no cap, and a cap larger than the array shrinks to the array's
            // length.
            if (maximum == 0)
            {
                maximum = buffer.Length;
            }
            else if (buffer.Length < maximum)
            {
                maximum = buffer.Length;
            }

            for (int i = 0; i < maximum; i += itemsPerRow)
            {
                StringBuilder sbb = new StringBuilder();
                sb.AppendLine();
                sb.Append(ss);
                int j = 0;
                for (; j < itemsPerRow; j++)
                {
                    int k = i + j;
                    if (k >= buffer.Length)
                        break;
                    if (j > 0 && (j & 1) == 0)
                    {
                        sb.Append(" ");
                    }
                    sb.AppendFormat("{0:x2}", buffer[k]);
                    // Each byte is decoded on its own with Encoding.Default, so the character
                    // column depends on the platform's default encoding.
                    sbb.Append(buffer[k] >= 0 && buffer[k] <= 31 ? "." : Encoding.Default.GetString(new byte[] { buffer[k] }));
                }
                if (i + j >= buffer.Length - 1)
                {
                    // Pads a short last row so its character column lines up with full rows. Each
                    // missing byte takes 2 hex digits plus 1 space per missing pair. With 10 of 16
                    // bytes the padding is 6*2 + 6/2 = 15, and 24 + 15 equals the 39 columns of a
                    // full row.
                    sb.Append(new string(' ', (itemsPerRow - j) * 2 + (itemsPerRow - j) / 2));
                }
                sb.Append("  ");
                sb.Append(sbb);
            }
            if (buffer.Length > maximum)
            {
                sb.AppendLine();
                sb.Append(ss);
                sb.AppendLine("... // Remaining data skipped !");
            }
            if (_BytesFormat == HexViewBuilderBytesFormat.Code)
            {
                sb.AppendLine();
                sb.Append(new string(' ', indent + (extIndent - 2)));
                sb.Append("}");
            }
        }
        /// <summary>
        /// Joins items with ", ", itemsPerRow to a line. Each new line starts with indent spaces,
        /// and the previous line ends in ", " before its break. An empty list writes nothing. When
        /// maxRow is greater than 0, only that many rows are written.
        /// </summary>
        private void JoinList(StringBuilder sb, string[] list, int indent, int itemsPerRow = 8, int maxRow = 0)
        {
            int lenth = list.Length;
            if (maxRow > 0)
            {
                int count = 0;
                for (int i = 0; i < lenth; i += itemsPerRow)
                {
                    if (i > 0)
                    {
                        sb.AppendLine(", ");
                        sb.Append(new string(' ', indent));
                    }
                    // The count is itemsPerRow or whatever remains. With 20 items and 8 per row
                    // the counts are 8, 8 and 4.
                    sb.Append(String.Join(", ", list, i, i + itemsPerRow < lenth ? itemsPerRow : lenth - i));
                    count++;
                    if (count == maxRow)
                    {
                        break;
                    }
                }
                // With 20 items, 8 per row and maxRow 2, two rows are written and then the skipped
                // marker, because 16 < 20.
                if (itemsPerRow * maxRow < lenth)
                {
                    sb.AppendLine(", ");
                    sb.Append(new string(' ', indent));
                    sb.Append("... // Remaining data skipped !");
                }
            }
            else
            {
                for (int i = 0; i < lenth; i += itemsPerRow)
                {
                    if (i > 0)
                    {
                        sb.AppendLine(", ");
                        sb.Append(new string(' ', indent));
                    }
                    sb.Append(String.Join(", ", list, i, i + itemsPerRow < lenth ? itemsPerRow : lenth - i));
                }
            }
        }

        /// <summary>
        /// 附加二进制值
        /// </summary>
        public HexViewBuilder AppendBinary(string name, byte[] value, HexViewSetting setting = null)
        {
            // Writes the hex dump itself instead of calling BytesToString, so BytesFormat has no
            // effect here. It always uses 16 bytes per row, the setting's Indent and field width,
            // and the setting's BinaryValueMaximum. A null array writes only the name part of the
            // line.
            if (setting == null)
            {
                setting = _DefaultSetting;
            }
            int indent = _blockIndent + setting.Indent;
            // A width of -1 in the setting defers to DefaultFieldLength.
            int fieldlength = setting.fieldLength == -1 ? DefaultFieldLength : setting.fieldLength;
            StringBuilder sb = indent > 0 ? new StringBuilder(new string(' ', indent)) : new StringBuilder();
            if (!string.IsNullOrWhiteSpace(name))
            {
                sb.Append(name);
                if (name.Length < fieldlength)
                {
                    sb.Append(new string(' ', fieldlength - name.Length));
                }
                sb.Append(" : ");
                // Rows are indented to the column after " : ". With block indent 0, setting indent
                // 2, name "Data" and width 8, they start at column 2 + 8 + 3 = 13.
                indent += Math.Max(name.Length, fieldlength) + 3;
                if (value != null)
                {
                    sb.AppendFormat("System.Byte[] // Size 0x{0:x8} ({0})", value.Length);
                }
            }
            else
            {
                // With no name, the name column is filled with spaces, so this dump lines up under
                // named entries. No size header is written.
                sb.Append(new string(' ', fieldlength + 3));
                indent += fieldlength + 3;
            }
            if (value != null)
            {
                int extIndent = 0;
                int itemsPerRow = 16;
                int i = 0;
                // 0 means the whole array. A BinaryValueMaximum of -1 makes length -1, so no rows
                // are written and only the "Data skipped" marker follows.
                int length = setting.BinaryValueMaximum == 0 ? value.Length : Math.Min(setting.BinaryValueMaximum, value.Length);
                int len;
                int totalCount = 0;
                // Each row is copied into this scratch buffer, so control bytes can be replaced
                // for the character column without changing the caller's array.
                byte[] tempBuffer = new byte[itemsPerRow];
                string tail = new string(' ', indent + extIndent);
                int j;
                while (i < length)
                {
                    sb.AppendLine();
                    sb.Append(tail);
                    // Takes a full row or the remainder. For 20 bytes the rows hold 16 and then 4.
                    len = itemsPerRow < length - totalCount ? itemsPerRow : length - totalCount;
                    Buffer.BlockCopy(value, totalCount, tempBuffer, 0, len);
                    for (j = 0; j < len; j++)
                    {
                        if (j > 0 && (j & 1) == 0)
                        {
                            sb.Append(" ");
                        }
                        sb.AppendFormat("{0:x2}", tempBuffer[j]);
                        if (tempBuffer[j] >= 0 && tempBuffer[j] <= 31)
                        {
                            tempBuffer[j] = 0x2e;
                        }
                    }
                    totalCount += itemsPerRow;
                    if (len < tempBuffer.Length)
                    {
                        // Same padding rule as BytesToString: 2 columns per missing byte plus 1
                        // per missing pair.
                        sb.Append(new string(' ', (itemsPerRow - j) * 2 + (itemsPerRow - j) / 2));
                    }
                    sb.Append("  ");
                    // The row is decoded with Encoding.Default after its control bytes were
                    // replaced.
                    sb.Append(Encoding.Default.GetString(tempBuffer, 0, len));
                    i += itemsPerRow;
                }
                if (value.Length > length)
                {
                    if (length == -1)
                    {
                        sb.AppendLine();
                        sb.Append(tail);
                        sb.Append("... // Data skipped !");
                    }
                    else
                    {
                        sb.AppendLine();
                        sb.Append(tail);
                        sb.Append("... // Remaining data skipped !");
                    }
                }
            }
            InnerStringBuilder.Append(sb);
            _InnerStringBuilder.AppendLine();
            return this;
        }
        public HexViewBuilder AppendData(string name, object value)
        {
            return AppendData(name, value, null, null, _DefaultSetting);
        }
        public HexViewBuilder AppendData(string name, object value, HexViewSetting setting)
        {
            return AppendData(name, value, null, null, setting ?? _DefaultSetting);
        }
        public HexViewBuilder AppendData(string name, object value, string title, string comment)
        {
            return AppendData(name, value, title, comment, _DefaultSetting);
        }
        /// <summary>
        /// Writes one field as the setting asks. A byte array is written as a hex dump
        /// (AppendBinary); other arrays, sequences and flags enums as a list (AppendList) under the
        /// title; null as the name and the title alone. Any other value takes one line as Append
        /// writes it, numbers in hex and decimal, or as the plain number when ExpandNumericValue is
        /// off. The comment follows the last line after "  // ".
        /// </summary>
        public HexViewBuilder AppendData(string name, object value, string title, string comment, HexViewSetting setting)
        {
            if (setting == null)
            {
                setting = _DefaultSetting;
            }
            // Only the Append path uses this width; the other paths resolve -1 themselves.
            int fieldlength = setting.fieldLength == -1 ? DefaultFieldLength : setting.fieldLength;
            if (value == null)
            {
                AppendDataEmpty(name, title, setting);
            }
            else if (value is byte[])
            {
                // A byte array always becomes a hex dump here, never a list of numbers.
                AppendBinary(name, value as byte[], setting);
            }
            else if ((value is IEnumerable && !(value is string)) || (value is Enum && value.GetType().IsDefined(typeof(FlagsAttribute), false)))
            {
                // string is IEnumerable, so it is excluded to keep it on the quoted-text path.
                // Only enums marked [Flags] become lists; other enums fall through to Append.
                AppendList(name, value, title, setting);
            }
            else if (!setting.ExpandNumericValue && (value.GetType().IsPrimitive || value is decimal))
            {
                // With ExpandNumericValue off, a primitive is written as its plain en-US text, for
                // example 1.5f as "1.5". bool and char are primitives too, so they also take this
                // path.
                AppendDataEmpty(name, Convert.ToString(value, culture), setting);
            }
            else
            {
                // Append writes the comment itself, so this path returns before the comment is
                // inserted below.
                return Append(name, value, comment, fieldlength, setting.Indent, setting.ItemsPerRow);
            }
            if (!string.IsNullOrEmpty(comment))
            {
                // Every branch above ends its text with a line break; the comment goes before it.
                _InnerStringBuilder.Insert(_InnerStringBuilder.Length - Environment.NewLine.Length, "  // " + comment);
            }
            return this;
        }

        public HexViewBuilder AppendDataEmpty(string name, string title, HexViewSetting setting)
        {
            // Writes "name : " followed by title, or by nothing when title is null. It backs both
            // null values and unexpanded numbers.
            int indent = _blockIndent + setting.indent;
            int fieldlength = setting.fieldLength == -1 ? DefaultFieldLength : setting.fieldLength;
            StringBuilder sb = indent > 0 ? new StringBuilder(new string(' ', indent)) : new StringBuilder();
            sb.Append(name);
            if (name.Length < fieldlength)
            {
                sb.Append(new string(' ', fieldlength - name.Length));
            }
            sb.Append(" : ");
            if (title != null)
            {
                sb.Append(title);
            }
            InnerStringBuilder.Append(sb);
            _InnerStringBuilder.AppendLine();
            return this;
        }
        public HexViewBuilder AppendList(string name, object value)
        {
            return AppendList(name, value, null, _DefaultSetting);
        }
        public HexViewBuilder AppendList(string name, object value, string title)
        {
            return AppendList(name, value, title, _DefaultSetting);
        }
        public HexViewBuilder AppendList(string name, object value, HexViewSetting setting)
        {
            return AppendList(name, value, null, setting ?? _DefaultSetting);
        }
        public HexViewBuilder AppendList(string name, object value, string title, HexViewSetting setting)
        {
            // Turns the value into string items by type, optionally pads them to one width,
            // optionally puts a title line in front, and then joins them under the value column.
            // The setting's MaximumRow is passed on as the row limit.
            string[] vs;
            string format;
            int indent = _blockIndent + setting.Indent;
            int fieldlength = setting.fieldLength == -1 ? DefaultFieldLength : setting.fieldLength;
            StringBuilder sb = indent > 0 ? new StringBuilder(new string(' ', indent)) : new StringBuilder();
            if (!string.IsNullOrWhiteSpace(name))
            {
                sb.Append(name);
                if (name.Length < fieldlength)
                {
                    sb.Append(new string(' ', fieldlength - name.Length));
                }
                sb.Append(" : ");
            }
            else
            {
                sb.Append(new string(' ', fieldlength + 3));
            }
            if (value != null)
            {
                if (value is string[])
                {
                    vs = value as string[];
                }
                else if (value is sbyte[] && value.GetType() != typeof(byte[]))
                {
                    // With ExpandNumericValue, the sbyte -1 becomes "0xff (-1)"; without it, just
                    // "-1".
                    format = setting.ExpandNumericValue ? "0x{0:x2} ({0})" : "{0}";
                    vs = (from k in value as sbyte[]
                          select string.Format(format, k)).ToArray();
                }
                else if (value is byte[])
                {
                    format = setting.ExpandNumericValue ? "0x{0:x2} ({0})" : "{0}";
                    vs = (from k in value as byte[]
                          select string.Format(format, k)).ToArray();
                }
                else if (value is short[] && value.GetType() != typeof(ushort[]))
                {
                    format = setting.ExpandNumericValue ? "0x{0:x4} ({0})" : "{0}";
                    vs = (from k in value as short[]
                          select string.Format(format, k)).ToArray();
                }
                else if (value is ushort[])
                {
                    format = setting.ExpandNumericValue ? "0x{0:x4} ({0})" : "{0}";
                    vs = (from k in value as ushort[]
                          select string.Format(format, k)).ToArray();
                }
                else if (value is int[] && value.GetType() != typeof(uint[]))
                {
                    format = setting.ExpandNumericValue ? "0x{0:x8} ({0})" : "{0}";
                    vs = (from k in value as int[]
                          select string.Format(format, k)).ToArray();
                }
                else if (value is uint[])
                {
                    format = setting.ExpandNumericValue ? "0x{0:x8} ({0})" : "{0}";
                    vs = (from k in value as uint[]
                          select string.Format(format, k)).ToArray();
                }
                else if (value is long[])
                {
                    format = setting.ExpandNumericValue ? "0x{0:x16} ({0})" : "{0}";
                    vs = (from k in value as long[]
                          select string.Format(format, k)).ToArray();
                }
                else if (value is ulong[])
                {
                    format = setting.ExpandNumericValue ? "0x{0:x16} ({0})" : "{0}";
                    vs = (from k in value as ulong[]
                          select string.Format(format, k)).ToArray();
                }
                else if (value is float[])
                {
                    if (culture == null)
                        this.culture = CultureInfo.CreateSpecificCulture("en-US");
                    if (setting.ExpandNumericValue)
                    {
                        // Argument 1 is the raw bit pattern, so 1.5f becomes "0x3fc00000 (1.5)".
                        format = "0x{1:x8} ({0})";
                        vs = (from k in value as float[]
                              select string.Format(culture, format, k, BitConverter.ToUInt32(BitConverter.GetBytes(k), 0))).ToArray();

                    }
                    else
                    {
                        format = "{0}";
                        vs = (from k in value as float[]
                              select string.Format(culture, format, k)).ToArray();
                    }

                }
                else if (value is IEnumerable)
                {
                    // For generic sequences, the first type argument picks the number format, for
                    // example int for List<int>. Non-generic sequences, string elements and other
                    // element types fall back to Convert.ToString in the en-US culture.
                    Type type = value.GetType();
                    Type innerType = null;
                    format = null;
                    if (type.IsGenericType)
                    {
                        innerType = type.GetGenericArguments().FirstOrDefault();
                        if (innerType != typeof(string))
                        {
                            if (innerType == typeof(byte))
                            {
                                format = setting.ExpandNumericValue ? "0x{0:x2} ({0})" : "{0}";
                            }
                            else if (innerType == typeof(float))
                            {
                                if (culture == null)
                                    this.culture = CultureInfo.CreateSpecificCulture("en-US");
                                // This float format is replaced below by the one that passes the
                                // raw bits as a second argument.
                                format = setting.ExpandNumericValue ? "0x{1} ({0})" : "{0}";

                            }
                            else if (innerType == typeof(short) || innerType == typeof(ushort))
                            {
                                format = setting.ExpandNumericValue ? "0x{0:x4} ({0})" : "{0}";
                            }
                            else if (innerType == typeof(int) || innerType == typeof(uint))
                            {
                                format = setting.ExpandNumericValue ? "0x{0:x8} ({0})" : "{0}";
                            }
                            else if (innerType == typeof(long) || innerType == typeof(ulong))
                            {
                                format = setting.ExpandNumericValue ? "0x{0:x16} ({0})" : "{0}";
                            }
                        }
                    }
                    if (format != null)
                    {
                        if (innerType != typeof(float))
                        {
                            // Elements are boxed through Cast<object>, and each is formatted with
                            // the en-US culture.
                            vs = (from k in (value as IEnumerable).Cast<object>()
                                  select string.Format(culture, format, k)).ToArray();
                        }
                        else
                        {
                            if (setting.ExpandNumericValue)
                            {
                                format = "0x{1:x8} ({0})";
                                vs = (from k in (value as IEnumerable).Cast<float>()
                                      select string.Format(culture, format, k, BitConverter.ToUInt32(BitConverter.GetBytes(k), 0))).ToArray();
                            }
                            else
                            {
                                format = "{0}";
                                vs = (from k in (value as IEnumerable).Cast<float>()
                                      select string.Format(culture, format, k)).ToArray();
                            }
                        }

                    }
                    else
                    {
                        vs = (from k in (value as IEnumerable).Cast<object>()
                              select Convert.ToString(k, culture)).ToArray();
                    }
                }
                else if (value is Enum)
                {
                    vs = value.ToString().Split(new string[] { ", " }, StringSplitOptions.RemoveEmptyEntries);
                }
                else
                {
                    vs = null;
                }
                // Pads every item to the widest one. With ExpandNumericValue the spaces go before
                // '(', so "0x01 (1)" next to "0xff (255)" becomes "0x01   (1)", and the decimal
                // parts end in the same column.
                if (setting.AlignColumn)
                {
                    int length = vs.Length;
                    int max = 0;
                    foreach (var v in vs)
                    {
                        if (v.Length > max)
                        {
                            max = v.Length;
                        }
                    }
                    if (setting.ExpandNumericValue)
                    {
                        int index;
                        for (int i = 0; i < length; i++)
                        {
                            index = vs[i].IndexOf('(');
                            if (index > 0)
                            {
                                vs[i] = vs[i].Insert(index, new string(' ', max - vs[i].Length));
                            }
                            else
                            {
                                // Items without a '(' after the first character are right-aligned
                                // instead.
                                vs[i] = vs[i].PadLeft(max);
                            }
                        }
                    }
                    else
                    {
                        for (int i = 0; i < length; i++)
                        {
                            vs[i] = vs[i].PadLeft(max);
                        }
                    }
                }
                if (setting.AppendArrayType && string.IsNullOrWhiteSpace(title))
                {
                    // Takes the element type from an array, or else from the first generic
                    // argument, or else uses the value's own type. An int[] of 3 items gives
                    // "System.Int32[] // Size 0x00000003 (3)".
                    Type elementType = value.GetType().GetElementType() ?? value.GetType().GetGenericArguments().FirstOrDefault() ?? value.GetType();
                    title = string.Format("{0}[] // Size 0x{1:x8} ({1})", elementType.FullName, vs.Length);
                }
                if (!string.IsNullOrWhiteSpace(title))
                {
                    // For a non-empty list the title takes the first line, and the items start on
                    // the next line under the value column. For an empty list only the title is
                    // written.
                    if (vs.Length != 0)
                    {
                        sb.AppendLine(title);
                        sb.Append(new string(' ', Math.Max((name ?? string.Empty).Length, fieldlength) + indent + 3));
                    }
                    else
                    {
                        sb.Append(title);
                    }
                }
                // An ItemsPerRow of 0 falls back to 8 items per row.
                JoinList(sb, vs, Math.Max((name ?? string.Empty).Length, fieldlength) + indent + 3, setting.ItemsPerRow == 0 ? 8 : setting.ItemsPerRow, setting.MaximumRow);
            }
            else
            {
                // For a null value only the title is written, auto-built as an empty
                // System.Object[] when AppendArrayType is set. A line holding only the indent
                // spaces follows it.
                if (setting.AppendArrayType && string.IsNullOrWhiteSpace(title))
                {
                    Type elementType = typeof(object);
                    title = string.Format("{0}[] // Size 0x{1:x8} ({1})", elementType.FullName, 0);
                }
                if (!string.IsNullOrWhiteSpace(title))
                {
                    sb.AppendLine(title);
                    sb.Append(new string(' ', Math.Max((name ?? string.Empty).Length, fieldlength) + indent + 3));
                }
            }
            InnerStringBuilder.Append(sb);
            _InnerStringBuilder.AppendLine();
            return this;
        }
        public HexViewBuilder AppendLine(string value, int indent = 0)
        {
            // The extra indent is added to the block indent, so text written inside blocks stays
            // aligned with the entries.
            int _indent = _blockIndent + indent;
            if (_indent > 0)
            {
                InnerStringBuilder.Append(new string(' ', _indent));
            }
            _InnerStringBuilder.Append(value);
            _InnerStringBuilder.AppendLine();
            return this;
        }
        public HexViewBuilder AppendLine()
        {
            // Writes a bare line break with no indent.
            InnerStringBuilder.AppendLine();
            return this;
        }
        public HexViewBuilder AppendFormat(string format, params object[] args)
        {
            // Indented only by the block indent; the format arguments follow string.Format rules.
            int _indent = _blockIndent;
            if (_indent > 0)
            {
                InnerStringBuilder.Append(new string(' ', _indent));
            }
            InnerStringBuilder.AppendFormat(format, args);
            _InnerStringBuilder.AppendLine();
            return this;
        }
        public HexViewBuilder AppendFormat(int indent, string format, params object[] args)
        {
            int _indent = _blockIndent + indent;
            if (_indent > 0)
            {
                InnerStringBuilder.Append(new string(' ', _indent));
            }
            InnerStringBuilder.AppendFormat(format, args);
            _InnerStringBuilder.AppendLine();
            return this;
        }

        public HexViewBuilder AppendEnum(string fieldName, object value)
        {
            AppendEnum(fieldName, value, this.DefaultFieldLength,0,1);
            return this;
        }
        /// <summary>
        /// A [Flags] enum becomes one "Name = True" or "Name = False" item per defined value,
        /// sorted, and passed to Append as a list. The default of 1 item per row puts each item on
        /// its own line. A member tests True when any of its bits are set in value. For Read=1,
        /// Write=2, Exec=4 and the value Read|Write: Read = True, Write = True, Exec = False.
        /// </summary>
        public HexViewBuilder AppendEnum(string fieldName, object value,int fieldNameLen=0,int indent=0,int itemsPerRow = 1)
        {
            var t = value.GetType();
            int _indent = _blockIndent + indent;
            if (t.GetCustomAttributes(typeof(FlagsAttribute), true).Any())
            {
                Array a = Enum.GetValues(t);
                object[] objects = new object[a.Length];
                a.CopyTo(objects, 0);
                var vss = from k in objects.OrderBy(k => k)
                          select k + " = " + ((EnumBits(value) & EnumBits(k)) != 0).ToString();
                // When the first defined value has no bits set, such as a None = 0 member, its
                // test is always False, so the first entry is dropped.
                if(EnumBits(objects[0])==0)
                {
                    this.Append(fieldName, vss.Skip<string>(1),fieldNameLen== fieldName.Length? fieldNameLen: fieldNameLen,_indent, itemsPerRow);

                }
                else
                {
                    this.Append(fieldName, vss,fieldNameLen == fieldName.Length ? fieldNameLen: fieldNameLen, _indent, itemsPerRow);

                }
            }
            else
            {
                this.Append(fieldName, value, fieldNameLen == fieldName.Length ? fieldNameLen : fieldNameLen, _indent, itemsPerRow);
            }
            return this;
        }
        /// <summary>
        /// Returns the enum's bit pattern as a ulong for masking. ulong-backed enums are converted
        /// directly, because ToInt64 would overflow above long.MaxValue. Other types are
        /// sign-extended through long, so an int enum holding -1 becomes 0xFFFFFFFFFFFFFFFF.
        /// </summary>
        private static ulong EnumBits(object value)
        {
            if (Enum.GetUnderlyingType(value.GetType()) == typeof(ulong))
            {
                return Convert.ToUInt64(value);
            }
            return unchecked((ulong)Convert.ToInt64(value));
        }
        public HexViewBuilder BeginBlock(int indent = 0)
        {
            return BeginBlock(null, indent);
        }
        /// <summary>
        /// Writes "name {" or "{" at the current indent and saves the old indent on the stack.
        /// Contents are then indented 2 past the brace line. With block indent 0 and indent 2, the
        /// brace sits at column 2 and the contents at column 4. The buffer length is recorded so a
        /// close can spot an empty block.
        /// </summary>
        public HexViewBuilder BeginBlock(string name, int indent = 0)
        {
            int _indent = _blockIndent + indent;

            if (_indent > 0)
            {
                InnerStringBuilder.Append(new string(' ', _indent));

            }
            if (!string.IsNullOrWhiteSpace(name))
            {
                _InnerStringBuilder.Append(name);
                _InnerStringBuilder.Append(" {");
            }
            else
            {
                _InnerStringBuilder.Append("{");
            }
            _InnerStringBuilder.AppendLine();
            _blockIndentStack.Push(_blockIndent);
            this._blockIndent = _indent + 2;
            _beginBlock = true;
            _beginBlockCount++;
            _lastBeginBlockEnd = _InnerStringBuilder.Length;
            return this;
        }
        /// <summary>
        /// Same as BeginBlock, but the opening line is "name(index) {", for example "Item(3) {".
        /// </summary>
        public HexViewBuilder BeginBlockIndex(string name, int index, int indent = 0)
        {
            int _indent = _blockIndent + indent;

            if (_indent > 0)
            {
                InnerStringBuilder.Append(new string(' ', _indent));
            }
            _InnerStringBuilder.Append(name);
            _InnerStringBuilder.Append('(');
            _InnerStringBuilder.Append(index);
            _InnerStringBuilder.Append(')');
            _InnerStringBuilder.Append(" {");
            _InnerStringBuilder.AppendLine();
            _blockIndentStack.Push(_blockIndent);
            this._blockIndent = _indent + 2;
            _beginBlock = true;
            _beginBlockCount++;
            _lastBeginBlockEnd = _InnerStringBuilder.Length;
            return this;
        }
        public HexViewBuilder EndBlock(int indent = 0)
        {
            return EndBlock(null, indent);
        }

        /// <summary>
        /// Must be paired with an earlier opener. The popped stack value restores the indent from
        /// before that opener, and the brace is placed two columns left of the contents. An
        /// optional name adds an end marker after the brace.
        /// </summary>
        public HexViewBuilder EndBlock(string name, int indent = 0)
        {
            if (!_beginBlock)
            {
                return this;
            }
            // The closing brace lines up with the line that opened the block; later lines return to
            // the indent from before the block opened.
            int closeIndent = Math.Max(0, _blockIndent - 2);
            this._blockIndent = _blockIndentStack.Count > 0 ? _blockIndentStack.Pop() : closeIndent;
            if (_beginBlockCount <= 1)
            {
                _beginBlockCount = 0;
                _beginBlock = false;
            }
            else
            {
                _beginBlockCount--;
            }
            // Nothing has been written since the opener, so " }" goes in before the line break,
            // and the block reads "Item { }".
            if (_lastBeginBlockEnd != 0 && _lastBeginBlockEnd == InnerStringBuilder.Length)
            {
                _InnerStringBuilder.Insert(_InnerStringBuilder.Length - 2, " }");
            }
            else
            {
                int _indent = closeIndent + indent;
                if (_indent > 0)
                {
                    InnerStringBuilder.Append(new string(' ', _indent));
                }
                _InnerStringBuilder.Append('}');
                if (!string.IsNullOrEmpty(name))
                {

                    _InnerStringBuilder.Append("  // -- end ");
                    _InnerStringBuilder.Append(name);
                    _InnerStringBuilder.Append(" -- ! ");
                }
                _InnerStringBuilder.AppendLine();
            }
            // Once every block is closed, the empty-block mark is cleared, so a later close cannot
            // match a stale length.
            if (!_beginBlock)
                this._lastBeginBlockEnd = 0;
            return this;
        }
        public HexViewBuilder EndBlockIndex(string name, int index, int indent = 0)
        {
            // Same closing rules as EndBlock; the end marker adds the index, as in "-- end Item(3)
            // -- !".
            if (!_beginBlock)
            {
                return this;
            }
            int closeIndent = Math.Max(0, _blockIndent - 2);
            this._blockIndent = _blockIndentStack.Count > 0 ? _blockIndentStack.Pop() : closeIndent;
            if (_beginBlockCount <= 1)
            {
                _beginBlockCount = 0;
                _beginBlock = false;
            }
            else
            {
                _beginBlockCount--;
            }
            if (_lastBeginBlockEnd != 0 && _lastBeginBlockEnd == InnerStringBuilder.Length)
            {
                _InnerStringBuilder.Insert(_InnerStringBuilder.Length - 2, " }");
            }
            else
            {
                int _indent = closeIndent + indent;
                if (_indent > 0)
                {
                    InnerStringBuilder.Append(new string(' ', _indent));
                }
                _InnerStringBuilder.Append('}');
                if (!string.IsNullOrEmpty(name))
                {

                    _InnerStringBuilder.Append("  // -- end ");
                    _InnerStringBuilder.Append(name);
                    _InnerStringBuilder.Append('(');
                    _InnerStringBuilder.Append(index);
                    _InnerStringBuilder.Append(')');
                    _InnerStringBuilder.Append(" -- ! ");
                }
                _InnerStringBuilder.AppendLine();
            }
            if (!_beginBlock)
                _lastBeginBlockEnd = 0;
            return this;
        }

        /// <seealso cref="StringBuilder.Replace(System.String,System.String)"/>
        public HexViewBuilder Replace(string oldValue, string newValue)
        {
            // Works on the whole buffer, title line included. The Title property keeps its old
            // text afterward.
            _InnerStringBuilder.Replace(oldValue, newValue);
            return this;
        }

        /// <seealso cref="StringBuilder.Replace(System.String,System.String,System.Int32,System.Int32)"/>
        public HexViewBuilder Replace(string oldValue, string newValue, int startIndex, int count)
        {
            _InnerStringBuilder.Replace(oldValue, newValue, startIndex, count);
            return this;
        }
        public HexViewBuilder Insert(int index, string value)
        {
            // Inserts raw text with no indent and no line break, and leaves the block tracking as
            // it is.
            _InnerStringBuilder.Insert(index, value);
            return this;
        }
        public HexViewBuilder Insert(int index, char value)
        {
            _InnerStringBuilder.Insert(index, value);
            return this;
        }

        /// <summary>
        /// clear buffer
        /// </summary>
        public void Clear()
        {
            // Clears only the text and the title. Block depth, indent and settings stay as they
            // were, so blocks still open remain open.
            this._InnerStringBuilder.Clear();
            this._Title = null;
        }
        public override string ToString()
        {
            // Returns everything written so far, title first.
            return this.InnerStringBuilder.ToString();
        }
    }
}
