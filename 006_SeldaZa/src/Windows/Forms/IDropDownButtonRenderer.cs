/*
 * Contract for drawing a drop-down button in separate steps, each method painting one element onto
 * the Graphics it is given.
 */
using System.Drawing;

namespace SeldaZa.Windows.Forms
{
    public interface IDropDownButtonRenderer
    {
        void DrawBackground(Graphics g);
        void DrawButton(Graphics g);
        void DrawImage(Graphics g);
        void DrawParentBackground(Graphics g);
        void DrawText(Graphics g);
        void DrawDropDown(Graphics g);
    }
}
