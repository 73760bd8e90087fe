/*
 * Drop-down button that opens toward the side given by the system's popup menu alignment. When the
 * button sits inside another drop-down, it also shifts its own drop-down to line up with it. Every
 * constructor applies the default direction through Initialize. The HasDropDownItems getter acts
 * as a hook that reads the base class's private direction field by reflection and reapplies the
 * system default when that field is back at Default. skipDropDownDirection suppresses the hook
 * while the default is being assigned.
 */
using System.Drawing;
using System.Windows.Forms;
namespace SeldaZa.Windows.Forms
{
    public class ToolStripDropDownButtonAero : ToolStripDropDownButton
    {
        public ToolStripDropDownButtonAero()
            : base()
        {
            this.Initialize();
        }
        public ToolStripDropDownButtonAero(Image image)
            : base(image)
        {
            this.Initialize();
        }
        public ToolStripDropDownButtonAero(string text)
            : base(text)
        {
            this.Initialize();
        }
        public ToolStripDropDownButtonAero(string text, Image image)
            : base(text, image)
        {
            this.Initialize();
        }
        public ToolStripDropDownButtonAero(string text, Image image, System.EventHandler onClick)
            : base(text, image, onClick)
        {
            this.Initialize();
        }
        public ToolStripDropDownButtonAero(string text, Image image, params ToolStripItem[] dropDownItems)
            : base(text, image, dropDownItems)
        {
            this.Initialize();
        }
        public ToolStripDropDownButtonAero(string text, Image image, System.EventHandler onClick, string name)
            : base(text, image, onClick, name)
        {
            this.Initialize();
        }

        /// <summary>
        /// Changes the base position only when the parent is a drop-down and the direction is Left
        /// or Right, moving it 5 pixels horizontally toward the button's left edge on screen and
        /// aligning it vertically with the button.
        /// </summary>
        protected override Point DropDownLocation
        {
            get
            {
                var wml = base.DropDownLocation;
                var wmt = this.DropDownDirection;
                var p = this.Parent;
                if (p != null && p is ToolStripDropDown)
                {
                    var wrbThis = this.Bounds;
                    var po = p != null ? p.PointToScreen(wrbThis.Location) : wrbThis.Location;
                    if (wmt == ToolStripDropDownDirection.Left)
                    {
                        if (wml.X >= po.X)
                            wml.X -= 5;
                        else
                            wml.X += 5;
                        // Sets Y to the button's screen top minus 3: a base Y of 240 with the
                        // button top at 200 gives 240 - (240 - 200 + 3) = 197.
                        wml.Y -= wml.Y - po.Y + 3;
                    }
                    else if (wmt == ToolStripDropDownDirection.Right)
                    {
                        if (wml.X <= po.X)
                            wml.X += 5;
                        else
                            wml.X -= 5;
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
                // Polling here picks up changes made to the base direction field, such as a reset
                // to Default.
                if (!this.skipDropDownDirection)
                    this.TrackDropDownDirectionChange();
                return base.HasDropDownItems;
            }
        }

        private void Initialize()
        {
            this.SetDefaultDropDownDirection();
        }
        private void SetDefaultDropDownDirection()
        {
            // The flag stops the HasDropDownItems hook from tracking while the direction is being
            // assigned.
            this.skipDropDownDirection = true;
            // PopupMenuAlignment (Left = 0, Right = 1) plus 4 gives
            // ToolStripDropDownDirection.Left or Right.
            var wmt = (ToolStripDropDownDirection)(SystemInformation.PopupMenuAlignment + 4);
            this.DropDownDirection = wmt;
            this.skipDropDownDirection = false;
        }

        private bool skipDropDownDirection;
        private void TrackDropDownDirectionChange()
        {
            // Reads the private field that ToolStripDropDownItem keeps behind DropDownDirection,
            // which depends on the framework field having exactly this name and type.
            var wmt = ReflectionHelper.GetFieldValue<ToolStripDropDownDirection>(typeof(ToolStripDropDownItem), "toolStripDropDownDirection", this);
            // dropDownDirection holds the last value seen in that field; only a change to Default
            // triggers reapplying the system default.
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
        /// ResetDropDownDirection and ShouldSerializeDropDownDirection follow the designer's naming
        /// pattern for the DropDownDirection property: reset reapplies the system default, and the
        /// value is written out only when the tracked value is not Default.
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

        private ToolStripDropDownDirection dropDownDirection = ToolStripDropDownDirection.Default;
    }
}
