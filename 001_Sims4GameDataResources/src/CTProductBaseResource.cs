/*
 * Holds the resource version and the CTProduct header that every catalog product resource starts
 * with, and routes all loading through the virtual Parse(BinaryReader, CTProductBaseResource).
 * Subclasses extend the layout by calling the base first and then reading their own fields.
 * Because the constructors call Parse, subclass overrides run during base construction.
 */
using System.IO;
using Sims4.GameData.Component;
using System;
using System.Text;

namespace Sims4.GameData.Resources
{
    public class CTProductBaseResource
    {
        private CTProduct product;
        private uint version;
        public CTProductBaseResource() { }
        public CTProductBaseResource(string filename)
        {
            this.Parse(filename);
        }
        public CTProductBaseResource(Stream stream, CTProductBaseResource common = null)
        {
            this.Parse(stream, common);
        }
        public uint Version
        {
            get { return version; }
            set { version = value; }
        }

        public CTProduct Product
        {
            get { return product; }
            set { product = value; }
        }
        protected void Parse(string filename)
        {
            using(FileStream fs = File.OpenRead(filename))
                Parse(fs);
        }
        protected void Parse(Stream stream, CTProductBaseResource common = null)
        {
            // The common argument is passed on here, so a shared header is copied rather than
            // read from the stream.
            using (BinaryReader r = new BinaryReader(stream, Encoding.Unicode, true))
                Parse(r, common);
        }
        /// <summary>
        /// With no common resource, the version and header are read from the stream. Otherwise both
        /// are copied from common, the header as a struct copy whose arrays stay shared, and no
        /// bytes are consumed here.
        /// </summary>
        protected virtual void Parse(BinaryReader reader, CTProductBaseResource common = null)
        {
            if (common == null)
            {
                this.version = reader.ReadUInt32();
                // Load is called on the field itself; product is a struct, so calling it through
                // the Product property would fill a copy that is then discarded.
                this.product.Load(reader);
                return;
            }

            this.version = common.version;
            this.product = common.product;
        }
        public void LoadFromFile(string filename)
        {
            this.Parse(filename);
        }
        public void LoadFromStream(Stream stream)
        {
            this.Parse(stream);
        }

        protected static ResourceKeyInstanceFirst ReadKey(BinaryReader r)
        {
            return new ResourceKeyInstanceFirst(r.ReadUInt64(), r.ReadUInt32(), r.ReadUInt32());
        }
    }
}
