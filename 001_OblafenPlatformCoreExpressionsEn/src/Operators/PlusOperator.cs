using System;
using System.Globalization;
using UspPro = USP.Express.Pro;
using Oblafen.Platform.Core.Expressions.Engine.Properties;
namespace Oblafen.Platform.Core.Expressions.Engine.Operators
{
    /// <summary>
    /// This class overrides the default implementation of the addition
    /// operator so that the decimal types can be added, as well as 
    /// the types already supported. 
    /// </summary>
    internal class PlusOperator : UspPro.Operators.PlusOperator
    {
        #region Public Methods
        
        /// <summary>
        /// Evaluates the decimal addition operator with the right hand
        /// and left hand side parameters supplied within the values
        /// array.
        /// </summary>
        /// <param name="values">
        /// An array containing the left hand and right hand parameters
        /// in positions 0 and 1 respectively.
        /// </param>
        /// <returns>The result of the decimal addition operator.</returns>
        public override object Evaluate(object[] values)
        {
            // Only the time span and date branches sit inside the try. An
            // ArgumentOutOfRangeException from adding a span past the DateTime range is rethrown
            // as the library's own exception type, and its message and stack are not kept.
            try
            {
                // Values are inspected with GetType, so a null operand throws
                // NullReferenceException here before any other check.
                if (DateAndTimeTypeHelper.IsTimeSpan(values[0].GetType()))
                {
                    TimeSpan ts = DateAndTimeTypeHelper.GetTimeSpan(values[0]);
                    if (DateAndTimeTypeHelper.IsTimeSpan(values[1].GetType()))
                        return ts.Add(DateAndTimeTypeHelper.GetTimeSpan(values[1]));
                    else if (DateAndTimeTypeHelper.IsDateTime(values[1].GetType()))
                    {
                        // The addition is done on the UTC instant, and the operand's time zone is
                        // reattached afterwards. Adding in UTC keeps a daylight saving change
                        // inside the span from shifting the result.
                        DateTime dt = DateAndTimeTypeHelper.GetUTCDateTime(values[1]);
                        TimeZoneInfo tz = DateAndTimeTypeHelper.GetTimeZone(values[1]);
                        // Addition is commutative here: span + date and date + span give the same
                        // value.
                        return DateAndTimeTypeHelper.PrepareDateTimeValue(dt.Add(ts), tz);
                    }
                }
                else if (DateAndTimeTypeHelper.IsDateTime(values[0].GetType()) && DateAndTimeTypeHelper.IsTimeSpan(values[1].GetType()))
                {
                    DateTime dt = DateAndTimeTypeHelper.GetUTCDateTime(values[0]);
                    TimeZoneInfo tz = DateAndTimeTypeHelper.GetTimeZone(values[0]);
                    TimeSpan ts = DateAndTimeTypeHelper.GetTimeSpan(values[1]);
                    return DateAndTimeTypeHelper.PrepareDateTimeValue(dt.Add(ts), tz);
                }
            }
            catch (ArgumentOutOfRangeException) { throw new UspPro.Exceptions.ArgumentOutOfRangeException(); }
            // Reached when no time branch returned, including a time span paired with something
            // that is neither a span nor a date.
            if (BinaryOperatorHelper.DecimalParameters(values))
                return Convert.ToDecimal(values[0], CultureInfo.InvariantCulture) + Convert.ToDecimal(values[1], CultureInfo.InvariantCulture);

            return base.Evaluate(values);
        }
        
        /// <summary>
        /// Gets the return type of the addition operator based on the supplied
        /// types. 
        /// </summary>
        /// <param name="types">The types to be evaluated.</param>
        /// <returns>The return type of the evaluate method.</returns>
        public override Type GetReturnType(Type[] types)
        {
            // The time rules must come before the decimal helper so that a span or date pair is
            // never typed as numeric. This order matches Evaluate.
            if (DateAndTimeTypeHelper.IsTimeSpan(types[0]))
            {
                if (DateAndTimeTypeHelper.IsTimeSpan(types[1]))
                    return typeof(TimeSpan);
                else if (DateAndTimeTypeHelper.IsDateTime(types[1]))
                    return typeof(DateTime);
            }
            else if (DateAndTimeTypeHelper.IsDateTime(types[0]) && DateAndTimeTypeHelper.IsTimeSpan(types[1]))
                return typeof(DateTime);

            Type returnType = BinaryOperatorHelper.GetReturnType(types);
            
            if (returnType == null)
                returnType = base.GetReturnType(types);

            return returnType;
        }
        
        /// <summary>
        /// Tests for the case where values aren't considered to be 
        /// compatible with each other.
        /// </summary>
        /// <param name="types">The types to be evaluated.</param>
        /// <param name="invalidArgument">The argument that is invalid.</param>
        public override bool Validate(Type[] types, ref int invalidArgument)
        {
            // Two strings are accepted before any other rule; Evaluate leaves their concatenation
            // to the base.
            if (types[0] == typeof(string) && types[1] == typeof(string))
                return true;

            if (BinaryOperatorHelper.ValidateNumericTypes(types))
                return true;

            // Once either operand is a span or date, the answer is final and the base is never
            // asked. For example, date + date is rejected even if the base would allow it.
            if (DateAndTimeTypeHelper.IsTimeSpan(types[0]))
            {
                return (DateAndTimeTypeHelper.IsTimeSpan(types[1]) || DateAndTimeTypeHelper.IsDateTime(types[1]));
            }
            else if (DateAndTimeTypeHelper.IsDateTime(types[0]))
                return DateAndTimeTypeHelper.IsTimeSpan(types[1]);

            return base.Validate(types, ref invalidArgument);
        }

        #endregion Public Methods
    }
}
