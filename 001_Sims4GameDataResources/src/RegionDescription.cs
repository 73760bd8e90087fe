/*
 * Reads a binary region description of versions 7 through 11 into a new object through the static
 * Load, which is the only place Version is set. Fields are read in a fixed order. Version 8 and
 * later add an ambience id, map background, light offset, two flags, four more parallax hashes and
 * an overlay hash. Version 10 and later add a scalable UI hash and one trailing byte. Fields that
 * a version lacks keep their defaults.
 */
using System;
using System.Text;
using System.IO;

namespace Sims4.GameData.Resources
{
    public class RegionDescription
    {
        /// <summary>
        /// Two bytes on disk, hour first.
        /// </summary>
        public struct TimeOfDay
        {
            public TimeOfDay(byte hour, byte minute)
            {
                Hour = hour;
                Minute = minute;
            }

            public byte Hour { get; }
            public byte Minute { get; }
        }

        /// <summary>
        /// Three floats on disk, in the order pitch, yaw, width.
        /// </summary>
        public struct CameraPosition
        {
            public CameraPosition(float pitch, float yaw, float width)
            {
                Pitch = pitch;
                Yaw = yaw;
                Width = width;
            }

            public float Pitch { get; }
            public float Yaw { get; }
            public float Width { get; }
        }

        /// <summary>
        /// Highest version that Load accepts; 7 is the lowest.
        /// </summary>
        public const uint CurrentVersion = 11;

        public uint Version { get; private set; }
        public uint RegionNameKey { get; set; }
        public uint RegionDescKey { get; set; }
        public uint SimoleonPrice { get; set; }
        public uint MDevCategory { get; set; }
        public ulong RegionImageFileNameHash { get; set; }
        public ulong AbienceFileInstanceId { get; set; }
        public CameraPosition ThumbnailCamera { get; set; }
        public TimeOfDay ThumbnailTimeOfDay { get; set; }
        public ulong RegionThumbnailFileNameHash { get; set; }
        public ulong MapBackgroundFileNameHash { get; set; }
        public float LightRotationOffset { get; set; }
        public bool IsDestinationWorld { get; set; }
        public bool IsPlayerFacing { get; set; }
        /// <summary>
        /// Five hashes from version 8 on, and a single hash in version 7.
        /// </summary>
        public ulong[] ParallaxLayerImageFileNameHash { get; set; }
        public ulong OverlayImageFileNameHash { get; set; }
        public ulong ScalableUIFileNameHash { get; set; }
        public byte Unknown_x80 { get; set; }

        public static RegionDescription Load(Stream stream)
        {
            var result = new RegionDescription();
            // leaveOpen is true, so the caller's stream stays open. The encoding plays no part,
            // since only numeric reads are made.
            using (BinaryReader r = new BinaryReader(stream, Encoding.Unicode, true))
            {
                uint u = r.ReadUInt32();
                if ((u < 7) || (u > CurrentVersion))
                    throw new InvalidDataException("Unknown version (" + u + ") of RegionDescription detected.");

                result.Version = u;
                result.RegionNameKey = r.ReadUInt32();
                result.RegionDescKey = r.ReadUInt32();
                result.SimoleonPrice = r.ReadUInt32();
                result.MDevCategory = r.ReadUInt32();

                result.RegionImageFileNameHash = r.ReadUInt64();
                if (u > 7)
                    result.AbienceFileInstanceId = r.ReadUInt64();

                // C# evaluates arguments left to right, so the three floats bind in file order,
                // and the same holds for the two time bytes below.
                result.ThumbnailCamera = new CameraPosition(r.ReadSingle(), r.ReadSingle(), r.ReadSingle());
                result.ThumbnailTimeOfDay = new TimeOfDay(r.ReadByte(), r.ReadByte());

                result.RegionThumbnailFileNameHash = r.ReadUInt64();

                if (u > 7)
                {
                    result.MapBackgroundFileNameHash = r.ReadUInt64();

                    result.LightRotationOffset = r.ReadSingle();

                    // Each flag is one byte and reads as true when it is nonzero.
                    result.IsDestinationWorld = r.ReadBoolean();
                    result.IsPlayerFacing = r.ReadBoolean();

                    result.ParallaxLayerImageFileNameHash = new ulong[5]
                    {
                        r.ReadUInt64(),
                        r.ReadUInt64(),
                        r.ReadUInt64(),
                        r.ReadUInt64(),
                        r.ReadUInt64()
                    };
                }
                else
                {
                    result.ParallaxLayerImageFileNameHash = new ulong[1] { r.ReadUInt64() };
                }

                // For example, a version-9 file reads the overlay hash but neither
                // ScalableUIFileNameHash nor Unknown_x80, which stay zero.
                if (u > 7)
                {
                    result.OverlayImageFileNameHash = r.ReadUInt64();

                    if (u > 9)
                    {
                        result.ScalableUIFileNameHash = r.ReadUInt64();
                        result.Unknown_x80 = r.ReadByte();
                    }
                }
            }

            return result;
        }
    }
}
