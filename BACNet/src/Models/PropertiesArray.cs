/*
 * Presents an object's property identifiers as a read-only array over the dictionary reference it
 * is given, leaving out PropertyList itself, so entries added to that dictionary later also
 * appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BACNet.Models
{
    /// <summary>
    /// List of ObjectProperty
    /// </summary>
    public class PropertiesArray : ArrayBase
    {
        private readonly Dictionary<PropertyIdEnum, PropertyValue> _properties;

        public PropertiesArray(Dictionary<PropertyIdEnum, PropertyValue> properties)
        {
            _properties = properties;
        }

        public override PropertyValue Read(uint idx)
        {
            // Index 0 is the length; the minus one drops PropertyList, which ObjectBase always
            // stores. With 8 keys the length read is 7.
            if (idx == 0)
                return new UIntValue((uint) (_properties.Count - 1));

            // Keys are sorted by enum value, so index 1 is the smallest; an index past the end
            // makes First throw InvalidOperationException.
            PropertyIdEnum propertyIdEnum  = _properties.Keys
                .OrderBy(k => k)
                .Where(k => k!=PropertyIdEnum.PropertyList)
                .Skip((int) idx - 1)
                .First();
            return new EnumValue<PropertyIdEnum>(propertyIdEnum);
        }

        public override void Write(uint idx, PropertyValue value)
        {
            throw new NotSupportedException();
        }

        public override Tag[] GetAllTags()
        {
            return _properties.Keys.OrderBy(k => k)
                .Where(k => k!=PropertyIdEnum.PropertyList)
                .SelectMany(value => new EnumValue<PropertyIdEnum>(value).ToApplicationTags())
                .Cast<Tag>()
                .ToArray();
        }
    }
}
