/*
 * Drives ExpressionEngine end to end. Formulas are parsed against variable providers into an
 * Expression, which is then evaluated, unparsed back to display names, or saved to and loaded from
 * XML. Variables come from one of two sources: a DefaultVariableProvider tree, where a tank holds
 * a level child, or an ExpressionEvaluationContext whose names are added one by one. xUnit creates
 * a new instance of the class for each test, so changes to _level stay inside one test.
 * Arithmetic, time zone conversion and comparison results are checked against worked values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Oblafen.Platform.Core.Expressions.Engine;
using Xunit;

namespace Oblafen.Platform.Core.Expressions.Engine.Tests
{
    // Every date is given in UTC and every zone by name, so no result depends on the machine's zone.
    public class EngineTests
    {
        /// <summary>
        /// Mid-January and mid-July at noon UTC, so each zone is checked once in standard time and
        /// once in daylight time, in either hemisphere.
        /// </summary>
        private static readonly DateTime Winter = new DateTime(2026, 1, 15, 12, 0, 0, DateTimeKind.Utc);
        private static readonly DateTime Summer = new DateTime(2026, 7, 15, 12, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Child of the tank built in the constructor, with the id t1.lvl under the parent id t1;
        /// tests change its Value and DisplayName to see what the engine reads at evaluate or
        /// unparse time.
        /// </summary>
        private readonly DefaultVariable _level = new DefaultVariable(new ExpressionVariableId("t1.lvl"), "Level", typeof(decimal), 4.5m);
        private readonly DefaultVariableProvider _tanks;

        public EngineTests()
        {
            DefaultVariable tank = new DefaultVariable(new ExpressionVariableId("t1"), "Tank 1", typeof(object));
            tank.ChildVariables.Add(_level);
            _tanks = new DefaultVariableProvider(new List<DefaultVariable> { tank });
        }

        /// <summary>
        /// Parses with a manager over all the given providers and fails the test with the first
        /// error message if the formula is invalid. It then evaluates, passing targetType on
        /// unchanged; several tests pass null here.
        /// </summary>
        private static object Run(string formula, Type targetType, params IExpressionVariableProvider[] providers)
        {
            ExpressionEngine engine = new ExpressionEngine(new ExpressionVariableProviderManager(providers));
            ParseResult result = engine.Parse(formula);
            // The message argument is built only when the parse failed, so ErrorContent is indexed
            // only when it holds an error.
            Assert.True(result.IsValid, result.IsValid ? "" : result.ErrorContent[0].Message);
            return engine.Evaluate(result.Expression, targetType);
        }

        /// <summary>
        /// Context with one DateTime variable named d, which the time zone formulas read as {d}.
        /// </summary>
        private static ExpressionEvaluationContext Dates(DateTime d)
        {
            ExpressionEvaluationContext context = new ExpressionEvaluationContext();
            context.AddVariableContext("d", typeof(DateTime), d);
            return context;
        }

        [Fact]
        public void Parse_ResolvesBracedNamesThroughProviders()
        {
            // Braced names are looked up by display name and a dot walks from a parent to its
            // child, so the pair resolves to the single id t1.lvl. The normalized string carries
            // that id instead of the names.
            ParseResult result = new ExpressionEngine(_tanks).Parse("{Tank 1}.{Level} * 2");

            Assert.True(result.IsValid);
            Assert.Equal("t1.lvl", result.Expression.VariableIds.Single().Value);
            Assert.Equal("t1.lvl * 2", result.Expression.ExpressionDefinition.NormalizedExpressionString);
        }

        [Theory]
        [InlineData("{Tank 1}.{Level} + {Nope}", 19)]
        [InlineData("{Tank 1}.{Level} * * 2", 19)]
        [InlineData("({Tank 1}.{Level} + 1", 21)]
        public void Parse_ReportsErrorAtTypedPosition(string formula, int position)
        {
            ParseResult result = new ExpressionEngine(_tanks).Parse(formula);

            Assert.False(result.IsValid);
            // Positions are zero-based indexes into the typed text. In the first row 19 is the
            // brace of {Nope}, and in the second it is the second *. In the third row 21 is the
            // length of the unclosed formula, so it points just past its end.
            Assert.Equal(position, result.ErrorContent[0].InvalidCharacterPosition);
        }

        [Fact]
        public void Parse_TooLongFormulaThrows()
        {
            // One character over the limit; the engine throws rather than returning an invalid
            // ParseResult.
            string formula = new string('1', ExpressionDefinition.MaxExpressionStringLength + 1);

            Assert.Throws<ExpressionStringTooLongException>(() => new ExpressionEngine().Parse(formula));
        }

        [Fact]
        public void Evaluate_PullsCurrentValuesAndConvertsToTarget()
        {
            ExpressionEngine engine = new ExpressionEngine(_tanks);
            Expression expression = engine.Parse("{Tank 1}.{Level} * 2").Expression;

            // Values are pulled on each Evaluate. First 4.5 * 2 gives 9.0; after the change 1.25 *
            // 2 gives 2.5, whose decimal scale of two shows up in the string "2.50".
            Assert.Equal(9.0m, engine.Evaluate(expression));
            _level.Value = 1.25m;
            Assert.Equal(2.5m, engine.Evaluate(expression));
            // Converted to int?, the 2.5 comes back as 2, while DateTime is no reachable target
            // and throws.
            Assert.Equal(2, engine.Evaluate(expression, typeof(int?)));
            Assert.Equal("2.50", engine.Evaluate(expression, typeof(string)));
            Assert.Throws<ExpressionEvaluationException>(() => engine.Evaluate(expression, typeof(DateTime)));
        }

        [Theory]
        [InlineData(typeof(decimal), typeof(int?), true)]
        [InlineData(typeof(string), typeof(DateTime), true)]
        [InlineData(typeof(TimeSpan), typeof(string), true)]
        [InlineData(typeof(DateTime), typeof(int), false)]
        [InlineData(typeof(char), typeof(double), false)]
        [InlineData(typeof(string), typeof(Guid), false)]
        [InlineData(typeof(string), typeof(Uri), false)]
        public void CanConvert_AcceptsOnlyTargetTypesTheEngineCanReach(Type source, Type target, bool expected)
        {
            // Allowed rows: decimal to nullable int, string to DateTime and TimeSpan to string.
            // Refused rows: DateTime to int, char to double, string to Guid and string to Uri.
            Assert.Equal(expected, ExpressionEngine.CanConvert(source, target));
        }

        [Fact]
        public void Unparse_GivesTheProvidersCurrentNames()
        {
            ExpressionEngine engine = new ExpressionEngine(_tanks);
            Expression expression = engine.Parse("{Tank 1}.{Level}*2").Expression;
            // Renamed after parsing; Unparse reads the name again, and braces inside a name come
            // out doubled so the text parses back.
            _level.DisplayName = "Height {max}";

            Assert.Equal("{Tank 1}.{Height {{max}}}*2", engine.Unparse(expression));
            Assert.True(engine.Parse(engine.Unparse(expression)).IsValid);
        }

        [Fact]
        public void SaveToXml_LoadsBackAndReportsBrokenOrStaleXml()
        {
            ExpressionEngine engine = new ExpressionEngine(_tanks);
            // Loading the saved form through the same providers evaluates to the same 9.0 and
            // unparses with the original spacing.
            string xml = engine.SaveToXml(engine.Parse("{Tank 1}.{Level} * 2").Expression);

            Expression loaded = engine.LoadFromXml(xml);
            Assert.Equal(9.0m, engine.Evaluate(loaded));
            Assert.Equal("{Tank 1}.{Level} * 2", engine.Unparse(loaded));

            // Both cut XML and XML loaded by an engine with no providers end in
            // ExpressionDeserializationException.
            Assert.Throws<ExpressionDeserializationException>(() => engine.LoadFromXml(xml.Substring(0, xml.Length / 2)));
            Assert.Throws<ExpressionDeserializationException>(() => new ExpressionEngine().LoadFromXml(xml));
        }

        [Fact]
        public void Providers_CombineAndRejectBadOrDuplicateNames()
        {
            ExpressionEvaluationContext context = new ExpressionEvaluationContext();
            context.AddVariableContext("x", typeof(decimal), 2m);
            context.AddVariableContext("Level", typeof(decimal), 1m);

            // 2 from the context plus 4.5 from the tank tree gives 6.5, so one formula can mix
            // providers.
            Assert.Equal(6.5m, Run("{x} + {Tank 1}.{Level}", null, context, _tanks));
            // The context defines Level at top level, yet a bare {Level} does not parse once both
            // providers are combined.
            Assert.False(new ExpressionEngine(new ExpressionVariableProviderManager(context, _tanks)).Parse("{Level}").IsValid);
            // A second x is refused even with another type.
            Assert.Throws<ExpressionDuplicateVariableExpression>(() => context.AddVariableContext("x", typeof(int), 1));
            // Rejected names: empty, a leading digit, an underscore, a dot, the name PI, and 256
            // characters.
            foreach (string name in new[] { "", "1x", "my_var", "a.b", "PI", new string('a', 256) })
            {
                Assert.Throws<ExpressionVariableNameInvalidException>(() => context.AddVariableContext(name, typeof(int), 1));
            }
        }

        [Theory]
        [InlineData("Hour(ConvertTimeZone({d}, \"Eastern Standard Time\"))", 7, 8)]
        [InlineData("Hour(ConvertTimeZone({d}, \"EST\"))", 7, 8)]
        [InlineData("Hour(ConvertTimeZone({d}, \"W. Europe Standard Time\"))", 13, 14)]
        [InlineData("Hour(ConvertTimeZone({d}, \"AEDT\"))", 23, 22)]
        public void TimeZoneFunctions_ResolveWindowsIdsAndAbbreviations(string formula, int winterHour, int summerHour)
        {
            // Eastern is UTC-5 in January and UTC-4 in July, giving 7 and 8; Western Europe is
            // UTC+1 then UTC+2, giving 13 and 14. AEDT is southern, so January falls in its
            // daylight time at UTC+11 (23) and July in its standard time at UTC+10 (22).
            Assert.Equal(winterHour, Run(formula, typeof(int), Dates(Winter)));
            Assert.Equal(summerHour, Run(formula, typeof(int), Dates(Summer)));
        }

        [Fact]
        public void GetTimeZone_NamesTheResolvedZone()
        {
            // The abbreviation EST resolves to the Windows id, which GetTimeZone returns.
            Assert.Equal("Eastern Standard Time", Run("GetTimeZone(ConvertTimeZone({d}, \"EST\"))", null, Dates(Winter)));
        }

        [Theory]
        [InlineData("{a} + {b}", "0.3")]
        [InlineData("{a} * 3 - {b}", "0.1")]
        [InlineData("{b} / {a}", "2")]
        [InlineData("-{a} % {b}", "-0.1")]
        public void Operators_KeepDecimals(string formula, string expected)
        {
            ExpressionEvaluationContext context = new ExpressionEvaluationContext();
            context.AddVariableContext("a", typeof(decimal), 0.1m);
            context.AddVariableContext("b", typeof(decimal), 0.2m);

            // Decimals stay exact: 0.1 + 0.2 is 0.3, 0.1 * 3 - 0.2 is 0.1, and 0.2 / 0.1 is 2. In
            // -0.1 % 0.2 the result keeps the sign of the dividend, giving -0.1.
            object value = Run(formula, null, context);

            Assert.IsType<decimal>(value);
            Assert.Equal(decimal.Parse(expected, System.Globalization.CultureInfo.InvariantCulture), (decimal)value);
        }

        [Theory]
        [InlineData("ConvertTimeZone({d}, \"EST\") - {d}", "00:00:00")]
        [InlineData("SpecifyTimeZone(ConvertTimeZone({d}, \"UTC\"), \"EST\") - {d}", "05:00:00")]
        [InlineData("{d} - FromHours(1.5) - {d}", "-01:30:00")]
        [InlineData("-(FromMinutes(90) - FromHours(2))", "00:30:00")]
        public void Operators_SubtractDatesInUtcAndDurations(string formula, string expected)
        {
            // Subtraction works on instants, so a converted date minus the original is zero.
            // SpecifyTimeZone keeps the 12:00 wall clock but calls it Eastern, which is 17:00 UTC,
            // five hours after {d}. The duration rows give -1:30, and -(90 - 120 minutes) gives
            // 0:30.
            Assert.Equal(TimeSpan.Parse(expected), Run(formula, typeof(TimeSpan), Dates(Winter)));
        }

        [Theory]
        [InlineData("ConvertTimeZone({d}, \"EST\") = {d}", true)]
        [InlineData("ConvertTimeZone({d}, \"AEDT\") > {d}", false)]
        [InlineData("{d} + FromMinutes(1) > ConvertTimeZone({d}, \"EST\")", true)]
        [InlineData("FromHours(1) <= FromMinutes(59)", false)]
        public void Operators_CompareDatesAsInstants(string formula, bool expected)
        {
            // Equality and ordering also use the instant: a zone change neither makes two dates
            // differ nor makes the later-clocked AEDT value greater, but one added minute does.
            Assert.Equal(expected, Run(formula, typeof(bool), Dates(Winter)));
        }

        [Theory]
        [InlineData("{b} / 2", typeof(decimal))]
        [InlineData("Abs({i})", typeof(double))]
        public void ReturnType_IsTheTypeOfTheValue(string formula, Type type)
        {
            ExpressionEvaluationContext context = new ExpressionEvaluationContext();
            context.AddVariableContext("b", typeof(decimal), 0.2m);
            context.AddVariableContext("i", typeof(int), -3);
            ExpressionEngine engine = new ExpressionEngine(new ExpressionVariableProviderManager(context));
            Expression expression = engine.Parse(formula).Expression;

            // ReturnType agrees with the runtime type: decimal divided by 2 stays decimal, and Abs
            // of an int yields double.
            Assert.Equal(type, expression.ReturnType);
            Assert.IsType(type, engine.Evaluate(expression));
        }

        /// <summary>
        /// Object variable for property paths; Inlet stays null in the test, so a path through it
        /// has no value.
        /// </summary>
        public class Pump
        {
            public Pump Inlet { get; set; }
            public decimal Flow { get; set; }
        }

        [Fact]
        public void EvaluationContext_NamesAndReadsPropertyPaths()
        {
            ExpressionEvaluationContext context = new ExpressionEvaluationContext();
            context.AddVariableContext("p", typeof(Pump), new Pump { Flow = 2m });
            ExpressionEngine engine = new ExpressionEngine(new ExpressionVariableProviderManager(context));

            // Property names of the variable's type act as child names, and unparsing rebuilds the
            // braced path.
            Assert.Equal("{p}.{Flow} * 2", engine.Unparse(engine.Parse("{p}.{Flow} * 2").Expression));
            // Each dotted segment of the id is wrapped in its own braces.
            Assert.Equal("{p}.{Inlet}.{Flow}", ExpressionEngine.CreateParseReadyVariableName(new ExpressionVariableId("p.Inlet.Flow"), context));
            // Inlet is null, so reading the path yields null instead of failing.
            Assert.Null(context.GetVariableValue(new ExpressionVariableId("p.Inlet.Flow")));
        }

        [Fact]
        public void Definition_CloneKeepsItsOwnListAndARenameShiftsLaterLocations()
        {
            ExpressionEvaluationContext context = new ExpressionEvaluationContext();
            context.AddVariableContext("a", typeof(decimal), 1m);
            context.AddVariableContext("bb", typeof(decimal), 2m);
            // The normalized string is "a + bb + a", with locations at 0, 4 and 9.
            ExpressionDefinition definition = new ExpressionEngine(new ExpressionVariableProviderManager(context)).Parse("{a} + {bb} + {a}").Expression.ExpressionDefinition;

            ((ExpressionDefinition)definition.Clone()).VariableLocations.RemoveAt(0);
            // Removing from the clone's list leaves the original's three locations, so Clone
            // copies the list.
            Assert.Equal(3, definition.VariableLocations.Count);

            // Renaming a to abc adds two characters for each earlier occurrence, so bb moves from
            // 4 to 6 and the last a from 9 to 11.
            definition.ReplaceVariableId("a", "abc");
            Assert.Equal("abc + bb + abc", definition.NormalizedExpressionString);
            Assert.Equal(new[] { 0, 6, 11 }, definition.VariableLocations.Select(l => l.Position));
        }

        [Fact]
        public void TimeZoneTime_EqualMomentsHashAlike()
        {
            TimeZoneInfo plusTwo = TimeZoneInfo.CreateCustomTimeZone("Plus Two", TimeSpan.FromHours(2), "Plus Two", "Plus Two");
            TimeZoneTime utc = new TimeZoneTime(Winter, TimeZoneInfo.Utc);

            // UTC noon and 14:00 at UTC+2 are one instant, and the set keeps a single element, so
            // equality and hash both follow the instant.
            Assert.Single(new HashSet<TimeZoneTime> { utc, utc.ConvertTimeZone(plusTwo) });
        }

        [Fact]
        public void Operators_DatePlusDurationKeepsTheZone()
        {
            // EST 07:00 plus six hours is 13:00 in EST, which as a DateTime compares equal to
            // 18:00 UTC, and Hour still reads 13 in the zone.
            Assert.Equal(Winter.AddHours(6), Run("ConvertTimeZone({d}, \"EST\") + FromHours(6)", typeof(DateTime), Dates(Winter)));
            Assert.Equal(13, Run("Hour(ConvertTimeZone({d}, \"EST\") + FromHours(6))", typeof(int), Dates(Winter)));
        }
    }
}
