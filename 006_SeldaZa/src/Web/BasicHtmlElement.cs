/*
 * Represents one element of a BasicHtmlDocument tree as a thin handle. It keeps its tag name, its
 * parent and its child list. Attributes, inner and outer HTML and text are read and written
 * through the owning document, which is passed the element itself as the key. Creating an element
 * with a parent appends it to that parent's Children, so construction order sets sibling order.
 * The nested ElementNodeIndexer links the element to its opening and closing nodes in the document
 * text and turns them into offsets and indexes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SeldaZa.Web
{
    public sealed class BasicHtmlElement : ICloneable
    {
        private BasicHtmlDocument document;
        private BasicHtmlElement parent;
        private string tagName;

        /// <summary>
        /// Created on first read through Indexer and then kept, so every caller of Indexer sees the
        /// same open and close nodes.
        /// </summary>
        private ElementNodeIndexer indexer;
        internal ElementNodeIndexer Indexer
        {
            get
            {
                if (indexer == null)
                {
                    indexer = new ElementNodeIndexer();
                }
                return indexer;
            }
        }

        /// <summary>
        /// The parent's Children list receives this element at once, so a child must be constructed
        /// after its parent, and siblings appear in construction order; a null parent leaves the
        /// element unattached.
        /// </summary>
        public BasicHtmlElement(BasicHtmlDocument document, BasicHtmlElement parent, string tagName)
        {
            this.document = document;
            this.parent = parent;
            this.tagName = tagName;
            if (parent != null)
            {
                parent.Children.Add(this);
            }
        }

        public BasicHtmlDocument Document
        {
            get { return document; }
        }


        public string TagName
        {
            get { return this.tagName; }
        }
        /// <summary>
        /// No attribute text is stored on the element; the whole attribute string is fetched from
        /// and written back to the document on every access.
        /// </summary>
        public string Attributes
        {
            get { return document.GetAttributes(this); }
            set { document.SetAttributes(this, value); }
        }


        private List<BasicHtmlElement> children;
        public List<BasicHtmlElement> Children
        {
            get
            {
                if (this.children == null)
                {
                    this.children = new List<BasicHtmlElement>();
                }
                return this.children;
            }
        }
        /// <summary>
        /// Reads the backing field instead of Children, so asking for a count does not allocate an
        /// empty list.
        /// </summary>
        public int ChildCount
        {
            get
            {
                return this.children == null ? 0 : this.children.Count;
            }
        }

        public bool CanHaveChildren
        {
            get
            {
                // Tag names are compared case-sensitively, so "IMG" counts as able to have
                // children, while an empty tag name and the comment marker "!--" report false.
                switch (this.tagName)
                {
                    case "!--":
                    case "meta":
                    case "link":
                    case "style":
                    case "script":
                    case "img":
                    case "br":
                    case "frame":
                    case "":
                        return false;
                }
                return true;
            }
        }

        private bool classListInitialized = false;
        private List<string> classList = null;
        public IReadOnlyList<string> ClassList
        {
            get
            {
                if (classList == null)
                {
                    // Splits the class attribute on spaces, tabs, line breaks and no-break spaces
                    // and drops empty pieces; a missing attribute yields an empty list.
                    classList = new List<string>((ClassName ?? "").Split(new[] { ' ', '\t', '\r', '\n', '\u00A0' }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0]);
                }
                else if (classListInitialized == false)
                {
                    // While the flag is false, each later read clears and refills this same list
                    // from the current attribute, so read-only views handed out earlier also show
                    // the new contents.
                    classList.Clear();
                    classList.AddRange((ClassName ?? "").Split(new[] { ' ', '\t', '\r', '\n', '\u00A0' }, StringSplitOptions.RemoveEmptyEntries) ?? new string[0]);
                }

                return classList.AsReadOnly();
            }
        }
        public string ClassName
        {
            get { return this.GetAttribute("class"); }
            set { this.SetAttribute("class", value); }
        }

        public bool Enabled
        {
            get { return true; }
            set { }
        }


        public BasicHtmlElement FirstChild
        {
            get { return this.children != null && this.children.Count > 0 ? this.children[0] : null; }
        }
        public string Id
        {
            get { return this.GetAttribute("id"); }
            set { this.SetAttribute("id", value); }
        }
        public string InnerHtml
        {
            get { return document.GetInnerHtml(this); }
            set { document.SetInnerHtml(this, value); }
        }
        public string InnerText
        {
            get { return document.GetInnerText(this); }
            set { document.SetInnerText(this, value); }
        }

        public BasicHtmlElement LastChild
        {
            get { return this.children != null && this.children.Count > 0 ? this.children[this.children.Count - 1] : null; }
        }

        public string Name
        {
            get;
            set;
        }

        public BasicHtmlElement NextSibling
        {
            get
            {
                // Finds this element in its parent's child list and returns the entry after it;
                // the result is null for an element without a parent, for the last child, or when
                // the element is not in that list.
                if (this.Parent != null)
                {
                    var x = this.Parent.children.IndexOf(this);
                    if (x != -1 && x + 1 < this.Parent.children.Count)
                    {
                        return this.Parent.children[x + 1];
                    }
                }

                return null;
            }
        }

        public string OuterHtml
        {
            get { return document.GetOuterHtml(this); }
            set { document.SetOuterHtml(this, value); }
        }
        public string OuterText
        {
            get { return document.GetOuterText(this); }
            set { }
        }

        public BasicHtmlElement Parent
        {
            get { return this.parent; }
            set { }
        }

        public string Style
        {
            get { return this.GetAttribute("style"); }
            set { this.SetAttribute("style", value); }
        }


        public int TabIndex
        {
            get { return 0; }
            set { }
        }


        //
        // 摘要:
        //     按名称返回指定的属性。
        //
        // 参数:
        //   name:
        //     属性的名称。
        //
        // 返回结果:
        //     指定的属性。
        public string GetAttribute(string name)
        {
            return this.document.GetAttribute(this, name);
        }
        //
        // 摘要:
        //     将指定的属性插入集合中。
        //
        // 参数:
        //   name:
        //     属性的名称。
        //
        //   value:
        //     属性的值。
        public void SetAttribute(string name, string value)
        {
            this.document.SetAttribute(this, name, value);
            // The attribute name is matched ignoring case here, so writing "CLASS" also marks the
            // cached class list for rebuilding on its next read.
            if (classListInitialized && string.Equals("class", name, StringComparison.OrdinalIgnoreCase))
            {
                classListInitialized = false;
            }
        }

        public BasicHtmlElement[] GetElementsByTagName(string name)
        {
            // The overloads without a flag pass recursive as false to the document.
            return document.GetElementsByTagName(this, name,false);
        }
        public BasicHtmlElement[] GetElementsByTagName(string name, bool recursive)
        {
            return document.GetElementsByTagName(this, name, recursive);
        }

        public BasicHtmlElement[] GetElementsByClassName(string classname)
        {
            return document.GetElementsByClassName(this, classname, false);
        }
        public BasicHtmlElement[] GetElementsByClassName(string classname, bool recursive)
        {
            return document.GetElementsByClassName(this, classname, recursive);
        }

        public BasicHtmlElement GetElementById(string id)
        {
            return document.GetElementById(this,id,false);
        }
        public BasicHtmlElement GetElementById(string id, bool recursive)
        {
            return document.GetElementById(this, id, recursive);
        }

        //     从集合中移除一个节点。
        public void Remove()
        {
            // Removal goes through the document's batch method with a one-element array rather
            // than editing Children here.
            document.RemoveItems(new BasicHtmlElement[] { this });
        }

        public override string ToString()
        {
            return this.tagName;
        }














        /// <summary>
        /// Static counterpart of CanHaveChildren that needs only a tag name; unlike that property
        /// it also returns false for "code".
        /// </summary>
        internal static bool SupportChildren(string tagName)
        {
            switch (tagName)
            {
                case "!--":
                case "meta":
                case "link":
                case "style":
                case "script":
                case "img":
                case "br":
                case "code":
                case "frame":
                case "":
                    return false;
            }
            return true;
        }



        public BasicHtmlElement Clone()
        {
            // Copies by serializing this element's outer HTML, parsing it into a new document and
            // returning the first entry of that document's All list, so the copy belongs to the
            // new document and not to this one.
            return new BasicHtmlDocument { Text = this.OuterHtml }.All[0];
        }
        object ICloneable.Clone()
        {
            return this.Clone();
        }

        /// <summary>
        /// Holds the element's opening node and, when present, its closing node. Without a closing
        /// node every end offset falls back to the opening node's end, which leaves an empty inner
        /// span.
        /// </summary>
        internal class ElementNodeIndexer
        {
            public BasicHtmlDocument.ElementNode open;
            public BasicHtmlDocument.ElementNode close;


            public int Start
            {
                get { return open.start; }
            }
            public int End
            {
                get { return close == null ? this.open.end : close.end; }
            }
            public int Level
            {
                // Returns -1 when neither node has been set.
                get { return open != null ? open.level : (close != null ? close.level : -1); }
            }

            /// <summary>
            /// The outer span runs from the opening node's start to the closing node's end, and the
            /// inner span runs from the opening node's end to the closing node's start. With an
            /// opening node at 0..3 and a closing node at 5..9, InStart is 3, InEnd is 5 and OutEnd
            /// is 9.
            /// </summary>
            public int OutStart
            {
                get { return this.open.start; }
            }
            public int InStart
            {
                get { return this.open.end; }
            }
            public int InEnd
            {
                get { return close == null ? this.open.end : close.start; }
            }
            public int OutEnd
            {
                get { return close == null ? this.open.end : close.end; }
            }

            public int OpenIndex
            {
                get { return open.index; }
            }
            public int CloseIndex
            {
                // An opening node flagged isClosed makes CloseIndex equal OpenIndex, the same as
                // when there is no closing node.
                get { return this.open.isClosed || close == null ? open.index : close.index; }
            }

            public override string ToString()
            {
                return this.GetType().Name + ", start: " + Start + ", end: " + End;
            }
        }
    }
}
