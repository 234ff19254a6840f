/*
 * Represents a BACnet object identifier as an object type and an instance number packed into one
 * 32-bit word. The type takes the top 10 bits and the instance the low 22. That word, written
 * big-endian, is the content of the ObjectIdentifier tag and is also the hash code, while equality
 * compares type and instance.
 */
namespace BACNet
{
    using System;
    using System.Linq;
    using BACNet.Models;

    public class ObjectIdentifier : PropertyValue
    {
        public ObjectIdentifier(ObjectTypeEnum objectType, uint instanceNumber)
        {
            this.ObjectType = objectType;
            // Instance numbers above 0x3FFFFF (4194303) do not fit in the 22 low bits.
            if (instanceNumber > MaxInstanceNumber)
            {
                throw new ArgumentException("Instance number must be between 0 and MaxInstanceNumber", nameof(instanceNumber));
            }
            this.InstanceNumber = instanceNumber;
        }

        public ObjectTypeEnum ObjectType { get; }

        public uint InstanceNumber { get; }

        public byte[] GetBytes()
        {
            // For type 8 and instance 1 the word is (8 << 22) | 1 = 0x02000001, emitted as 02 00
            // 00 01.
            uint all = (uint)this.ObjectType << 22;
            all |= this.InstanceNumber & MaxInstanceNumber;

            var buf = BitConverter.GetBytes(all);
            // Reversing on little-endian hosts gives big-endian output on every host.
            if (BitConverter.IsLittleEndian)
                buf = buf.Reverse().ToArray();
            return buf;
        }

        public override object GetValue() {
            return this;
        }

        public override AppTag[] ToApplicationTags()
        {
            return new[] {new AppTag {TagType = AppTag.TypeEnum.ObjectIdentifier, Content = this.GetBytes()}};
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != this.GetType())
                return false;

            return Equals((ObjectIdentifier) obj);
        }

        protected bool Equals(ObjectIdentifier other)
        {
            return InstanceNumber == other.InstanceNumber && ObjectType == other.ObjectType;
        }

        public override int GetHashCode()
        {
            uint all = (uint) this.ObjectType << 22;
            all |= this.InstanceNumber & MaxInstanceNumber;
            // Equal type and instance always give the same word, so hashing agrees with Equals.
            return (int) all;
        }

        public static bool operator ==(ObjectIdentifier left, ObjectIdentifier right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ObjectIdentifier left, ObjectIdentifier right)
        {
            return !Equals(left, right);
        }

        public override string ToString()
        {
            return string.Format("{0} : {1}", this.ObjectType, this.InstanceNumber);
        }

        public const int MaxInstanceNumber = 0x3FFFFF;

    }


}
