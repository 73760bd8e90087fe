/*
 * Reads an object definition resource from a file or a seekable stream into a typed property
 * store. Parsing reads a version and the position of a property table, then reads that table's
 * (property, offset) pairs. It then seeks to each offset and decodes the value in the layout
 * chosen for that property in the switch, adding it to a PropertyCollection. The collection keeps
 * one list per value kind and an entry array that maps each property to a kind code and a list
 * slot. The typed getters, the untyped indexer, GetProperty and both enumerators all resolve
 * through that array.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Sims4.GameData.Component;

namespace Sims4.GameData.Resources
{
	public class ObjectDef
	{
		/// <summary>
		/// Property identifiers as they appear in the resource's table; Parse picks the binary
		/// layout of each value from these, and any identifier not listed in its switch is kept as
		/// raw bytes.
		/// </summary>
		public enum PropertyType : uint
		{
			ObjectName = 0xe7f07786,
			TuningName = 0x790fa4bc,
			TuningIID = 0xb994039b,
			ThumbnailReference = 0xcaded888,
			RigReference = 0xe206ae4f,
			SlotReference = 0x8a85aff3,
			ModelReference = 0x8d20acc6,
			FootPrintReference = 0x6c737ad8,
			IIDArray32 = 0xe6e421fb,
			MaterialVariantName = 0xecd5a95f,
			SimoleonPrice32 = 0xe4f4faa4,
			EnvScoresArrayF = 0xdcd08394,
			TAGArray16 = 0x2172aebe,
			PosEnvScoreF = 0x7236beea,
			Bool_0xec3712e6 = 0xec3712e6,
			UInt64_0x52f7f4bc = 0x52f7f4bc,
			Byte_0x1f1c4f7b = 0x1f1c4f7b,
			UInt32x2_0x2143974c = 0x2143974c,
			Bool_0xac8e1bc0 = 0xac8e1bc0,
			Bool_0x62e8e630 = 0x62e8e630,
			UInt32_0x4233f8a0 = 0x4233f8a0,
			_0xf3936a90 = 0xf3936a90,
		}

		/// <summary>
		/// First field of the resource, read before the table position.
		/// </summary>
		ushort version;
		PropertyCollection properties;

		public ObjectDef(string filename)
		{
			Parse(filename);
		}

		public ObjectDef(Stream stream)
		{
			Parse(stream);
		}

		public ushort Version
		{
			get { return version; }
		}

		public PropertyCollection Properties
		{
			get { return properties; }
		}

		/// <summary>
		/// Unboxes the value found by the indexer, so T must match the stored kind exactly: a
		/// SimoleonPrice32 is stored as uint, and asking for int throws InvalidCastException. A
		/// missing key yields null, which throws when T is a value type.
		/// </summary>
		public T GetProperty<T>(PropertyType type)
		{
			return (T)properties[type];
		}

		/// <summary>
		/// One row of the resource's property table: the property identifier and the absolute
		/// stream offset of its value.
		/// </summary>
		private struct Entry
		{
			public PropertyType type;
			public uint offset;
		}

		/// <summary>
		/// Holds values in per-kind lists created on first use, with an entry array that records,
		/// in insertion order, each property's key, kind code and position within its list.
		/// </summary>
		public class PropertyCollection : IEnumerable
		{
			private struct Entry
			{
				public PropertyType key;
				/// <summary>
				/// Kind code linking an entry to its list: 1 bool, 2 byte, 3 ushort, 4 ushort[], 5
				/// uint, 6 uint[], 7 ulong, 8 float, 9 float[], 20 resource key array, 11 string,
				/// 12 raw bytes; 0 marks an unused slot.
				/// </summary>
				public int type;
				public int index;
			}

			private Entry[] entries;
			private int count;

			private List<bool> items_bool;
			private List<byte> items_byte;
			private List<ushort> items_uint16;
			private List<ushort[]> items_uint16s;
			private List<uint> items_uint32;
			private List<uint[]> items_uint32s;
			private List<ulong> items_uint64;
			private List<float> items_float;
			private List<float[]> items_floats;
			private List<ResourceKeyInstanceFirst[]> items_resourceKeys;
			private List<string> items_string;
			private List<byte[]> items_unknown;

			/// <summary>
			/// Parse passes the table's row count, so the array is presized and no growth happens
			/// while parsing.
			/// </summary>
			public PropertyCollection(int capacity)
			{
				entries = new Entry[capacity];
			}

			public int Count
			{
				get { return count; }
			}

			public object this[PropertyType key]
			{
				get { return GetValue(FindKey(key)); }
			}

			/// <summary>
			/// Every Add overload follows the same steps: append to the kind's list, make room,
			/// then record the key, kind code and the new list index at position count. Adding the
			/// same key twice keeps both entries, and lookups return the first.
			/// </summary>
			public void Add(PropertyType key, bool value)
			{
				if (items_bool == null)
					items_bool = new List<bool>();
				items_bool.Add(value);
				Resize(count + 1);
				entries[count].key = key;
				entries[count].type = 1;
				entries[count].index = items_bool.Count - 1;
				++count;
			}

			public void Add(PropertyType key, byte value)
			{
				if (items_byte == null)
					items_byte = new List<byte>();
				items_byte.Add(value);
				Resize(count + 1);
				entries[count].key = key;
				entries[count].type = 2;
				entries[count].index = items_byte.Count - 1;
				++count;
			}

			public void Add(PropertyType key, ushort value)
			{
				if (items_uint16 == null)
					items_uint16 = new List<ushort>();
				items_uint16.Add(value);
				Resize(count + 1);
				entries[count].key = key;
				entries[count].type = 3;
				entries[count].index = items_uint16.Count - 1;
				++count;
			}

			public void Add(PropertyType key, ushort[] value)
			{
				if (items_uint16s == null)
					items_uint16s = new List<ushort[]>();
				items_uint16s.Add(value);
				Resize(count + 1);
				entries[count].key = key;
				entries[count].type = 4;
				entries[count].index = items_uint16s.Count - 1;
				++count;
			}

			public void Add(PropertyType key, uint value)
			{
				if (items_uint32 == null)
					items_uint32 = new List<uint>();
				items_uint32.Add(value);
				Resize(count + 1);
				entries[count].key = key;
				entries[count].type = 5;
				entries[count].index = items_uint32.Count - 1;
				++count;
			}

			public void Add(PropertyType key, uint[] value)
			{
				if (items_uint32s == null)
					items_uint32s = new List<uint[]>();
				items_uint32s.Add(value);
				Resize(count + 1);
				entries[count].key = key;
				entries[count].type = 6;
				entries[count].index = items_uint32s.Count - 1;
				++count;
			}

			public void Add(PropertyType key, ulong value)
			{
				if (items_uint64 == null)
					items_uint64 = new List<ulong>();
				items_uint64.Add(value);
				Resize(count + 1);
				entries[count].key = key;
				entries[count].type = 7;
				entries[count].index = items_uint64.Count - 1;
				++count;
			}

			public void Add(PropertyType key, float value)
			{
				if (items_float == null)
					items_float = new List<float>();
				items_float.Add(value);
				Resize(count + 1);
				entries[count].key = key;
				entries[count].type = 8;
				entries[count].index = items_float.Count - 1;
				++count;
			}

			public void Add(PropertyType key, float[] value)
			{
				if (items_floats == null)
					items_floats = new List<float[]>();
				items_floats.Add(value);
				Resize(count + 1);
				entries[count].key = key;
				entries[count].type = 9;
				entries[count].index = items_floats.Count - 1;
				++count;
			}

			public void Add(PropertyType key, ResourceKeyInstanceFirst[] value)
			{
				if (items_resourceKeys == null)
					items_resourceKeys = new List<ResourceKeyInstanceFirst[]>();
				items_resourceKeys.Add(value);
				Resize(count + 1);
				entries[count].key = key;
				entries[count].type = 20;
				entries[count].index = items_resourceKeys.Count - 1;
				++count;
			}

			public void Add(PropertyType key, string value)
			{
				if (items_string == null)
					items_string = new List<string>();
				items_string.Add(value);
				Resize(count + 1);
				entries[count].key = key;
				entries[count].type = 11;
				entries[count].index = items_string.Count - 1;
				++count;
			}

			public void Add(PropertyType key, byte[] value)
			{
				if (items_unknown == null)
					items_unknown = new List<byte[]>();
				items_unknown.Add(value);
				Resize(count + 1);
				entries[count].key = key;
				entries[count].type = 12;
				entries[count].index = items_unknown.Count - 1;
				++count;
			}

			/// <summary>
			/// Doubles the array when its length is not larger than the requested count, so a full
			/// array of 4 becomes 8 before slot 4 is written.
			/// </summary>
			private void Resize(int count)
			{
				if (entries == null)
					entries = new Entry[1];
				else if (entries.Length <= count)
				{
					Entry[] e = new Entry[entries.Length * 2];
					entries.CopyTo(e, 0);
					entries = e;
				}
			}

			/// <summary>
			/// Returns the list index of the first entry that matches both the key and the kind
			/// code, or -1 when there is no such entry. The scan covers the whole array, including
			/// slots that are not yet used.
			/// </summary>
			private int FindKey(PropertyType key, int type)
			{
				if (entries != null)
				{
					int n = entries.Length;
					for (int i = 0; i < n; ++i)
						if (entries[i].key == key && entries[i].type == type)
							return entries[i].index;
				}
				return -1;
			}

			/// <summary>
			/// Matches the key alone, whatever its kind; when nothing matches, it returns a default
			/// Entry with kind 0, which GetValue turns into null.
			/// </summary>
			private Entry FindKey(PropertyType key)
			{
				if (entries != null)
				{
					int n = entries.Length;
					for (int i = 0; i < n; ++i)
						if (entries[i].key == key)
							return entries[i];
				}
				return new Entry();
			}

			/// <summary>
			/// The typed getters return false, zero, an empty string or an empty array when the key
			/// is missing or is stored under another kind; for example, GetUInt16 on the uint
			/// SimoleonPrice32 returns 0.
			/// </summary>
			public bool GetBool(PropertyType key)
			{
				int index = FindKey(key, 1);
				return index >= 0 ? items_bool[index] : false;
			}

			public byte GetByte(PropertyType key)
			{
				int index = FindKey(key, 2);
				if (index >= 0)
					return items_byte[index];
				return 0;
			}

			public UInt16 GetUInt16(PropertyType key)
			{
				int index = FindKey(key, 3);
				if (index >= 0)
					return items_uint16[index];
				return 0;
			}

			public UInt16[] GetUInt16s(PropertyType key)
			{
				int index = FindKey(key, 4);
				if (index >= 0)
					return items_uint16s[index];
				return new UInt16[0];
			}

			public UInt32 GetUInt32(PropertyType key)
			{
				int index = FindKey(key, 5);
				if (index >= 0)
					return items_uint32[index];
				return 0;
			}

			public UInt32[] GetUInt32s(PropertyType key)
			{
				int index = FindKey(key, 6);
				if (index >= 0)
					return items_uint32s[index];
				return new UInt32[0];
			}

			public UInt64 GetUInt64(PropertyType key)
			{
				int index = FindKey(key, 7);
				if (index >= 0)
					return items_uint64[index];
				return 0;
			}

			public Single GetSingle(PropertyType key)
			{
				int index = FindKey(key, 8);
				if (index >= 0)
					return items_float[index];
				return 0;
			}

			public Single[] GetSingles(PropertyType key)
			{
				int index = FindKey(key, 9);
				if (index >= 0)
					return items_floats[index];
				return new float[0];
			}

			public ResourceKeyInstanceFirst[] GetResourceKeys(PropertyType key)
			{
				int index = FindKey(key, 20);
				if (index >= 0)
					return items_resourceKeys[index];
				return new ResourceKeyInstanceFirst[0];
			}

			public string GetString(PropertyType key)
			{
				int index = FindKey(key, 11);
				if (index >= 0)
					return items_string[index];
				return String.Empty;
			}

			public Byte[] GetUnknown(PropertyType key)
			{
				int index = FindKey(key, 12);
				if (index >= 0)
					return items_unknown[index];
				return new Byte[0];
			}

			private object GetValue(Entry entry)
			{
				// Boxes the value from the list named by the kind code. An entry with key or kind
				// 0 gives null, and an index past the end of the list gives that kind's default.
				if (entry.key != 0 && entry.type != 0)
					switch (entry.type)
					{
						case 1: return items_bool?.Count > entry.index ? items_bool[entry.index] : false;
						case 2: return items_byte?.Count > entry.index ? items_byte[entry.index] : (byte)0;
						case 3: return items_uint16?.Count > entry.index ? items_uint16[entry.index] : 0;
						case 4: return items_uint16s?.Count > entry.index ? items_uint16s[entry.index] : new UInt16[0];
						case 5: return items_uint32?.Count > entry.index ? items_uint32[entry.index] : 0;
						case 6: return items_uint32s?.Count > entry.index ? items_uint32s[entry.index] : new UInt32[0];
						case 7: return items_uint64?.Count > entry.index ? items_uint64[entry.index] : (UInt64)0;
						case 8: return items_float?.Count > entry.index ? items_float[entry.index] : 0;
						case 9: return items_floats?.Count > entry.index ? items_floats[entry.index] : new float[0];
						case 20: return items_resourceKeys?.Count > entry.index ? items_resourceKeys[entry.index] : new ResourceKeyInstanceFirst[0];
						case 11: return items_string?.Count > entry.index ? items_string[entry.index] : String.Empty;
						case 12: return items_unknown?.Count > entry.index ? items_unknown[entry.index] : new Byte[0];
					}
				return null;
			}

			/// <summary>
			/// Flattens every resource-key-array property into one sequence, pairing each key in
			/// the array with its owning property; unused slots have kind 0 and are skipped.
			/// </summary>
			public IEnumerable<KeyValuePair<PropertyType, ResourceKeyInstanceFirst>> ResourceKeys
			{
				get
				{
					if (count > 0)
						foreach (var i in entries)
							if (i.type == 20)
								foreach (var rk in items_resourceKeys[i.index])
									yield return new KeyValuePair<PropertyType, ResourceKeyInstanceFirst>(i.key, rk);
				}
			}

			public IEnumerator GetEnumerator()
			{
				return new Enumerator(this);
			}

			/// <summary>
			/// Walks the first count entries in insertion order and builds each value through
			/// GetValue when Current is read; the public GetEnumerator exposes it as a non-generic
			/// IEnumerator, so foreach yields boxed pairs.
			/// </summary>
			private class Enumerator : IEnumerator<KeyValuePair<PropertyType, object>>
			{
				private PropertyCollection collection;
				private int index = -1;
				public Enumerator(PropertyCollection owner)
				{
					collection = owner;
				}

				public KeyValuePair<PropertyType, object> Current
				{
					get { return new KeyValuePair<PropertyType, object>(collection.entries[index].key, collection.GetValue(collection.entries[index])); }
				}

				object IEnumerator.Current
				{
					get { return Current; }
				}

				public void Dispose()
				{
					collection = null;
					index = -1;
				}

				public bool MoveNext()
				{
					// Stops at count rather than at the array length, so the spare capacity left
					// by Resize is never visited.
					if (index + 1 < collection.count)
					{
						++index;
						return true;
					}
					return false;
				}

				public void Reset()
				{
					index = -1;
				}
			}
		}

		/// <summary>
		/// Reads a 32-bit element count and rejects it if it is negative or needs more bytes than
		/// remain in the stream. The product is computed as a long so that large counts cannot
		/// wrap; for example, n = 10 with elementSize 4 needs 40 bytes and throws if only 30
		/// remain.
		/// </summary>
		private static int ReadLength(BinaryReader reader, int elementSize)
		{
			int n = reader.ReadInt32();
			long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
			if (n < 0 || (long)n * elementSize > remaining)
				throw new InvalidDataException("Length exceeds the remaining resource data.");
			return n;
		}

		private void Parse(string filename)
		{
			// The file stream is disposed after parsing; the stream overload leaves closing to its
			// caller.
			using (FileStream stream = File.OpenRead(filename))
				Parse(stream);
		}

		private void Parse(Stream stream)
		{
			// leaveOpen is true so that disposing the reader does not close the caller's stream;
			// the stream must support Seek, because values are reached by absolute offsets.
			using (BinaryReader reader = new BinaryReader(stream, System.Text.Encoding.UTF8, true))
			{
				version = reader.ReadUInt16();
				// Absolute position of the property table; it is also used below as the end of the
				// last value's raw data.
				uint p = reader.ReadUInt32();
				stream.Seek(p, SeekOrigin.Begin);

				ushort count = reader.ReadUInt16();
				Entry[] entries = new Entry[count];
				for (int i = 0; i < count; ++i)
				{
					entries[i].type = (PropertyType)reader.ReadUInt32();
					entries[i].offset = reader.ReadUInt32();
				}

				// All table rows are read before any value, because decoding a value moves the
				// stream position away from the table.
				properties = new PropertyCollection(count);
				for (int i = 0; i < count; ++i)
				{
					// Each value is located by its own absolute offset, so the order of the rows
					// does not need to match the order of the data.
					stream.Seek(entries[i].offset, SeekOrigin.Begin);
					switch (entries[i].type)
					{
						case PropertyType.ObjectName:
						case PropertyType.TuningName:
						case PropertyType.MaterialVariantName:
							properties.Add(entries[i].type, System.Text.Encoding.ASCII.GetString(reader.ReadBytes(ReadLength(reader, 1))));
							break;
						case PropertyType.TuningIID:
						case PropertyType.UInt64_0x52f7f4bc:
							properties.Add(entries[i].type, reader.ReadUInt64());
							break;
						case PropertyType.SlotReference:
						case PropertyType.ModelReference:
						case PropertyType.FootPrintReference:
						case PropertyType.RigReference:
						case PropertyType.ThumbnailReference:
						{
							// The length prefix counts bytes, and zero gives an empty array.
							// Otherwise the key count is bytes divided by 4, and each key is built
							// from four 32-bit reads, with the first two joined into a 64-bit
							// value whose high half comes first.
							int bytes = ReadLength(reader, 1);
							if (bytes == 0)
								properties.Add(entries[i].type, new ResourceKeyInstanceFirst[0]);
							else
							{
								int n = bytes / 4;
								ResourceKeyInstanceFirst[] array = new ResourceKeyInstanceFirst[n];
								for (int u = 0; u < n; ++u)
									array[u] = new ResourceKeyInstanceFirst((UInt64)reader.ReadUInt32() << 32 | reader.ReadUInt32(), reader.ReadUInt32(), reader.ReadUInt32());
								properties.Add(entries[i].type, array);
							}
							break;
						}
						case PropertyType.IIDArray32:
						{
							// The prefix is an element count, checked at 4 bytes per element.
							int n = ReadLength(reader, 4);
							uint[] array = new uint[n];
							for (int y = 0; y < n; ++y)
								array[y] = reader.ReadUInt32();
							properties.Add(entries[i].type, array);
							break;
						}
						case PropertyType.SimoleonPrice32:
							properties.Add(entries[i].type, reader.ReadUInt32());
							break;
						case PropertyType.PosEnvScoreF:
							properties.Add(entries[i].type, reader.ReadSingle());
							break;
						case PropertyType.EnvScoresArrayF:
						{
							int n = ReadLength(reader, 4);
							float[] array = new float[n];
							for (int y = 0; y < n; ++y)
								array[y] = reader.ReadSingle();
							properties.Add(entries[i].type, array);
							break;
						}
						case PropertyType.TAGArray16:
						{
							// The TAG array prefix is also an element count, checked at 2 bytes
							// per element.
							int n = ReadLength(reader, 2);
							ushort[] array = new ushort[n];
							for (int y = 0; y < n; ++y)
								array[y] = reader.ReadUInt16();
							properties.Add(entries[i].type, array);
							break;
						}
						case PropertyType.Bool_0xec3712e6:
						case PropertyType.Bool_0x62e8e630:
						{
							// Read directly from the stream as a single byte; the end of the
							// stream gives -1, which is stored as false.
							int b = stream.ReadByte();
							properties.Add(entries[i].type, b > 0);
							break;
						}
						case PropertyType.Byte_0x1f1c4f7b:
						case PropertyType.Bool_0xac8e1bc0:
							// Stored as a byte, even for the identifier named Bool; the end of the
							// stream gives -1, which the cast turns into 255.
							properties.Add(entries[i].type, (byte)stream.ReadByte());
							break;
						case PropertyType.UInt32x2_0x2143974c:
							// Kept as a two-element uint array under kind 6, the same kind as
							// IIDArray32.
							properties.Add(entries[i].type, new UInt32[] { reader.ReadUInt32(), reader.ReadUInt32() });
							break;
						case PropertyType.UInt32_0x4233f8a0:
							properties.Add(entries[i].type, reader.ReadUInt32());
							break;
						case PropertyType._0xf3936a90:
							properties.Add(entries[i].type, reader.ReadBytes(ReadLength(reader, 1)));
							break;
						default:
						{
							try
							{
								// With no known layout, the size is taken as the gap to the next
								// row's offset, or to the table position for the last row; offsets
								// 100 and 140 give 40 bytes. Any exception, such as a negative
								// size when the offsets are out of order, drops the property
								// without a trace.
								byte[] data = new byte[i < count - 1 ? (int)(entries[i + 1].offset - entries[i].offset) : (int)(p - entries[i].offset)];
								stream.Read(data, 0, data.Length);
								properties.Add(entries[i].type, data);
							}
							catch
							{
							}
						}
						break;
					}
				}
			}
		}
	}
}
