/*
 * Defines property errors that carry the failing property id and an error code: one for an id the
 * object lacks, and one for an array index given to a non-array property.
 */
using System;

namespace BACNet.Models
{
    public class PropertyNotFoundException : PropertyException 
    {
        public PropertyNotFoundException(PropertyIdEnum propertyId) : base(propertyId, $"Property {propertyId} not found")
        {
        }

        public override Error.CodeEnum ErrorCodeEnum => Error.CodeEnum.UnknownProperty;
    }

    public class PropertyIsNotArrayException : PropertyException
    {
        public PropertyIsNotArrayException(PropertyIdEnum propertyId) : base(propertyId, $"Property {propertyId} is not array")
        {
        }

        public override Error.CodeEnum ErrorCodeEnum {
            get => Error.CodeEnum.PropertyIsNotAnArray;
        }
    }

    public abstract class PropertyException : ApplicationException
    {
        public PropertyIdEnum PropertyId { get; protected set; }

        /// <summary>
        /// This is a get-only virtual auto-property, so it holds the enum's default unless a
        /// subclass overrides it, as both subclasses here do.
        /// </summary>
        public virtual Error.CodeEnum ErrorCodeEnum { get; }

        public PropertyException(PropertyIdEnum propertyId, string message) : base(message)
        {
            PropertyId = propertyId;
        }
    }
}
