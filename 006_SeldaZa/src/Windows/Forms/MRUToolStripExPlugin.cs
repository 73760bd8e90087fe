/*
 * Declares the void handler signature that receives the sender and an MRUPluginItemEventArgs.
 */
using System.Windows.Forms;
using SeldaZa.Drawing;
using SeldaZa.IO;
using SeldaZa.Reflection;
using SeldaZa.Text;
using SeldaZa.Utils;

namespace SeldaZa.Windows.Forms
{
    public delegate void MRUPluginItemEventHandler(object sender, MRUPluginItemEventArgs e);
}
