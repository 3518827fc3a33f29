/*
 * Computes MD5 digests of a file, a byte array or the UTF-8 bytes of a string and returns each as
 * lowercase hexadecimal text. All three methods follow one pattern: hash, turn every digest byte
 * into two hex characters, and on any exception log its message through LoggerLib.Error and return
 * null instead of throwing.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Google.Protobuf;

namespace Common
{
    public class MD5Helper
    {
        public static string GetMD5HashFromFile(string fileName)
        {
            try
            {
                FileStream file = new FileStream(fileName, System.IO.FileMode.Open, FileAccess.Read);
                MD5 md5 = new MD5CryptoServiceProvider();
                // Hashes the stream from its current position, here the start, to the end.
                byte[] retVal = md5.ComputeHash(file);
                file.Close();

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    // 'x2' gives two lowercase digits with a leading zero, e.g. 10 becomes '0a',
                    // so the 16-byte digest yields 32 characters.
                    sb.Append(retVal[i].ToString("x2"));
                }

                return sb.ToString();
            }
            catch (Exception ex)
            {
                LoggerLib.Error(ex.Message);
                return null;
            }
        }

        public static string GetMD5HashFromByte(byte[] kByte)
        {
            try
            {
                MD5 md5 = new MD5CryptoServiceProvider();
                // A null kByte makes ComputeHash throw, and the catch turns that into a null
                // return.
                byte[] retVal = md5.ComputeHash(kByte);

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }

                return sb.ToString();
            }
            catch (Exception ex)
            {
                LoggerLib.Error(ex.Message);
                return null;
            }
        }

        public static string GetMD5HashFromString(string kContent)
        {
            try
            {
                // The text is hashed as UTF-8, so results match other tools only when they hash
                // the same UTF-8 bytes; a null kContent ends in the catch and returns null.
                byte[] byteArray = Encoding.UTF8.GetBytes(kContent);
                MD5 md5 = new MD5CryptoServiceProvider();
                byte[] retVal = md5.ComputeHash(byteArray);


                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < retVal.Length; i++)
                {
                    sb.Append(retVal[i].ToString("x2"));
                }

                return sb.ToString();
            }
            catch (Exception ex)
            {
                LoggerLib.Error(ex.Message);
                return null;
            }
        }
    }
}
