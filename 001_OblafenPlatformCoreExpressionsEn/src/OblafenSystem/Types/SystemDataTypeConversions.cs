using System;
using System.Globalization;

namespace Oblafen.Platform.Core.OblafenSystem.Types
{
    /// <summary>
    /// Converts values between the platform's data types. Text is read and written in the given
    /// format provider, or in the invariant culture when none is given.
    /// </summary>
    public static class SystemDataTypeConversions
    {
        /// <summary>
        /// Tells whether some values of sourceType can be converted to targetType, so a conversion
        /// is worth trying: object on either side, text to or from any platform type, and numbers
        /// and booleans among themselves (a char only to and from whole numbers).
        /// </summary>
        public static bool MightCoerceTo(Type sourceType, Type targetType)
        {
            Type source = SystemDataTypes.GetUnderlyingType(sourceType);
            Type target = SystemDataTypes.GetUnderlyingType(targetType);

            if (source == null || target == null)
            {
                return false;
            }
            if (source == target || target == typeof(object) || source == typeof(object))
            {
                return true;
            }
            if (target == typeof(string))
            {
                return true;
            }
            if (source == typeof(string))
            {
                return SystemDataTypes.IsSupportedType(target);
            }
            if (source == typeof(char) || target == typeof(char))
            {
                return IsWholeNumber(source) || IsWholeNumber(target);
            }
            return IsNumberOrBoolean(source) && IsNumberOrBoolean(target);
        }

        /// <summary>
        /// Converts value to targetType. Null and DBNull become null for a nullable or reference
        /// target. Returns false, never throws, when the value cannot be converted.
        /// </summary>
        public static bool TryCoerceTo(object value, Type targetType, IFormatProvider formatProvider, out object result)
        {
            result = null;
            if (targetType == null)
            {
                return false;
            }
            if (formatProvider == null)
            {
                formatProvider = CultureInfo.InvariantCulture;
            }

            Type target = SystemDataTypes.GetUnderlyingType(targetType);
            bool acceptsNull = !targetType.IsValueType || target != targetType;

            if (value == null || value == DBNull.Value)
            {
                if (targetType.IsInstanceOfType(value))
                {
                    result = value;
                    return true;
                }
                return acceptsNull;
            }
            if (target.IsInstanceOfType(value))
            {
                result = value;
                return true;
            }
            if (!MightCoerceTo(value.GetType(), target))
            {
                return false;
            }

            try
            {
                string text = value as string;
                if (target == typeof(string))
                {
                    result = Convert.ToString(value, formatProvider);
                    return result != null;
                }
                if (text != null)
                {
                    return TryParse(text.Trim(), target, formatProvider, out result);
                }
                if (value is IConvertible)
                {
                    result = Convert.ChangeType(value, target, formatProvider);
                    return true;
                }
            }
            catch (FormatException)
            {
            }
            catch (InvalidCastException)
            {
            }
            catch (OverflowException)
            {
            }
            result = null;
            return false;
        }

        private static bool TryParse(string text, Type target, IFormatProvider formatProvider, out object result)
        {
            result = null;
            bool parsed = false;
            if (target == typeof(DateTime))
            {
                DateTime dateTime;
                parsed = DateTime.TryParse(text, formatProvider, DateTimeStyles.None, out dateTime);
                result = dateTime;
            }
            else if (target == typeof(TimeSpan))
            {
                TimeSpan timeSpan;
                parsed = TimeSpan.TryParse(text, formatProvider, out timeSpan);
                result = timeSpan;
            }
            else if (target == typeof(Guid))
            {
                Guid guid;
                parsed = Guid.TryParse(text, out guid);
                result = guid;
            }
            else if (target == typeof(bool))
            {
                bool boolean;
                parsed = bool.TryParse(text, out boolean);
                result = boolean;
            }
            else if (target == typeof(char))
            {
                parsed = text.Length == 1;
                result = parsed ? (object)text[0] : null;
            }
            else if (IsNumberOrBoolean(target))
            {
                // Convert.ChangeType throws on text it cannot read; TryCoerceTo catches that.
                result = Convert.ChangeType(text, target, formatProvider);
                parsed = true;
            }
            if (!parsed)
            {
                result = null;
            }
            return parsed;
        }

        private static bool IsWholeNumber(Type type)
        {
            return type == typeof(byte) || type == typeof(sbyte) || type == typeof(short) || type == typeof(ushort)
                || type == typeof(int) || type == typeof(uint) || type == typeof(long) || type == typeof(ulong);
        }

        private static bool IsNumberOrBoolean(Type type)
        {
            return IsWholeNumber(type) || type == typeof(float) || type == typeof(double) || type == typeof(decimal)
                || type == typeof(bool);
        }
    }
}
