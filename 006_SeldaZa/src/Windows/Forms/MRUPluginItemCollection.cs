/*
 * Holds the ordered MRUPluginItem entries of an MRUPlugin and reports each insert and removal to
 * that owner: an item-level event per entry, plus a collection-changed event that range operations
 * fold into one. Items are found either by reference or by Value compared case-insensitively, and
 * the last lookup hit is cached for the next search. MRUPluginEditorForm lists the owner's items
 * in a details view, takes its captions from system resource strings, and deletes selected entries
 * by removing their rows and then passing the tagged items to RemoveRange. MRUPluginItemEventArgs
 * carries the single affected item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Globalization;

namespace SeldaZa.Windows.Forms
{
  [ListBindable(false)]
  public class MRUPluginItemCollection : CollectionBase
  {
    #region Fields

    /// <summary>
    /// Receives OnItemAdded, OnItemRemoved and OnItemsCollectionChanged; the constructors reject
    /// null.
    /// </summary>
    private MRUPlugin owner;
    private bool collectionItems;
    /// <summary>
    /// While true, per-item changes skip OnItemsCollectionChanged, so a range operation raises it
    /// once in OnRangeChangeComplete.
    /// </summary>
    private bool rangeChange;
    /// <summary>
    /// Index of the last IndexOfKey hit, or -1; it is checked first on the next lookup.
    /// </summary>
    private int lastAccessedIndex = -1;

    #endregion

    #region Constructors

    /// <summary>
    ///     Initializes a new instance of the <see cref="MRUPluginItemCollection"/> class.
    /// </summary>
    /// <param name="owner">Owner that items belong to</param>
    internal MRUPluginItemCollection(MRUPlugin owner, bool collectionItems)
    {
      this.owner = owner ?? throw new ArgumentNullException("owner");
      this.collectionItems = collectionItems;
    }

    public MRUPluginItemCollection(MRUPlugin owner, MRUPluginItem[] items)
    {
      this.owner = owner ?? throw new ArgumentNullException("owner");
      this.owner = owner;
      AddRange(items);
    }

    public MRUPluginItemCollection(MRUPlugin owner)
    {
      this.owner = owner ?? throw new ArgumentNullException("owner");
      this.owner = owner;
    }

    public MRUPluginItem this[int index]
    {
      get
      {
        return (MRUPluginItem)InnerList[index];
      }
    }

    /// <summary>
    /// Looks up by Value, not Name, and returns null for a null or empty key or no match instead of
    /// throwing.
    /// </summary>
    public MRUPluginItem this[string key]
    {
      get
      {
        if (key == null || key.Length == 0)
          return null;

        int index = IndexOfKey(key);

        if (IsValidIndex(index))
          return (MRUPluginItem)InnerList[index];

        return null;
      }
    }

    #endregion

    #region Methods

    public MRUPluginItem Add(string path)
    {
      return Add(new MRUPluginItem(path));
    }

    /// <summary>
    /// Repeats CollectionBase's own hook sequence by hand: OnValidate rejects null with
    /// ArgumentNullException, OnInsert runs before the list changes and OnInsertComplete after. If
    /// the completion hook throws, for example from the owner's event handler, the item is taken
    /// back out so the list does not keep an entry whose add notification failed, and the exception
    /// continues.
    /// </summary>
    public MRUPluginItem Add(MRUPluginItem value)
    {
      OnValidate(value);
      OnInsert(InnerList.Count, value);

      int index = InnerList.Add(value);
      try
      {
        OnInsertComplete(index, value);
      }
      catch
      {
        InnerList.RemoveAt(index);
        throw;
      }

      return value;
    }

    /// <summary>
    /// Each string becomes a new MRUPluginItem through Add, so every item still raises OnItemAdded;
    /// only the collection-changed event waits until the end. Null or empty input returns at once
    /// with no events.
    /// </summary>
    public void AddRange(params string[] items)
    {
      if (items == null || items.Length == 0)
        return;

      OnRangeChange();

      for (int i = 0; i < items.Length; i++)
      {
        Add(items[i]);
      }

      OnRangeChangeComplete();
    }

    public void AddRange(params MRUPluginItem[] items)
    {
      if (items == null || items.Length == 0)
        return;

      OnRangeChange();

      for (int i = 0; i < items.Length; i++)
      {
        Add(items[i]);
      }

      OnRangeChangeComplete();
    }

    public bool Contains(MRUPluginItem value)
    {
      return InnerList.Contains(value);
    }

    public virtual bool ContainsKey(string key)
    {
      return IsValidIndex(IndexOfKey(key));
    }

    public int IndexOf(MRUPluginItem value)
    {
      return InnerList.IndexOf(value);
    }

    /// <summary>
    /// The first item whose Value matches wins, so later duplicates are never returned by a loop
    /// search. The cached index is not adjusted by inserts or removals, but it is used only when
    /// the item now at that position still matches. Example: for ["C:\a.txt", "C:\b.txt"],
    /// IndexOfKey("c:\B.TXT") misses the cache, finds 1 and stores it, and the next identical call
    /// returns 1 from the cache.
    /// </summary>
    public virtual int IndexOfKey(string key)
    {
      if (key == null || key.Length == 0)
        return -1;

      // search for the key in the collection
      // We do a little extra work here to improve performance of
      // repeated IndexOfKey calls that tend to be sequenctial and on the same string instance

      if (IsValidIndex(lastAccessedIndex) && SafeCompareStrings(this[lastAccessedIndex].Value, key, true))
        return lastAccessedIndex;
      else
      {
        for (int i = 0; i < Count; i++)
        {
          if (SafeCompareStrings(this[i].Value, key, true))
          {
            lastAccessedIndex = i;
            return i;
          }
        }

        lastAccessedIndex = -1;
        return -1;
      }
    }

    public MRUPluginItem Insert(int index, string path)
    {
      return Insert(index, new MRUPluginItem(path));
    }

    /// <summary>
    /// An index equal to Count appends. Anything outside 0..Count throws
    /// ArgumentOutOfRangeException before any hook runs. Rollback on a failing completion hook
    /// works as in Add.
    /// </summary>
    public MRUPluginItem Insert(int index, MRUPluginItem value)
    {
      if (index < 0 || index > Count)
        throw new ArgumentOutOfRangeException("index");

      OnValidate(value);
      OnInsert(index, value);
      InnerList.Insert(index, value);

      try
      {
        OnInsertComplete(index, value);
      }
      catch
      {
        InnerList.RemoveAt(index);
        throw;
      }

      return value;
    }

    public void InsertRange(int index, params string[] items)
    {
      if (items == null || items.Length == 0)
        return;

      OnRangeChange();

      for (int i = 0; i < items.Length; i++)
      {
        // The post-increment keeps the given order: inserting ["a", "b"] at 2 puts "a" at 2 and
        // "b" at 3.
        Insert(index++, items[i]);
      }

      OnRangeChangeComplete();
    }

    public void InsertRange(int index, params MRUPluginItem[] items)
    {
      if (items == null || items.Length == 0)
        return;

      OnRangeChange();

      for (int i = 0; i < items.Length; i++)
      {
        Insert(index++, items[i]);
      }

      OnRangeChangeComplete();
    }

    private bool IsValidIndex(int index)
    {
      return index >= 0 && index < Count;
    }

    /// <summary>
    /// InnerList.IndexOf relies on Equals, which MRUPluginItem does not override, so only this
    /// exact instance is removed, and only its first occurrence. Null and absent items are ignored.
    /// Removal goes through CollectionBase.RemoveAt, so OnRemoveComplete fires.
    /// </summary>
    public void Remove(MRUPluginItem value)
    {
      if (value == null)
        return;

      int index = InnerList.IndexOf(value);
      if (index >= 0)
        RemoveAt(index);
    }

    /// <summary>
    /// Null entries are skipped by Remove, so the editor form can pass rows whose Tag was not an
    /// MRUPluginItem.
    /// </summary>
    public void RemoveRange(params MRUPluginItem[] items)
    {
      if (items == null || items.Length == 0)
        return;

      OnRangeChange();

      for (int i = 0; i < items.Length; i++)
      {
        Remove(items[i]);
      }

      OnRangeChangeComplete();
    }

    /// <summary>
    /// CollectionBase.Clear calls this before clearing its inner list. Removing entries one by one
    /// here gives each entry its OnItemRemoved, while the collection-changed event is held until
    /// OnClearComplete; by the time the base clears, the list is already empty.
    /// </summary>
    protected override void OnClear()
    {
      OnRangeChange();

      // lightweight OnRemove for each item
      while (Count > 0)
      {
        RemoveAt(0);
      }
    }

    protected override void OnClearComplete()
    {
      base.OnClearComplete();

      OnRangeChangeComplete();
    }

    /// <summary>
    /// Also reached through CollectionBase's IList paths. It raises OnItemAdded for every item, and
    /// the collection-changed event only outside a range.
    /// </summary>
    protected override void OnInsertComplete(int index, object value)
    {
      if (owner != null)
      {
        owner.OnItemAdded(new MRUPluginItemEventArgs((MRUPluginItem)value));

        if (!rangeChange)
          owner.OnItemsCollectionChanged(EventArgs.Empty);
      }
    }

    protected override void OnRemoveComplete(int index, object value)
    {
      if (owner != null)
      {
        owner.OnItemRemoved(new MRUPluginItemEventArgs((MRUPluginItem)value));

        if (!rangeChange)
          owner.OnItemsCollectionChanged(EventArgs.Empty);
      }
    }

    protected void OnRangeChange()
    {
      rangeChange = true;
    }

    /// <summary>
    /// Raises one collection-changed event even when nothing changed, for example a RemoveRange in
    /// which no item was found.
    /// </summary>
    protected void OnRangeChangeComplete()
    {
      rangeChange = false;

      if (owner != null)
        owner.OnItemsCollectionChanged(EventArgs.Empty);
    }

    /// <summary>
    /// The null and length checks run before the culture compare, so null on either side is a
    /// mismatch. With ignoreCase true, "ABC" and "abc" compare as 0 and match.
    /// </summary>
    protected static bool SafeCompareStrings(string string1, string string2, bool ignoreCase)
    {
      if (string1 == null || string2 == null || string1.Length != string2.Length)
        return false;

      return String.Compare(string1, string2, ignoreCase, CultureInfo.InvariantCulture) == 0;
    }

    #endregion
  }

  /// <summary>
  /// Stores a Value with optional Text and Name overrides used for display and as the list row key.
  /// </summary>
  public class MRUPluginItem
  {
    private string name;
    private string text;
    private string value;

    public MRUPluginItem(string value)
    {
      this.value = value;
    }

    public MRUPluginItem(string value, string text)
    {
      this.value = value;
      this.text = text;
    }

    public MRUPluginItem()
    {
    }

    [Browsable(false)]
    public string Name
    {
      // Falls back to the raw field, so Name is null when both are unset, unlike Value.
      get { return name ?? value; }
      set { name = value; }
    }

    [Category("Appearance")]
    public string Text
    {
      // An item built only from "C:\a.txt" shows that path as its Text.
      get { return text ?? Value; }
      set { text = value; }
    }

    [Category("Data")]
    public string Value
    {
      get { return value ?? String.Empty; }
      set { this.value = value; }
    }

    /// <summary>
    /// The Reset and ShouldSerialize methods are found by name through component model reflection,
    /// letting the designer reset each property to its fallback and skip writing unset ones.
    /// </summary>
    private void ResetName()
    {
      Name = null;
    }

    private void ResetText()
    {
      Text = null;
    }

    private void ResetValue()
    {
      Value = null;
    }

    private bool ShouldSerializeName()
    {
      // Name uses IsNullOrWhiteSpace, so a name of only spaces is not serialized, while Text and
      // Value are serialized for any non-empty string.
      return !String.IsNullOrWhiteSpace(name);
    }

    private bool ShouldSerializeText()
    {
      return !String.IsNullOrEmpty(text);
    }

    private bool ShouldSerializeValue()
    {
      return !String.IsNullOrEmpty(value);
    }

    public override string ToString()
    {
      // Uses the raw field, so a null value prints nothing after "Value: ".
      return GetType().Name + ", Value: " + value;
    }
  }

  /// <summary>
  /// Carries the item added to or removed from an MRUPluginItemCollection; a null item is rejected.
  /// </summary>
  public class MRUPluginItemEventArgs : EventArgs
  {
    private MRUPluginItem item;

    public MRUPluginItemEventArgs(MRUPluginItem item)
    {
      this.item = item ?? throw new ArgumentNullException("item");
    }

    public MRUPluginItem Item
    {
      get { return item; }
    }
  }

  internal partial class MRUPluginEditorForm : Form
  {
    #region Fields

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button btnClose;
    private System.Windows.Forms.ColumnHeader columnHeader1;
    private System.Windows.Forms.ColumnHeader columnHeader2;
    private System.Windows.Forms.Button btnRename;
    private System.Windows.Forms.Button btnDelete;
    private global::SeldaZa.Windows.Forms.VistaDialogRenderer vistaDialogRenderer1;
    private SeldaZa.Windows.Forms.ListViewAeroNew listView1;
    private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
    private System.Windows.Forms.ToolStripMenuItem cmiRename;
    private System.Windows.Forms.ToolStripMenuItem cmiDelete;
    private System.Windows.Forms.ImageList imageList1;
    /// <summary>
    /// Source of the MRUPlugin shown and edited here, read through MRU.
    /// </summary>
    private MRUPluginEditorDialog mruEditorDialog;

    #endregion

    #region Constructors

    /// <summary>
    /// InitializeComponent must run first because it creates the controls whose captions are
    /// replaced next. Each caption is loaded from a shell resource string and falls back to the
    /// English default when loading fails; one 1024-character buffer is reused for every lookup.
    /// </summary>
    public MRUPluginEditorForm(MRUPluginEditorDialog mruEditorDialog)
    {
      this.mruEditorDialog = mruEditorDialog;

      InitializeComponent();
      StringBuilder buffer = new StringBuilder(1024);

      SuspendLayout();
      btnClose.SuspendLayout();
      btnClose.Text = NativeMethods.GetLocalString(@"@%SystemRoot%\system32\shell32.dll,-12851", "Close", buffer);
      btnClose.ResumeLayout(false);

      btnRename.SuspendLayout();
      btnRename.Text = NativeMethods.GetLocalString(@"@%SystemRoot%\system32\shell32.dll,-4148", "Rename", buffer); // IContextMenu.Rename
      btnRename.ResumeLayout(false);
      // The context-menu entries copy the resolved button captions, so both show the same text.
      cmiRename.Text = btnRename.Text;

      btnDelete.SuspendLayout();
      btnDelete.Text = NativeMethods.GetLocalString(@"@%SystemRoot%\system32\shell32.dll,-33553", "Delete", buffer); // IContextMenu.Delete
      btnDelete.ResumeLayout(false);
      cmiDelete.Text = btnDelete.Text;

      columnHeader1.Text = NativeMethods.GetLocalString(@"@%SystemRoot%\system32\shell32.dll,-8976", "Name", buffer); // ExtCDFormat_Name (In Vista+: "&Label:", in Shell: "@shell32.dll,-45024" "Name:")
      columnHeader2.Text = NativeMethods.GetLocalString(@"@%SystemRoot%\system32\shell32.dll,-16514", "Value", buffer); // @shell32.dll,-16514 (Caption) "Value:" in Vista+ and "@shell32.dll,-45396" "Field Value:" in Shell

      Text = NativeMethods.GetLocalString(@"@%SystemRoot%\system32\shell32.dll,-21797", "Recent documents", buffer);

      listView1.BeginUpdate();
      // Each row shows Text and Value, is keyed by the item's Name, and keeps the MRUPluginItem in
      // Tag, which Delete reads to map rows back to collection entries.
      foreach (MRUPluginItem item in this.mruEditorDialog.MRU.Items)
      {
        ListViewItem lvi = listView1.Items.Add(new ListViewItem(new string[] { item.Text, item.Value }) { Name = item.Name, Tag = item });
        // Without this, the sub-item colour set next is ignored and the row's own style is used.
        lvi.UseItemStyleForSubItems = false;
        lvi.SubItems[1].ForeColor = SystemColors.ControlDarkDark;
      }
      // Columns are sized to their content only when rows exist; with no rows, the designer widths
      // remain.
      if (listView1.Items.Count > 0)
      {
        listView1.Columns[0].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
        listView1.Columns[1].AutoResize(ColumnHeaderAutoResizeStyle.ColumnContent);
      }
      listView1.EndUpdate();
      ResumeLayout(false);
    }

    #endregion

    #region Properties

    protected MRUPlugin MRU
    {
      get { return mruEditorDialog.MRU; }
    }

    #endregion

    #region Methods

    /// <summary>
    /// Designer layout; the English texts set here are overwritten by the constructor's resource
    /// lookups.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.listView1 = new SeldaZa.Windows.Forms.ListViewAeroNew();
      this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
      this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
      this.imageList1 = new System.Windows.Forms.ImageList(this.components);
      this.btnClose = new System.Windows.Forms.Button();
      this.btnRename = new System.Windows.Forms.Button();
      this.btnDelete = new System.Windows.Forms.Button();
      this.vistaDialogRenderer1 = new global::SeldaZa.Windows.Forms.VistaDialogRenderer(this.components);
      this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
      this.cmiRename = new System.Windows.Forms.ToolStripMenuItem();
      this.cmiDelete = new System.Windows.Forms.ToolStripMenuItem();
      this.contextMenuStrip1.SuspendLayout();
      this.SuspendLayout();
      // 
      // listView1
      // 
      this.listView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                  | System.Windows.Forms.AnchorStyles.Left)
                  | System.Windows.Forms.AnchorStyles.Right)));
      this.listView1.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
      this.listView1.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
      this.listView1.Location = new System.Drawing.Point(12, 12);
      this.listView1.Name = "listView1";
      this.listView1.Size = new System.Drawing.Size(417, 296);
      this.listView1.StateImageList = this.imageList1;
      this.listView1.TabIndex = 0;
      this.listView1.View = System.Windows.Forms.View.Details;
      this.listView1.SelectedIndexChanged += new System.EventHandler(this.listView1_SelectedIndexChanged);
      this.listView1.ClientSizeChanged += new System.EventHandler(this.listView1_ClientSizeChanged);
      this.listView1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listView1_KeyUp);
      this.listView1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listView1_MouseUp);
      // 
      // columnHeader1
      // 
      this.columnHeader1.Text = "Name";
      this.columnHeader1.Width = 193;
      // 
      // columnHeader2
      // 
      this.columnHeader2.Text = "Value";
      this.columnHeader2.Width = 196;
      // 
      // imageList1
      // 
      this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
      this.imageList1.ImageSize = new System.Drawing.Size(1, 20);
      this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
      // 
      // btnClose
      // 
      this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
      this.btnClose.BackColor = System.Drawing.SystemColors.Control;
      this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btnClose.Location = new System.Drawing.Point(354, 329);
      this.btnClose.Name = "btnClose";
      this.btnClose.Size = new System.Drawing.Size(75, 25);
      this.btnClose.TabIndex = 3;
      this.btnClose.Text = "Close";
      this.btnClose.UseVisualStyleBackColor = false;
      // 
      // btnRename
      // 
      this.btnRename.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.btnRename.BackColor = System.Drawing.SystemColors.Control;
      this.btnRename.Enabled = false;
      this.btnRename.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btnRename.Location = new System.Drawing.Point(12, 329);
      this.btnRename.Name = "btnRename";
      this.btnRename.Size = new System.Drawing.Size(75, 25);
      this.btnRename.TabIndex = 1;
      this.btnRename.Text = "&Rename";
      this.btnRename.UseVisualStyleBackColor = false;
      this.btnRename.Click += new System.EventHandler(this.btnRename_Click);
      // 
      // btnDelete
      // 
      this.btnDelete.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.btnDelete.BackColor = System.Drawing.SystemColors.Control;
      this.btnDelete.Enabled = false;
      this.btnDelete.FlatStyle = System.Windows.Forms.FlatStyle.System;
      this.btnDelete.Location = new System.Drawing.Point(93, 329);
      this.btnDelete.Name = "btnDelete";
      this.btnDelete.Size = new System.Drawing.Size(75, 25);
      this.btnDelete.TabIndex = 2;
      this.btnDelete.Text = "&Delete";
      this.btnDelete.UseVisualStyleBackColor = false;
      this.btnDelete.Click += new System.EventHandler(this.btnDelete_Click);
      // 
      // vistaDialogRenderer1
      // 
      this.vistaDialogRenderer1.ContainerControl = this;
      // 
      // contextMenuStrip1
      // 
      this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cmiRename,
            this.cmiDelete});
      this.contextMenuStrip1.Name = "contextMenuStrip1";
      this.contextMenuStrip1.Size = new System.Drawing.Size(118, 48);
      // 
      // cmiRename
      // 
      this.cmiRename.Enabled = false;
      this.cmiRename.Name = "cmiRename";
      this.cmiRename.Size = new System.Drawing.Size(117, 22);
      this.cmiRename.Text = "Rename";
      // 
      // cmiDelete
      // 
      this.cmiDelete.Name = "cmiDelete";
      this.cmiDelete.Size = new System.Drawing.Size(117, 22);
      this.cmiDelete.Text = "Delete";
      this.cmiDelete.Click += new System.EventHandler(this.cmiDelete_Click);
      // 
      // MRUPluginEditorForm
      // 
      this.AcceptButton = this.btnClose;
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.CancelButton = this.btnClose;
      this.ClientSize = new System.Drawing.Size(441, 362);
      this.Controls.Add(this.btnClose);
      this.Controls.Add(this.btnDelete);
      this.Controls.Add(this.btnRename);
      this.Controls.Add(this.listView1);
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.MinimumSize = new System.Drawing.Size(300, 400);
      this.Name = "MRUPluginEditorForm";
      this.ShowIcon = false;
      this.Text = "Recent documents";
      this.contextMenuStrip1.ResumeLayout(false);
      this.ResumeLayout(false);

    }

    private void btnDelete_Click(object sender, EventArgs e)
    {
      Delete();
    }

    /// <summary>
    /// Starts editing the name of the selected entry in place.
    /// </summary>
    private void btnRename_Click(object sender, EventArgs e)
    {
      if (listView1.SelectedItems.Count > 0)
      {
        // LabelEdit stays off until this point, so rows cannot be edited by clicking until Rename
        // is used.
        listView1.LabelEdit = true;
        listView1.SelectedItems[0].BeginEdit();
      }
    }

    private void listView1_KeyUp(object sender, KeyEventArgs e)
    {
      // KeyData includes modifiers, so only the bare Delete key matches and Shift+Delete is
      // ignored.
      if (e.KeyData == Keys.Delete)
      {
        e.Handled = true;
        e.SuppressKeyPress = false;
        Delete();
      }
    }

    private void listView1_MouseUp(object sender, MouseEventArgs e)
    {
      if (e.Button == MouseButtons.Right)
      {
        ListViewHitTestInfo info = listView1.HitTest(e.X, e.Y);
        // The menu opens only when the click lands on an item's label. Rename is always disabled
        // and Delete enabled, and the chosen command acts on the current selection, not on the
        // clicked row as such.
        if (info != null && info.Item != null && info.Location == ListViewHitTestLocations.Label)
        {
          contextMenuStrip1.Items[0].Enabled = false; // Rename
          contextMenuStrip1.Items[1].Enabled = true; // Delete
          contextMenuStrip1.Show(listView1, e.X, e.Y);
        }
      }
    }

    /// <summary>
    /// Delete is available exactly when at least one row is selected.
    /// </summary>
    private void listView1_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (listView1.SelectedIndices.Count > 0)
        btnDelete.Enabled = true;
      else
        btnDelete.Enabled = false;
    }

    private void cmiDelete_Click(object sender, EventArgs e)
    {
      Delete();
    }

    /// <summary>
    /// Rows are removed from the front of the selection, because each removal shifts indices and
    /// drops the row from SelectedIndices; the loop ends when nothing is selected. Example: with
    /// rows 1 and 3 selected, row 1 is removed, the old row 3 becomes 2 and SelectedIndices[0], and
    /// it is removed next. The collected items then go to RemoveRange in one call, so the MRU gets
    /// one collection-changed event, with BeginInit and EndInit around the change.
    /// </summary>
    private void Delete()
    {
      if (listView1.SelectedIndices.Count > 0)
      {
        MRU.BeginInit();
        // The array is sized from the selection count before removal starts, which equals the
        // number of loop passes.
        MRUPluginItem[] items = new MRUPluginItem[listView1.SelectedIndices.Count];
        int j = 0;

        listView1.BeginUpdate();
        while (listView1.SelectedIndices.Count > 0)
        {
          ListViewItem item = listView1.Items[listView1.SelectedIndices[0]];
          // The as cast yields null for a Tag that is not an MRUPluginItem, and RemoveRange skips
          // nulls.
          items[j++] = item.Tag as MRUPluginItem;
          item.Remove();
        }
        listView1.EndUpdate();

        MRU.Items.RemoveRange(items);
        MRU.EndInit();
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void listView1_ClientSizeChanged(object sender, EventArgs e)
    {
    }

    private static class NativeMethods
    {
      [DllImport("shlwapi.dll", CharSet = CharSet.Unicode, ExactSpelling = true, BestFitMapping = false, ThrowOnUnmappableChar = true)]
      [SuppressMessage("Microsoft.Design", "CA1060:MovePInvokesToNativeMethodsClass", Justification = "This class isn't usually accessible, so it's more appropriate to have the PInvoke wrapper as a method on this class.")]
      private static extern int SHLoadIndirectString(string pszSource, StringBuilder pszOutBuf, int cchOutBuf, IntPtr ppvReserved);

      /// <summary>
      /// Allocates a fresh 1024-character buffer for a single lookup.
      /// </summary>
      public static string GetLocalString(string path, string defaultValue)
      {
        StringBuilder buffer = new StringBuilder(1024);
        return GetLocalString(path, defaultValue, buffer);
      }

      /// <remarks>
      /// This method tries to get a localized string for the input if it begins with a @, but
      /// if it fails, it simply returns the default value.
      /// </remarks>
      public static string GetLocalString(string path, string defaultValue, StringBuilder stringBuilder)
      {
        // Capacity is passed as the buffer size in characters; any non-zero HRESULT yields
        // defaultValue.
        if (SHLoadIndirectString(path, stringBuilder, stringBuilder.Capacity, IntPtr.Zero) == 0)
          return stringBuilder.ToString();
        else
          return defaultValue;
      }
    }

    #endregion
  }
}
