/*
 * Calls the registered text, mask, format and date functions by name, through an engine whose
 * context holds two unspecified DateTime values half an hour apart. Most checks compare one
 * evaluated value with its expected result. Other rows check that bad argument counts or types
 * fail at parse time, and that bad lengths or mask escapes fail at evaluation with a wrapped
 * cause.
 */
using System;
using System.Globalization;
using Oblafen.Platform.Core.Expressions.Engine;
using Xunit;

namespace Oblafen.Platform.Core.Expressions.Engine.Tests
{
    /// <summary>
    /// The text, mask, format and date functions that StandardFunctions registers, called by name
    /// in formulas through ExpressionEngine.
    /// </summary>
    public class StandardFunctionsTests
    {
        // An unspecified DateTime keeps its wall clock in whatever zone the machine has.
        private static readonly DateTime Moment = new DateTime(2023, 3, 4, 5, 6, 7, 89);

        private static ExpressionEngine CreateEngine()
        {
            ExpressionEvaluationContext context = new ExpressionEvaluationContext();
            context.AddVariableContext("d", typeof(DateTime), Moment);
            context.AddVariableContext("later", typeof(DateTime), Moment.AddMinutes(30));
            return new ExpressionEngine(context);
        }

        /// <summary>
        /// Asserts a valid parse, reporting the first error when it fails, then evaluates without a
        /// target type.
        /// </summary>
        private static object Evaluate(string formula)
        {
            ExpressionEngine engine = CreateEngine();
            ParseResult result = engine.Parse(formula);
            Assert.True(result.IsValid, result.IsValid ? null : result.ErrorContent[0].Message);
            return engine.Evaluate(result.Expression);
        }

        [Theory]
        [InlineData("Len(\"abcd\")", 4)]
        [InlineData("Left(\"abcdef\", 3)", "abc")]
        [InlineData("Left(\"ab\", 5)", "ab")]
        [InlineData("Right(\"abcdef\", 2)", "ef")]
        [InlineData("Mid(\"abcdef\", 1, 3)", "bcd")]
        [InlineData("Mid(\"abcdef\", 4)", "ef")]
        [InlineData("Substitute(\"a-b-c\", \"-\", \"+\")", "a+b+c")]
        [InlineData("Find(\"cd\", \"abcdef\")", 2)]
        [InlineData("Find(\"x\", \"abc\")", -1)]
        [InlineData("Insert(\"abef\", 2, \"cd\")", "abcdef")]
        [InlineData("Remove(\"abcdef\", 1, 2)", "adef")]
        [InlineData("Remove(\"abcdef\", 4)", "abcd")]
        [InlineData("IsStringEqual(\"abc\", \"ABC\")", false)]
        [InlineData("IsStringEqual(\"abc\", \"ABC\", true)", true)]
        [InlineData("ToLower(\"ABC\")", "abc")]
        public void TextFunctions(string formula, object expected)
        {
            // Indexes are zero-based: Mid from 1 for 3 gives bcd, Find returns 2 or -1, and Insert
            // and Remove count from the same offset 0. Left past the end returns the whole text,
            // and the third IsStringEqual argument turns on case-insensitive matching.
            Assert.Equal(expected, Evaluate(formula));
        }

        [Theory]
        [InlineData("Mask(\"5551234567\", \"(000) 000-0000\")", "(555) 123-4567")]
        [InlineData("Mask(\"ab12x\", \">LL-##9&\")", "AB-12X")]
        [InlineData("Mask(42, \"\\\\#99\")", "#42")]
        [InlineData("Format(7, \"000\")", "007")]
        public void MaskAndFormat(string formula, string expected)
        {
            // The rows show 0 taking digits and L letters, > upper-casing what follows, and an
            // escaped # copied literally before 99 takes the two digits; Format applies a numeric
            // format string.
            Assert.Equal(expected, Evaluate(formula));
        }

        [Fact]
        public void DateAndTimeParts()
        {
            // These functions read the wall clock of the unspecified value, 05:06:07.089 on the
            // 4th.
            Assert.Equal(4, Evaluate("Day({d})"));
            Assert.Equal(5, Evaluate("Hour({d})"));
            Assert.Equal(6, Evaluate("Minute({d})"));
            Assert.Equal(7, Evaluate("Second({d})"));
            // DatePart codes as used here: Y gives the year, lowercase m the month, N the minute
            // and MS the milliseconds.
            Assert.Equal(2023, Evaluate("DatePart(\"Y\", {d})"));
            Assert.Equal(3, Evaluate("DatePart(\"m\", {d})"));
            Assert.Equal(6, Evaluate("DatePart(\"N\", {d})"));
            Assert.Equal(89, Evaluate("DatePart(\"MS\", {d})"));
            // These functions format with the current culture, so the expected text is built the
            // same way.
            Assert.Equal(Moment.ToString(CultureInfo.CurrentCulture), Evaluate("Date({d})"));
            Assert.Equal(Moment.ToString("d", CultureInfo.CurrentCulture), Evaluate("DateOnly({d})"));
            Assert.Equal(Moment.ToString("T", CultureInfo.CurrentCulture), Evaluate("Time({d})"));
            Assert.Equal(Moment.ToString("yyyyMMdd HHmm", CultureInfo.CurrentCulture), Evaluate("Format({d}, \"yyyyMMdd HHmm\")"));
            // 1.5 days is one day and twelve hours.
            Assert.Equal(new TimeSpan(1, 12, 0, 0), Evaluate("FromDays(1.5)"));
        }

        [Fact]
        public void DateTimeCompareUsesTheMomentAndCurrentUTCDateTimeIsUtc()
        {
            // {later} is 30 minutes later on the wall clock, but 05:36 in UTC+1 is 04:36 UTC.
            Assert.Equal(1, Evaluate("DateTimeCompare(SpecifyTimeZone({d}, \"UTC\"), SpecifyTimeZone({later}, \"W. Europe Standard Time\"))"));
            // Both values share the machine zone, so wall clock order holds and the earlier one
            // gives -1.
            Assert.Equal(-1, Evaluate("DateTimeCompare({d}, {later})"));
            // Conversion changes the zone but not the instant, so the comparison gives 0.
            Assert.Equal(0, Evaluate("DateTimeCompare({d}, ConvertTimeZone({d}, \"UTC\"))"));

            Assert.Equal(TimeZoneInfo.Utc.Id, Evaluate("GetTimeZone(CurrentUTCDateTime())"));
            ExpressionEngine engine = CreateEngine();
            ParseResult result = engine.Parse("CurrentUTCDateTime()");
            // The value is bracketed by two UTC clock readings, so it must be the current UTC
            // time, not local time.
            DateTime before = DateTime.UtcNow;
            DateTime now = (DateTime)engine.Evaluate(result.Expression, typeof(DateTime));
            Assert.InRange(now, before, DateTime.UtcNow);
        }

        [Theory]
        [InlineData("Left(\"abc\")")]
        [InlineData("Len(5)")]
        [InlineData("Day(\"2023-03-04\")")]
        [InlineData("DatePart(\"Y\")")]
        [InlineData("CurrentUTCDateTime(1)")]
        [InlineData("Mask(\"a\", 1)")]
        public void WrongArgumentCountOrTypeIsAParseError(string formula)
        {
            // Rejected at parse time, before any value is read.
            Assert.False(CreateEngine().Parse(formula).IsValid);
        }

        [Theory]
        [InlineData("Left(\"abc\", -1)", "Left")]
        [InlineData("Right(\"abc\", -1)", "Right")]
        [InlineData("Mid(\"abc\", 1, -2)", "Mid")]
        [InlineData("Mid(\"abc\", 4, 0)", "Mid")]
        public void BadSubstringLength(string formula, string function)
        {
            // The out-of-range length is wrapped in ExpressionEvaluationException, whose message
            // is the one GetMessage builds from the function name and the text. A start of 4 in a
            // three-character string fails even with zero length.
            ExpressionEvaluationException exception = Assert.Throws<ExpressionEvaluationException>(() => Evaluate(formula));
            Assert.IsType<ExpressionSubstringArgumentOutOfRangeException>(exception.InnerException);
            Assert.Equal(ExpressionSubstringArgumentOutOfRangeException.GetMessage(function, "abc"), exception.Message);
        }

        [Fact]
        public void UnknownEscapedMaskCharacter()
        {
            // \Q is no known escape in a mask, so evaluation fails with that message.
            ExpressionEvaluationException exception = Assert.Throws<ExpressionEvaluationException>(() => Evaluate("Mask(\"abc\", \"0\\\\Q\")"));
            Assert.StartsWith("Unrecognized escaped character.", exception.Message);
        }
    }
}
