/*
 * Holds BACnet bit strings as property values and encodes each into a single BitString application
 * tag. The tag content is one byte giving the number of unused trailing bits, followed by the bits
 * packed most significant first. The positional class keeps an indexed BitArray and can be rebuilt
 * from such content. The generic class keeps one flag per enum value, orders them by value, and
 * adds a readable form and value equality.
 */
namespace BACNet
{
	using BACNet.Models;
	using BACNet.Utils;
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Text;

	public class BitStringValue : PropertyValue
	{

		public BitStringValue(int size)
		{
			Value = new BitArray(size);
		}

		/// <summary>
		/// content[0] counts the unused bits in the last byte and the rest are packed bits; for {3,
		/// 0xA0} the length is 1*8-3 = 5 and the bits read 1,0,1,0,0. An empty array fails on
		/// content[0].
		/// </summary>
		public BitStringValue(byte[] content)
		{
			var firstbyte = content[0];
			// BitArray fills each byte from its least significant bit, so the index mapping below
			// is needed to restore wire order.
			var usefulBits = new BitArray(content.Skip(1).ToArray());
			var len = (content.Length - 1)*8 - firstbyte;
			Value = new BitArray(len);
			for (var i = 0; i < len; i++) {
				// Bits are packed most significant first, so bit i is bit 7 - i % 8 of its byte.
				Value[i] = usefulBits[i / 8 * 8 + 7 - i % 8];
			}
		}


		private BitArray Value { get; set; }

		/// <summary>
		/// Pads with false to whole bytes, reverses the bool array so the first bit lands highest,
		/// packs it and reverses the bytes back. Bits 1,0,1,0,0 give mod 5, one byte, 3 unused, and
		/// content {3, 0xA0}, which the byte constructor reads back unchanged; no bits give {0}.
		/// </summary>
		public override AppTag[] ToApplicationTags()
		{  
			var mod = Value.Count % 8;
			var bytes = mod == 0 ? Value.Count / 8 : Value.Count / 8 + 1;
			var bytesNotToUse = (byte)(mod == 0 ? 0 : 8-mod);
			var valueArr =  new bool[bytes*8];
			Value.CopyTo(valueArr, 0);
			var reversed = new BitArray( valueArr.Reverse().ToArray());
			var buf = new byte[bytes];
			reversed.CopyTo(buf, 0);
			var content = new List<byte>{bytesNotToUse};

			content.AddRange(buf.Reverse());
			var atag = new AppTag
			{
				TagType = AppTag.TypeEnum.BitString,
				Content = content.ToArray()
			};
			return new[] {atag};
		}

		public bool this[int idx]
		{
			get { return Value[idx]; }
			set { Value[idx] = value; }
		}
	}

	/// <summary>
	/// Each enum value is one bit, placed by its rank when the values are sorted, not by its
	/// numeric value.
	/// </summary>
	public class BitStringValue<TEnum> : PropertyValue
		where TEnum : struct, IConvertible
	{
		public BitStringValue()
		{
			// The struct and IConvertible constraints still admit non-enum types such as int, so
			// this run-time check rejects them.
			if (!typeof(TEnum).IsEnum)
				throw new ArgumentException("TEnum must be enumerable");
			bits = Enum.GetValues(typeof(TEnum)).Cast<TEnum>().ToDictionary(val => val, val => false);
		}

		/// <summary>
		/// Repeated values are harmless; a value not declared in TEnum is added as an extra key and
		/// lengthens the encoded string.
		/// </summary>
		public BitStringValue(IEnumerable<TEnum> values) : this()
		{
			foreach (TEnum value in values)
				bits[value] = true;
		}

		public override AppTag[] ToApplicationTags()
		{

			var mod = bits.Count % 8;
			var bytes = mod == 0 ? bits.Count / 8 : bits.Count / 8 + 1;
			var bytesNotToUse = (byte)(mod == 0 ? 0 : 8 - mod);
			// Sorting fixes the bit order regardless of dictionary order; packing then follows the
			// positional class.
			var valueArr = bits.OrderBy(kvp=>kvp.Key).Select(kvp=>kvp.Value).CompleteTo(bytes*8);
			var reversed = new BitArray(valueArr.Reverse().ToArray());
			var buf = new byte[bytes];
			reversed.CopyTo(buf, 0);
			var content = new List<byte> {bytesNotToUse};

			content.AddRange(buf.Reverse());
			var atag = new AppTag
			{
				TagType = AppTag.TypeEnum.BitString,
				Content = content.ToArray()
			};
			return new[] {atag};
		}

		private readonly Dictionary<TEnum, bool> bits;

		/// <summary>
		/// Reading a value that is not a key throws KeyNotFoundException, while setting one adds
		/// it.
		/// </summary>
		public bool this[TEnum idx]
		{
			get { return bits[idx]; }
			set { bits[idx] = value; }
		}

		/// <summary>
		/// With A and B set this yields "{ A, B,  }"; with none set, "{  }".
		/// </summary>
		public override object GetValue()
		{
			var names = bits.Where(kvp => kvp.Value).Select(kvp => kvp.Key).ToArray();
			var sb = new StringBuilder("{ ");
			foreach (var name in names)
				sb.Append(name + ", ");
			sb.Append(" }");
			return sb.ToString();
		}

		protected bool Equals(BitStringValue<TEnum> other)
		{
			return base.Equals(other) && bits.EnumEqls(other.bits);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != this.GetType()) return false;
			return Equals((BitStringValue<TEnum>) obj);
		}

		/// <summary>
		/// Folds the flags in key order, multiplying by 13 for a set bit or 397 for a clear one and
		/// XORing the key's hash; unchecked lets it wrap.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				var result = base.GetHashCode();
				foreach (var kvp in bits.OrderBy(kvp => kvp.Key))
				{
					var tfVal = kvp.Value ? 13 : 397;
					result = (result*tfVal) ^ kvp.Key.GetHashCode();
				}
				return result;
				
			}
		}

		public static bool operator ==(BitStringValue<TEnum> left, BitStringValue<TEnum> right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(BitStringValue<TEnum> left, BitStringValue<TEnum> right)
		{
			return !Equals(left, right);
		}
	}
}
