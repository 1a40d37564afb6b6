/*
 * Hashes the UTF-8 bytes of a string with SHA-256 and returns 64 lowercase hex characters, using
 * one static algorithm instance shared by all callers.
 */
using System;
using System.Text;
using System.Security.Cryptography;

namespace Prilelix
{
    class Encrypt
    {
        static HashAlgorithm ha = new SHA256CryptoServiceProvider();

        public static string computeHash(string input)
        {
            byte[] inputBytes = System.Text.Encoding.UTF8.GetBytes(input);
            byte[] result = ha.ComputeHash(inputBytes);
            return BitConverter.ToString(result).Replace("-", "").ToLower();
        }
    }
}
