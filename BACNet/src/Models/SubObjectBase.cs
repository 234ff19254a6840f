/*
 * Holds each object's properties in one dictionary keyed by property id and serves reads and
 * writes against it. ObjectBase seeds the identifier, the object type and a PropertyList view of
 * that same dictionary. CommonObject then adds a default name and an empty description, and
 * subclasses add their own entries. Typed accessors edit stored values in place, while
 * WriteProperty swaps a whole non-array value for one of the same runtime type and hands array
 * writes to the array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BACNet.Utils;

namespace BACNet.Models
{
    /// <summary>
    /// Base class for objects what contains into device object
    /// </summary>
    public abstract class CommonObject : ObjectBase
    {
        protected CommonObject(ObjectIdentifier objectIdentifier) : base(objectIdentifier)
        {
            // The default name comes from the identifier: AnalogInput with instance 3 gives
            // "AnalogInput : 3". Callers can rename the object through ObjectName.
            PropertyDict[PropertyIdEnum.ObjectName] = new CharacterStringValue( $"{objectIdentifier.ObjectType} : {objectIdentifier.InstanceNumber}");
            PropertyDict[PropertyIdEnum.Description] = new CharacterStringValue( "");
        }
    }

    /// <summary>
    /// Base object class
    /// </summary>
    public abstract class ObjectBase
    {
        public ObjectIdentifier ObjectIdentifier
        {
            get => PropertyDict[PropertyIdEnum.ObjectIdentifier] as ObjectIdentifier;
            // Also stores a matching ObjectType entry, so the two properties stay in step; the
            // getter returns null if the entry was replaced with another type.
            protected set
            {
                PropertyDict[PropertyIdEnum.ObjectIdentifier] = value;
                PropertyDict[PropertyIdEnum.ObjectType] = new EnumValue<ObjectTypeEnum>(value.ObjectType);
            }
        }

        /// <summary>
        /// Copies the current pairs into a new array, but the values are the same instances, so
        /// editing one edits the object.
        /// </summary>
        public KeyValuePair<PropertyIdEnum, PropertyValue>[] Properties => PropertyDict.ToArray();

        public ObjectTypeEnum ObjectType => ObjectIdentifier.ObjectType;

        public string ObjectName
        {
            get => (PropertyDict[PropertyIdEnum.ObjectName] as CharacterStringValue)?.Value ?? "";
            set
            {
                if (PropertyDict[PropertyIdEnum.ObjectName] is CharacterStringValue v) v.Value = value;
            }
        }

        #region PropertyMap

        /// <summary>
        /// The field initializer runs before the constructor body, so the ObjectIdentifier setter
        /// in the constructor can already write into this dictionary.
        /// </summary>
        protected readonly Dictionary<PropertyIdEnum, PropertyValue> PropertyDict =
            new Dictionary<PropertyIdEnum, PropertyValue>();

        protected ObjectBase(ObjectIdentifier objectIdentifier)
        {
            ObjectIdentifier = objectIdentifier;
            // Passes this same dictionary, so PropertyList also lists properties that CommonObject
            // and subclasses add later.
            PropertyDict[PropertyIdEnum.PropertyList] = new PropertiesArray(PropertyDict);
        }

        /// <summary>
        /// Read a Property
        /// </summary>
        public PropertyValue ReadProperty(PropertyIdEnum propertyId, uint? propertyArrayIndex)
        {
            if (!PropertyDict.ContainsKey(propertyId))
                throw new PropertyNotFoundException(propertyId);
            var prop = PropertyDict[propertyId];
            // A non-array value accepts no index and is returned as the stored instance itself. An
            // array is returned whole when no index is given; otherwise the element read goes to
            // the array, and PropertiesArray, for one, answers index 0 with its length.
            if (!prop.IsArray)
            {
                if (propertyArrayIndex != null)
                    throw new PropertyIsNotArrayException(propertyId);
                return prop;
            }
            if (!propertyArrayIndex.HasValue) return prop;
            var a = (ArrayBase) prop;
            return a.Read(propertyArrayIndex.Value);
        }

        /// <summary>
        /// Read a Property
        /// </summary>
        public List<ReadPropertyAccessResult> ReadPropertyMultiple(List<BacNetPropertyReference> propertyReferences)
        {
            var ret = new List<ReadPropertyAccessResult>();
            foreach (var reference in propertyReferences)
            {
                // Any All, Required or Optional reference ends the loop and returns every property
                // except PropertyList, in place of the results gathered so far.
                if (reference.PropertyIdentifier == PropertyIdEnum.All ||
                    reference.PropertyIdentifier == PropertyIdEnum.Required ||
                    reference.PropertyIdentifier == PropertyIdEnum.Optional)
                    return ReadAllProperties(reference.PropertyIdentifier);
                var result = new ReadPropertyAccessResult
                {
                    PropertyId = reference.PropertyIdentifier,
                    PropertyArrayIndex = reference.PropertyArrayIndex
                };
                try
                {
                    result.Value = ReadProperty(reference.PropertyIdentifier, reference.PropertyArrayIndex);
                }
                catch (PropertyNotFoundException)
                {
                    result.AccessError = new Error(Error.ClassEnum.Property, Error.CodeEnum.UnknownProperty);
                }
                catch (ApplicationException)
                {
                    result.AccessError = new Error(Error.ClassEnum.Property, Error.CodeEnum.PropertyIsNotAnArray);
                }
                catch (Exception)
                {
                    result.AccessError = new Error(Error.ClassEnum.Property, Error.CodeEnum.ReadAccessDenied);
                }
                ret.Add(result);
            }
            return ret;
        }

        /// <summary>
        /// Lists each entry except PropertyList as a result with its value, in dictionary
        /// enumeration order.
        /// </summary>
        private List<ReadPropertyAccessResult> ReadAllProperties(PropertyIdEnum propertyIdentifier)
        {
            return PropertyDict
                .Where(propKey=> propKey.Key != PropertyIdEnum.PropertyList)
                .Select(pair => new ReadPropertyAccessResult(pair.Key, pair.Value)).ToList();
        }

        /// <summary>
        /// Write a Property
        /// </summary>
        public void WriteProperty(PropertyIdEnum propertyId, uint? propertyArrayIndex, PropertyValue propertyValue)
        {
            if (!PropertyDict.ContainsKey(propertyId))
                throw new PropertyNotFoundException(propertyId);
            PropertyValue propToChange = PropertyDict[propertyId];
            if (!propToChange.IsArray)
            {
                // A non-array write needs the exact runtime type of the current value, so a
                // RealValue can't be replaced by a UIntValue.
                if (propertyValue.GetType() != propToChange.GetType())
                    throw new ArgumentException( "Value type does not match", nameof(propertyArrayIndex));
                // Replaces the stored instance; values that ReadProperty returned earlier still
                // refer to the old one.
                PropertyDict[propertyId] = propertyValue;
            }
            else
            {
                var a = (ArrayBase) propToChange;
                // An array write needs an index and goes to ArrayBase.Write; the PropertiesArray
                // behind PropertyList throws NotSupportedException there.
                if (!propertyArrayIndex.HasValue) throw new ArgumentException("Not Set array index", nameof(propertyArrayIndex));
                a.Write(propertyArrayIndex.Value, propertyValue);
            }
        }

        /// <summary>
        /// Sets or adds an entry with no existence or type check, so it can add properties, and it
        /// can leave a typed accessor reading a different type.
        /// </summary>
        public void AssignProperty(PropertyIdEnum propertyId, PropertyValue propertyValue)
        {
            PropertyDict[propertyId] = propertyValue;
        }

        #endregion


        protected bool Equals(ObjectBase other)
        {
            return PropertyDict.EnumEqls(other.PropertyDict);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ObjectBase) obj);
        }

        public override int GetHashCode()
        {
            // Based on the dictionary's entries, so two equal objects give the same hash code.
            return PropertyDict.EnumHash();
        }

        public static bool operator ==(ObjectBase left, ObjectBase right)
        {
            // The static object.Equals handles null on either side, then calls the Equals
            // override.
            return Equals(left, right);
        }

        public static bool operator !=(ObjectBase left, ObjectBase right)
        {
            return !Equals(left, right);
        }
    }
}
