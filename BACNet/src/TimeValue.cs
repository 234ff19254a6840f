/*
 * Holds a time of day whose hours, minutes, seconds and hundredths may each be unspecified (null),
 * and wraps it as a property value. BTime prints in a compact form and a readable form and
 * compares field by field. TimeValue builds it from separate parts or from a TimeSpan. It encodes
 * the time as one four-byte Time application tag with 255 for any null part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BACNet.Models;

namespace BACNet
{
    public struct BTime
    {
        public int? Hours;
        public int? Minutes;
        public int? Seconds;
        public int? Centiseconds;

        public string ToCompactString()
        {
            // All parts null means any time; the result is eight asterisks, two per part.
            if (Hours == null && Minutes == null && Seconds == null && Centiseconds == null) return "********";
            // Each present part is padded to two digits, e.g. 9:05 with no seconds or hundredths
            // gives "0905****".
            return $"{Hours?.ToString("00") ?? "**"}{Minutes?.ToString("00") ?? "**"}{Seconds?.ToString("00") ?? "**"}{Centiseconds?.ToString("00") ?? "**"}";
        }

        public override string ToString()
        {
            if (Hours == null && Minutes == null && Seconds == null && Centiseconds == null) return "ANY";
            // The same value prints as "09:05:ss.cs", with a letter placeholder for each missing
            // part.
            return $"{Hours?.ToString("00") ?? "hh"}:{Minutes?.ToString("00") ?? "mm"}:{Seconds?.ToString("00") ?? "ss"}.{Centiseconds?.ToString("00") ?? "cs"}";
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ Hours?.GetHashCode() ?? 0xff;
                hashCode = (hashCode * 397) ^ Minutes?.GetHashCode() ?? 0xff;
                hashCode = (hashCode * 397) ^ Seconds?.GetHashCode() ?? 0xff;
                hashCode = (hashCode * 397) ^ Centiseconds?.GetHashCode() ?? 0xff;
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            // Only a boxed BTime can be equal; an object of any other type returns false.
            return obj.GetType() != this.GetType() ? false : Equals((BTime) obj);
        }

        #region Equals

        public bool Equals(BTime other)
        {
            return base.Equals(other) && Hours == other.Hours && Minutes == other.Minutes && Seconds == other.Seconds &&
                   Centiseconds == other.Centiseconds;
        }


        public static bool operator ==(BTime left, BTime right)
        {
            // Static object.Equals boxes both operands and dispatches to Equals(object), then to
            // Equals(BTime).
            return Equals(left, right);
        }

        public static bool operator !=(BTime left, BTime right)
        {
            return !Equals(left, right);
        }

        #endregion
    }


    public class TimeValue : PropertyValue
    {
        public BTime Value { get; set; }

        public TimeValue()
        {
        }

        public TimeValue(int? hours, int? minutes, int? seconds, int? centiseconds)
        {
            // Any argument may be null to leave that part unspecified.
            Value = new BTime
            {
                Hours = hours,
                Minutes = minutes,
                Seconds = seconds,
                Centiseconds = centiseconds
            };
        }

        public TimeValue(TimeSpan value)
        {
            // Only the time-of-day components are taken, so whole days are dropped and
            // milliseconds are truncated to hundredths, e.g. 1.02:03:04.567 gives 2, 3, 4 and 56.
            Value = new BTime
            {
                Hours = value.Hours,
                Minutes = value.Minutes,
                Seconds = value.Seconds,
                Centiseconds = value.Milliseconds / 10
            };
        }

        public override object GetValue()
        {
            return Value;
        }

        public override AppTag[] ToApplicationTags()
        {
            return new[]
            {
                new AppTag
                {
                    // Each part is written as one byte in the order hours, minutes, seconds,
                    // hundredths, with a null part written as 255.
                    TagType = AppTag.TypeEnum.Time,
                    Content = new List<byte>
                    {
                        (byte) (Value.Hours ?? 255),
                        (byte) (Value.Minutes ?? 255),
                        (byte) (Value.Seconds ?? 255),
                        (byte) (Value.Centiseconds ?? 255)
                    }.ToArray()
                }
            };
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((TimeValue) obj);
        }

        protected bool Equals(TimeValue other)
        {
            // Uses the BTime == operator, so all four parts of the wrapped times must match, along
            // with the base PropertyValue comparison.
            return base.Equals(other) && Value == other.Value;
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

        public static bool operator ==(TimeValue left, TimeValue right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(TimeValue left, TimeValue right)
        {
            return !Equals(left, right);
        }
    }
}
