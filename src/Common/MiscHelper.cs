/*
 * Small shared helpers: byte and ByteString comparison, a cryptographic random integer, a date tag
 * string, repeating four-byte XOR masking, reflection-based deep copy, random reordering of a
 * list, and parsing of 'x|y|z;...' text into UT_Vec3 values. The methods work independently of
 * each other. DeepCopy calls itself for every array element and field, and the string parser logs
 * through LoggerLib at each failure.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Security.Cryptography;
using Google.Protobuf;

namespace Common
{
    public class MiscHelper
    {
        public static bool IsBytesEquals(byte[] b1, byte[] b2)
        {
            // Two null arrays also compare as unequal, since either one being null returns false.
            if (b1 == null || b2 == null)
            {
                return false;
            }

            if (b1.Length != b2.Length)
            {
                return false;
            }

            for (int i = 0; i < b1.Length; i++)
            {
                if (b1[i] != b2[i])
                {
                    return false;
                }
            }

            return true;
        }


        public static bool IsGoogleBytesEquals(ByteString b1, ByteString b2)
        {
            if (b1 == null || b2 == null)
            {
                return false;
            }

            // The length test is a quick exit; Equals then compares the contents.
            if (b1.Length != b2.Length)
            {
                return false;
            }

            return b1.Equals(b2);
        }

        public static int GetRandomNumber()
        {
            byte[] bytes = new byte[4];
            RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider();
            rng.GetBytes(bytes);
            // Four random bytes read as an int cover the whole int range, negatives included, in
            // the machine's byte order.
            return BitConverter.ToInt32(bytes, 0);
        }

        public static string GetUniqueDateFlag()
        {
            var now = TimerManager.Instance.GetLocalTime;
            // The parts are not zero-padded, so month 3 gives '3' rather than '03'.
            return $"{now.Year}|{now.Month}|{now.Day}";
        }

        public static void Mask(byte[] key, byte[] kBuffer)
        {
            for (long i = 0; i < kBuffer.Length; ++i)
            {
                // The key repeats every four bytes, so byte 5 is XORed with key[1]. XOR undoes
                // itself, so masking twice with the same key restores the data; a key shorter than
                // four bytes throws once i % 4 passes its end.
                kBuffer[i] ^= key[i % 4];
            }
        }

        public static void Mask(byte[] key, byte[] kBuffer, int iLength)
        {
            // Only the first iLength bytes are masked; an iLength larger than kBuffer.Length
            // throws IndexOutOfRangeException.
            for (int i = 0; i < iLength; ++i)
            {
                kBuffer[i] ^= key[i % 4];
            }
        }

        public static void Mask(byte[] key, List<byte[]> kBufferList)
        {
            // The key index carries across buffers, so the list is masked as if it were one joined
            // buffer: after a 3-byte first buffer, the next buffer starts at key[3].
            int i = 0;

            foreach (var kBuffer in kBufferList)
            {
                for (long j = 0; j < kBuffer.Length; ++j)
                {
                    kBuffer[j] ^= key[i++ % 4];
                }
            }
        }

        // 深拷贝
        public static T DeepCopy<T>(T obj)
        {
            // A null obj or field value is returned as it is.
            if (obj == null || obj is string || obj.GetType().IsValueType) return obj;

            // An array is copied element by element.
            if (obj is Array kArray)
            {
                // Clone gives an array of the same element type whose slots still point at the
                // original objects; each slot is then replaced by its own deep copy.
                Array kCopy = (Array) kArray.Clone();
                for (int i = 0; i < kCopy.Length; i++)
                {
                    kCopy.SetValue(DeepCopy(kArray.GetValue(i)), i);
                }
                return (T) (object) kCopy;
            }

            // Requires a public parameterless constructor; static fields are shared and left as
            // they are.
            object retval = Activator.CreateInstance(obj.GetType());
            // Private fields are included, so the copy keeps state that has no public setter.
            FieldInfo[] fields = obj.GetType()
                .GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            foreach (FieldInfo field in fields)
            {
                try
                {
                    // Types without a parameterless constructor fail here; that field is logged and
                    // left default.
                    field.SetValue(retval, DeepCopy(field.GetValue(obj)));
                }
                catch (Exception ex)
                {
                    LoggerLib.Error("load server config fail Error:" + ex);
                }
            }

            return (T) retval;
        }

        public static List<T> RandomSort<T>(List<T> kList)
        {
            Random rd = new Random();
            List<T> result = new List<T>();

            foreach (var kItem in kList)
            {
                // Each item goes into a random slot from 0 to Count, so A then B gives AB or BA
                // with equal chance; kList itself is not changed.
                result.Insert(rd.Next(result.Count + 1), kItem);
            }

            return result;
        }

        public static bool ConvertStringToVector3List(string kContent, out List<UT_Vec3> kList)
        {
            // kList is created before any check, so a false return still hands back a list holding
            // the vectors parsed before the failure.
            kList = new List<UT_Vec3>();
            
            if (kContent == null)
            {
                LoggerLib.Error("Logic Error!");
                return false;
            }

            // Expected text is 'x|y|z' groups separated by ';', e.g. '1|2|3;4|5|6' gives two
            // vectors.
            string[] items = kContent.Split(';');

            if (items.Length == 0)
            {
                LoggerLib.Error("Logic Error!");
                return false;
            }

            foreach (var item in items)
            {
                string[] values = item.Split('|');

                // A trailing ';' leaves an empty last group with one value, so the whole parse
                // fails.
                if (3 != values.Length)
                {
                    LoggerLib.Error("Logic Error!");
                    return false;
                }

                UT_Vec3 vertex3 = new UT_Vec3();
                // Each coordinate must be an integer; '1.5' fails TryParse.
                if (!int.TryParse(values[0], out vertex3.x))
                {
                    LoggerLib.Error("Logic Error!");
                    return false;
                }

                if (!int.TryParse(values[1], out vertex3.y))
                {
                    LoggerLib.Error("Logic Error!");
                    return false;
                }

                if (!int.TryParse(values[2], out vertex3.z))
                {
                    LoggerLib.Error("Logic Error!");
                    return false;
                }
                
                kList.Add(vertex3);
            }
            return true;
        }
    }
}
