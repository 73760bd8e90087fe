namespace Sims4.Common.Hash
{
    using System;
    using System.Security.Cryptography;
    using System.Text;

    /// <summary>
    /// Implementation of the 32-bit FNV-1 hash algorithm with the 24-bit XORed algorithm.
    /// </summary>
    public class FNV24 : FNV32
    {
        /// <summary>
        /// <copydoc cref="FNV32" />
        /// </summary>
        public FNV24() : base () { }

        /// <summary>
        /// Folds the 32-bit hash to 24 bits by XORing the top byte into the low three bytes. For
        /// 0x12345678 this gives 0x12 ^ 0x345678 = 0x34566A.
        /// </summary>
        protected override Byte[] HashFinal()
        {
            return BitConverter.GetBytes((hash >> 24) ^ (hash & 0x00FFFFFF));
        }

        /// <summary> Creates an instance of the FNV-1 hash algorithm with the 24-bit XORed algorithm. </summary>
        /// <returns> An instance of the FNV-1 hash algorithm with the 24-bit XORed algorithm. </returns>
        public static new FNV24 Create()
        {
            return new FNV24();
        }
    }

    /// <summary>
    /// Implementation of the 64-bit FNV-1 hash algorithm.
    /// </summary>
    public class FNV64 : HashAlgorithm
    {
        protected const UInt64 Prime = 1099511628211u;
        protected const UInt64 OffsetBasis = 14695981039346656037u;

        protected UInt64 hash;

        /// <summary>
        /// <copydoc cref="FNV64" />
        /// </summary>
        public FNV64() : base()
        {
            Initialize();
        }

        public override void Initialize()
        {
            hash = OffsetBasis;
            // Puts the offset basis in HashValue before any data is hashed. ComputeHash replaces
            // it with the HashFinal result.
            HashValue = BitConverter.GetBytes(OffsetBasis);
        }

        /// <summary>
        /// FNV-1 order: multiply by the prime, then XOR in the byte. The loop runs over cbSize
        /// bytes starting at ibStart. ComputeHash(byte[]) passes 0 and the array length.
        /// </summary>
        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            for (var i = ibStart; i < ibStart + cbSize; i++)
            {
                hash *= Prime;
                hash ^= array[i];
            }
        }

        protected override Byte[] HashFinal()
        {
            return BitConverter.GetBytes(hash);
        }

        /// <summary>
        /// Lowercases with the invariant culture, then encodes as ASCII. Any non-ASCII character
        /// becomes '?', so such strings can collide. Null text throws.
        /// </summary>
        public Byte[] ComputeHash(string text)
        {
            return ComputeHash(Encoding.ASCII.GetBytes(text.ToLowerInvariant()));
        }

        /// <summary> Creates an instance of the FNV-1 hash algorithm. </summary>
        /// <returns> An instance of the FNV-1 hash algorithm. </returns>
        public static new FNV64 Create()
        {
            return new FNV64();
        }
    }

    /// <summary>
    /// Implementation of the 64-bit FNV-1a hash algorithm.
    /// </summary>
    public class FNV64a : FNV64
    {
        /// <summary>
        /// <copydoc cref="FNV64a" />
        /// </summary>
        public FNV64a() : base () { }

        /// <summary>
        /// FNV-1a reverses the steps: XOR in the byte first, then multiply by the prime.
        /// </summary>
        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            for (var i = ibStart; i < cbSize; i++)
            {
                hash ^= array[i];
                hash *= Prime;
            }
        }

        /// <summary> Creates an instance of the FNV-1a hash algorithm. </summary>
        /// <returns> An instance of the FNV-1a hash algorithm. </returns>
        public static new FNV64a Create()
        {
            return new FNV64a();
        }
    }

    /// <summary>
    /// Implementation of the 32-bit FNV-1 hash algorithm.
    /// </summary>
    public class FNV32 : HashAlgorithm
    {
        protected const UInt32 Prime = 16777619u;
        protected const UInt32 OffsetBasis = 2166136261u;

        protected UInt32 hash;

        /// <summary>
        /// <copydoc cref="FNV32" />
        /// </summary>
        public FNV32() : base ()
        {
            Initialize();
        }

        public override void Initialize()
        {
            hash = OffsetBasis;
            HashValue = BitConverter.GetBytes(OffsetBasis);
        }

        /// <summary>
        /// 32-bit FNV-1. UInt32 multiplication wraps silently because the build is unchecked by
        /// default.
        /// </summary>
        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            for (var i = ibStart; i < ibStart + cbSize; i++)
            {
                hash *= Prime;
                hash ^= array[i];
            }
        }

        protected override Byte[] HashFinal()
        {
            return BitConverter.GetBytes(hash);
        }

        /// <summary>
        /// Uses the same lowercase ASCII rule as FNV64, so "Foo" and "foo" hash the same.
        /// </summary>
        public Byte[] ComputeHash(string text)
        {
            return ComputeHash(Encoding.ASCII.GetBytes(text.ToLowerInvariant()));
        }

        /// <summary> Creates an instance of the FNV-1 hash algorithm. </summary>
        /// <returns> An instance of the FNV-1 hash algorithm. </returns>
        public static new FNV32 Create()
        {
            return new FNV32();
        }
    }

    /// <summary>
    /// Implementation of the 32-bit FNV-1a hash algorithm.
    /// </summary>
    public class FNV32a : FNV32
    {
        /// <summary>
        /// <copydoc cref="FNV32a" />
        /// </summary>
        public FNV32a() : base () { }

        protected override void HashCore(byte[] array, int ibStart, int cbSize)
        {
            for (var i = ibStart; i < cbSize; i++)
            {
                hash ^= array[i];
                hash *= Prime;
            }
        }

        /// <summary> Creates an instance of the FNV-1a hash algorithm. </summary>
        /// <returns> An instance of the FNV-1a hash algorithm. </returns>
        public static new FNV32a Create()
        {
            return new FNV32a();
        }
    }

    /// <summary>
    /// Extension methods converting strings to FNV hash values.
    /// </summary>
    public static class FNVConverter
    {
        /// <summary>
        /// Converts a string to a 32-bit FNV hash.
        /// </summary>
        /// <param name="fnvHash">FNV hashing algorithm instance.</param>
        /// <param name="text">Unhashed data</param>
        /// <returns>FNV hashed data as an unsigned integer</returns>
        public static UInt32 ToUInt32(this FNV32 fnvHash, String text)
        {
            // BitConverter reads the bytes in machine byte order, which matches the GetBytes call
            // in HashFinal. The round trip gives back the raw hash value.
            return BitConverter.ToUInt32(fnvHash.ComputeHash(text), 0);
        }

        /// <summary>
        /// Converts a string to a 32-bit FNV-1a hash.
        /// </summary>
        /// <param name="fnvHash">FNV-1a hashing algorithm instance.</param>
        /// <param name="text">Unhashed data</param>
        /// <returns>FNV-1a hashed data as an unsigned integer</returns>
        public static UInt32 ToUInt32(this FNV32a fnvHash, String text)
        {
            return BitConverter.ToUInt32(fnvHash.ComputeHash(text), 0);
        }

        /// <summary>
        /// Converts a string to a 64-bit FNV hash.
        /// </summary>
        /// <param name="fnvHash">FNV hashing algorithm instance.</param>
        /// <param name="text">Unhashed data</param>
        /// <returns>FNV hashed data as an unsigned integer</returns>
        public static UInt64 ToUInt64(this FNV64 fnvHash, String text)
        {
            return BitConverter.ToUInt64(fnvHash.ComputeHash(text), 0);
        }

        /// <summary>
        /// Converts a string to a 64-bit FNV-1a hash.
        /// </summary>
        /// <param name="fnvHash">FNV-1a hashing algorithm instance.</param>
        /// <param name="text">Unhashed data</param>
        /// <returns>FNV-1a hashed data as an unsigned integer</returns>
        public static UInt64 ToUInt64(this FNV64a fnvHash, String text)
        {
            return BitConverter.ToUInt64(fnvHash.ComputeHash(text), 0);
        }
    }
}
