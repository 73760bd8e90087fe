// Stand-in for the game's binary tuning data: writes SimData resources (type 0x545AC67A, "DATA")
// and string tables (STBL, 0x220557DA) in the layouts the game uses, for the stand-in install.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Sims4.Common.Hash;
using Sims4.GameData.Component;
using Sims4.GameData.Resources;

namespace GameStandIn
{
	/// <summary>
	/// The layout of SimData rows: a name and typed columns.
	/// </summary>
	public sealed class SimSchema
	{
		public SimSchema(string name, params (string Name, DataType Type)[] columns)
		{
			Name = name;
			Columns = columns;
		}

		public string Name { get; }
		public (string Name, DataType Type)[] Columns { get; }
	}

	/// <summary>
	/// One row: a cell per schema column. Object cells hold a SimObject, vector cells a SimVector,
	/// resource keys a ResourceKeyInstanceFirst, the other cells plain values.
	/// </summary>
	public sealed class SimObject
	{
		public SimObject(SimSchema schema, params object[] values)
		{
			Schema = schema;
			Values = values;
		}

		public SimSchema Schema { get; }
		public object[] Values { get; }
	}

	/// <summary>
	/// A vector cell: items of one type, or SimObjects for <see cref="DataType.Object"/>.
	/// </summary>
	public sealed class SimVector
	{
		public SimVector(DataType itemType, params object[] items)
		{
			ItemType = itemType;
			Items = items;
		}

		public DataType ItemType { get; }
		public object[] Items { get; }
	}

	/// <summary>
	/// Builds a SimData resource: the named tables come first, then one table per schema or item
	/// type that holds the objects and vector items they point at, then the strings.
	/// </summary>
	public sealed class SimDataWriter
	{
		private sealed class Table
		{
			public string Name;
			public SimSchema Schema;
			public DataType Type;
			public List<object> Rows = new List<object>();
			public int RowSize;
			public long Position;
		}

		private const int NullOffset = int.MinValue;
		private readonly List<Table> tables = new List<Table>();

		/// <summary>
		/// Adds a named table (a tuning instance) whose rows share the first row's schema.
		/// </summary>
		public void AddTable(string name, params SimObject[] rows)
		{
			var table = new Table { Name = name, Schema = rows[0].Schema, Type = DataType.Object };
			table.Rows.AddRange(rows);
			tables.Add(table);
		}

		public byte[] ToArray()
		{
			// Every object and vector reached from the named tables gets its rows in a table of its
			// own schema or item type; a table's rows are walked after they are added.
			var all = new List<Table>(tables);
			var places = new Dictionary<object, (Table Table, int Index)>();
			for (int t = 0; t < all.Count; t++)
			{
				for (int j = 0; j < all[t].Rows.Count; j++)
				{
					if (!(all[t].Rows[j] is SimObject row))
						continue;
					foreach (var value in row.Values)
					{
						var items = value is SimVector vector ? vector.Items : value is SimObject ? new[] { value } : null;
						if (items == null || items.Length == 0)
							continue;
						var schema = (items[0] as SimObject)?.Schema;
						var type = schema != null ? DataType.Object : ((SimVector)value).ItemType;
						var table = all.FirstOrDefault(k => k.Name == null && k.Schema == schema && k.Type == type);
						if (table == null)
							all.Add(table = new Table { Schema = schema, Type = type });
						places[value] = (table, table.Rows.Count);
						table.Rows.AddRange(items);
					}
				}
			}

			var schemas = all.Where(k => k.Schema != null).Select(k => k.Schema).Distinct().ToList();
			var columnOffsets = schemas.ToDictionary(k => k, k => new int[k.Columns.Length]);
			foreach (var schema in schemas)
			{
				int size = 0, align = 1;
				for (int k = 0; k < schema.Columns.Length; k++)
				{
					var type = schema.Columns[k].Type;
					size = Align(size, Alignment(type));
					columnOffsets[schema][k] = size;
					size += Size(type);
					align = Math.Max(align, Alignment(type));
				}
				foreach (var table in all.Where(k => k.Schema == schema))
					table.RowSize = Align(size, align);
			}
			foreach (var table in all.Where(k => k.Schema == null))
				table.RowSize = Size(table.Type);

			// Layout: header, table list, schemas, columns, rows, strings.
			long schemaPosition = 24 + 28 * all.Count;
			var schemaPositions = new Dictionary<SimSchema, long>();
			long position = schemaPosition + 24 * schemas.Count;
			foreach (var schema in schemas)
			{
				schemaPositions[schema] = position;
				position += 20 * schema.Columns.Length;
			}
			foreach (var table in all)
			{
				table.Position = position = Align(position, 16);
				position += table.RowSize * table.Rows.Count;
			}

			var strings = new Dictionary<string, long>();
			var texts = all.Select(k => k.Name).Concat(schemas.SelectMany(k => k.Columns.Select(c => c.Name).Concat(new[] { k.Name })))
				.Concat(all.SelectMany(k => k.Rows.OfType<SimObject>()).SelectMany(k => k.Values.OfType<string>()))
				.Concat(all.Where(k => k.Type == DataType.String8 || k.Type == DataType.HashedString8).SelectMany(k => k.Rows.OfType<string>()));
			foreach (var text in texts.Where(k => k != null).Distinct())
			{
				strings[text] = position;
				position += Encoding.UTF8.GetByteCount(text) + 1;
			}

			var buffer = new MemoryStream();
			using (var w = new BinaryWriter(buffer))
			{
				w.Write(Encoding.ASCII.GetBytes("DATA"));
				w.Write(0x100u);
				WriteOffset(w, 24);
				w.Write(all.Count);
				WriteOffset(w, schemaPosition);
				w.Write(schemas.Count);
				foreach (var table in all)
				{
					WriteOffset(w, table.Name == null ? -1 : strings[table.Name]);
					w.Write(Hash(table.Name));
					WriteOffset(w, table.Schema == null ? -1 : schemaPosition + 24 * schemas.IndexOf(table.Schema));
					w.Write((uint)table.Type);
					w.Write(table.RowSize);
					WriteOffset(w, table.Position);
					w.Write(table.Rows.Count);
				}
				foreach (var schema in schemas)
				{
					WriteOffset(w, strings[schema.Name]);
					w.Write(Hash(schema.Name));
					// This stub writes the name hash again into the schema hash field, where the
					// game's own SimData stores a separate hash for the schema.
					w.Write(Hash(schema.Name));
					w.Write(all.First(k => k.Schema == schema).RowSize);
					WriteOffset(w, schemaPositions[schema]);
					w.Write(schema.Columns.Length);
				}
				foreach (var schema in schemas)
				{
					for (int k = 0; k < schema.Columns.Length; k++)
					{
						WriteOffset(w, strings[schema.Columns[k].Name]);
						w.Write(Hash(schema.Columns[k].Name));
						w.Write((ushort)schema.Columns[k].Type);
						w.Write((ushort)0);
						w.Write(columnOffsets[schema][k]);
						WriteOffset(w, -1);
					}
				}
				foreach (var table in all)
				{
					for (int j = 0; j < table.Rows.Count; j++)
					{
						long rowPosition = table.Position + table.RowSize * j;
						if (table.Schema == null)
						{
							WriteCell(w, rowPosition, table.Type, table.Rows[j], places, strings);
							continue;
						}
						var row = (SimObject)table.Rows[j];
						for (int k = 0; k < row.Values.Length; k++)
							WriteCell(w, rowPosition + columnOffsets[table.Schema][k], table.Schema.Columns[k].Type, row.Values[k], places, strings);
					}
				}
				foreach (var text in strings)
				{
					w.Seek((int)text.Value, SeekOrigin.Begin);
					w.Write(Encoding.UTF8.GetBytes(text.Key));
					w.Write((byte)0);
				}
			}
			return buffer.ToArray();
		}

		private static void WriteCell(BinaryWriter w, long position, DataType type, object value, Dictionary<object, (Table Table, int Index)> places, Dictionary<string, long> strings)
		{
			w.Seek((int)position, SeekOrigin.Begin);
			switch (type)
			{
				case DataType.Boolean: w.Write(Convert.ToBoolean(value)); break;
				case DataType.Char8: w.Write((byte)Convert.ToChar(value)); break;
				case DataType.Int8: w.Write(Convert.ToSByte(value)); break;
				case DataType.UInt8: w.Write(Convert.ToByte(value)); break;
				case DataType.Int16: w.Write(Convert.ToInt16(value)); break;
				case DataType.UInt16: w.Write(Convert.ToUInt16(value)); break;
				case DataType.Int32: w.Write(Convert.ToInt32(value)); break;
				case DataType.UInt32: w.Write(Convert.ToUInt32(value)); break;
				case DataType.Int64: w.Write(Convert.ToInt64(value)); break;
				case DataType.UInt64:
				case DataType.TableSetReference: w.Write(Convert.ToUInt64(value)); break;
				case DataType.Float: w.Write(Convert.ToSingle(value)); break;
				case DataType.String8: WriteOffset(w, value == null ? -1 : strings[(string)value]); break;
				case DataType.HashedString8:
					WriteOffset(w, value == null ? -1 : strings[(string)value]);
					w.Write(Hash((string)value));
					break;
				case DataType.Object:
				case DataType.Vector:
					bool found = value != null && places.ContainsKey(value);
					WriteOffset(w, found ? places[value].Table.Position + places[value].Table.RowSize * places[value].Index : -1);
					if (type == DataType.Vector)
						w.Write(((SimVector)value)?.Items.Length ?? 0);
					break;
				case DataType.Float2:
				case DataType.Float3:
				case DataType.Float4:
					foreach (float f in (float[])value)
						w.Write(f);
					break;
				case DataType.ResourceKey:
					var key = (ResourceKeyInstanceFirst)value;
					w.Write(key.Instance);
					w.Write(key.Type);
					w.Write(key.Group);
					break;
				case DataType.LocalizationKey: w.Write(value is LocalizationKey locKey ? locKey.Key : Convert.ToUInt32(value)); break;
				// Variant cells throw NotSupportedException in this stub, although Size gives them
				// 8 bytes. The game's SimData format does hold Variant cells.
				default: throw new NotSupportedException(type.ToString());
			}
		}

		private static void WriteOffset(BinaryWriter w, long target)
		{
			w.Write(target < 0 ? NullOffset : (int)(target - w.BaseStream.Position));
		}

		private static uint Hash(string text)
		{
			return text == null ? 0 : FNV32.Create().ToUInt32(text);
		}

		private static long Align(long value, int alignment)
		{
			return (value + alignment - 1) / alignment * alignment;
		}

		private static int Align(int value, int alignment)
		{
			return (value + alignment - 1) / alignment * alignment;
		}

		private static int Size(DataType type)
		{
			switch (type)
			{
				case DataType.Boolean: case DataType.Char8: case DataType.Int8: case DataType.UInt8: return 1;
				case DataType.Int16: case DataType.UInt16: return 2;
				case DataType.Int64: case DataType.UInt64: case DataType.TableSetReference: case DataType.HashedString8:
				case DataType.Vector: case DataType.Float2: case DataType.Variant: return 8;
				case DataType.Float3: return 12;
				case DataType.Float4: case DataType.ResourceKey: return 16;
				default: return 4;
			}
		}

		private static int Alignment(DataType type)
		{
			switch (type)
			{
				case DataType.Int64: case DataType.UInt64: case DataType.TableSetReference: case DataType.ResourceKey: return 8;
				default: return Math.Min(Size(type), 4);
			}
		}
	}

	/// <summary>
	/// Writes a string table (STBL version 5) from key/text pairs.
	/// </summary>
	public static class StblWriter
	{
		public static byte[] Write(IDictionary<uint, string> strings)
		{
			var buffer = new MemoryStream();
			using (var w = new BinaryWriter(buffer))
			{
				var texts = strings.ToDictionary(k => k.Key, k => Encoding.UTF8.GetBytes(k.Value));
				w.Write(Encoding.ASCII.GetBytes("STBL"));
				w.Write((ushort)5);
				w.Write((byte)0);
				w.Write((ulong)texts.Count);
				w.Write((ushort)0);
				w.Write((uint)texts.Values.Sum(k => k.Length + 1));
				foreach (var text in texts)
				{
					w.Write(text.Key);
					w.Write((byte)0);
					w.Write((ushort)text.Value.Length);
					w.Write(text.Value);
				}
			}
			return buffer.ToArray();
		}
	}
}
