/*
 * Holds a calendar date whose year, month, day and weekday may each be unspecified (null), and
 * wraps it as a property value. BDate converts from DateTime, prints in two formats and compares
 * field by field. DateValue encodes it as one four-byte Date application tag in which any null
 * field becomes 255.
 */
using System;
using BACNet.Models;

namespace BACNet
{
    public struct BDate
    {
        public int? Year;
        public int? Month;
        public int? Day;
        public int? WeekDay;

        public BDate(DateTime dateTime)
        {
            Year = dateTime.Year;
            Month = dateTime.Month;
            Day = dateTime.Day;
            // BACnet numbers the weekdays Monday 1 to Sunday 7.
            WeekDay = dateTime.DayOfWeek == DayOfWeek.Sunday ? 7 : (int) dateTime.DayOfWeek;
        }

        public string ToCompactString()
        {
            // A date with no fields set prints nine asterisks, the same width as one character of
            // weekday, two of day, two of month and a four-digit year.
            if (WeekDay == null && Year == null && Month == null && Day == null && WeekDay == null)
                return "*********";
            // Weekday 3, day 7, month 2 and year 2024 give "307022024"; each null part is replaced
            // by asterisks of its width.
            return
                $"{WeekDay?.ToString("0") ?? "*"}{Day?.ToString("00") ?? "**"}{Month?.ToString("00") ?? "**"}{Year?.ToString() ?? "****"}";
        }

        public override string ToString()
        {
            // With every field null the date matches any day and prints "ANY"; otherwise missing
            // parts show as placeholders, e.g. day 7, month 2, year 2024 and a null weekday give
            // "07.02.2024 dow".
            if (Year == null && Month == null && Day == null && WeekDay == null) return "ANY";

            // WeekDay is cast to DayOfWeek, with BACnet's Sunday 7 taken modulo 7 to Sunday 0, so it
            // is shown by its enum name, or as "dow" when null.
            return $"{Day?.ToString("00") ?? "dd"}.{Month?.ToString("00") ?? "MM"}.{Year?.ToString() ?? "yyyy"} {((DayOfWeek?) (WeekDay % 7))?.ToString() ?? "dow"}";
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            // Only a boxed BDate can be equal; an object of any other type, including a BDateTime,
            // returns false.
            return obj.GetType() != this.GetType() ? false : Equals((BDate) obj);
        }

        public bool Equals(BDate other)
        {
            return Year == other.Year && Month == other.Month && Day == other.Day && WeekDay == other.WeekDay;
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = base.GetHashCode();
                hashCode = (hashCode * 397) ^ Year?.GetHashCode() ?? 0xff;
                hashCode = (hashCode * 397) ^ Month?.GetHashCode() ?? 0xff;
                hashCode = (hashCode * 397) ^ Day?.GetHashCode() ?? 0xff;
                hashCode = (hashCode * 397) ^ WeekDay?.GetHashCode() ?? 0xff;
                return hashCode;
            }
        }

        public static bool operator ==(BDate left, BDate right)
        {
            // Resolves to static object.Equals, which boxes both operands and goes through
            // Equals(object) and then Equals(BDate).
            return Equals(left, right);
        }

        public static bool operator !=(BDate left, BDate right)
        {
            return !Equals(left, right);
        }
    }

    public class DateValue : PropertyValue
    {
        public BDate Value { get; set; }
        public DateValue(DateTime dateTime)
        {
            // All four fields are set, so a date built from a DateTime never prints as ANY.
            Value = new BDate(dateTime);
        }

        public DateValue(int? year,int? month,int? day, int? weekDay)
        {
            // Any argument may be null to leave that part unspecified.
            Value = new BDate
            {
                Year = year,
                Month = month,
                Day = day,
                WeekDay = weekDay
            };
        }

        public DateValue()
        {
            
        }

        public override AppTag[] ToApplicationTags()
        {
            return new[]
            {
                new AppTag
                {
                    // The year is stored as its offset from 1900, e.g. 2024 gives byte 124; month,
                    // day and weekday are stored as they are, and each null field is written as
                    // 255.
                    TagType = AppTag.TypeEnum.Date,
                    Content = new byte[]
                    {
                        (byte) ((Value.Year-1900) ?? 255),
                        (byte) (Value.Month ?? 255),
                        (byte) (Value.Day ?? 255),
                        (byte) (Value.WeekDay ?? 255)
                    }
                }
            };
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
            return Equals((DateValue) obj);
        }

        protected bool Equals(DateValue other)
        {
            // Requires both the base PropertyValue comparison and the wrapped BDate to match.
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

        public static bool operator ==(DateValue left, DateValue right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(DateValue left, DateValue right)
        {
            return !Equals(left, right);
        }
    }
}
