/*
 * Keeps task dialog buttons in order and gives each one the id that the dialog sends to the native
 * call and reads back from it. After an insert or a removal, each push button from that position
 * onward whose id is unset or custom gets 9 plus its position, and each radio button gets its
 * position. Items leaving through Clear or Remove get an id of -1 and Selected cleared, so another
 * collection will accept them. An incoming item that already has an id of 0 or more is refused,
 * unless it is a push button bound to a standard result.
 */
using System;
using System.Collections.ObjectModel;

namespace SeldaZa.Windows.Forms
{
    public class TaskDialogButtonCollection<T> : Collection<T> where T : TaskDialogButtonBase
    {
        TaskDialog owner;

        public TaskDialogButtonCollection(TaskDialog owner)
            : base()
        {
            this.owner = owner;
        }

        public T this[string name]
        {
            // Returns the first item whose Text equals name by ordinal comparison, or null when no
            // item matches.
            get
            {
                foreach (T b in Items)
                    if (b.Text == name)
                        return b;
                return null;
            }
        }

        protected override void ClearItems()
        {
            // Resetting before base.ClearItems, while Items still holds the elements, lets them be
            // added to another collection afterwards.
            for (int i = 0; i < Items.Count; i++)
            {
                Items[i].Index = -1;
                Items[i].Selected = false;
            }
            base.ClearItems();
        }

        /// <summary>
        /// An item that already carries an index is taken to be in another collection and is
        /// rejected. A TaskDialogButton with a DialogResult set is exempt, because its Index
        /// is never -1.
        /// </summary>
        protected override void InsertItem(int index, T item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            item.Selected = false;

            if (item != null && item.Index != -1)
            {
                TaskDialogButton b = item as TaskDialogButton;
                if (b != null)
                {
                    if (item.Index > -1 && b.DialogResult == TaskDialogResult.None)
                        throw new ArgumentException("TaskButton is already owned by a TaskDialog.");
                }
                else
                    if (item.Index > -1)
                    throw new ArgumentException("TaskButton is already owned by a TaskDialog.");
            }

            base.InsertItem(index, item);

            if (item is TaskDialogButton)
            {
                // Example: with custom buttons A=9 and B=10, inserting C at 0 makes C 9, A 10 and
                // B 11. Buttons bound to a standard result report ids below 9 and are skipped.
                for (int i = index; i < Items.Count; i++)
                    if (Items[i].Index == -1 || Items[i].Index >= 9)
                        Items[i].Index = 9 + i;
            }
            else
            {
                for (int i = index; i < Items.Count; i++)
                    Items[i].Index = i;
            }
        }

        protected override void RemoveItem(int index)
        {
            // Detached first so the removed item passes the ownership check elsewhere; the loop
            // then closes the gap, so removing position 0 from A=9, B=10 leaves B=9.
            Items[index].Index = -1;
            Items[index].Selected = false;

            base.RemoveItem(index);

            for (int i = index; i < Items.Count; i++)
            {
                if (Items[i] is TaskDialogButton)
                {
                    if (Items[i].Index == -1 || Items[i].Index >= 9)
                        Items[i].Index = 9 + i;
                }
                else
                {
                    Items[i].Index = i;
                }
            }
        }

        protected override void SetItem(int index, T item)
        {
            if (item == null)
                throw new ArgumentNullException("item");

            item.Selected = false;

            // Here the ownership check is skipped when the incoming id is 0, not -1 as in
            // InsertItem.
            if (item.Index != 0)
            {
                TaskDialogButton b = item as TaskDialogButton;
                if (b != null)
                {
                    if (item.Index > -1 && b.DialogResult == TaskDialogResult.None)
                        throw new ArgumentException("TaskButton is already owned by a TaskDialog.");
                }
                else
                    if (item.Index > -1)
                    throw new ArgumentException("TaskButton is already owned by a TaskDialog.");
            }

            base.SetItem(index, item);

            // Only the new item is numbered, and its id follows the slot it fills, so slot 2 gives
            // a push button 11.
            if (item is TaskDialogButton)
                item.Index = 9 + index;
            else
                item.Index = index;
        }
    }
}
