/*
 * Pairs a DateTime with the TimeZoneInfo it is read in, and on construction shifts Utc or Local
 * kinds to that zone's clock. UTCTime converts back, and equality and hashing use it, so one
 * instant seen from different zones compares equal. ConvertTimeZone keeps the instant and changes
 * the clock reading, while SpecifyTimeZone keeps the reading and changes the instant. Through
 * IConvertible it converts only to DateTime; every other conversion throws InvalidCastException.
 */
using System;

namespace Oblafen.Platform.Core.Expressions.Engine
{
    /// <summary>
    /// A combination of DateTime and TimeZoneInfo to save space and allow updating of
    /// fields (instead of copying into Object[])
    /// Values are compared by their UTC time.
    /// </summary>
    public struct TimeZoneTime : IConvertible
    {
        /// <summary>
        /// A default-initialized struct leaves this null, and the TimeZoneInfo conversions used
        /// below reject a null zone.
        /// </summary>
        public TimeZoneInfo timezone;
        /// <summary>
        /// Holds the clock reading as seen in timezone, not the UTC moment.
        /// </summary>
        public DateTime time;

        /// <summary>
        /// Uses the machine's local zone, so a Utc-kind input is stored as local clock time.
        /// </summary>
        public TimeZoneTime(DateTime time) : this(time, TimeZoneInfo.Local)
        {
        }

        public TimeZoneTime(DateTime time, TimeZoneInfo timezone)
        {
            this.timezone = timezone;
            this.time = time;
            //If the time kind is specified, "respect" it
            if (this.time.Kind == DateTimeKind.Utc)
            {
                // Example: a Utc-kind 10:00 with a UTC+2 zone is stored as 12:00.
                this.time = TimeZoneInfo.ConvertTimeFromUtc(this.time, this.timezone);
            }
            else if (this.time.Kind == DateTimeKind.Local)
            {
                // Local input goes through UTC first so it lands on the target zone's clock;
                // Unspecified input is kept unchanged and taken to already be in timezone.
                this.time = TimeZoneInfo.ConvertTimeFromUtc(this.time.ToUniversalTime(), this.timezone);
            }
        }

        /// <summary>
        /// Equality compares UTC moments, so 12:00 in a UTC+2 zone equals 10:00 in UTC. GetHashCode
        /// hashes the same UTC moment, so hash-based lookups group equal values.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Other boxed types, including a plain DateTime, never compare equal.
            if (obj == null || !(obj is TimeZoneTime))
            {
                return false;
            }
            DateTime utcTime = this.UTCTime;
            return utcTime.Equals(((TimeZoneTime)obj).UTCTime);
        }

        public override int GetHashCode()
        {
            return this.UTCTime.GetHashCode();
        }

        public DateTime UTCTime
        {
            get
            {
                // A stored reading that falls in the zone's skipped daylight-saving hour makes
                // ConvertTimeToUtc throw ArgumentException.
                return TimeZoneInfo.ConvertTimeToUtc(this.time, this.timezone);
            }
        }
        
        public TimeZoneTime ConvertTimeZone(TimeZoneInfo newTimeZone)
        {
            // Example: 12:00 in UTC+2 moved to UTC+5 becomes 15:00, and Equals still holds between
            // the two values.
            DateTime newTime = TimeZoneInfo.ConvertTime(this.time, this.timezone, newTimeZone);
            return new TimeZoneTime(newTime, newTimeZone);
        }

        public TimeZoneTime SpecifyTimeZone(TimeZoneInfo newTimeZone)
        {
            // Clearing the Kind stops the constructor from shifting the reading, so 12:00 in UTC+2
            // becomes 12:00 in UTC+5, a different instant.
            return new TimeZoneTime(DateTime.SpecifyKind(this.time, DateTimeKind.Unspecified), newTimeZone);
        }

        public override string ToString()
        {
            // Formats the zone-local reading with no offset, using the current culture.
            return this.time.ToString();
        }

        public TypeCode GetTypeCode()
        {
            // A custom struct has no built-in TypeCode, so this yields TypeCode.Object.
            return Type.GetTypeCode(this.GetType());
        }

        public bool ToBoolean(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public byte ToByte(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public char ToChar(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public DateTime ToDateTime(IFormatProvider provider)
        {
            // Returns the zone-local reading rather than UTCTime, so the zone is dropped.
            return this.time;
        }

        public decimal ToDecimal(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public double ToDouble(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public short ToInt16(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public int ToInt32(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public long ToInt64(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public sbyte ToSByte(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public float ToSingle(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public string ToString(IFormatProvider provider)
        {
            // Unlike the parameterless override, formatting through IConvertible throws.
            throw new InvalidCastException();
        }

        public object ToType(Type conversionType, IFormatProvider provider)
        {
            // Convert.ChangeType accepts only DateTime as the target; any other type, string
            // included, throws.
            if (conversionType == typeof(DateTime))
            {
                return this.ToDateTime(provider);
            }
            else
            {
                throw new InvalidCastException();
            }
        }

        public ushort ToUInt16(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public uint ToUInt32(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }

        public ulong ToUInt64(IFormatProvider provider)
        {
            throw new InvalidCastException();
        }
    }
}
