/*
 * Pairs a BDate and a BTime into one date-time value and wraps it as a property value. Encoding
 * hands each half to DateValue and TimeValue, so the output is their tags joined with the date
 * first. Equality compares both halves field by field through the BDate and BTime Equals methods.
 */
using System;
using System.Linq;
using BACNet.Models;

namespace BACNet
{
    public struct BDateTime
    {
        public BDate Date;
        public BTime Time;

        public override string ToString()
        {
            // Prints the time before the date, e.g. "09:05:ss.cs 07.02.2024 Wednesday"; a default
            // value with no fields set prints "ANY ANY".
            return $"{Time} {Date}";
        }

        public bool Equals(BDateTime other)
        {
            return Time.Equals(other.Time) && Date.Equals(other.Date);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            return obj is BDateTime && Equals((BDateTime) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (Time.GetHashCode() * 397) ^ Date.GetHashCode();
            }
        }

        public static bool operator ==(BDateTime left, BDateTime right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(BDateTime left, BDateTime right)
        {
            return !left.Equals(right);
        }
    }

    public class DateTimeValue : PropertyValue
    {
        public BDateTime Value { get; set; }

        public override AppTag[] ToApplicationTags()
        {
            var dv = new DateValue {Value = Value.Date};
            var tv = new TimeValue {Value = Value.Time};

            // Each half yields one tag, so the result holds two tags: the Date tag followed by the
            // Time tag.
            return new PropertyValue[] {dv, tv}.SelectMany(pv => pv.ToApplicationTags()).ToArray();
        }

        public override object GetValue()
        {
            return Value;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((DateTimeValue) obj);
        }

        protected bool Equals(DateTimeValue other)
        {
            // Both the base PropertyValue comparison and the wrapped BDateTime must match.
            return base.Equals(other) && Value.Equals(other.Value);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ Value.GetHashCode();
                return hashCode;
            }
        }

        public static bool operator ==(DateTimeValue left, DateTimeValue right)
        {
            // Static object.Equals returns true for two nulls and false for one null before it
            // calls Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(DateTimeValue left, DateTimeValue right)
        {
            return !Equals(left, right);
        }
    }
}
