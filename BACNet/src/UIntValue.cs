/*
 * Unsigned integer property value that encodes as one UnsignedInteger application tag, using the
 * value's bytes after ToNetFormat and CutZeros. It compares and hashes by its value together with
 * the base class.
 */
namespace BACNet
{
    using System;
    using BACNet.Models;

    public class UIntValue : PropertyValue
    {
        /// <summary>
        /// Leaves Value at 0.
        /// </summary>
        public UIntValue()
        {
            
        }

        public UIntValue(uint value)
        {
            Value = value;
        }

        public uint Value { get; set; }

        public override object GetValue() {
            return Value;
        }

        public override AppTag[] ToApplicationTags()
        {
            var atag = new AppTag {TagType = AppTag.TypeEnum.UnsignedInteger, Content = BitConverter.GetBytes(Value).ToNetFormat().CutZeros()};
            return new[] {atag};
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((UIntValue) obj);
        }

        protected bool Equals(UIntValue other)
        {
            // Both the base equality and the value must match.
            return base.Equals(other) && Value == other.Value;
        }

        public override int GetHashCode()
        {
            unchecked {
                // unchecked lets the multiply wrap, and the cast maps values above int.MaxValue to
                // negatives, e.g. 0xFFFFFFFF to -1.
                return (base.GetHashCode()*397) ^ (int) Value;
            }
        }

        public static bool operator ==(UIntValue left, UIntValue right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(UIntValue left, UIntValue right)
        {
            return !Equals(left, right);
        }
    }
}
