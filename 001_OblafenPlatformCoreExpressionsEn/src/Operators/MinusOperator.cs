/*
 * Extends the library subtraction operator with date-time, time-span and decimal arithmetic.
 * Validate accepts numeric pairs, a date-time minus a date-time or time span, and a time span
 * minus a time span. GetReturnType maps those date cases to TimeSpan, DateTime and TimeSpan.
 * Evaluate checks the same cases at runtime, then decimal pairs, and finally falls back to the
 * base. The three methods must be changed together, because Evaluate computes and GetReturnType
 * types the very pairs that Validate lets through.
 */
using System;
using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;
using Oblafen.Platform.Core.Expressions.Engine.Properties;
using System.Globalization;

namespace Oblafen.Platform.Core.Expressions.Engine.Operators
{
    /// <summary>
    /// mathematical operator that subtracts two operants
    /// </summary>
    internal class MinusOperator : USP.Express.Pro.Operators.MinusOperator
    {
        public override object Evaluate(object[] values)
        {
            try
            {
                if (DateAndTimeTypeHelper.IsDateTime(values[0].GetType()))
                {

                    if (DateAndTimeTypeHelper.IsDateTime(values[1].GetType()))
                    {
                        // Both sides are converted by GetUTCDateTime before subtracting, and the
                        // difference is a TimeSpan. If the converted values are 10:00 and 08:30 on
                        // the same day, the result is 01:30:00.
                        DateTime dt1 = DateAndTimeTypeHelper.GetUTCDateTime(values[0]);
                        DateTime dt2 = DateAndTimeTypeHelper.GetUTCDateTime(values[1]);
                        return (dt1.Subtract(dt2));
                    }
                    else if (DateAndTimeTypeHelper.IsTimeSpan(values[1].GetType()))
                    {
                        DateTime dt1 = DateAndTimeTypeHelper.GetUTCDateTime(values[0]);
                        // The left value's zone is captured so that the result, computed on the
                        // UTC value, can be passed back to PrepareDateTimeValue together with that
                        // zone.
                        TimeZoneInfo dt1Timezone = DateAndTimeTypeHelper.GetTimeZone(values[0]);
                        TimeSpan ts = DateAndTimeTypeHelper.GetTimeSpan(values[1]);
                        return DateAndTimeTypeHelper.PrepareDateTimeValue(dt1.Subtract(ts), dt1Timezone);

                    }
                }
                else if (DateAndTimeTypeHelper.IsTimeSpan(values[0].GetType()) && DateAndTimeTypeHelper.IsTimeSpan(values[1].GetType()))
                {
                    TimeSpan ts1 = DateAndTimeTypeHelper.GetTimeSpan(values[0]);
                    TimeSpan ts2 = DateAndTimeTypeHelper.GetTimeSpan(values[1]);
                    // Two time spans subtract directly. For example, 2 hours minus 45 minutes
                    // gives 01:15:00.
                    return ts1.Subtract(ts2);
                }
            }
            catch (System.ArgumentOutOfRangeException)
            {
                // DateTime.Subtract throws System.ArgumentOutOfRangeException when the result
                // leaves DateTime's range. It is rethrown as the library exception of the same
                // name so that callers see the engine's own error type.
                throw new USP.Express.Pro.Exceptions.ArgumentOutOfRangeException();
            }

            // This is reached for non-date pairs, and also for a date-time whose right operand is
            // neither a date-time nor a time span, because that inner branch returns nothing.
            if (BinaryOperatorHelper.DecimalParameters(values))
            {
                // For example, 5.5m minus 2 is computed as decimal and gives 3.5m.
                return Convert.ToDecimal(values[0], CultureInfo.InvariantCulture) - Convert.ToDecimal(values[1], CultureInfo.InvariantCulture);
            }
            
            return base.Evaluate(values);
        }

        public override Type GetReturnType(Type[] types)
        {
            if (DateAndTimeTypeHelper.IsDateTime(types[0]))
            {
                if (DateAndTimeTypeHelper.IsDateTime(types[1]))
                {
                    return typeof(TimeSpan);
                }
                if (DateAndTimeTypeHelper.IsTimeSpan(types[1]))
                {
                    return typeof(DateTime);
                }
            }
            else if (DateAndTimeTypeHelper.IsTimeSpan(types[0]) && DateAndTimeTypeHelper.IsTimeSpan(types[1]))
            {
                return typeof(TimeSpan);
            }

            // For other pairs the helper returns the type the other side converts to; int and
            // decimal give decimal when int converts to decimal. A null result leaves the choice
            // to the base.
            Type type = BinaryOperatorHelper.GetReturnType(types);
            if (type == null)
            {
                type = base.GetReturnType(types);
            }
            return type;
        }

        public override bool Validate(Type[] types, ref int invalidArgument)
        {
            // Because this check comes first, the date rules below run only for pairs that are not
            // convertible numeric pairs.
            if (BinaryOperatorHelper.ValidateNumericTypes(types))
            {
                return true;
            }

            if (DateAndTimeTypeHelper.IsDateTime(types[0]))
            {
                if (DateAndTimeTypeHelper.IsDateTime(types[1]) || DateAndTimeTypeHelper.IsTimeSpan(types[1]))
                {
                    return true;
                }
                // Setting 1 marks the right operand when the left is a date-time but the right is
                // neither a date-time nor a time span.
                invalidArgument = 1;
                return false;
            }

            if (DateAndTimeTypeHelper.IsTimeSpan(types[0]))
            {
                if (DateAndTimeTypeHelper.IsTimeSpan(types[1]))
                {
                    return true;
                }
                // Setting 1 marks the right operand, because a time span can only be reduced by
                // another time span.
                invalidArgument = 1;
                return false;
            }

            return base.Validate(types, ref invalidArgument);
        }
    }
}
