using System;
using System.Text;

namespace SeldaZa.Text {
	/// <summary>
	/// Utils to convert binary data to hexadecimal text.
	/// </summary>
	public static class HexConverter {
		/// <summary>
		/// Determines the padding of the row header string.
		/// Based on the linecount
		/// </summary>
		private static int CalcRowPadding(int linecount) {
			// The uint cast makes a negative count compare as large and get the widest padding.
			uint count = (uint)linecount;
			if (count < 0x00000010) {
				return 4;
			}
			if (count < 0x00001000) {
				return 6;
			}
			if (count < 0x00100000) {
				return 8;
			}
			return 10;
		}

		/// <summary>
		/// See the other overloads of this method for a description
		/// </summary>
		public static string ToString(byte[] data, bool addHeaders = true) {
			return ToString(data, 0, data.Length, 0, 0, addHeaders);
		}

		/// <summary>
		/// See the other overloads of this method for a description
		/// </summary>
		public static string ToString(byte[] data, int startIndex, bool addHeaders = true) {
			// A length of -1 makes the main overload take everything from startIndex to the end of
			// the array.
			return ToString(data, startIndex, -1, 0, 0, addHeaders);
		}

		/// <summary>
		/// Returns a hexcoded string based on the bytes passed:
		///  [0:16]:  row offset in hexcode
		///  [1:16]:  hexcode of the 16 bytes
		///  [2:16]:  formatted string of the 16 bytes
		/// </summary>
		/// <param name="data">Array of bytes to convert to hex</param>
		/// <param name="length">The number of bytes to convert, if -1 convert entire array</param>
		/// <param name="maxBytesToRead">Maximum number of bytes to convert to hex</param>
		/// <param name="padding">Extra padding to add to each of the hex lines</param>
		/// <param name="addHeaders">If true adds the 0x00110022 ... rows and headers</param>
		/// <returns>A formatted hex string of the data array</returns>
		public static string ToString(byte[] data, int startIndex, int length, int maxBytesToRead = 0, int padding = 0, bool addHeaders = true) {
			if (startIndex < 0) {
				throw new ArgumentOutOfRangeException(nameof(startIndex));
			}

			if (length == -1) {
				length = data.Length - startIndex;
			}

			if (length < 0) {
				throw new ArgumentOutOfRangeException(nameof(length));
			}

			if (startIndex + length > data.Length) {
				throw new ArgumentOutOfRangeException(nameof(length));
			}

			if (maxBytesToRead == 0) {
				// Zero means the default cap of 5,120,000 bytes; -1 means no cap beyond length.
				maxBytesToRead = 5 * 1000 * 1024;
			} else if (maxBytesToRead == -1) {
				maxBytesToRead = length;
			}

			if (maxBytesToRead < 0) {
				throw new ArgumentOutOfRangeException(nameof(maxBytesToRead));
			}

			int dataLength = length > maxBytesToRead ? maxBytesToRead : length;
			// Ceiling division by 16, e.g. 33 bytes give 2 full lines plus 1, so 3.
			int lineCount = dataLength >> 4;            // /16
			if (dataLength % 16 > 0) {
				lineCount += 1;
			}

			int rowPadding = addHeaders ? CalcRowPadding(lineCount) : 0;
			int textPadding;
			if (padding < 0) {
				// A negative padding sets a minimum row header width instead of adding to it, and
				// the text rows get no extra indent.
				if (-padding > rowPadding) {
					rowPadding = -padding;
				}
				textPadding = 0;
			} else {
				rowPadding += padding;
				textPadding = padding;
			}

			// Capacity estimate only: about 68 characters per row plus the header width, with
			// three extra rows for headers.
			StringBuilder sb = new StringBuilder(addHeaders ? (lineCount + 3) * 68 + lineCount * rowPadding : lineCount * 68 + lineCount * rowPadding);
			if (addHeaders) {
				sb.Append(' ', rowPadding).Append("  0001 0203 0405 0607 0809 0A0B 0C0D 0E0F   0123456789ABCDEF").AppendLine();
				sb.Append(' ', rowPadding).Append("┌────────────────────────────────────────").AppendLine();
			}

			int pad = 0;
			// With zero length and startIndex equal to data.Length the loop body never runs, so p
			// is not read.
			int p = Math.Min(startIndex, data.Length);
			int end = startIndex + dataLength;
			byte[] rawBytes = new byte[16];

			for (int lineIndex = 0; lineIndex < dataLength; lineIndex += 16) {
				// line hex header
				if (addHeaders) {
					// Offsets are row numbers times 16 in lowercase hex, e.g. row 3 gives "30| ".
					string rowOffsetStr = $"{pad++ << 4:x}| ";
					int rowOffsetLength = rowOffsetStr.Length;
					if ((rowOffsetLength & 1) == 1) { // Must be even (16-bit per 4 digits)
						rowOffsetStr = "0" + rowOffsetStr;
						rowOffsetLength++;
					}
					if (rowOffsetLength < rowPadding) {
						sb.Append(' ', rowPadding - rowOffsetLength);
					}
					sb.Append("0x").Append(rowOffsetStr);
				} else {
					sb.Append(' ', textPadding);
				}

				var rawBytesIndex = 0;
				for (var i = 0; i < 16; i++) {
					// Two hex digits per byte
					var b = data[p++];

					// 48 maps 0-9 to '0'-'9' and 87 maps 10-15 to 'a'-'f'.
					sb.Append((char)((b >> 4) + (b >> 4 > 9 ? 87 : 48)));
					sb.Append((char)((b & 0xf) + ((b & 0xf) > 9 ? 87 : 48)));

					// Display the 16 chars to the right
					if (b >= 0 && b <= 0x1f || b == 0x7f) {
						rawBytes[i] = 0x2e;
					} else if (b == 0x90) {
						rawBytes[i] = 0x20;
					} else {
						rawBytes[i] = b;
					}
					rawBytesIndex++;

					// A space follows every odd byte, so bytes print in pairs of four hex digits.
					if (i > 0 && (i & 0x1) == 1) {
						sb.Append(' ');
					}

					if (p >= end) {
						break;
					}
				}
				// Number of missing bytes on a short last row; each missing byte needs two digits
				// plus half a pair separator, e.g. 3 missing give 6 + 1 + 1 = 8 spaces.
				int overflow = 16 - (p - startIndex) % 16;
				if (overflow < 16)
					sb.Append(' ', (overflow << 1) + (overflow >> 1) + (overflow & 1));
				// Only the bytes read this row are decoded, so a short last row does not repeat
				// earlier bytes.
				sb.Append("  ").Append(Encoding.Default.GetString(rawBytes, 0, rawBytesIndex)).AppendLine();

				if (p >= end) {
					break;
				}
			}

			// A note is written only when the cap cut the data short.
			if (dataLength < length) {
				if (addHeaders) {
					sb.Append(' ', rowPadding + 2);
				} else if (textPadding > 0) {
					sb.Append(' ', textPadding);
				}
				sb.AppendLine("... // Remaining data skipped !");
			}

			return sb.ToString();
		}
	}
}
