/*
 * Wraps BACnet enumerated property values. EnumValue<TEnum> holds a typed enum value, and
 * EnumAbstractValue holds the bare number when no enum type applies. Both encode as one Enumerated
 * application tag, built from the 64-bit number after ToNetFormat and CutZeros. An EnumValue
 * treats an EnumAbstractValue with the same number as equal.
 */
namespace BACNet
{
    using BACNet.Models;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    public class EnumValue<TEnum> : PropertyValue
        where TEnum : struct, IConvertible
    {
        public EnumValue()
        {
            // Run-time check, because the generic constraints admit non-enum structs.
            if (!typeof(TEnum).IsEnum)
                throw new ArgumentException("TEnum must be enumerable");
        }

        public EnumValue(TEnum value) : this()
        {
            Value = value;
        }

        public TEnum Value { get; set; }

        public override object GetValue()
        {
            return Value;
        }

        public override AppTag[] ToApplicationTags()
        {
			// Going through the name and Enum.Parse yields a boxed Enum that Convert.ToUInt64
			// accepts; a value with no name round-trips through its numeric string.
			var tEn = Enum.Parse(typeof(TEnum), Value.ToString()) as Enum;
			var val = Convert.ToUInt64(tEn);

			var buf = BitConverter.GetBytes(val).ToNetFormat().CutZeros();
            return new[] {new AppTag {TagType = AppTag.TypeEnum.Enumerated, Content = buf}};
        }

        /// <summary>
        /// Built on the first call and cached in a static field, so the table is shared by all
        /// instances with the same TEnum.
        /// </summary>
        public Dictionary<TEnum, string> GetNames()
        {
            return _names ?? (_names = InitNames());
        }

        private static Dictionary<TEnum, string> InitNames()
        {
			return typeof(TEnum).GetEnumValues().Cast<TEnum>().ToDictionary(enValue => enValue,
				enValue => enValue.ToString(CultureInfo.InvariantCulture));
        }

        protected bool Equals(EnumValue<TEnum> other)
        {
            return Value.Equals(other.Value);
        }

        /// <summary>
        /// Compares by number, so a value whose underlying number is 3 equals EnumAbstractValue(3).
        /// </summary>
        protected bool Equals(EnumAbstractValue other)
        {
			var tEn = Enum.Parse(typeof(TEnum), Value.ToString()) as Enum;
			var val = Convert.ToUInt64(tEn);
			return val == other.Value;      
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // Tested before the exact-type check so that an EnumAbstractValue can match by number.
            if (obj.GetType() == typeof(EnumAbstractValue))
                return Equals((EnumAbstractValue) obj);
            if (obj.GetType() != this.GetType())
                return false;

            return Equals((EnumValue<TEnum>) obj);
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        public static bool operator ==(EnumValue<TEnum> left, EnumValue<TEnum> right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(EnumValue<TEnum> left, EnumValue<TEnum> right)
        {
            return !Equals(left, right);
        }

        private static Dictionary<TEnum, string> _names = null;
    }

	/// <summary>
	/// Enumerated value known only by its number; equality needs the same type and number.
	/// </summary>
	public class EnumAbstractValue : PropertyValue
	{
		public ulong Value { get; set; }

		public override object GetValue()
		{
			return Value;
		}

		public EnumAbstractValue(ulong value)
		{
			Value = value;
		}

		public override AppTag[] ToApplicationTags()
		{
		    var buf = BitConverter.GetBytes(Value).ToNetFormat().CutZeros();
		    return new[] {new AppTag {TagType = AppTag.TypeEnum.Enumerated, Content = buf}};
		}

		protected bool Equals(EnumAbstractValue other)
		{
			return Value.Equals(other.Value);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj))
				return false;
			if (ReferenceEquals(this, obj))
				return true;
			if (obj.GetType() != this.GetType())
				return false;

			return Equals((EnumAbstractValue)obj);
		}

		public override int GetHashCode()
		{
			return Value.GetHashCode();
		}

		public static bool operator ==(EnumAbstractValue left, EnumAbstractValue right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(EnumAbstractValue left, EnumAbstractValue right)
		{
			return !Equals(left, right);
		}
	}
}
