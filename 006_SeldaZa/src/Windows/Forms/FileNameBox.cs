using System.Windows.Forms;
using System.Drawing.Drawing2D;
using SeldaZa.Diagnostics;
using SeldaZa.IO;
using SeldaZa.Windows.Forms.Plugins.FileDialogCustomizerPlugins;
using SeldaZa.Utils;
using SeldaZa.Reflection;
using SeldaZa.Configuration;
using SeldaZa.Text;
using SeldaZa.Properties;
using SeldaZa.Drawing;
using System.ComponentModel.Design;
using SeldaZa.ComponentModel;
using static SeldaZa.Drawing.Bitmaps;
using SeldaZa.ComponentModel.Design;
using System.Security;
using SeldaZa.Security.Cryptography;
using SeldaZa.Windows;
using SeldaZa.Collections.Generic;

namespace SeldaZa.Windows.Forms
{
    /// <summary>
    /// Handler for image drawing events, getting a DrawImageEventArg.
    /// </summary>
    public delegate void DrawImageEventHandler(object sender, DrawImageEventArg e);
}
