using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Sims4.GameData.Component;

namespace Sims4.GameData.Resources
{
    /// <summary>
    /// Reads a SimData resource (type 0x545AC67A, magic "DATA"): the table list, the schemas with
    /// their columns and every table's rows. Offsets in the file count from the position of the
    /// field that holds them; 0x80000000 is the null offset.
    /// </summary>
    public class DataParser
    {
        private const int NullOffset = int.MinValue;

        /// <summary>
        /// A vector cell: the rows of the table that holds its items.
        /// </summary>
        public class VectorReference
        {
            internal TableRow[] Items = new TableRow[0];

            public int Count { get { return Items.Length; } }

            public override string ToString()
            {
                return "Vector[" + Items.Length + "]";
            }
        }

        /// <summary>
        /// A hashed string cell: the text and its hash.
        /// </summary>
        public class StringReference
        {
            public string Value { get; internal set; }
            public uint Hash { get; internal set; }

            public override string ToString()
            {
                return Value;
            }
        }

        /// <summary>
        /// A reference to a tuning instance (64-bit id).
        /// </summary>
        public struct TableSetReference
        {
            public ulong Value { get; internal set; }

            public override string ToString()
            {
                return Value.ToString();
            }
        }

        public TableInfo[] Tables { get; private set; }

        /// <summary>
        /// The rows of each table, in the order of <see cref="Tables"/>.
        /// </summary>
        public TableData[] TableData { get; private set; }

        /// <summary>
        /// Reads the whole resource from the stream's current position and leaves the stream open.
        /// </summary>
        public static DataParser Open(Stream stream)
        {
            var buffer = new MemoryStream();
            stream.CopyTo(buffer);
            buffer.Position = 0;
            using (var r = new BinaryReader(buffer))
            {
                var parser = new DataParser();
                parser.Parse(r);
                return parser;
            }
        }

        private void Parse(BinaryReader r)
        {
            if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "DATA")
                throw new InvalidDataException("Invalid signature, expected DATA as first bytes");
            uint version = r.ReadUInt32();
            if (version < 0x100 || version > 0x101)
                throw new InvalidDataException("Unknown version (0x" + version.ToString("X") + ") of SimData detected.");

            long tablePosition = ReadOffset(r);
            int tableCount = r.ReadInt32();

            Tables = new TableInfo[tableCount];
            TableData = new TableData[tableCount];
            var schemas = new Dictionary<long, Schema>();

            for (int i = 0; i < tableCount; i++)
            {
                r.BaseStream.Position = tablePosition + i * 28;
                var table = new TableInfo();
                long namePosition = ReadOffset(r);
                r.ReadUInt32(); // name hash
                long schemaPosition = ReadOffset(r);
                table.DataType = (DataType)r.ReadUInt32();
                table.RowSize = r.ReadUInt32();
                table.RowPosition = ReadOffset(r);
                uint rowCount = r.ReadUInt32();

                table.Name = ReadString(r, namePosition);
                if (schemaPosition >= 0)
                {
                    if (!schemas.TryGetValue(schemaPosition, out Schema schema))
                        schemas[schemaPosition] = schema = ReadSchema(r, schemaPosition);
                    table.Schema = schema;
                }

                Tables[i] = table;
                TableData[i] = new TableData { Row = new TableRow[rowCount] };
                for (int j = 0; j < rowCount; j++)
                    TableData[i].Row[j] = new TableRow { Schema = table.Schema };
            }

            // Cells are read once every row exists, so object and vector cells can point at them.
            for (int i = 0; i < tableCount; i++)
            {
                var table = Tables[i];
                var rows = TableData[i].Row;
                for (int j = 0; j < rows.Length; j++)
                {
                    long rowPosition = table.RowPosition + j * table.RowSize;
                    if (table.Schema == null)
                    {
                        rows[j].Value = ReadCell(r, rowPosition, table.DataType);
                        continue;
                    }

                    var cells = new object[table.Schema.NumColumns];
                    for (int k = 0; k < cells.Length; k++)
                    {
                        var column = table.Schema.Columns[k];
                        cells[k] = ReadCell(r, rowPosition + column.Offset, column.DataType);
                    }
                    rows[j].Value = cells;
                }
            }
        }

        private Schema ReadSchema(BinaryReader r, long position)
        {
            r.BaseStream.Position = position;
            var schema = new Schema();
            long namePosition = ReadOffset(r);
            r.ReadUInt32(); // name hash
            r.ReadUInt32(); // schema hash
            r.ReadUInt32(); // row size
            long columnPosition = ReadOffset(r);
            schema.NumColumns = r.ReadUInt32();
            schema.Name = ReadString(r, namePosition);

            schema.Columns = new SchemaColumn[schema.NumColumns];
            for (int k = 0; k < schema.NumColumns; k++)
            {
                r.BaseStream.Position = columnPosition + k * 20;
                var column = new SchemaColumn();
                long columnNamePosition = ReadOffset(r);
                r.ReadUInt32(); // name hash
                column.DataType = (DataType)r.ReadUInt16();
                r.ReadUInt16(); // flags
                column.Offset = r.ReadUInt32();
                column.Name = ReadString(r, columnNamePosition);
                schema.Columns[k] = column;
            }
            return schema;
        }

        /// <summary>
        /// Reads one value of the given type at the position; the reader is left wherever the
        /// read ended.
        /// </summary>
        private object ReadCell(BinaryReader r, long position, DataType dataType)
        {
            r.BaseStream.Position = position;
            switch (dataType)
            {
                case DataType.Boolean: return r.ReadByte() != 0;
                case DataType.Char8: return (char)r.ReadByte();
                case DataType.Int8: return r.ReadSByte();
                case DataType.UInt8: return r.ReadByte();
                case DataType.Int16: return r.ReadInt16();
                case DataType.UInt16: return r.ReadUInt16();
                case DataType.Int32: return r.ReadInt32();
                case DataType.UInt32: return r.ReadUInt32();
                case DataType.Int64: return r.ReadInt64();
                case DataType.UInt64: return r.ReadUInt64();
                case DataType.Float: return r.ReadSingle();
                case DataType.String8: return ReadString(r, ReadOffset(r));
                case DataType.HashedString8:
                    {
                        long stringPosition = ReadOffset(r);
                        uint hash = r.ReadUInt32();
                        return new StringReference { Value = ReadString(r, stringPosition), Hash = hash };
                    }
                case DataType.Object:
                case DataType.Variant:
                    {
                        long objectPosition = ReadOffset(r);
                        int table = FindTable(objectPosition);
                        return table < 0 ? null : TableData[table].Row[(objectPosition - Tables[table].RowPosition) / Tables[table].RowSize];
                    }
                case DataType.Vector:
                    {
                        long itemPosition = ReadOffset(r);
                        uint count = r.ReadUInt32();
                        var vector = new VectorReference();
                        int table = FindTable(itemPosition);
                        if (table >= 0 && count > 0)
                        {
                            vector.Items = new TableRow[count];
                            Array.Copy(TableData[table].Row, (itemPosition - Tables[table].RowPosition) / Tables[table].RowSize, vector.Items, 0, count);
                        }
                        return vector;
                    }
                case DataType.Float2: return new float[] { r.ReadSingle(), r.ReadSingle() };
                case DataType.Float3: return new float[] { r.ReadSingle(), r.ReadSingle(), r.ReadSingle() };
                case DataType.Float4: return new float[] { r.ReadSingle(), r.ReadSingle(), r.ReadSingle(), r.ReadSingle() };
                case DataType.TableSetReference: return new TableSetReference { Value = r.ReadUInt64() };
                case DataType.ResourceKey:
                    {
                        ulong instance = r.ReadUInt64();
                        uint type = r.ReadUInt32();
                        return new ResourceKeyInstanceFirst(instance, type, r.ReadUInt32());
                    }
                case DataType.LocalizationKey: return new LocalizationKey(r.ReadUInt32());
                default:
                    return null;
            }
        }

        /// <summary>
        /// Index of the table whose rows hold the position, or -1.
        /// </summary>
        private int FindTable(long position)
        {
            if (position >= 0)
            {
                for (int i = 0; i < Tables.Length; i++)
                {
                    var table = Tables[i];
                    if (position >= table.RowPosition && position < table.RowPosition + table.RowSize * TableData[i].Row.Length)
                        return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Reads a relative offset and returns the absolute position it points at, or -1 for the
        /// null offset.
        /// </summary>
        private static long ReadOffset(BinaryReader r)
        {
            long position = r.BaseStream.Position;
            int offset = r.ReadInt32();
            return offset == NullOffset ? -1 : position + offset;
        }

        /// <summary>
        /// Reads the zero-terminated UTF-8 text at the position, or null for -1.
        /// </summary>
        private static string ReadString(BinaryReader r, long position)
        {
            if (position < 0)
                return null;
            r.BaseStream.Position = position;
            var bytes = new MemoryStream();
            int b;
            while ((b = r.BaseStream.ReadByte()) > 0)
                bytes.WriteByte((byte)b);
            return Encoding.UTF8.GetString(bytes.ToArray());
        }
    }

    /// <summary>
    /// One entry of the SimData table list.
    /// </summary>
    public class TableInfo
    {
        /// <summary>
        /// The instance name for the tuning's own tables; null for the tables that only hold the
        /// items of vectors and objects.
        /// </summary>
        public string Name { get; internal set; }

        /// <summary>
        /// The schema of the rows, or null when each row is a single value of the table's type.
        /// </summary>
        public Schema Schema { get; internal set; }

        internal DataType DataType;
        internal uint RowSize;
        internal long RowPosition;
    }

    /// <summary>
    /// The rows of one SimData table.
    /// </summary>
    public class TableData
    {
        public TableRow[] Row { get; internal set; }
    }

    /// <summary>
    /// One row: an object[] with one cell per schema column, or the single value of a table
    /// without schema.
    /// </summary>
    public class TableRow
    {
        public object Value { get; internal set; }

        internal Schema Schema;
    }

    /// <summary>
    /// The layout of a table's rows.
    /// </summary>
    public class Schema
    {
        public string Name { get; internal set; }
        public uint NumColumns { get; internal set; }
        public SchemaColumn[] Columns { get; internal set; }
    }

    /// <summary>
    /// One column of a schema: its name, its type and its offset in the row.
    /// </summary>
    public class SchemaColumn
    {
        public string Name { get; internal set; }

        internal DataType DataType;
        internal uint Offset;
    }
}
