/*
 * Computes MD5 digests of byte arrays, streams, encoded strings and files, returning either raw
 * bytes or hex text through ByteArrayHelper. Each raw-digest method first tries the .NET MD5
 * provider. If that throws InvalidOperationException, as it does where only FIPS-validated
 * algorithms are allowed, the method recomputes with Bouncy Castle's MD5Digest, and both routes
 * yield the same 16-byte digest.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Digests;

namespace Syromex.UpgradeWrap.Helpers
{
    internal static class HashHelper
    {
        public static byte[] ComputeMD5(byte[] buffer)
        {
            try
            {
                using (var md5 = new MD5CryptoServiceProvider())
                {
                    return md5.ComputeHash(buffer);
                }
            }
            catch (InvalidOperationException)
            {
                // The fallback feeds the whole buffer in one block update.
                var digest = new MD5Digest();
                digest.BlockUpdate(buffer, 0, buffer.Length);
                byte[] hash = new byte[digest.GetDigestSize()];
                digest.DoFinal(hash, 0);
                return hash;
            }
        }

        public static byte[] ComputeMD5(Stream stream)
        {
            try
            {
                using (var md5 = new MD5CryptoServiceProvider())
                {
                    return md5.ComputeHash(stream);
                }
            }
            catch (InvalidOperationException)
            {
                // The fallback reads from the stream's current position in 4096-byte blocks until
                // Read returns 0. A failure while creating the provider leaves the stream unread,
                // so nothing is skipped.
                var digest = new MD5Digest();
                byte[] block = new byte[4096];
                int read;
                while ((read = stream.Read(block, 0, block.Length)) > 0)
                {
                    digest.BlockUpdate(block, 0, read);
                }
                byte[] hash = new byte[digest.GetDigestSize()];
                digest.DoFinal(hash, 0);
                return hash;
            }
        }

        public static string ComputeMD5(string value, Encoding encoding)
        {
            byte[] bytes = encoding.GetBytes(value);
            return ByteArrayHelper.ToHexString(ComputeMD5(bytes));
        }

        public static string ComputeFileMD5(string fileName)
        {
            // FileShare.ReadWrite lets a file that another process holds open for writing still be
            // hashed. The stream is disposed once the hex string is built.
            using (var fs = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return ByteArrayHelper.ToHexString(ComputeMD5(fs));
            }
        }
    }
}
