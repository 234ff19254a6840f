/*
 * Converts byte arrays between host order and network (big-endian) order by reversing them on
 * little-endian hosts. Also trims redundant leading bytes from big-endian integers, either
 * unsigned or signed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BACNet
{
    public static  class NetHelper
    {
        public static byte[] ToNetFormat(this byte[] localArray)
        {
            if (BitConverter.IsLittleEndian)
            {
                // Reverse builds a new array, so the caller's array is left as it was. On a
                // big-endian host the same array is returned.
                localArray = localArray.Reverse().ToArray();
            }
            return localArray;
        }
        public static byte[] ToLocalFormat(this byte[] netArray)
        {
            if (BitConverter.IsLittleEndian)
            {
                netArray = netArray.Reverse().ToArray();
            }
            return netArray;
        }

        public static byte[] CutZeros(this byte[] source)
        {
            var sourceList = new List<byte>(source);
            // At least one byte is always kept, so 00 00 01 2C becomes 01 2C and 00 00 becomes 00.
            while (sourceList[0] == 0 && sourceList.Count > 1)
                sourceList.RemoveAt(0);
            return sourceList.ToArray();


        }
        /// <summary>
        /// The signed form of CutZeros: a leading 0xFF is also redundant when the sign stays
        /// negative.
        /// </summary>
        public static byte[] CutZerosAndFfs(this byte[] source)
        {
            var sourceList = new List<byte>(source);
            // Strips a leading 0x00 or 0xFF only while the next byte keeps the same sign bit, so
            // 128 stays 00 80 and -200 stays FF 38.
            while (sourceList.Count > 1 && ((sourceList[0] == 0 && sourceList[1] < 0x80) || (sourceList[0] == 0xFF && sourceList[1] >= 0x80)))
                sourceList.RemoveAt(0);
            return sourceList.ToArray();


        }
    }
}
