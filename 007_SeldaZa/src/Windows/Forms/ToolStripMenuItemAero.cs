/*
 * Menu item that opens its drop-down in a direction taken from the system popup alignment and from
 * whether its owner is a menu strip, and nudges that drop-down next to itself. The public
 * DropDownDirection is replaced by a hidden property backed by its own field. The real direction
 * lives in the base property and is set only by SetDefaultDropDownDirection, at construction and
 * whenever the owner changes. As in the drop-down button, the HasDropDownItems getter polls the
 * base class's private direction field by reflection and reapplies the default when it returns to
 * Default.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
namespace SeldaZa.Windows.Forms
{
    public class ToolStripMenuItemAero : ToolStripMenuItem
    {
        public ToolStripMenuItemAero()
            : base()
        {
            this.Initialize();
        }
        public ToolStripMenuItemAero(Image image)
            : base(image)
        {
            this.Initialize();
        }
        public ToolStripMenuItemAero(string text)
            : base(text)
        {
            this.Initialize();
        }
        public ToolStripMenuItemAero(string text, Image image)
            : base(text, image)
        {
            this.Initialize();
        }
        public ToolStripMenuItemAero(string text, Image image, System.EventHandler onClick)
            : base(text, image, onClick)
        {
            this.Initialize();
        }
        public ToolStripMenuItemAero(string text, Image image, params ToolStripItem[] dropDownItems)
            : base(text, image, dropDownItems)
        {
            this.Initialize();
        }
        public ToolStripMenuItemAero(string text, Image image, System.EventHandler onClick, Keys shortcutKeys)
            : base(text, image, onClick, shortcutKeys)
        {
            this.Initialize();
        }
        public ToolStripMenuItemAero(string text, Image image, System.EventHandler onClick, string name)
            : base(text, image, onClick, name)
        {
            this.Initialize();
        }

        /// <summary>
        /// The getter returns the tracked field rather than the base direction, and the setter is
        /// ignored while skipDropDownDirection is set; assigning it never changes where the
        /// drop-down opens.
        /// </summary>
        [Browsable(false)]
        public new ToolStripDropDownDirection DropDownDirection
        {
            get { return this.dropDownDirection; }
            set { if (!this.skipDropDownDirection) this.dropDownDirection = value; }
        }

        protected override Point DropDownLocation
        {
            get
            {
                var wml = base.DropDownLocation;
                // Reads base.DropDownDirection because this class's own property returns the
                // tracked field.
                var wmt = base.DropDownDirection;
                // Applies to Left or Right whatever the parent, moving the drop-down 3 pixels
                // toward the item's left edge on screen. Y becomes the item's screen top minus 3,
                // so a base Y of 150 with the item top at 120 gives 117.
                if (wmt == ToolStripDropDownDirection.Left || wmt == ToolStripDropDownDirection.Right)
                {
                    var p = base.Parent;
                    var wrbThis = base.Bounds;
                    var po = p != null ? p.PointToScreen(wrbThis.Location) : wrbThis.Location;
                    if (wmt == ToolStripDropDownDirection.Left)
                    {
                        if (wml.X >= po.X)
                            wml.X -= 3;
                        else
                            wml.X += 3;
                        wml.Y -= wml.Y - po.Y + 3;
                    }
                    else if (wmt == ToolStripDropDownDirection.Right)
                    {
                        if (wml.X <= po.X)
                            wml.X += 3;
                        else
                            wml.X -= 3;
                        wml.Y -= wml.Y - po.Y + 3;
                    }
                }
                return wml;
            }
        }

        public override bool HasDropDownItems
        {
            get
            {
                if (!this.skipDropDownDirection)
                {
                    // Unlike in the drop-down button, the flag is also set around tracking, so
                    // nested HasDropDownItems calls made during it skip tracking.
                    this.skipDropDownDirection = true;
                    this.TrackDropDownDirectionChange();
                    this.skipDropDownDirection = false;
                }
                return base.HasDropDownItems;
            }
        }

        /// <summary>
        /// The owner decides between the below and side directions, so the default is recomputed
        /// whenever the owner changes.
        /// </summary>
        protected override void OnOwnerChanged(EventArgs e)
        {
            base.OnOwnerChanged(e);
            this.SetDefaultDropDownDirection();
        }

        protected override void OnParentChanged(ToolStrip oldParent, ToolStrip newParent)
        {
            base.OnParentChanged(oldParent, newParent);
        }

        private void Initialize()
        {
            this.SetDefaultDropDownDirection();
        }
        private void SetDefaultDropDownDirection()
        {
            this.skipDropDownDirection = true;
            // PopupMenuAlignment is 0 for left and 1 for right; adding 2 for a MenuStrip owner
            // gives BelowLeft or BelowRight, and adding 4 otherwise gives Left or Right.
            var wmt = (ToolStripDropDownDirection)(SystemInformation.PopupMenuAlignment + (this.Owner != null && this.Owner is MenuStrip ? 2 : 4));
            base.DropDownDirection = wmt;
            this.skipDropDownDirection = false;
        }

        private ToolStripDropDownDirection dropDownDirection = ToolStripDropDownDirection.Default;
        private bool skipDropDownDirection;

        private void TrackDropDownDirectionChange()
        {
            // Reads ToolStripDropDownItem's private direction field and stores the last value
            // seen; only a change to Default reapplies the default.
            var wmt = ReflectionHelper.GetFieldValue<ToolStripDropDownDirection>(typeof(ToolStripDropDownItem), "toolStripDropDownDirection", this);
            if (wmt != this.dropDownDirection)
            {
                this.dropDownDirection = wmt;
                if (wmt == ToolStripDropDownDirection.Default)
                {
                    this.SetDefaultDropDownDirection();
                }
            }
        }

        /// <summary>
        /// Designer reset and serialization hooks for DropDownDirection: reset reapplies the
        /// default, and the property is serialized only when the tracked value is not Default.
        /// </summary>
        private void ResetDropDownDirection()
        {
            this.dropDownDirection = ToolStripDropDownDirection.Default;
            this.SetDefaultDropDownDirection();
        }
        private bool ShouldSerializeDropDownDirection()
        {
            return this.dropDownDirection != ToolStripDropDownDirection.Default;
        }
    }
}
