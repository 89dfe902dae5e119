// Stand-in for Mono.Android's Java.Security.MessageDigest: hashes bytes with .NET's algorithms.
using System;
using System.IO;
using System.Security.Cryptography;

namespace Java.Security
{
    public partial class GeneralSecurityException : Java.Lang.Exception
    {
        public GeneralSecurityException() { }
        public GeneralSecurityException(string message) : base(message) { }
    }

    public partial class NoSuchAlgorithmException : GeneralSecurityException
    {
        public NoSuchAlgorithmException() { }
        public NoSuchAlgorithmException(string message) : base(message) { }
    }

    public abstract partial class MessageDigest : Java.Lang.Object
    {
        protected MessageDigest(string algorithm) { Algorithm = algorithm; }

        public string Algorithm { get; }

        /// <summary>MD5, SHA-1, SHA-256, SHA-384 or SHA-512 (names as Java has them, any case).</summary>
        public static MessageDigest GetInstance(string algorithm)
        {
            if (algorithm == null)
                throw new Java.Lang.NullPointerException("null algorithm name");
            switch (algorithm.ToUpperInvariant())
            {
                case "MD5": return new HashDigest(algorithm, MD5.Create);
                case "SHA": case "SHA1": case "SHA-1": return new HashDigest(algorithm, SHA1.Create);
                case "SHA-256": return new HashDigest(algorithm, SHA256.Create);
                case "SHA-384": return new HashDigest(algorithm, SHA384.Create);
                case "SHA-512": return new HashDigest(algorithm, SHA512.Create);
            }
            throw new NoSuchAlgorithmException(algorithm + " MessageDigest not available");
        }

        readonly MemoryStream input = new MemoryStream();

        public void Update(byte[] input)
        {
            // A null array gives IllegalArgumentException here, as Java's three-argument update
            // does; Java's one-argument update throws NullPointerException instead.
            if (input == null)
                throw new Java.Lang.IllegalArgumentException("No input buffer given");
            this.input.Write(input, 0, input.Length);
        }

        /// <summary>The hash of everything updated so far; the digest starts afresh.</summary>
        public byte[] Digest()
        {
            byte[] result = Compute(input.ToArray());
            input.SetLength(0);
            return result;
        }

        public byte[] Digest(byte[] input)
        {
            Update(input);
            return Digest();
        }

        public void Reset() => input.SetLength(0);

        protected abstract byte[] Compute(byte[] data);

        sealed class HashDigest : MessageDigest
        {
            readonly Func<HashAlgorithm> make;

            public HashDigest(string algorithm, Func<HashAlgorithm> make) : base(algorithm) { this.make = make; }

            protected override byte[] Compute(byte[] data)
            {
                using (var hash = make())
                    return hash.ComputeHash(data);
            }
        }
    }
}
