/*
 * Translates numeric resource image-type codes into container formats, into display labels and,
 * going the other way, from a format to every type that uses it. It can also tell a stream's
 * format from its first four bytes. The uint overloads cast to ImageType, so any code not named in
 * a switch falls through to its default branch. IsImage depends on GetImageFormat returning
 * Unknown for every type it does not list.
 */
using ImageViewer.Enums;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace ImageViewer.Helpers
{
    static class ImageUtility
    {
        /// <summary>
        /// Several types share one format: both DDS types map to DDS, both RLE types to RLE, and
        /// every thumbnail and image type from BPI to THUM_CAS_MORPH maps to JPGAlfa.
        /// </summary>
        public static ImageFormat GetImageFormat(ImageType imageType)
        {
            switch (imageType)
            {
                case ImageType.DDS:
                case ImageType.DDS_SKINTONE:
                    return ImageFormat.DDS;

                case ImageType.PNG:
                    return ImageFormat.PNG;

                case ImageType.RLE2:
                case ImageType.RLES:
                    return ImageFormat.RLE;

                case ImageType.BPI:
                case ImageType.HHI:
                case ImageType.RMI:
                case ImageType.SGI:
                case ImageType.THUM_WORLD_LOT:
                case ImageType.THUM_WORLD_LOTSQUARE:
                case ImageType.THUM_SIM_UNKN:
                case ImageType.THUM_SIM_ICON:
                case ImageType.THUM_SIM_MOOD:
                case ImageType.THUM_SIM_MORPH:
                case ImageType.THUM_CAS_STYLE:
                case ImageType.THUM_CAS_THUMB:
                case ImageType.THUM_OBJ_THUMB:
                case ImageType.THUM_CAS_FACE:
                case ImageType.THUM_CAS_MORPH:
                    return ImageFormat.JPGAlfa;

                case ImageType.TGA:
                    return ImageFormat.TGA;
                
                default:
                    return ImageFormat.Unknown;
            }
        }

        public static ImageFormat GetImageFormat(uint imageType)
        {
            return GetImageFormat((ImageType)imageType);
        }

        /// <summary>
        /// True for exactly the types that GetImageFormat lists, whether or not the value is a
        /// defined enum member.
        /// </summary>
        public static bool IsImage(uint type)
        {
            return GetImageFormat((ImageType)type) != ImageFormat.Unknown;
        }

        public static string GetImageType(uint type, string format = null)
        {
            return GetImageType((ImageType)type, format);
        }

        /// <summary>
        /// Builds a label made of a short tag, the optional format in square brackets, and the type
        /// code as eight uppercase hex digits. The format string puts argument {2} before {1}, so
        /// the brackets come ahead of the code.
        /// </summary>
        public static string GetImageType(ImageType type, string format = null)
        {
            string ext;

            switch (type)
            {
                case ImageType.DDS:
                case ImageType.PNG:
                case ImageType.RLE2:
                case ImageType.RLES:
                case ImageType.TGA:
                    // These five types use the enum member name itself as the tag.
                    ext = type.ToString();
                    break;

                case ImageType.DDS_SKINTONE:
                    ext = "TXTSKIN";
                    break;

                case ImageType.RMI:
                    ext = "RMI";
                    break;

                case ImageType.HHI:
                    ext = "HHI";
                    break;

                case ImageType.BPI:
                    ext = "BPI";
                    break;

                case ImageType.THUM_WORLD_LOTSQUARE:
                    ext = "WLOTSI";
                    break;

                case ImageType.THUM_CAS_THUMB:
                    ext = "CASPI";
                    break;

                case ImageType.THUM_OBJ_THUMB:
                    ext = "BBI";
                    break;

                case ImageType.SGI:
                    ext = "SGI";
                    break;

                case ImageType.THUM_CAS_MORPH:
                    ext = "CASMI";
                    break;

                case ImageType.THUM_CAS_FACE:
                    ext = "CASFI";
                    break;

                case ImageType.THUM_WORLD_LOT:
                    ext = "WLOTI";
                    break;

                case ImageType.THUM_CAS_STYLE:
                    ext = "CASSI";
                    break;

                case ImageType.THUM_SIM_MOOD:
                    ext = "SMI";
                    break;

                case ImageType.THUM_SIM_MORPH:
                    ext = "SSI";
                    break;

                case ImageType.THUM_SIM_ICON:
                    ext = "SII";
                    break;

                // THUM_SIM_UNKN has no case here, so it shares the "UNKI" tag with undefined
                // codes.
                default:
                    ext = "UNKI";
                    break;
            }

            // A null, empty or whitespace-only format leaves out the bracketed part.
            if (String.IsNullOrWhiteSpace(format))
            {
                return String.Format("{0} (0x{1:X8})", ext, (uint)type);
            }
            else
            {
                return String.Format("{0} [{2}] (0x{1:X8})", ext, (uint)type, format);
            }
        }

        /// <summary>
        /// Reads the first four bytes, turns them into a UInt32 in the machine's byte order and
        /// compares it with fixed signatures. Each match returns its label, and the first case
        /// returns the four bytes themselves as ASCII. The stream stays advanced by whatever was
        /// read, so a caller that wants to decode it afterwards must reposition it. A short read,
        /// or a value matching nothing, returns null.
        /// </summary>
        public static string ReadImageSignature(Stream s)
        {
            var sig = new byte[4];

            if (s.Read(sig, 0, 4) == 4)
            {
                var val = BitConverter.ToUInt32(sig, 0);

                switch (val)
                {
                    case 0x20534444:
                        return Encoding.ASCII.GetString(sig);

                    case 0x35545844:
                        return "RLE";

                    case 0xE0FFD8FF:
                        return "JPEG [Alfa]";

                    case 0x474E5089:
                        return "PNG";
                }

                // Fallback test when no signature matches: bytes 0, 1 and 3 must be zero and byte
                // 2 nonzero.
                if (sig[0] == 0x00 && sig[1] == 0x00 && sig[2] != 0x00 && sig[3] == 0x00)
                {
                    return "TGA";
                }
            }

            return null;
        }

        /// <summary>
        /// Reverses GetImageFormat by returning every type that maps to the given format. Unknown
        /// returns all the groups in the order DDS, PNG, JPGAlfa, RLE, TGA. Any other format value
        /// matches no group and gives an empty array.
        /// </summary>
        public static ImageType[] GetAllImageTypes(ImageFormat imageFormat)
        {
            var types = new List<ImageType>(2);

            if (imageFormat == ImageFormat.Unknown || imageFormat == ImageFormat.DDS)
            {
                types.Add(ImageType.DDS);
                types.Add(ImageType.DDS_SKINTONE);
            }

            if (imageFormat == ImageFormat.Unknown || imageFormat == ImageFormat.PNG)
            {
                types.Add(ImageType.PNG);
            }

            if (imageFormat == ImageFormat.Unknown || imageFormat == ImageFormat.JPGAlfa)
            {
                types.Add(ImageType.BPI);
                types.Add(ImageType.HHI);
                types.Add(ImageType.RMI);
                types.Add(ImageType.SGI);
                types.Add(ImageType.THUM_CAS_FACE);
                types.Add(ImageType.THUM_CAS_MORPH);
                types.Add(ImageType.THUM_CAS_STYLE);
                types.Add(ImageType.THUM_CAS_THUMB);
                types.Add(ImageType.THUM_OBJ_THUMB);
                types.Add(ImageType.THUM_SIM_ICON);
                types.Add(ImageType.THUM_SIM_MOOD);
                types.Add(ImageType.THUM_SIM_MORPH);
                types.Add(ImageType.THUM_SIM_UNKN);
                types.Add(ImageType.THUM_WORLD_LOT);
                types.Add(ImageType.THUM_WORLD_LOTSQUARE);
            }

            if (imageFormat == ImageFormat.Unknown || imageFormat == ImageFormat.RLE)
            {
                types.Add(ImageType.RLE2);
                types.Add(ImageType.RLES);
            }

            if (imageFormat == ImageFormat.Unknown || imageFormat == ImageFormat.TGA)
            {
                types.Add(ImageType.TGA);
            }

            return types.ToArray();
        }
    }
}
