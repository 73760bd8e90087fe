using System;
using System.Text;
using System.Collections.Generic;

namespace SeldaZa.Web {

	public sealed partial class BasicHtmlDocument {
		/// <summary>
		/// Appends readable text of element to sb: text between children is taken straight from
		/// content and whitespace is collapsed, then a line break or separator is added by tag.
		/// Errors are swallowed so one bad offset does not stop extraction.
		/// </summary>
		private StringBuilder ExtractText(StringBuilder sb, BasicHtmlElement element) {
			int begin = sb.Length;
			try {

				// pass childs
				if (element.FirstChild != null) {
					int startindex, endindex = 0, length;
					StringBuilder b;

					// first verify if some inner text before
					length = element.FirstChild.Indexer.Start - element.Indexer.InStart;
					b = new StringBuilder(content.Substring(element.Indexer.InStart, length));

					if (length > 0)
						// clean all excessive white spaces
						CleanText(b, element, endindex, b.Length);

					// this startindex should be with length of b!! update it!
					startindex = endindex = b.Length;

					for (int i = 0; i < element.ChildCount; i++) {
						BasicHtmlElement node = element.Children[i];
						ExtractText(b, node);

						// update startindex with length of string builder
						startindex = endindex = b.Length;

						// obtain next clild lenghts from projected end of this child
						if (i < element.ChildCount - 1) {
							var sibling = element.Children[i + 1];
							length = sibling.Indexer.Start - node.Indexer.End;

							// some text until next child...
							if (length > 0)
								CleanText(b.Append(content.Substring(node.Indexer.End, length)), element, startindex, b.Length);

							// obtain start index and end index for next loop cleantext
							startindex = endindex = b.Length;
						}
					}

					// after inner childs we should get from this last child until the end of some last withespace(?) until parent end!
					BasicHtmlElement child = element.LastChild;
					if (element.Indexer.InEnd - child.Indexer.End > 0) {
						length = element.Indexer.InEnd - child.Indexer.End;
						if (length > 0)
							CleanText(b.Append(content.Substring(child.Indexer.End, length)), element, startindex, b.Length);
						startindex = endindex = b.Length;
					}

					sb.Append(b.ToString());
				} else {
					// if don't have children we should get text that is all from openned tag to closed tag
					int length = element.Indexer.InEnd - element.Indexer.InStart;

					if (length > 0) {
						StringBuilder b = new StringBuilder(content.Substring(element.Indexer.InStart, length));

						// Whitespace inside code elements is kept as is.
						if (element.TagName != "code") {
							int index = 0;
							for (; index < length && char.IsWhiteSpace(b[index]); index++) ;
							if (index > 0)
								b.Remove(0, index);
							// Inline elements keep trailing whitespace so words next to them stay
							// apart.
							if (!IsInlineElement(element.TagName))
								while (b.Length > 0 && char.IsWhiteSpace(b[b.Length - 1]))
									b.Remove(b.Length - 1, 1);

							index = 0;
							for (; index < b.Length; index++)
								if (char.IsWhiteSpace(b[index])) {
									// A lone whitespace character between words becomes a single
									// space; a run of whitespace is cut to one space.
									if (b[index] != ' ' && index + 1 < b.Length && !char.IsWhiteSpace(b[index + 1])) {
										b[index] = ' ';
									} else {
										int i = index + 1;
										for (; i < b.Length && char.IsWhiteSpace(b[i]); i++) ;
										if (i != index) {
											if (i - index > 1)
												b.Remove(index + 1, i - (index + 1));
											b[index] = ' ';
										}
									}
								}
						}

						sb.Append(b.ToString());
					}
				}
			} catch (Exception) { }

			if (sb.Length > 0)
				switch (element.TagName) {
					case "fieldset":
					case "p":
					case "br":
						// add a line between paragraph
						sb.Append(Environment.NewLine);
						break;
					case "h1":
					case "h2":
					case "h3":
					case "h4":
					case "h5":
					case "h6":
					case "h7":
					case "legend":
						// add a double line between heading tag
						sb.Append(Environment.NewLine).Append(Environment.NewLine);
						break;
					case "ul":
						sb.Append(Environment.NewLine);
						break;
					case "li":
						// before this we can't assure if li is added to lines
						sb.Append(Environment.NewLine);
						// Bullets are inserted at the first non-whitespace position of this item's
						// text, when the list has more than one item.
						if (element.Parent != null && element.Parent.FirstChild != element.Parent.LastChild) {
							int i = begin;
							for (; i < sb.Length && char.IsWhiteSpace(sb[i]); i++) ;
							sb.Insert(i, "• ");
						}
						break;
					case "tr":
						sb.Append(Environment.NewLine);
						break;
					case "td":
						// Cells are separated by " | " except after the last cell, and not at all
						// when the row has one cell.
						if (element.Parent.LastChild != element && element.Parent.LastChild != element.Parent.FirstChild)
							sb.Append(" | ");
						break;
				}

			return sb;
		}
		/// <summary>
		/// Trims whitespace at both ends of sb from start onward and collapses runs to one space;
		/// code elements are left untouched.
		/// </summary>
		private StringBuilder CleanText(StringBuilder sb, BasicHtmlElement element, int start, int end) {
			if (end - start > 0 && element.TagName != "code") {
				int length = sb.Length;

				// remove first spaces
				int pos = start, i = start;
				for (; i < length && char.IsWhiteSpace(sb[i]); i++) ;
				if (i - pos > 0)
					sb.Remove(pos, i - pos);

				// remove last spaces
				pos = i = sb.Length - 1;
				for (; i > start && char.IsWhiteSpace(sb[i]); i--) ;
				if (pos - i > 0) {
					if (i != pos && !char.IsWhiteSpace(sb[i]))
						i++;
					sb.Remove(i, pos - i);
				}

				// clean duplicated white spaces
				pos = start;
				for (; pos < sb.Length; pos++)
					if (char.IsWhiteSpace(sb[pos])) {
						if (sb[pos] != ' ' && pos + 1 < sb.Length && !char.IsWhiteSpace(sb[pos + 1])) {
							sb[pos] = ' ';
						} else {
							length = sb.Length;

							i = pos + 1;
							for (; i < length && char.IsWhiteSpace(sb[i]); i++) ;

							if (i != pos) {
								if (i - pos > 1)
									sb.Remove(pos + 1, i - (pos + 1));
								sb[pos] = ' ';
							}
						}
					}
			}

			return sb;
		}

		/// <summary>
		/// Removes each element by setting its outer HTML to an empty string.
		/// </summary>
		internal void RemoveItems(params BasicHtmlElement[] items) {
			foreach (BasicHtmlElement item in items)
				item.OuterHtml = "";
		}

		internal string GetOuterHtml(BasicHtmlElement element) {
			return content.Substring(element.Indexer.OutStart, element.Indexer.OutEnd - element.Indexer.OutStart);
		}
		internal string GetOuterText(BasicHtmlElement element) {
			return GetInnerText(element);
		}
		internal string GetInnerHtml(BasicHtmlElement element) {
			return content.Substring(element.Indexer.InStart, element.Indexer.InEnd - element.Indexer.InStart);
		}
		internal string GetInnerText(BasicHtmlElement element) {
			var sb = new StringBuilder();
			ExtractText(sb, element);
			while (sb.Length>0 && char.IsWhiteSpace(sb[sb.Length-1]))
				sb.Remove(sb.Length-1,1);

			return BasicHtmlElementHelper.UnEscapeText(sb).ToString();
		}
		/// <summary>
		/// Returns the text between the tag name and the closing "&gt;" or "/&gt;", trimmed; for
		/// comments up to two trailing dashes are dropped.
		/// </summary>
		internal string GetAttributes(BasicHtmlElement element) {
			int start = element.Indexer.OutStart + element.TagName.Length + 1;

			int end = element.Indexer.InStart - 1;
			if (content[end] == '/')
				end--;

			if (element.TagName == "!--") {
				// ignore comments values <!-- */ attributes */ -->
				for (int i = 0; i < 2; i++)
					if (end > start && content[end - 1] == '-')
						end--;
			}

			for (; char.IsWhiteSpace(content[start]); start++) ;
			// clear right side of attributes
			for (; end > start && char.IsWhiteSpace(content[end - 1]); end--) ;

			return content.Substring(start, end - start);
		}
		/// <summary>
		/// Returns the value of attrName, without quotes, or null when absent or given no "=". The
		/// first character of attrName is compared lower-cased, so attrName is expected in lower
		/// case.
		/// </summary>
		internal string GetAttribute(BasicHtmlElement element, string attrName) {
			string attributes = GetAttributes(element);
			if (attributes != null && element.TagName != "!--" && element.TagName != "!") {
				int startIndex = 0, count = attributes.Length, len = attrName.Length;
				while (startIndex < count) {
					int scanIndex = startIndex;

					// skip until we find attrName first char
					for (; scanIndex < count && char.ToLower(attributes[scanIndex]) != attrName[0]; scanIndex++) ;

					// no attributes to process
					if (scanIndex + len >= count)
						break;

					int currentIndex = attributes.IndexOf(attrName, scanIndex, len, StringComparison.OrdinalIgnoreCase);
					if (currentIndex != -1 && (currentIndex == 0 || char.IsWhiteSpace(attributes[currentIndex - 1]))) {
						scanIndex = currentIndex + len;

						// skip whitespace
						for (; char.IsWhiteSpace(attributes[scanIndex]); scanIndex++);

						if (attributes[scanIndex] == '=') {
							scanIndex++;

							// skip whitespace
							for (; char.IsWhiteSpace(attributes[scanIndex]); scanIndex++);

							if (attributes[scanIndex] == '"' || attributes[scanIndex] == '\'') {
								currentIndex = (scanIndex+=1);
								GetAttributeValue(attributes, ref currentIndex, count, attributes[scanIndex-1]);
							} else {
								// read value -- when no attribute [aa=foo bar=hello] => [aa="foo" bar="hello"]
								currentIndex = scanIndex;
								for (; currentIndex < count && !char.IsWhiteSpace(attributes[currentIndex]); currentIndex++) ;
							}

							return attributes.Substring(scanIndex, currentIndex - scanIndex);
						}
					} else {
						scanIndex++;
					}

					startIndex = scanIndex;
				}
			}

			return null;
		}

		/// <summary>
		/// Replaces the element's outer text in content, drops its nodes and the elements of nodes
		/// inside it, shifts later offsets by the length change, then re-parses the new text in
		/// place.
		/// </summary>
		internal void SetOuterHtml(BasicHtmlElement element, string value) {
			// diff is old length minus new; example: replacing 20 characters with 5 gives 15, so
			// later offsets move back by 15.
			int diff = (element.Indexer.OutEnd - element.Indexer.OutStart) - value.Length;

			var sb = new StringBuilder(content);
			// content save
			sb.Remove(element.Indexer.OutStart, element.Indexer.OutEnd - element.Indexer.OutStart);
			sb.Insert(element.Indexer.OutStart, value);

			// node list save
			if (!element.Indexer.open.isClosed) {
				// if element has separated end tags, we should remove all elements that between some?...
				for (int i = element.Indexer.close.index - 1; i > element.Indexer.open.index; i--) {
					ElementNode node = nodes[i];
					if (node.isOpen) // remove from all elements
						all.Remove(node.element);
					nodes.Remove(node);
				}
			}
			if (element.Indexer.open != null)
				nodes.Remove(element.Indexer.open);
			if (element.Indexer.close != null)
				nodes.Remove(element.Indexer.close);

			for (int i = element.Indexer.open.index; i < nodes.Count; i++) {
				nodes[i].index = i;
				nodes[i].start -= diff;
				nodes[i].end -= diff;
			}

			if (element.Indexer.close != null) {
				element.Indexer.close.start -= diff;
				element.Indexer.close.end -= diff;
			} else {
				// auto closed element
				element.Indexer.open.end -= diff;
			}

			content = sb.ToString();
			Parse(element, false);
		}
		internal void SetOuterText(BasicHtmlElement element, string value) {
		}
		/// <summary>
		/// Replaces the inner text and re-parses it under the same element; the element needs a
		/// close node.
		/// </summary>
		internal void SetInnerHtml(BasicHtmlElement element, string value) {
			int diff = (element.Indexer.InEnd - element.Indexer.InStart) - value.Length;

			var sb = new StringBuilder(content);
			// content save
			sb.Remove(element.Indexer.InStart, element.Indexer.InEnd - element.Indexer.InStart);
			sb.Insert(element.Indexer.InStart, value);

			// innerHtml is parsed again below, so we should clear element childs in tree
			if (element.ChildCount > 0)
				element.Children.Clear();

			// node list save
			for (int i = element.Indexer.close.index - 1; i > element.Indexer.open.index; i--) {
				ElementNode node = nodes[i];
				if (node.isOpen) // remove from all elements
					all.Remove(node.element);
				nodes.Remove(node);
			}

			for (int i = element.Indexer.open.index + 1; i < nodes.Count; i++) {
				nodes[i].index = i;
				nodes[i].start -= diff;
				nodes[i].end -= diff;
			}

			content = sb.ToString();
			Parse(element);
		}
		/// <summary>
		/// Replaces inner content with value, its '&amp;', '&lt;' and '&gt;' escaped, and drops inner nodes.
		/// </summary>
		internal void SetInnerText(BasicHtmlElement element, string value) {
			value = value.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");
			int diff = (element.Indexer.InEnd - element.Indexer.InStart) - value.Length;

			var sb = new StringBuilder(content);
			// content save
			sb.Remove(element.Indexer.InStart, element.Indexer.InEnd - element.Indexer.InStart);
			sb.Insert(element.Indexer.InStart, value);

			// we should clear element childs in tree
			if (element.ChildCount > 0)
				element.Children.Clear();
			// node list save
			for (int i = element.Indexer.close.index - 1; i > element.Indexer.open.index; i--) {
				ElementNode node = nodes[i];
				if (node.isOpen) // remove from all elements
					all.Remove(node.element);
				nodes.Remove(node);
			}

			for (int i = element.Indexer.open.index + 1; i < nodes.Count; i++) {
				nodes[i].index = i;
				nodes[i].start -= diff;
				nodes[i].end -= diff;
			}

			content = sb.ToString();
		}
		/// <summary>
		/// Replaces everything between the tag name and the tag end with value, adding a leading
		/// space so the name and value stay apart, and shifts later offsets.
		/// </summary>
		internal void SetAttributes(BasicHtmlElement element, string value) {
			if (element.TagName == "!--")
				return;

			if (element.Indexer.open == null)
				throw new Exception();

			// value maybe empty
			value = value == null ? string.Empty : value.Trim();

			int diff, start, end = element.Indexer.OutStart + element.TagName.Length + 1, outEnd = element.Indexer.InStart - 1;
			if (content[outEnd] == '/')
				outEnd--;
			
			// find initial start
			if (!string.IsNullOrWhiteSpace(value)) {
				// we should find start of value if it isn't empty
				for (; char.IsWhiteSpace(content[end]); end++) ;

				// we should add white space to end let the tags distinct with values
				if (!char.IsWhiteSpace(content[end]))
					value = " " + value;
			} else {
				// if value is empty, remove old element values
				for (; end < outEnd && !char.IsWhiteSpace(content[end]); end++) ;
			}

			start = outEnd;

			diff = start - end - value.Length;

			// content save
			var sb = new StringBuilder(content);
			sb.Remove(end, start - end);
			sb.Insert(end, value);

			// node list save
			element.Indexer.open.end -= diff;

			for (int i = element.Indexer.open.index + 1; i < nodes.Count; i++) {
				nodes[i].start -= diff;
				nodes[i].end -= diff;
			}

			content = sb.ToString();
		}

		/// <summary>
		/// Changes the value of an existing attribute, or removes the value when value is empty;
		/// the whole attribute text is then rewritten through SetAttributes.
		/// </summary>
		internal void SetAttribute(BasicHtmlElement element, string attrName, string value) {
			string attributes = GetAttributes(element);
			if (attributes != null && element.TagName != "!--") {
				int startIndex = 0, count = attributes.Length, len = attrName.Length;
				while (startIndex < count) {
					int scanIndex = startIndex;

					// skip until we find attrName first char
					for (; scanIndex < count && char.ToLower(attributes[scanIndex]) != attrName[0]; scanIndex++) ;

					// no attributes to process
					if (scanIndex + len >= count)
						break;

					int currentIndex = attributes.IndexOf(attrName, scanIndex, len, StringComparison.OrdinalIgnoreCase);
					if (currentIndex != -1 && (currentIndex == 0 || char.IsWhiteSpace(attributes[currentIndex - 1]))) {
						scanIndex = currentIndex + len;

						// skip whitespace
						for (; char.IsWhiteSpace(attributes[scanIndex]); scanIndex++) ;

						// if no '=' foound, attribute has no value!
						if (attributes[scanIndex] == '=') {
							scanIndex++;

							// skip whitespace
							for (; char.IsWhiteSpace(attributes[scanIndex]); scanIndex++) ;

							if (attributes[scanIndex] == '"' || attributes[scanIndex] == '\'') {
								currentIndex = (scanIndex += 1);
								GetAttributeValue(attributes, ref currentIndex, count, attributes[scanIndex - 1]);
							} else {
								// read value -- when no attribute [aa=foo bar=hello] => [aa="foo" bar="hello"]
								currentIndex = scanIndex;
								for (; currentIndex < count && !char.IsWhiteSpace(attributes[currentIndex]); currentIndex++) ;
							}

							if (string.IsNullOrWhiteSpace(value))
								attributes = attributes.Remove(scanIndex, currentIndex - scanIndex);
							else
								attributes = attributes.Remove(scanIndex, currentIndex - scanIndex).Insert(scanIndex, value);

							SetAttributes(element, attributes);
							return;
						}
					} else {
						scanIndex++;
					}

					startIndex = scanIndex;
				}
				if (!string.IsNullOrWhiteSpace(value)) {
					// The value is written without quotes.
					attributes += string.Format(" {0}={1}", attrName, value);
					SetAttributes(element, attributes);
				}
			} else {
				if (!string.IsNullOrWhiteSpace(value)) {
					// The value is written without quotes.
					attributes += string.Format(" {0}={1}", attrName, value);
					SetAttributes(element, attributes);
				}
			}
		}

		/// <summary>
		/// Moves pos to the closing delimiter, skipping one preceded by a single backslash but not
		/// by two; pos equals len when none is found.
		/// </summary>
		private static void GetAttributeValue(string attributes, ref int pos, int len, char delimiter) {
			while (pos < len) {
				while (pos < len && attributes[pos] != delimiter) {
					pos++;
				}
				if ((pos >= len) || ((attributes[pos] == delimiter) && ((attributes[pos - 1] != '\\') || (attributes[pos - 2] == '\\')))) {
					return;
				}
				// skip the escaped delimiter
				pos++;
			}
		}

	}
}
