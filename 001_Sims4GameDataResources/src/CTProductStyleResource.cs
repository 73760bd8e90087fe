/*
 * Represents a style catalog resource whose loading goes entirely through the base parser, which
 * reads the resource version and the product header in stream order. The static Load overloads are
 * shorthand for the constructors.
 */
using Sims4.GameData.Component;
using System.IO;

namespace Sims4.GameData.Resources
{
    public class CTProductStyleResource : CTProductBaseResource
    {
        public ResourceKeyInstanceFirst[] wall_patterns;
        public ResourceKeyInstanceFirst fence;
        public ResourceKeyInstanceFirst ceiling_rail;
        public ResourceKeyInstanceFirst[] floor_patterns1;
        public ResourceKeyInstanceFirst[] objects;
        public ResourceKeyInstanceFirst unknowns1;
        public ResourceKeyInstanceFirst fence_pattern;
        public ResourceKeyInstanceFirst column_pillar;
        public ResourceKeyInstanceFirst stairs;
        public ResourceKeyInstanceFirst roof_pattern;
        public ResourceKeyInstanceFirst object1;
        public ResourceKeyInstanceFirst floor_trim;
        public ResourceKeyInstanceFirst unknown2;
        public ResourceKeyInstanceFirst roof_trim;
        public ResourceKeyInstanceFirst frieze;
        public ResourceKeyInstanceFirst wall_pattern;
        public ResourceKeyInstanceFirst[] floor_patterns2;
        public ResourceKeyInstanceFirst unknown3;
        public ResourceKeyInstanceFirst unknown4;
        public ResourceKeyInstanceFirst wall_pattern2;
        public ResourceKeyInstanceFirst floor_pattern;
        public byte unknownList1Count;
        public uint[] unknownList1;
        public uint unknown5;
        public uint unknown6;
        public uint unknown7;
        public uint unknown8;
        public byte unknown9;
        public ulong unknown10ID;

        public CTProductStyleResource(string filename) : base(filename) { }
        public CTProductStyleResource(Stream stream, CTProductBaseResource common = null) : base(stream, common) { }

        /// <summary>
        /// Opens the file by name through the base constructor, which closes it once parsing ends;
        /// a missing file surfaces as the usual File.OpenRead exception.
        /// </summary>
        public static CTProductStyleResource Load(string filename)
        {
            return new CTProductStyleResource(filename);
        }
        /// <summary>
        /// Passes no common resource, so the header is read from the stream, which stays open for
        /// the caller and is positioned after the header.
        /// </summary>
        public static CTProductStyleResource Load(Stream stream)
        {
            return new CTProductStyleResource(stream, null);
        }
    }
}
