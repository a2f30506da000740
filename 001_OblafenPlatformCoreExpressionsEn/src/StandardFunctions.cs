using System;
using System.Collections.Generic;
using USP.Express.Pro;
using Oblafen.Platform.Core.Expressions.Engine.Functions;


namespace Oblafen.Platform.Core.Expressions.Engine
{   
    /// <summary>
    /// All the standard Expression functions
    /// </summary>
    public class StandardFunctions
    {
        /// <summary>
        /// Gets all the standard expression functions that come with the Oblafen Platform
        /// </summary>
        /// <returns>All the standard expression functions that come with the Oblafen Platform such as:
        /// Abs, Round, Trunc, ToDouble, ToDecimal, ToString, Ln, Log, Log10, Power, Exp, Sqrt, Sin, Cos, Tan, Cot, ArcCos, ArcCot, ArcSin, ArcTan, IF, IsNull, Format, Len, Left, Right, Mid, Substitute, Find, Contains, Insert, Remove, IsStringEqual, Mask, Lower, Upper, Trim, SplitString, Date, CurrentDateTime, CurrentUTCDateTime, DateTimeCompare, Today, Year, Month, Day, Hour, Minute, Second, DatePart, DateOnly, ConvertTimeZone, SpecifyTimeZone, GetTimeZone, TimeOfDay, Time, FromDays, FromHours, FromMinutes, FromSeconds, FromMilliseconds, Days, Hours, Minutes, Seconds, Milliseconds, TotalDays, TotalHours, TotalMinutes, TotalSeconds, TotalMilliseconds, Duration</returns>
        public static ICollection<Function> GetStandardExpressionFunctions()
        {
            // A new list is built on every call, so each caller gets its own fresh set of function
            // instances and may add or remove entries without affecting other callers.
            List<Function> eecFunctions = new List<Function>();
            // The order here fixes the order of the returned collection; callers that register
            // these with the evaluator see them in this order, so keep it in step with the list in
            // the returns comment when adding a function.
            eecFunctions.Add(new AbsFunction());
            eecFunctions.Add(new RoundFunction());
            eecFunctions.Add(new TruncFunction());
            eecFunctions.Add(new ToDoubleFunction());
            eecFunctions.Add(new ToDecimalFunction());
            eecFunctions.Add(new ToStringFunction());
            eecFunctions.Add(new LnFunction());
            eecFunctions.Add(new LogFunction());
            eecFunctions.Add(new Log10Function());
            eecFunctions.Add(new PowerFunction());
            eecFunctions.Add(new ExpFunction());
            eecFunctions.Add(new SqrtFunction());
            eecFunctions.Add(new SinFunction());
            eecFunctions.Add(new CosFunction());
            eecFunctions.Add(new TanFunction());
            eecFunctions.Add(new CotFunction());
            eecFunctions.Add(new ArcCosFunction());
            eecFunctions.Add(new ArcCotFunction());
            eecFunctions.Add(new ArcSinFunction());
            eecFunctions.Add(new ArcTanFunction());
            // IF and IsNull sit with the math functions rather than the text group; their position
            // has no effect beyond the collection's order.
            eecFunctions.Add(new IFFunction());
            eecFunctions.Add(new IsNullFunction());
            eecFunctions.Add(new FormatFunction());
            eecFunctions.Add(new LenFunction());
            eecFunctions.Add(new LeftFunction());
            eecFunctions.Add(new RightFunction());
            eecFunctions.Add(new MidFunction());
            eecFunctions.Add(new SubstituteFunction());
            eecFunctions.Add(new FindFunction());
            eecFunctions.Add(new ContainsFunction());
            eecFunctions.Add(new InsertFunction());
            eecFunctions.Add(new RemoveFunction());
            eecFunctions.Add(new IsStringEqualFunction());
            eecFunctions.Add(new MaskFunction());
            eecFunctions.Add(new LowerFunction());
            eecFunctions.Add(new UpperFunction());
            eecFunctions.Add(new TrimFunction());
            eecFunctions.Add(new SplitStringFunction());
            eecFunctions.Add(new DateFunction());
            eecFunctions.Add(new CurrentDateTimeFunction());
            eecFunctions.Add(new CurrentUTCDateTimeFunction());
            eecFunctions.Add(new DateTimeCompareFunction());
            eecFunctions.Add(new TodayFunction());
            eecFunctions.Add(new YearFunction());
            eecFunctions.Add(new MonthFunction());
            eecFunctions.Add(new DayFunction());
            eecFunctions.Add(new HourFunction());
            eecFunctions.Add(new MinuteFunction());
            eecFunctions.Add(new SecondFunction());
            eecFunctions.Add(new DatePartFunction());
            eecFunctions.Add(new DateOnlyFunction());
            // The three time-zone functions are registered together here; they are the ones whose
            // names sit beside the localized abbreviation texts in TimeZoneAbbreviations.
            eecFunctions.Add(new ConvertTimeZoneFunction());
            eecFunctions.Add(new SpecifyTimeZoneFunction());
            eecFunctions.Add(new GetTimeZoneFunction());            
            eecFunctions.Add(new TimeOfDayFunction());
            eecFunctions.Add(new TimeFunction());
            // The From* functions build durations from a unit count, the next five read one
            // component of a duration, and the Total* group reads the whole duration in one unit.
            eecFunctions.Add(new FromDaysFunction());
            eecFunctions.Add(new FromHoursFunction());
            eecFunctions.Add(new FromMinutesFunction());
            eecFunctions.Add(new FromSecondsFunction());
            eecFunctions.Add(new FromMillisecondsFunction());
            eecFunctions.Add(new DaysFunction());
            eecFunctions.Add(new HoursFunction());
            eecFunctions.Add(new MinutesFunction());
            eecFunctions.Add(new SecondsFunction());
            eecFunctions.Add(new MillisecondsFunction());
            eecFunctions.Add(new TotalDaysFunction());
            eecFunctions.Add(new TotalHoursFunction());
            eecFunctions.Add(new TotalMinutesFunction());
            eecFunctions.Add(new TotalSecondsFunction());
            eecFunctions.Add(new TotalMillisecondsFunction());
            eecFunctions.Add(new DurationFunction());

            // The returned list is mutable and typed only as ICollection, so callers can still add
            // to or remove from it.
            return eecFunctions;
        }
    }
}
