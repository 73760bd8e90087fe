/*
 * Builds a labelled preview of visual-style states 1–19 of the Explorer::LISTVIEW class, part 1.
 * Each state fills a 48-pixel cell with its number in the bottom-right corner, four cells per row
 * with no gap. Sample renders this through a temporary Control's Paint handler into a 198 by 294
 * bitmap that the caller owns.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.VisualStyles;

namespace SeldaZa.Windows.Forms
{
    public static class ListViewRenderer
    {

        /// <summary>
        /// Sample drawer
        /// </summary>
        public static void SampleDraw(Graphics graphics)
        {
            VisualStyleRenderer renderer = new VisualStyleRenderer("Explorer::LISTVIEW", 1, 1);
            var posX = 3;
            var posY = 3;

            graphics.Clear(Color.White);
            int k = 1;
            int i = 0;
            // k starts at 1 and stops before 20, giving 19 cells: four full rows and a last row of
            // three.
            for (; k < 20; k++)
            {
                renderer.SetParameters("Explorer::LISTVIEW", 1, k);
                renderer.DrawBackground(
                    graphics, new Rectangle(posX, posY, 48, 48));

                // The state number is drawn over the background so each cell can be matched to its
                // state id.
                graphics.DrawString(k.ToString(),
                    Control.DefaultFont,
                    SystemBrushes.ControlText,
                    new RectangleF(posX, posY, 48, 48),
                    new StringFormat
                    {
                        Alignment = StringAlignment.Far,
                        LineAlignment = StringAlignment.Far,
                    }
                    );

                i++;
                if (i >= 4)
                {
                    posX = 3;
                    // The pitch is 48, so rows start at 3, 51, 99, 147 and 195. The widest row
                    // ends at 3 + 4 × 48 = 195, inside 198.
                    posY += 48;
                    i = 0;
                }
                else
                    posX += 48;
            }
        }


        public static Bitmap Sample()
        {
            Control dummy = new Control();
            dummy.Size = new Size(198, 294);
            dummy.Paint += new PaintEventHandler(c_Paint);
            Bitmap res = new Bitmap(198, 294);
            // DrawToBitmap makes the control paint itself, which runs c_Paint into res. The
            // handler is then removed and the control disposed, and only the bitmap is kept.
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
