/*
 * Builds a preview bitmap of visual-style states 1–20 of the LISTBOX class, part 5. They are drawn
 * four per row in 48-pixel cells on a 49-pixel pitch. Sample paints them through a temporary
 * Control's Paint handler into a 202 by 300 bitmap.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.VisualStyles;

namespace SeldaZa.Windows.Forms
{
    public static class ListBoxRenderer
    {
        /// <summary>
        /// Sample drawer
        /// </summary>
        private static void SampleDraw(Graphics graphics)
        {
            VisualStyleRenderer renderer = new VisualStyleRenderer("LISTBOX", 5, 1);
            var posX = 3;
            var posY = 3;
            var j = 0;

            graphics.Clear(Color.White);
            for (int i = 0; i < 20; i++)
            {
                // State ids are 1-based, so i + 1 runs from 1 to 20.
                renderer.SetParameters("LISTBOX", 5, i + 1);
                renderer.DrawBackground(
                    graphics, new Rectangle(posX, posY, 48, 48));

                j++;
                // After the fourth cell in a row, x resets to 3 and y moves down 49, so rows start
                // at 3, 52, 101, 150 and 199. Both fit in 202 by 300.
                if (j >= 4)
                {
                    posX = 3;
                    posY += 49;
                    j = 0;
                }
                else
                    posX += 49;
            }
        }

        public static Bitmap Sample()
        {
            Control dummy = new Control();
            dummy.Size = new System.Drawing.Size(202, 300);
            dummy.Paint += new PaintEventHandler(c_Paint);
            Bitmap res = new Bitmap(202,300);
            dummy.DrawToBitmap(res, new Rectangle(Point.Empty, dummy.Size));
            dummy.Paint -= new PaintEventHandler(c_Paint);
            dummy.Dispose();
            return res;
        }

        static void c_Paint(object sender, PaintEventArgs e)
        {
            SampleDraw(e.Graphics);
        }
    }
}
