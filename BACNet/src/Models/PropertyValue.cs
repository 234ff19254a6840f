/*
 * Root of all property values: each encodes itself as application tags, reports whether it is an
 * array, and compares by runtime type.
 */
namespace BACNet.Models
{
    public abstract class PropertyValue
    {
        public virtual bool IsArray { get; } = false;

        public abstract AppTag[] ToApplicationTags();

        public virtual object GetValue() => 0;

        /// <summary>
        /// Base comparison: Equals(object) first requires the same runtime type, and then this
        /// checks only IsArray. GetHashCode uses the same field, so equal values hash alike.
        /// </summary>
        protected bool Equals(PropertyValue other)
        {
            return IsArray == other.IsArray;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((PropertyValue) obj);
        }

        public override int GetHashCode()
        {
            return IsArray.GetHashCode();
        }

        public static bool operator ==(PropertyValue left, PropertyValue right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(PropertyValue left, PropertyValue right)
        {
            return !Equals(left, right);
        }
    }
}
