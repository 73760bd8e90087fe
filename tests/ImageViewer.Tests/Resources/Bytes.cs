using System;
using System.IO;

namespace ImageViewer.Tests.Resources
{
    /// <summary>
    /// Writes resource data for the parser tests: each value in the width of its own type, in order.
    /// </summary>
    static class Bytes
    {
        public static MemoryStream Of(params object[] values)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms);
            foreach (var v in values)
                Write(w, v);
            ms.Position = 0;
            return ms;
        }

        /// <summary>A key as the catalog parsers read it: instance, type, group.</summary>
        public static object[] Key(ulong instance, uint type = 0x319E4F1D, uint group = 0) => new object[] { instance, type, group };

        static void Write(BinaryWriter w, object v)
        {
            switch (v)
            {
                case byte b: w.Write(b); break;
                case bool b: w.Write(b); break;
                case short s: w.Write(s); break;
                case ushort s: w.Write(s); break;
                case int i: w.Write(i); break;
                case uint u: w.Write(u); break;
                case ulong l: w.Write(l); break;
                case float f: w.Write(f); break;
                case byte[] a: w.Write(a); break;
                case object[] list: foreach (var x in list) Write(w, x); break;
                default: throw new ArgumentException(v.GetType().Name);
            }
        }
    }
}
