/*
 * Defines a key that pairs an object type with a property id, and a record of a property's value
 * type and whether it is an array or a list. PropertyInfo compares by value over those three
 * properties, with a matching hash code and equality operators.
 */
using BACNet.Models;

namespace BACNet.Support
{
    public struct ObjPropKey
    {
        public ObjectTypeEnum ObjectType;
        public PropertyIdEnum PropertyId;

        public ObjPropKey(ObjectTypeEnum objectType, PropertyIdEnum propertyId)
        {
            ObjectType = objectType;
            PropertyId = propertyId;
        }
    }

    public class PropertyInfo
    {
        public PropertyInfo()
        {
            
        }

        public PropertyInfo(PropertyTypeEnum valueType)
        {
            ValueType = valueType;
        }

        public PropertyTypeEnum ValueType { get; set; }
        public bool IsArray { get; set; }
        public bool IsList { get; set; }

		protected bool Equals(PropertyInfo other)
		{
			return IsArray == other.IsArray && IsList == other.IsList && ValueType == other.ValueType;
		}

		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (ReferenceEquals(this, obj)) return true;
			// The exact type check means an instance of a derived class never equals a base
			// instance, even with matching properties.
			if (obj.GetType() != this.GetType()) return false;
			return Equals((PropertyInfo)obj);
		}

		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = IsArray.GetHashCode();
				hashCode = (hashCode*397) ^ IsList.GetHashCode();
				hashCode = (hashCode*397) ^ (int) ValueType;
				return hashCode;
			}
		}

		/// <summary>
		/// The static object.Equals gives true for two nulls and false when only one is null;
		/// otherwise it calls the override above.
		/// </summary>
		public static bool operator ==(PropertyInfo left, PropertyInfo right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(PropertyInfo left, PropertyInfo right)
		{
			return !Equals(left, right);
		}
	}
}
