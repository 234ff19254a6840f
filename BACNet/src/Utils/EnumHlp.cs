using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace BACNet.Utils
{
    public static class EnumHlp
    {
		public static bool EnumEqls<T>(this IEnumerable<T> fst, IEnumerable<T> scd)
		{
			if (fst == null && scd == null) return true;
			if (fst == null || scd == null) return false;
			return fst.SequenceEqual(scd);
		}

		/// <summary>
		/// Hashes the elements in order, so sequences that EnumEqls finds equal hash alike.
		/// </summary>
		public static int EnumHash<T>(this IEnumerable<T> source)
		{
			return source?.Aggregate(17, (hash, item) => unchecked(hash * 397 ^ (item?.GetHashCode() ?? 0))) ?? 0;
		}

		public static byte[] ReadToEnd(this Stream stream)
		{
			// Reads from the current position to the end; requires a seekable stream, and reads
			// until the array is full or the stream ends.
			var result = new byte[stream.Length - stream.Position];
			for (int read = 0, n; read < result.Length && (n = stream.Read(result, read, result.Length - read)) > 0; read += n) { }
			return result;
		}

		public static T[] CompleteTo<T>(this IEnumerable<T> source, int expected)
		{
			// Sources longer than expected are returned unchanged, not truncated.
			var diff = expected - source.Count();
			if (diff > 0)
				source = source.Concat(Enumerable.Repeat(default(T), diff)).ToArray();
			return source.ToArray();
		}

		public static byte[] CompleteWithZerosAndFfsTo(this IEnumerable<byte> source, int expected)
		{
			var diff = expected - source.Count();
			if(diff <= 0)
				return source.ToArray();
			// Pads with 0xFF when the last byte has its high bit set, sign-extending a
			// little-endian value: {0x80} to 3 gives 80 FF FF. An empty source that needs padding
			// throws here.
			var atEnd = source.Last() >= 128 ? (byte)0xFF : (byte)0x00;
			source = source.Concat(Enumerable.Repeat(atEnd, diff)).ToArray();
			return source.ToArray();
		}
    }
}
