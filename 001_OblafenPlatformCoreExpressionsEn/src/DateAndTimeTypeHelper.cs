using System;
using System.Collections.Generic;
using USP.Express.Pro;

namespace Oblafen.Platform.Core.Expressions.Engine
{
    /// <summary>
    /// Static helper that turns expression values into DateTime, TimeSpan, TimeZoneInfo and
    /// TimeZoneTime, and resolves time-zone names through a process-wide cache.
    /// </summary>
    internal class DateAndTimeTypeHelper
    {
        /// <summary>
        /// Keyed by the name the caller passed in, not the resolved identifier, so a repeat lookup
        /// of an abbreviation skips the resource and system lookups.
        /// </summary>
        private static Dictionary<string, TimeZoneInfo> timeZoneCache = new Dictionary<string, TimeZoneInfo>();

        static DateAndTimeTypeHelper()
        {
            // Seeded so that "UTC" is answered from the cache before any abbreviation mapping or
            // system lookup is tried.
            timeZoneCache["UTC"] = TimeZoneInfo.Utc;
        }

        public static DateTime GetDateTime(object value)
        {
            return Convert.ToDateTime(value);
        }

        public static TimeSpan GetTimeSpan(object value)
        {
            TimeSpan timespan;

            // A boxed TimeSpan? holding a value boxes as a plain TimeSpan, so in practice the cast
            // below handles both cases.
            if (value.GetType() == typeof(TimeSpan?))
            {
                timespan = ((TimeSpan?)value).Value;
            }
            else
            {
#pragma warning disable 0252
                timespan = (TimeSpan)value;
#pragma warning restore 0252
            }
                
            return timespan;
        }

        public static TimeZoneInfo GetTimeZone(object value)
        {
            // A TimeZoneTime carries its own zone. Any other value is judged by its DateTimeKind:
            // Utc maps to UTC, and both Local and Unspecified map to the machine's local zone.
            if (value is TimeZoneTime)
            {
                return ((TimeZoneTime)value).timezone;
            }
            else
            {
                if (GetDateTime(value).Kind == DateTimeKind.Utc)
                {
                    return TimeZoneInfo.Utc;
                }
                else
                {
                    return TimeZoneInfo.Local;
                }
            }
        }

        /// <summary>
        /// Lookup order is cache, then the system time-zone store, then the embedded serialized
        /// zones. An abbreviation is first mapped to a formal identifier. A successful result is
        /// cached under the original name. Throws when no source knows the zone.
        /// </summary>
        public static TimeZoneInfo GetTimeZoneByID(string timeZoneId)
        {
            TimeZoneInfo info = GetTimeZoneFromCache(timeZoneId);
            if (info == null)
            {
                string resolvedTimeZoneId = ResolveTimeZoneId(timeZoneId);
                info = GetTimeZoneFromRegistry(resolvedTimeZoneId);
                if (info == null)
                {
                    info = GetTimeZoneFromResources(resolvedTimeZoneId);
                    if (info == null)
                    {
                        // Both the name the caller gave and the identifier it resolved to are
                        // reported.
                        throw new TimeZoneNotFoundException(timeZoneId, resolvedTimeZoneId);
                    }
                }
                timeZoneCache[timeZoneId] = info;
            }
            return info;
        }

        private static TimeZoneInfo GetTimeZoneFromCache(string timeZoneID)
        {
            if (timeZoneCache.ContainsKey(timeZoneID))
            {
                return timeZoneCache[timeZoneID];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null instead of throwing when the system store has no zone with this identifier.
        /// </summary>
        private static TimeZoneInfo GetTimeZoneFromRegistry(string timeZoneID)
        {
            TimeZoneInfo info = null;
            try
            {
                info = TimeZoneInfo.FindSystemTimeZoneById(timeZoneID);
            }
            catch (System.TimeZoneNotFoundException)
            {
                // item MUST already be null here.
            }
            return info;
        }

        /// <summary>
        /// Fallback for zones missing from the machine. Any failure while reading or deserializing
        /// the resource yields null, so the caller raises its own not-found exception.
        /// </summary>
        private static TimeZoneInfo GetTimeZoneFromResources(string timeZoneID)
        {
            TimeZoneInfo info = null;
            try
            {
                string serializedInfo = TimeZoneInformation.ResourceManager.GetString(timeZoneID);
                if (serializedInfo != null)
                {
                    info = TimeZoneInfo.FromSerializedString(serializedInfo);
                }
            }
            catch (Exception)
            {
                // item MUST already be null here.
            }
            return info;
        }

        /// <summary>
        /// A value that is not already a TimeZoneTime is paired with the zone that GetTimeZone
        /// infers from its DateTimeKind.
        /// </summary>
        public static TimeZoneTime GetTimeZoneTime(object value)
        {
            if (value is TimeZoneTime)
            {
                return (TimeZoneTime)value;
            }
            else
            {
                return (TimeZoneTime)PrepareDateTimeValue(GetDateTime(value), GetTimeZone(value));
            }
        }

        /// <summary>
        /// The conversion uses the zone inferred from the value, so an Unspecified DateTime is read
        /// as local time.
        /// </summary>
        public static DateTime GetUTCDateTime(object value)
        {
            TimeZoneInfo timezone = GetTimeZone(value);
            DateTime dateTimeValue = GetDateTime(value);
            return TimeZoneInfo.ConvertTimeToUtc(dateTimeValue, timezone);
        }

        // Determines whether the underlying type is a date/time type for use in the DateTime ReflectionMethodLocator.
        public static bool IsDateTime(Type type)
        {
            // This is sufficient for determining whether the function has been passed a date/time of
            // some kind, since it's certain to be one of the explicit types and not a subclass of
            // date/time.
            return TypeConverter.CanConvert(type, typeof(TimeZoneTime)) || TypeConverter.CanConvert(type, typeof(DateTime)) || TypeConverter.CanConvert(type, typeof(DateTime?));
        }

        // Determines whether the underlying type is a time span type for use in the TimeSpan ReflectionMethodLocator.
        public static bool IsTimeSpan(Type type)
        {
            // This is sufficient for determining whether the function has been passed a time span of
            // some kind, since it's certain to be one of the explicit types and not a subclass of
            // time span.
            return TypeConverter.CanConvert(type, typeof(TimeSpan)) || TypeConverter.CanConvert(type, typeof(TimeSpan?));
        }

        /// <summary>
        /// Wraps every non-DBNull date/time variable value in a TimeZoneTime. Variables typed as
        /// Object are checked by the runtime type of their value. The values are changed in place.
        /// </summary>
        internal static void PrepareDateTimeValues(VariableValuesCollection variables)
        {
            foreach (VariableValue variableValue in variables)
            {
                if (variableValue.Value != DBNull.Value)
                {
                    if ( DateAndTimeTypeHelper.IsDateTime(variableValue.Type) || ( variableValue.Type == typeof(Object) && DateAndTimeTypeHelper.IsDateTime(variableValue.Value.GetType()) ) )
                    {
                        // This single-argument constructor leaves the zone to TimeZoneTime;
                        // GetTimeZone is not consulted here.
                        variableValue.Value = new TimeZoneTime(DateAndTimeTypeHelper.GetDateTime(variableValue.Value));
                    }
                }
            }
        }

        internal static object PrepareDateTimeValue(DateTime dateTime, TimeZoneInfo timeZone)
        {
            return new TimeZoneTime(dateTime, timeZone);
        }

        /// <summary>
        /// Converts a time zone abbreviation into its formal time zone identifier.
        /// Without the formal ID we cannot convert times between time zones and thus
        /// cannot sort date/times which occur in different time zones, amongst other things.
        /// If no mapping exists, the abbreviation itself is returned.
        /// </summary>
        /// <param name="abbreviation"></param>
        /// <returns></returns>
        private static string ResolveTimeZoneId(string abbreviation)
        {
            // A missing satellite resource, an absent key and an empty mapping all lead to the
            // abbreviation being used unchanged as the identifier.
            string timeZoneID = null;
            try
            {
                timeZoneID = TimeZoneAbbreviations.ResourceManager.GetString(abbreviation);
            }
            catch (System.Resources.MissingManifestResourceException)
            {
                //if this happens, loc is putting the english/default files out, and the items will be null
            }
            if (string.IsNullOrEmpty(timeZoneID))
            {
                timeZoneID = abbreviation;
            }
            return timeZoneID;
        }

        /// <summary>
        /// Returns the UTC time of a TimeZoneTime value; any other value is returned unchanged.
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        internal static object TryExtractDateTimeValue(Object value)
        {
            if (value is TimeZoneTime)
            {
                return ((TimeZoneTime)value).UTCTime;
            }
            else
            {
                return value;
            }
        }

    }
}
