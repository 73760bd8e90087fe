using SeldaZa.Utils;
using System.Drawing.Imaging;


namespace SeldaZa.Drawing
{
}
