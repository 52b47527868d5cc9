/*
 * Creates random identifiers from new GUIDs, either as 32-digit hex strings or as 64-bit numbers,
 * and turns existing GUIDs into the same 64-bit form.
 */
using System;

namespace FrameworkNs.UtilitiesNs
{
    public static class Utilities
    {
        /// <summary>
        /// 唯一id的标识符
        ///
        /// 128位
        /// 16个字节
        /// 020f2b1e-f0a8-41ae-a9c2-ed61382df625
        /// 020f2b1ef0a841aea9c2ed61382df625
        /// 
        /// ulong: 64位       8个字节
        /// long:  64位       8个字节
        /// </summary>
        public static ulong NewUniqueUlongId()
        {
            byte[] bytes = Guid.NewGuid().ToByteArray();
            // Keeps the first 8 of the GUID's 16 bytes, in machine byte order.
            return BitConverter.ToUInt64(bytes, 0);
        }

        public static long NewUniqueLongId()
        {
            byte[] bytes = Guid.NewGuid().ToByteArray();
            return BitConverter.ToInt64(bytes, 0);
        }

        public static string NewUniqueStringId()
        {
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// 将字符串guid转换为long类型(无法转换会返回default)
        /// </summary>
        public static long ConvertGuid2Int64(string guid)
        {
            if (!Guid.TryParse(guid, out var g))
            {
                // A string that cannot be parsed yields 0.
                return default;
            }
            byte[] bytes = g.ToByteArray();
            // Same conversion as the Guid overload and NewUniqueLongId, so a given GUID always
            // maps to the same long.
            return BitConverter.ToInt64(bytes, 0);
        }

        /// <summary>
        /// 将guid转换为long类型
        /// </summary>
        public static long ConvertGuid2Int64(Guid guid)
        {
            byte[] bytes = guid.ToByteArray();
            return BitConverter.ToInt64(bytes, 0);
        }
    }
}
