/*
 * A designer component that holds the settings for a modal choice window and shows it on demand.
 * Text and items are kept on the component, and ShowDialog builds a ChoiceDlgForm from this
 * instance only for the time the window is modal. While that form exists, the Title, Instruction
 * and Description setters and the update pair forward changes to it. SelectedItem has an internal
 * setter, and GetButton finds a button by matching its Tag to an item. The ShouldSerialize and
 * Reset methods tell the designer which values to persist.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

namespace SeldaZa.Windows.Forms
{
    [
        DefaultProperty("Items"),
    ]
    public class ChoiceDialog : Component
    {
        const string DefaultTitle = "Sélectionnez une action";
        const string DefaultDescription = "Cliquez sur l'action que vous souhaitez effectuer ou cliquez sur le bouton " +
            "« Annuler » pour fermer cette fenêtre sans sélectionner d'option.";

        /// <summary>
        /// Non-null only while ShowDialog is running; the property setters and the update pair use
        /// this null check to decide whether to push changes to a live window.
        /// </summary>
        ChoiceDlgForm dialogForm;
        ChoiceDialogItemCollection items;

        string title;
        string instruction;
        string description;

        bool moreOptionChecked;
        string moreOptionText;
        bool moreOptionVisible;

        ChoiceDialogItem selectedItem;

        object userData;

        /// <summary>
        /// Nesting depth of BeginUpdate calls, so that only the outermost pair reaches the form.
        /// </summary>
        int updateCounter = 0;

        #region 建構函式

        public ChoiceDialog()
        {
        }

        #endregion

        #region 公開屬性

        [
            DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        ]
        public ChoiceDialogItemCollection Items {
            get {
                // The collection is built on first access and keeps this dialog as its owner.
                if (items == null)
                    items = new ChoiceDialogItemCollection(this);
                return items;
            }
        }

        internal ChoiceDlgForm DialogDorm {
            get {
                // Returns the form only while it exists and is not disposed, so callers never
                // touch a closed window.
                if (!(dialogForm == null || dialogForm.IsDisposed))
                    return dialogForm;
                return null;
            }
        }

        [
            Localizable(true),
        ]
        public string Title {
            get {
                if (string.IsNullOrEmpty(title))
                    return DefaultTitle;
                return title;
            }
            set {
                if (value != title) {
                    // Blank or whitespace input is stored as null, so the getter falls back to the
                    // default; for example, setting "   " leaves title null and the form shows the
                    // default title.
                    if (string.IsNullOrWhiteSpace(value))
                        title = null;
                    else
                        title = value;
                    // The getter is used rather than the field, so a live window receives the
                    // default text when the title is cleared.
                    if (dialogForm != null)
                        dialogForm.Text = Title;
                }
            }
        }

        [
            Localizable(true),
        ]
        public string Instruction {
            get {
                if (string.IsNullOrEmpty(instruction))
                    return DefaultTitle;
                return instruction;
            }
            set {
                if (value != instruction) {
                    instruction = value;
                    if (dialogForm != null)
                        dialogForm.SetInstruction(Instruction);
                }
            }
        }

        [
            Localizable(true),
        ]
        public string Description {
            get {
                if (string.IsNullOrEmpty(description))
                    return DefaultDescription;
                return description;
            }
            set {
                if (value != description) {
                    description = value;
                    if (dialogForm != null)
                        dialogForm.SetDescription(Description);
                }
            }
        }

        [DefaultValue(false)]
        public bool MoreOptionChecked {
            get { return moreOptionChecked; }
            set { moreOptionChecked = value; }
        }

        [
            Localizable(true),
            DefaultValue(""),
        ]
        public string MoreOptionText {
            get { return moreOptionText; }
            set { moreOptionText = value; }
        }

        [DefaultValue(false)]
        public bool ShowMoreOption {
            get { return moreOptionVisible; }
            set { moreOptionVisible = value; }
        }


        [
            Browsable(false),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        ]
        public int SelectedIndex {
            get {
                // IndexOf yields -1 when the selected item has since been removed, which matches
                // the no-selection result.
                if (selectedItem != null && items != null && items.Count > 0)
                    return items.IndexOf(selectedItem);
                return -1;
            }
        }

        [
            Browsable(false),
            DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden),
        ]
        public ChoiceDialogItem SelectedItem {
            get { return selectedItem; }
            internal set { selectedItem = value; }
        }

        [
            Localizable(true),
            DefaultValue(""),
        ]
        public object Tag {
            get { return userData; }
            set { userData = value; }
        }

        #endregion

        #region 方法

        public void BeginUpdate()
        {
            // For example, Begin, Begin, End, End calls the form's BeginUpdate at depth 1 and its
            // EndUpdate only when the depth returns to 0.
            updateCounter++;
            if (updateCounter == 1 && dialogForm != null)
                dialogForm.BeginUpdate();
        }

        public void EndUpdate()
        {
            // Extra EndUpdate calls at depth 0 are ignored, so the counter never goes negative.
            if (updateCounter > 0) {
                updateCounter--;
                if (updateCounter == 0 && dialogForm != null)
                    dialogForm.EndUpdate();
            }
        }

        internal ChoiceDlgButton GetButton(ChoiceDialogItem item)
        {
            if (item == null)
                throw new ArgumentNullException("item");
            
            var form = DialogDorm;
            if (form != null) {
                foreach (ChoiceDlgButton b in form.GetButtons()) {
                    // The match is by reference, because == on object values compares references;
                    // no match or no open form gives null.
                    if (b != null && b.Tag == item)
                        return b;
                }
            }

            return null;
        }
        #endregion

        #region 顯示

        public DialogResult ShowDialog()
        {
            return ShowDialog(null);
        }

        public DialogResult ShowDialog(IWin32Window owner)
        {
            // If a window is already showing, a second call does not open another one and returns
            // DialogResult.None.
            if (dialogForm == null) {
                dialogForm = new ChoiceDlgForm(this);
                var result = dialogForm.ShowDialog(owner);
                // The reference is cleared after the modal loop returns, so setters stop
                // forwarding and the next call builds a new form.
                dialogForm = null;
                return result;
            }
            return DialogResult.None;
        }

        #endregion

        #region 重設與序列化


        bool ShouldSerializeTitle()
        {
            // This uses the same whitespace rule as the Title setter, so a default title is never
            // written by the designer.
            return !string.IsNullOrWhiteSpace(title);
        }

        bool ShouldSerializeInstruction()
        {
            return !string.IsNullOrEmpty(instruction);
        }

        bool ShouldSerializeDescription()
        {
            return !string.IsNullOrEmpty(description);
        }

        bool ShouldSerializeItems()
        {
            return (items != null && items.Count > 0);
        }

        bool ShouldSerializeTag()
        {
            // A Tag is persisted only when it is a non-empty string; any other object type gives
            // false here.
            return (userData != null && !string.IsNullOrEmpty((userData as string)));
        }

        public void ResetTitle()
        {
            // The setter turns null into the stored default state and updates an open window.
            Title = null;
        }

        public void ResetInstruction()
        {
            Instruction = null;
        }

        public void ResetDescription()
        {
            Description = null;
        }

        public void ResetTag()
        {
            Tag = null;
        }

        #endregion
    }

    public class ChoiceDialogItemCollection : Collection<ChoiceDialogItem>
    {
        ChoiceDialog owner;

        protected internal ChoiceDialogItemCollection(ChoiceDialog owner)
        {
            this.owner = owner;
        }

        internal ChoiceDialog Owner {
            get { return owner; }
        }

        public void AddRange(IList<ChoiceDialogItem> items)
        {
            foreach (var item in items)
                this.Add(item);
        }

        public ChoiceDialogItem Add(string key, string label, string text)
        {
            // The key is assigned through an initializer after construction, and the result goes
            // through the returning Add overload below.
            return this.Add(new ChoiceDialogItem(label, text) { Name = key });
        }

        public ChoiceDialogItem Add(string label, string text)
        {
            return this.Add(new ChoiceDialogItem(label, text));
        }

        /// <summary>
        /// The new modifier hides the base Add so this one can return the item; a call through a
        /// Collection&lt;ChoiceDialogItem&gt; reference runs the base void Add instead.
        /// </summary>
        public new ChoiceDialogItem Add(ChoiceDialogItem item)
        {
            base.Add(item);
            return item;
        }
    }
}
