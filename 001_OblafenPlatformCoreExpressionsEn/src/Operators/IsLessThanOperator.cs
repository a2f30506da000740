/*
 * Extends the library less-than operator with time-span and date-time comparisons. Validate
 * requires two time spans when the left type is a time span and otherwise defers to the base.
 * Evaluate compares time spans directly and compares date-times after passing both through
 * GetUTCDateTime. Other values go to the base.
 */
using System;
using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;
using Oblafen.Platform.Core.Expressions.Engine.Properties;

namespace Oblafen.Platform.Core.Expressions.Engine.Operators
{
    internal class IsLessThanOperator : USP.Express.Pro.Operators.IsLessThanOperator
    {
        public override bool Validate(Type[] Types, ref int InvalidArgument)
        {
            if (DateAndTimeTypeHelper.IsTimeSpan(Types[0]))
            {
                if (!DateAndTimeTypeHelper.IsTimeSpan(Types[1]))
                {
                    // Setting 1 marks the right-hand operand as the one that failed validation.
                    InvalidArgument = 1;
                    return false;
                }
                return true;
            }

            return base.Validate(Types, ref InvalidArgument);

        }

        public override object Evaluate(object[] Values, bool IsCaseSensitive)
        {
            // Both runtime values must be time spans. For example, 30 minutes against 1 hour gives
            // true.
            if (DateAndTimeTypeHelper.IsTimeSpan(Values[0].GetType()) && DateAndTimeTypeHelper.IsTimeSpan(Values[1].GetType()))
            {
                TimeSpan ts1 = DateAndTimeTypeHelper.GetTimeSpan(Values[0]);
                TimeSpan ts2 = DateAndTimeTypeHelper.GetTimeSpan(Values[1]);
                return (TimeSpan.Compare(ts1, ts2) < 0);
            }

            // Only the left value's runtime type selects this path, and both sides get the same
            // GetUTCDateTime conversion before comparing.
            if (DateAndTimeTypeHelper.IsDateTime(Values[0].GetType()))
            {
                DateTime dt1 = DateAndTimeTypeHelper.GetUTCDateTime(Values[0]);
                DateTime dt2 = DateAndTimeTypeHelper.GetUTCDateTime(Values[1]);

                return DateTime.Compare(dt1, dt2) < 0;
            }

            return base.Evaluate(Values, IsCaseSensitive);
        }
    }
}
