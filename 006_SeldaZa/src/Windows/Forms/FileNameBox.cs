/*
 * Declares the delegate for image-drawing events: a void method that receives the sending object
 * and a DrawImageEventArg, so any method with that shape can subscribe.
 */
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using SeldaZa.IO;
using SeldaZa.Utils;
using SeldaZa.Reflection;
using SeldaZa.Configuration;
using SeldaZa.Text;
using SeldaZa.Properties;
using SeldaZa.Drawing;
using System.ComponentModel.Design;
using SeldaZa.ComponentModel;
using System.Security;
using SeldaZa.Windows;

namespace SeldaZa.Windows.Forms
{
    public delegate void DrawImageEventHandler(object sender, DrawImageEventArg e);
}
