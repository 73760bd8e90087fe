using System.Windows.Forms;
using SeldaZa.Collections.Generic;
using SeldaZa.Drawing;
using SeldaZa.IO;
using SeldaZa.Reflection;
using SeldaZa.Runtime.Serialization.Formatters.Registry;
using SeldaZa.Text;
using SeldaZa.Utils;
using SeldaZa.Win32;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Event handler for MRU plugin items.
    /// </summary>
    public delegate void MRUPluginItemEventHandler(object sender, MRUPluginItemEventArgs e);
}
