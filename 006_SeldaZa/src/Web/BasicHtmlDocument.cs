/*
 * Turns the raw HTML in content into a flat list of ElementNode tokens and a tree of
 * BasicHtmlElement objects, then answers lookups over them. FindTag locates each tag, GetAllNodes
 * pairs start and end tags with a stack, and RepaireBrokenScripts, ScanBrokenTag and FixDocument
 * then drop tags read from script text, add missing end tags and write those added tags into
 * content. Parse builds the elements and stores nodes, all, head and body. Each node's index must
 * equal its list position and its start and end must be offsets into content, because the repair
 * steps and the edit methods shift them in place.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Collections.Generic;

namespace SeldaZa.Web {

	public sealed partial class BasicHtmlDocument {
		/// <summary>
		/// One tag token: an open-only node is a start tag, a closed-only node is an end tag, and a
		/// node both open and closed stands alone, such as &lt;br/&gt;, a comment or a doctype. A
		/// node whose start equals its end was added by the repair steps and has no text in content
		/// yet.
		/// </summary>
		internal class ElementNode {
			public string name;
			public bool isOpen, isClosed, isOrphan;
			public int index;
			/// <summary>
			/// level is the nesting depth, shared by a start tag and its end tag, with children one
			/// deeper; index is the position in the node list.
			/// </summary>
			public int level, start, end;
			public BasicHtmlElement element;
			/// <summary>
			/// pair links a matched start tag and end tag in both directions; element is the
			/// BasicHtmlElement that Parse builds from or attaches to the node.
			/// </summary>
			public ElementNode pair;

			public ElementNode() { }
			public ElementNode(string name) {
				this.name = name;
			}
			public ElementNode(string name, bool isOpen, bool isClosed) : this(name, isOpen, isClosed, 0, 0, 0, 0) { }
			public ElementNode(string name, bool isOpen, bool isClosed, int index, int level) : this(name, isOpen, isClosed, index, level, 0, 0) { }
			public ElementNode(string name, bool isOpen, bool isClosed, int index, int level, int start, int end) {
				this.name = name;
				this.isOpen = isOpen;
				this.isClosed = isClosed;
				this.index = index;
				this.level = level;
				this.start = start;
				this.end = end;
			}

			/// <summary>
			/// Indents by two spaces per level, so level 3 gives six spaces before &lt;/div&gt;; a
			/// negative level is drawn with no indent.
			/// </summary>
			public override string ToString() {
				int indent = level < 0 ? 0 : level;
				if (isClosed)
					if (isOpen)
						return string.Format(name == "!--" ? "{0}<{1}-->" : "{0}<{1}/>", new string(' ', indent << 1), name);
					else
						return string.Format("{0}</{1}>", new string(' ', indent << 1), name);
				else
					return string.Format("{0}<{1}>", new string(' ', indent << 1), name);
			}
		}

		/// <summary>
		/// content is the whole HTML text that every node offset points into; it is replaced
		/// whenever tags are written in or HTML is edited.
		/// </summary>
		private string filename, content;
		/// <summary>
		/// Flat tag tokens in document order, where each node's index equals its position.
		/// </summary>
		private List<ElementNode> nodes;
		/// <summary>
		/// Elements in document order, one per start or stand-alone tag.
		/// </summary>
		private List<BasicHtmlElement> all;
		private BasicHtmlElement head, body;
		
		public BasicHtmlDocument(string filename) {
			this.filename = filename;
			// The file is decoded with Encoding.Default, and parsing runs at once so nodes, all,
			// head and body are set before the constructor returns.
			content = File.ReadAllText(filename, System.Text.Encoding.Default);
			Parse();
		}
		public BasicHtmlDocument() { }
		
		public string Url {
			get {
				// A document made with the parameterless constructor has no filename and reports
				// about:blank.
				return string.IsNullOrWhiteSpace(filename) ? "about:blank" : filename;
			}
		}
		public List<BasicHtmlElement> All {
			get {
				// Before any parse an empty list is created, so callers get a list rather than
				// null; the next Parse replaces it.
				if (all == null)
					all = new List<BasicHtmlElement>();

				return all;
			}
		}
		private BasicHtmlElement Head {
			get { return head; }
			set { head = value; }
		}
		public BasicHtmlElement Body {
			get {
				return body;
			}
		}

		public string DefaultEncoding {
			get { return null; }
		}
		public string Encoding {
			get { return null; }
		}
		public string Title {
			get {
				if (head != null && head.FirstChild != null) {
					// Only direct children of head are searched, so a title nested deeper is not
					// found and null is returned.
					BasicHtmlElement title = head.Children.FirstOrDefault(k => k.TagName == "title");
					if (title != null)
						return title.InnerText;
				}
				return null;
			}
			set {
			}
		}
		public string Text {
			get { return content; }
			set {
				// Setting the text discards the old tree and re-reads the whole document.
				content = value;
				Parse();
			}
		}

		/// <summary>
		/// Tokenizes content in one pass and matches end tags against a stack of open start tags.
		/// An end tag closing the stack top is paired with it; one whose start tag lies deeper in
		/// the stack is kept and flagged orphan; one with no start tag in the stack is dropped. An
		/// end tag arriving with an empty stack is kept unpaired.
		/// </summary>
		private List<ElementNode> GetAllNodes() {
			List<ElementNode> allNodes = new List<ElementNode>();
			List<ElementNode> stack = new List<ElementNode>();
			List<ElementNode> orphans = new List<ElementNode>();

			string name;
			int nextLength, total = content.Length, nodeLevel, startIndex = 0;
			bool isOpen, isClosed;
			// A candidate name containing whitespace or any of these characters is not taken as a
			// tag.
			char[] invalidChars = new char[] { '.', '+', '=', '(', ')', '{', '}', '\\', '/', '«', '»', '^', '~', '<', '>' };
			ElementNode prevNode = null, prevOpenNode = null;

			while (true) {
				// find new node and attribute it common values
				startIndex = FindTag(startIndex, out name, out nextLength, out isOpen, out isClosed);
				if (startIndex != -1)
					if (name.Length == 0 || name.Any(c => char.IsWhiteSpace(c) || Array.IndexOf(invalidChars, c) != -1)) {
						startIndex += nextLength;
						continue;
					}
				// The previous start tag still lacks an end tag: at the end of input it is closed,
				// and a void element is closed and popped as soon as a tag of another name or an
				// end tag follows.
				if (prevNode != null && prevNode.isOpen && !prevNode.isClosed) {
					if (startIndex == -1) {
						prevNode.isClosed = true;
					} else if (name != prevNode.name || isClosed) {
						switch (prevNode.name) {
							case "meta":
							case "link":
							case "br":
							case "img":
							case "frame":
							case "input":
							case "hr":
							case "!doctype":
							case "!":
								{
									// void elements hold nothing, so they are closed as soon as another tag follows
									prevNode.isClosed = true;
									stack.Remove(prevNode);
									prevOpenNode = stack.LastOrDefault();
								}
								break;
						}
					}
				}

				if (startIndex == -1)
					break;

				// A node starts at the level of the innermost open start tag; it is lowered one
				// step below when it sits inside that tag.
				nodeLevel = prevOpenNode != null ? prevOpenNode.level : 0;

				// create new node, bind it and add it to all node list
				ElementNode node = new ElementNode(name, isOpen, isClosed, allNodes.Count, nodeLevel, startIndex, startIndex + nextLength);

				// index was taken as allNodes.Count, so it equals the node's position once added.
				allNodes.Add(node);

				// set next start position for next loop
				startIndex += nextLength;

				// stack operations
				if (isClosed && !isOpen && stack.Count > 0) {
					// Scenario 1: the end tag closes the innermost open start tag, which is popped
					// and paired with it at the same level.
					if (stack.Last().name == node.name) {
						// scenario 1

						ElementNode tempNode = stack.Last();
						stack.Remove(tempNode);
						node.level = tempNode.level;
						tempNode.pair = node;
						node.pair = tempNode;

						// If the new stack top has the name of the last orphan end tag and that
						// orphan lies after it, the orphan becomes the top's end tag. Example: in
						// <div><p></div></p>, </div> became an orphan, and when </p> closes p the
						// stack top is div, so div is paired with that </div>.
						if (orphans.Count > 0 && stack.Count > 0 && stack.Last().name == orphans.Last().name) {
							ElementNode onode = orphans.Last();
							tempNode = stack.Last();

							if (onode.start > tempNode.end) {
								stack.Remove(tempNode);
								orphans.Remove(onode);

								onode.isOrphan = false;
								onode.level = tempNode.level;
								tempNode.pair = onode;
								onode.pair = tempNode;
								// The orphan moves to the end of the list and indexes are
								// renumbered from its old position; in the example the order
								// becomes <div>, <p>, </p>, </div>.
								allNodes.Remove(onode);
								allNodes.Add(onode);

								for (int i = onode.index; i < allNodes.Count; i++)
									allNodes[i].index = i;

								// use orphan instead of new node
								node = onode;
							}
						}
						prevOpenNode = stack.LastOrDefault();
					} else if (stack.LastOrDefault(k => k.name == node.name) != null) {
						// scenario 2, endtag further in ancestors; handled by ScanBrokenTag(), but we sign node as orphan
						orphans.Add(node);
						node.isOrphan = true;
					} else {
						// scenario 3
						// delete this tag, if it has no opentag counterpart and not be used as self-closing tag
						allNodes.Remove(node);
						// The removed node was the last one added, so no other index shifts, and
						// prevNode and prevOpenNode stay unchanged.
						node = null;
					}
				} else if (!isClosed) {
					nodeLevel++;
					// Start tags not closed in place wait on the stack for their end tag.
					stack.Add(node);
				}

				// we get last opened node
				if (prevOpenNode != null && node != null && node != prevOpenNode && !prevOpenNode.isClosed) {
					// A node inside an open start tag sits one level below it; an end tag from
					// scenario 1 gets its start tag's level this way, because prevOpenNode is then
					// the enclosing tag.
					node.level = prevOpenNode.level + 1;
				}

				if (node != null) {
					prevNode = node;
					if (!node.isClosed) {
						prevOpenNode = node;
					}
				}
			}

			return allNodes;
		}

		private void Parse() {
			// Script bodies are cleared first so tags inside script text are not given end tags by
			// ScanBrokenTag, and FixDocument runs last because it writes every added tag into
			// content.
			List<ElementNode> nodes = GetAllNodes();
			RepaireBrokenScripts(nodes);
			ScanBrokenTag(nodes);
			FixDocument(nodes);

			// Each start or stand-alone tag becomes an element whose parent is the innermost
			// element not yet closed.
			List<BasicHtmlElement> all = new List<BasicHtmlElement>();
			List<BasicHtmlElement> stack = new List<BasicHtmlElement>();

			for (int i = 0; i < nodes.Count; i++) {
				ElementNode node = nodes[i];
				if (node.isOpen) {
					BasicHtmlElement tnode = new BasicHtmlElement(this, stack.Count > 0 ? stack[stack.Count - 1] : null, node.name);
					all.Add(tnode);
					if (!node.isClosed)
						stack.Add(tnode);
					node.element = tnode;
					tnode.Indexer.open = node;
				} else {
					// An end tag closes an element only when it matches the innermost unclosed
					// one; otherwise it is flagged orphan and the stack is left as it is.
					if (stack.Count > 0 && stack[stack.Count - 1].TagName == node.name) {
						node.element = stack[stack.Count - 1];
						stack.RemoveAt(stack.Count - 1);
						node.element.Indexer.close = node;
					} else {
						node.isOrphan = true;
					}
				}
			}

			this.nodes = nodes;
			this.all = all;
			// Only the first head and the first body element are kept.
			this.head = all.FirstOrDefault(k => k.TagName == "head");
			this.body = all.FirstOrDefault(k => k.TagName == "body");
		}

		/// <summary>
		/// Re-reads one element after its text in content has changed: with innerHtml the range
		/// between its tags, otherwise the whole element with its tags. The new nodes get indexes
		/// and levels from the element's place, pass through the same repair steps and are spliced
		/// into nodes, all and the element tree.
		/// </summary>
		private void Parse(BasicHtmlElement startElement, bool innerHtml = true) {
			if (startElement.Indexer.open == null)
				throw new Exception("L'élément doit être un élément ouvert");

			int nextLength;
			string name;
			bool isOpen, isClosed;

			int start = innerHtml ? startElement.Indexer.InStart : startElement.Indexer.Start;
			int depth = startElement.Indexer.Level + (innerHtml ? 1 : 0);
			// New nodes are numbered from just after the open node for inner HTML, or from the
			// open node itself when the whole element is replaced.
			int ceiling = innerHtml ? startElement.Indexer.open.index + 1 : startElement.Indexer.open.index;

			int end = innerHtml ? startElement.Indexer.InEnd : startElement.Indexer.End;

			List<ElementNode> nodes = new List<ElementNode>();

			for (; start < end; ) {
				start = FindTag(start, out name, out nextLength, out isOpen, out isClosed);
				if (start == -1 || start >= end)
					break;

				// An end tag is placed back at the level of the start tag it closes, and a start
				// tag not closed in place deepens the level for what follows.
				if (!isOpen)
					depth--;

				// Void elements are marked closed as soon as they are read.
				if (!isClosed) {
					switch (name) {
						case "meta":
						case "link":
						case "br":
						case "img":
						case "frame":
						case "input":
						case "hr":
						case "!doctype":
							isClosed = true;
							break;
					}
				}

				ElementNode node = new ElementNode(name, isOpen, isClosed, ceiling + nodes.Count, depth, start, start + nextLength);
				nodes.Add(node);
				if (!isClosed)
					depth++;

				start += nextLength;

				// After any tag named script, text up to the next top-level '<' is skipped, so
				// characters inside quotes or brackets in the script are not read as tags.
				if (name == "script") {
					ParseScript(start, out nextLength);
					start = nextLength;
				}
			}

			RepaireBrokenScripts(nodes);
			ScanBrokenTag(nodes);
			FixDocument(nodes);

			List<BasicHtmlElement> innerAllTags = new List<BasicHtmlElement>();
			List<BasicHtmlElement> innerStack = new List<BasicHtmlElement>();
			for (int i = 0; i < nodes.Count; i++) {
				ElementNode node = nodes[i];
				if (node.isOpen) {
					BasicHtmlElement tnode = new BasicHtmlElement(this, innerStack.Count > 0 ? innerStack[innerStack.Count - 1] : null, node.name);
					innerAllTags.Add(tnode);
					if (!node.isClosed)
						innerStack.Add(tnode);
					node.element = tnode;
					tnode.Indexer.open = node;
				} else {
					if (innerStack.Count > 0 && innerStack[innerStack.Count - 1].TagName == node.name) {
						node.element = innerStack[innerStack.Count - 1];
						innerStack.RemoveAt(innerStack.Count - 1);
						node.element.Indexer.close = node;
					} else {
						node.isOrphan = true;
					}
				}
			}

			// New elements with no parent are the top of the parsed range; they become
			// startElement's children and their nodes go right after its open node.
			if (innerHtml) {
				startElement.Children.Clear();

				for (int i = 0; i < innerAllTags.Count; i++)
					if (innerAllTags[i].Parent == null) {
						innerAllTags[i].Parent = startElement;
						startElement.Children.Add(innerAllTags[i]);
					}

				this.nodes.InsertRange(startElement.Indexer.open.index + 1, nodes);
				this.all.InsertRange(this.all.IndexOf(startElement) + 1, innerAllTags);

				for (int i = startElement.Indexer.open.index + 1; i < this.nodes.Count; i++)
					this.nodes[i].index = i;
			} else {
				// If startElement is no longer in all, the method returns without splicing in the
				// new nodes or elements.
				int pos = this.all.IndexOf(startElement);
				if (pos == -1)
					return;

				// replace startElement node with new parsed nodes, remplacing with new elements
				this.all.RemoveAt(pos);
				this.all.InsertRange(pos, innerAllTags);

				// The new top-level elements take startElement's place among its parent's
				// children, in order from its old position.
				if (startElement.Parent != null) {
					int startPos = startElement.Parent.Children.IndexOf(startElement);
					startElement.Parent.Children.Remove(startElement);
					startElement.Children.Clear();
					for (int i = 0; i < innerAllTags.Count; i++) {
						if (innerAllTags[i].Parent == null) {
							startElement.Parent.Children.Insert(startPos++, innerAllTags[i]);
							innerAllTags[i].Parent = startElement.Parent;
						}
					}
				}

				// Indexes are renumbered from the splice point so each equals its position again.
				this.nodes.InsertRange(startElement.Indexer.open.index, nodes);
				for (int i = startElement.Indexer.open.index; i < this.nodes.Count; i++)
					this.nodes[i].index = i;
			}
		}

		/// <summary>
		/// Finds where script text ends: quoted strings and bracketed groups are jumped over with
		/// FindLastBracket and a '//' comment is skipped to its line end, so end is the first
		/// '&lt;' outside them.
		/// </summary>
		private void ParseScript(int start, out int end) {
			end = start;
			int offset = start;
			bool lineComment = false;
			while (content[offset] != '<') {
				if (content[offset] != '/')
					lineComment = false;
				// A single '/' sets lineComment and any other character resets it, so only two '/'
				// in a row start a line comment.
				if (content[offset] == '/') {
					if (lineComment) {
						// second slash: skip the rest of the line
						while (content[offset] != '\r' && content[offset] != '\n')
							offset++;
						lineComment = false;
						continue;
					}
					lineComment = true;
				} else if (content[offset] == '"') {
					// offset moves to the position just after the matching closing character.
					int tmp = FindLastBracket(offset, '"', '"');
					if (tmp != -1)
						offset = tmp;
					continue;
				} else if (content[offset] == '\'') {
					int tmp = FindLastBracket(offset, '\'', '\'');
					if (tmp != -1)
						offset = tmp;
					continue;
				} else if (content[offset] == '(') {
					int tmp = FindLastBracket(offset, '(', ')');
					if (tmp != -1)
						offset = tmp;
					continue;
				} else if (content[offset] == '{') {
					int tmp = FindLastBracket(offset, '{', '}');
					if (tmp != -1)
						offset = tmp;
					continue;
				} else if (content[offset] == '[') {
					int tmp = FindLastBracket(offset, '[', ']');
					if (tmp != -1)
						offset = tmp;
					continue;
				}
				offset++;
			}
			end = offset;
		}

		/// <summary>
		/// Returns the position just past the closeChar matching the openChar at start. Nesting
		/// counts only when the two characters differ, so for quotes the next quote ends it.
		/// Example: for "f(a(b))x" with start 1, depth is 2 at 3, 1 at 5, 0 at 6, and 7, the
		/// position of 'x', is returned.
		/// </summary>
		private int FindLastBracket(int start, char openChar, char closeChar) {
			// assert (content[start] == openChar)
			int depth = 1;
			int i = start + 1;
			while (depth > 0) {
				if ((openChar != closeChar) && (content[i] == openChar)) {
					depth++;
				} else if (content[i] == closeChar) {
					depth--;
				}
				i++;
				if (depth == 0) {
					break;
				}
			}
			return i;
		}

		/// <summary>
		/// Finds the next tag at or after start and returns the position of its '&lt;', with its
		/// length, lowercased name and whether it is a start tag, end tag or closed in place.
		/// Example: "&lt;br/&gt;" at 0 gives br, length 5, open and closed; "&lt;/div&gt;" gives
		/// div, closed only. Returns -1 when no tag is found.
		/// </summary>
		private int FindTag(int start, out string name, out int length, out bool open, out bool closed) {
			int i, x, x2 = 0, lim = content.Length, cont = 0;

			while (true) {
				// cont counts '<' characters that do not begin a tag name; after 100 of them in
				// one call the method returns -1 as if the text had ended.
				if (cont++ >= 100 || (start = content.IndexOf('<', start)) == -1) {
					name = null;
					length = 0;
					closed = false;
					open = false;
					return -1;
				}

				closed = false;
				// i keeps the '<' position, which is returned; start moves on to the name.
				i = start++;

				// / is element end char

				if (content[start] == '/') {
					x = ++start;
					closed = true;
					open = false;
				} else {
					x = start;
					open = true;
				}

				// A comment gives the name "!--", a '[' section gives "!", and anything else runs
				// to the next whitespace, so <!DOCTYPE html> gives "!doctype".
				if (content[start] == '!') {
					if (content[start + 1] == '-' && content[start + 2] == '-') {
						x += 3;
					} else if (content[start + 1] == '[') {
						x++;
					} else {
						while (!char.IsWhiteSpace(content[x]))
							x++;
					}
				} else {
					// After the first lowercase letter the name runs on until whitespace, '-', '/'
					// or '>', so <my-tag> is read as my.
					while (x < lim) {
						char c = content[x];
						if (x == start) {
							// a tag name starts with a lower case letter, else look for the next tag
							if (char.IsWhiteSpace(c) || c < 'a' || c > 'z')
								break;
							x++;
						} else {
							if ((c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9')) {
								x++;
							} else if (!char.IsWhiteSpace(c) && c != '-' && c != '/' && c != '>')
								x++;
							else
								break;
						}
					}
				}

				// When no name was read, x equals start and the search goes on from the character
				// after this '<'.
				if (x != start)
					break;
			}

			name = content.Substring(start, x - start).ToLower();
			start = x;

			switch (name) {
				case "!--":
					// A comment reaches through its "-->", and an unterminated one runs to the
					// last character of content; comments and doctypes are both open and closed,
					// so they stand alone.
					x = content.IndexOf("-->", start);
					if (x == -1) {
						x = x2 = content.Length - 1;
					} else {
						x2 = x + "-->".Length;
					}
					closed = true;
					break;
				case "!doctype":
					while (content[x] != '>') x++;
					if (content[x] == '>') x++;
					x2 = x;
					closed = true;
					break;
				case "!":
				default:
					while (start < lim && char.IsWhiteSpace(content[start]))
						start++;
					// Other tags end just after the next '>'; with no '>' left the tag runs to the
					// last character of content.
					x = content.IndexOf('>', start);
					if (x == -1) {
						x = x2 = content.Length-1;
					} else {
						x = x2 = x + 1;
					}
					break;
			}

			// A start tag ending in "/>" is closed in place; for <img src=a/>, x is just past '>',
			// so content[x-1] is '>' and content[x-2] is '/'.
			if (!closed && content[x - 1] == '>' && content[x - 2] == '/')
				closed = true;

			var len = x2;
			length = len - i;
			return i;
		}

		/// <summary>
		/// Names the parent an element is expected to have; li returns the single string "ol|ul",
		/// and null ends an ancestor chain.
		/// </summary>
		private string GetValidParentName(string child) {
			switch (child) {
				case "head":
				case "body":
				case "frameset":
					return "html";

				case "meta":
				case "link":
				case "title":
				case "style":
					return "head";

				case "noframe":
				case "frame":
					return "frameset";

				case "thead":
				case "tbody":
					return "table";

				case "tr":
					return "tbody";

				case "td":
					return "tr";

				case "li":
					return "ol|ul";
			}
			return null;
		}

		/// <summary>
		/// Walks the chain of expected parents upwards; for td and table, td does not fit table
		/// directly, but the chain tr, tbody, table reaches it, so the result is true.
		/// </summary>
		private bool IsValidAncestor(string child, string parent) {
			if (!IsValidParent(child, parent)) {
				string ancestor = GetValidParentName(child);

				while (ancestor != null) {
					if (ancestor == parent)
						return true;
					ancestor = GetValidParentName(ancestor);
				}

				return false;
			}

			return true;
		}
		/// <summary>
		/// Same walk as the other overload, but it also returns the names passed through, such as
		/// tr, tbody, table for td under table; when the parent fits directly the array holds just
		/// ancestor.
		/// </summary>
		private bool IsValidAncestor(string child, string ancestor, out string[] ancestors) {
			if (!IsValidParent(child, ancestor)) {
				string nextAncestor = GetValidParentName(child);
				List<string> recursiveAncestors = new List<string>();

				while (nextAncestor != null) {
					recursiveAncestors.Add(nextAncestor);
					if (nextAncestor == ancestor) {
						ancestors = recursiveAncestors.ToArray();
						return true;
					}
					nextAncestor = GetValidParentName(nextAncestor);
				}

				ancestors = null;
				return false;
			}

			// no ancestors needed
			ancestors = new string[] { ancestor };
			return true;
		}

		/// <summary>
		/// Checks only the direct parent: the listed names need the given parent, and any other
		/// child fits anywhere; meta, link, title, noframe and frame are accepted only under
		/// frameset.
		/// </summary>
		private bool IsValidParent(string child, string parent) {
			switch (child) {
				case "head":
				case "body":
				case "frameset":
					return parent == "html";

				case "meta":
				case "link":
				case "title":
				case "noframe":
				case "frame":
					return parent == "frameset";

				case "thead":
				case "tbody":
					return parent == "table";

				case "tr":
					return parent == "tbody";

				case "td":
					return parent == "tr";

				case "li":
					return parent == "ol" || parent == "ul";
			}

			return true;
		}
		/// <summary>
		/// Checks from the parent's side; input and script accept no children, and thead, tbody, tr
		/// and td are refused under any parent not listed.
		/// </summary>
		private bool IsValidChild(string child, string parent) {
			switch (parent) {
				case "html":
					return child == "head" || child == "frameset" || child == "body";
				case "head":
					return child == "meta" || child == "link" || child == "title" || child == "style" || child == "script";
				case "frameset":
					return child == "frame" || child == "noframe";
				case "table":
					return child == "tbody" || child == "thead";
				case "tbody":
					return child == "tr";
				case "tr":
					return child == "td";
				case "ul":
				case "ol":
					return child == "li" || child == "span";

				case "input":
				case "script":
					return false;
			}

			if (child == "thead" || child == "tbody" || child == "tr" || child == "td")
				return false;

			return true;
		}

		/// <summary>
		/// True when node1 is a start tag and node2 a later, non-orphan end tag with the same name
		/// and level.
		/// </summary>
		private bool IsPair(ElementNode node1, ElementNode node2) {
			if (node1.name == node2.name && node1.level == node2.level
				&& node1.index < node2.index
				&& node1.isOpen && !node1.isClosed
				&& !node2.isOpen && node2.isClosed
				&& !node2.isOrphan)
				return true;

			return false;
		}
		private bool IsValidSibling(string name1, string name2, bool down = true) {
			if (name1 == "!--" || name2 == "!==")
				return true;

			// tr, td, frame and li may only sit next to a tag of the same name, and head only
			// before body, style or script; down does not change the result.
			switch (name1) {
				case "tr":
				case "td":
				case "frame":
				case "li":
					return name1 == name2;

				case "head":
					// we can parse these cases to html5 standards
					return name2 == "body" || name2 == "style" || name2 == "script";

				default:
					return true;
			}
		}
		/// <summary>
		/// Applies the name rule only when node1 is closed and node2 is open, as when one element
		/// ends and the next begins.
		/// </summary>
		private bool IsValidSibling(ElementNode node1, ElementNode node2, bool down = true) {
			if (node1.isClosed && node2.isOpen && IsValidSibling(node1.name, node2.name, down))
				return true;
			return false;
		}
		/// <summary>
		/// Compares only level and index; the position of parent's end tag is not consulted.
		/// </summary>
		private bool IsChildOf(ElementNode child, ElementNode parent) {
			return child.level > parent.level && child.index > parent.index;
		}

		private bool IsBlockElement(string name) {
			return !IsInlineElement(name);
		}
		/// <summary>
		/// ExtractText keeps trailing whitespace for childless inline elements, so words around
		/// them stay apart.
		/// </summary>
		private bool IsInlineElement(string name) {
			switch (name) {
				case "span":
				case "a":
				case "img":
				case "b":
				case "i":
				case "mark":
				case "font":
				case "code":
				case "s":
				case "u":
				case "td":
				case "button":
				case "label":
				case "quote":
					return true;

				default:
					return false;
			}
		}
		/// <summary>
		/// False for tags whose content is not page text, such as head, scripts, styles and
		/// comments.
		/// </summary>
		private bool IsTextElement(string name) {
			switch (name) {
				case "meta":
				case "link":
				case "img":
				case "script":
				case "noscript":
				case "head":
				case "style":
				case "!--":
					return false;
			}

			return true;
		}

		/// <summary>
		/// Removes tags read from script text and closes scripts lacking an end tag. An open script
		/// not directly followed by its end tag is held; when a later node at its level or above
		/// comes first, the nodes between are removed and a zero-width &lt;/script&gt; is inserted
		/// at that node's start for FixDocument to write. Relies on index equaling position.
		/// </summary>
		private void RepaireBrokenScripts(List<ElementNode> nodes) {
			List<ElementNode> scripts = new List<ElementNode>();

			for (int index = 0; index < nodes.Count; index++) {
				ElementNode node = nodes[index];
				if ((node.isOpen && node.isClosed) || node.name != "script") {
					// a script still opened is closed before the next tag at its level or above
					if (scripts.Count > 0 && node.level <= scripts[scripts.Count - 1].level) {
						var script = scripts[scripts.Count - 1];
						for (int i = node.index - 1; i > script.index; i--)
							nodes.RemoveAt(i);

						// insert new tag as pair node
						nodes.Insert(script.index + 1, new ElementNode("script", false, true, script.index + 1, script.level, node.start, node.start));

						// after inserting new tag, all tag index bind that was lower to inserted tag should have one more property! update it!
						for (int i = script.index + 2; i < nodes.Count; i++)
							nodes[i].index = i;
						scripts.RemoveAt(scripts.Count - 1);
						// The triggering node now sits at script.index + 2 and is examined again
						// after the loop's increment.
						index = script.index + 1;
					}
				} else if (!node.isClosed) {
					// we find an opened script
					// if the next tag is the closing script, we jump over it
					// else we keep it until it gets closed
					if (index + 1 < nodes.Count) {
						// A script directly followed by its end tag holds no tags, so the end tag
						// is skipped.
						if (IsPair(node, nodes[index + 1]))
							index++;
						else
							scripts.Add(node);
					}
				} else if (!node.isOrphan && scripts.Count > 0 && scripts[scripts.Count - 1].name == node.name) {
					// When the script's own end tag arrives, the nodes between them lie in script
					// text and are removed, and the script's end moves to the end tag's start so
					// it spans the body.
					if (nodes[index - 1].name != node.name) {
						// remove all tags found inside the script
						var script = scripts[scripts.Count - 1];
						for (int i = node.index - 1; i > script.index; i--)
							nodes.RemoveAt(i);
						for (int i = script.index + 1; i < nodes.Count; i++)
							nodes[i].index = i;
						index = script.index + 1;
						script.end = node.start;
					}
					scripts.RemoveAt(scripts.Count - 1);
				}
			}
		}
		/// <summary>
		/// Adds end tags for start tags left open. A start tag followed by a deeper node or a
		/// closed node is a candidate. An orphan end tag pops the last candidate: matching names
		/// with no pair are paired, otherwise a zero-width end tag for the candidate is inserted
		/// just before the orphan. A non-orphan end tag pops one candidate.
		/// </summary>
		private void ScanBrokenTag(List<ElementNode> nodes) {
			int length = nodes.Count;
			int begin = -1;

			List<ElementNode> orphans = new List<ElementNode>();

			for (int i = 0; i < length; i++) {
				ElementNode node = nodes[i];
				if (!node.isClosed) {
					// looking for oppenned node with next lowest level
					// wich indicates that it not closed
					// but if next node is closed, we marked as orphan tag too
					ElementNode last = i < length-1 ? nodes[i+1] : null;
					if (last != null && (last.level > node.level || last.isClosed)) {
						orphans.Add(node);
					}
				} else {
					// looking for a closed node that matches to some node in stack
					if (orphans.Count > 0 && node.isClosed && !node.isOpen) {
						// scan orphans pool in inverse order
						// if node is orphan, has no opened node and has no tripple node pair

						if (node.isOrphan) {
							// get the last orphan opentag without pair
							ElementNode help = ListPop(orphans);
							ElementNode nextNode = i + 1 < length ? nodes[i + 1] : null;
							// br is how far the next node sits below the candidate; when positive,
							// following deeper nodes are raised by it, so with candidate level 1
							// and next nodes at 3 and 2, br is 2 and they become 1 and 0.
							int br = nextNode == null ? 0 : nextNode.level - help.level;
							// insert new opentag-node as pair of current closetag-node
							if (help.name == node.name && help.pair == null) {
								// if orphan is at the same level that find closing node, and the tags has same name...
								// it's like a opentag-node + closetag-node pair
								// we bind it but we are still orphans...
								help.pair = node;
								node.pair = help;
								// we should correct the node level as first open orphan
								node.level = help.level;
								node.isOrphan = false;
							} else {
								// if it has not pair we should create one node and add it tripple-node pair and current node pair
								ElementNode pair = new ElementNode(help.name, false, true, i, help.level, node.start, node.start) { pair = help };
								help.pair = pair;
								// insert new node in position before current node after orphan node init to assure tag order
								nodes.Insert(i, pair);
								length++;
								// get first affected begin index for later loop that update all nodes index property after i - because this nodes are not updated!
								if (begin == -1 || i < begin) {
									// Indexes after insertions are renumbered once after the loop,
									// from the first shifted position.
									begin = i + 1;
								}
							}
							if (br > 0) {
								int offset = i + 1;
								while (offset < length && nodes[offset].level > help.level) {
									nodes[offset++].level -= br;
								}
							}
						} else {
							ListPop(orphans);
						}
					}
				}
			}
			if (begin != -1) {
				for (int i = begin; i < length; i++)
					nodes[i].index = i;
			}
		}

		/// <summary>
		/// Removes and returns the last item; callers check the list is not empty first.
		/// </summary>
		private T ListPop<T>(List<T> list) {
			T item = list[list.Count-1];
			list.RemoveAt(list.Count-1);
			return item;
		}

		/// <summary>
		/// Writes each zero-width node added by the repair steps into content at its start and
		/// moves later nodes by the inserted length. Example: an added &lt;/script&gt; at 120 is
		/// written there, its end becomes 129, and each later node's start and end grow by 9.
		/// </summary>
		private void FixDocument(List<ElementNode> nodes) {
			StringBuilder appender = null;
			foreach (ElementNode node in nodes) {
				if (node.start == node.end) {
					if (appender == null)
						appender = new StringBuilder(content);

					string html;
					if (node.isOpen) {
						if (node.isClosed) {
							html = string.Format(node.name == "!--" ? "<{0}-->" : "<{0}/>", node.name);
						} else {
							html = string.Format("<{0}>", node.name);
						}
					} else {
						html = string.Format("</{0}>", node.name);
					}

					int len = html.Length;
					appender.Insert(node.start, html);
					node.end += len;

					for (int i = node.index + 1; i < nodes.Count; i++) {
						nodes[i].start += len;
						nodes[i].end += len;
					}
				}
			}

			if (appender != null) {
				// update new html document
				content = appender.ToString();
			}
		}

		/// <summary>
		/// Searches every element, matching the name without regard to case.
		/// </summary>
		public BasicHtmlElement[] GetElementsByTagName(string name) {
			return GetElementsByTagName(null, name, false);
		}
		public BasicHtmlElement[] GetElementsByTagName(BasicHtmlElement startElement, string name, bool recursive) {
			List<BasicHtmlElement> items = new List<BasicHtmlElement>();

			if (startElement == null) {
				for (int i = 0; i < all.Count; i++) {
					if (all[i].TagName.Equals(name, StringComparison.OrdinalIgnoreCase)) {
						items.Add(all[i]);
					}
				}
			} else {
				// Only nodes between the start element's tags are scanned, and without recursion
				// only those at most one level below it are kept; a CloseIndex of -1 scans to the
				// end of the list.
				int begin = startElement.Indexer.OpenIndex + 1;
				int end = startElement.Indexer.CloseIndex;
				int level = startElement.Indexer.Level+1;

				if (end == -1)
					end = nodes.Count;

				for (int i = begin; i < end; i++) {
					ElementNode node = nodes[i];
					if (recursive || node.level <= level) {
						if (node.isOpen && node.element.TagName.Equals(name, StringComparison.OrdinalIgnoreCase)) {
							items.Add(node.element);
						}
					}
				}
			}
			return items.ToArray();
		}

		public BasicHtmlElement[] GetElementsByClassName(string classname) {
			return GetElementsByClassName(null, classname, false);
		}
		public BasicHtmlElement[] GetElementsByClassName(BasicHtmlElement startElement, string classname, bool recursive) {
			// An empty or whitespace-only class name matches nothing.
			if (string.IsNullOrWhiteSpace(classname))
				return new BasicHtmlElement[] { };

			List<BasicHtmlElement> items = new List<BasicHtmlElement>();

			if (startElement == null) {
				for (int i = 0; i < all.Count; i++) {
					if (CompareClassNames(all[i].ClassName ?? "", classname)) {
						items.Add(all[i]);
					}
				}
			} else {
				int begin = startElement.Indexer.OpenIndex + 1;
				int end = startElement.Indexer.CloseIndex;
				int level = startElement.Indexer.Level+1;

				if (end == -1)
					end = nodes.Count;

				for (int i = begin; i < end; i++) {
					ElementNode node = nodes[i];
					if (recursive || node.level <= level) {
						if (node.isOpen) {
							if (CompareClassNames(node.element.ClassName ?? "", classname)) {
								items.Add(node.element);
							}
						}
					}
				}
			}

			// workaround for some cases.
			//if startElement is a div.foo it should return itself!! and not an empty collection!
			//or startElement is a div with classnames td.className and only recursive can return some children!?
			if (items.Count == 0 && startElement != null) {
				// When nothing matched, startElement itself is returned if it has the classes, and
				// with recursion the element tree under it is also searched.
				if (CompareClassNames(startElement.ClassName, classname))
					items.Add(startElement);
				if (recursive)
					GetElementByClassNameWorkaround(items, startElement.Children, classname);
			}

			return items.ToArray();
		}
		/// <summary>
		/// Depth-first walk of the element tree adding each element whose classes include all
		/// requested ones.
		/// </summary>
		private void GetElementByClassNameWorkaround(List<BasicHtmlElement> elements, IEnumerable<BasicHtmlElement> nodes, string classname) {
			foreach (BasicHtmlElement element in nodes) {
				if (CompareClassNames(element.ClassName, classname))
					elements.Add(element);

				if (element.ChildCount > 0)
					GetElementByClassNameWorkaround(elements, element.Children, classname);
			}
		}
		/// <summary>
		/// True when every class in className2 is among those in className1, without regard to
		/// case. Example: "btn primary large" against "primary btn" matches 2 of 2 and is true;
		/// against "btn red" it matches 1 of 2 and is false. An empty request is false.
		/// </summary>
		private bool CompareClassNames(string className1, string className2) {
			var s1 = (className1 ?? "").Split(new char[] { ' ', '\t', '\r', '\n', '\xA0' }, StringSplitOptions.RemoveEmptyEntries);
			var s2 = (className2 ?? "").Split(new char[] { ' ', '\t', '\r', '\n', '\xA0' }, StringSplitOptions.RemoveEmptyEntries);

			if (s1.Length > 0 && s2.Length > 0) {
				int i = 0;
				foreach (string item in s2)
					if (s1.Contains(item, StringComparer.OrdinalIgnoreCase))
						i++;

				if (i > 0 && i == s2.Length)
					return true;
			}

			return false;
		}

		public BasicHtmlElement GetElementById(string id) {
			return GetElementById(null, id, false);
		}
		/// <summary>
		/// Returns the first element whose id matches without regard to case, or null; the scoped
		/// search uses the same range and level rules as GetElementsByTagName.
		/// </summary>
		public BasicHtmlElement GetElementById(BasicHtmlElement startElement, string id, bool recursive) {
			if (string.IsNullOrWhiteSpace(id))
				return null;

			if (startElement == null) {
				for (int i = 0; i < all.Count; i++) {
					if (id.Equals(all[i].Id, StringComparison.OrdinalIgnoreCase)) {
						return all[i];
					}
				}
			} else {
				int begin = startElement.Indexer.OpenIndex + 1;
				int end = startElement.Indexer.CloseIndex;
				int level = startElement.Indexer.Level+1;

				if (end == -1)
					end = nodes.Count;

				for (int i = begin; i < end; i++) {
					ElementNode node = nodes[i];
					if (recursive || node.level <= level) {
						if (node.isOpen && id.Equals(node.element.Id, StringComparison.OrdinalIgnoreCase)) {
							return node.element;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Documents read from a file show the type name and the file path.
		/// </summary>
		public override string ToString() {
			if (filename != null)
				return GetType().Name + ", uri: " + filename;

			return base.ToString();
		}
	}
}
