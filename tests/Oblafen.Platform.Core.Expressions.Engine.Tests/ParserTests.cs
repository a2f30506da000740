/*
 * Checks the formula grammar through ExpressionEngine with a small provider tree: a tank with a
 * double level, a null string and an unspecified date. Valid formulas are parsed and then
 * evaluated. Results are compared with Equals, so the returned type must match the expected one as
 * well as the value. Invalid formulas must report the zero-based position of the fault.
 */
using System;
using System.Collections.Generic;
using Oblafen.Platform.Core.Expressions.Engine;
using Xunit;

namespace Oblafen.Platform.Core.Expressions.Engine.Tests
{
    /// <summary>
    /// Grammar, precedence, parse errors and evaluation of the parser library, through ExpressionEngine.
    /// </summary>
    public class ParserTests
    {
        /// <summary>
        /// Builds a fresh engine on each call, so no test sees another test's variables.
        /// </summary>
        private static ExpressionEngine CreateEngine()
        {
            DefaultVariable tank = new DefaultVariable(new ExpressionVariableId("t1"), "Tank", typeof(object));
            tank.ChildVariables.Add(new DefaultVariable(new ExpressionVariableId("t1.lvl"), "Level", typeof(double), 2.5));
            List<DefaultVariable> variables = new List<DefaultVariable>
            {
                tank,
                new DefaultVariable(new ExpressionVariableId("n"), "Name", typeof(string), null),
                new DefaultVariable(new ExpressionVariableId("d"), "Day", typeof(DateTime), new DateTime(2021, 3, 4, 12, 0, 0, DateTimeKind.Unspecified))
            };
            return new ExpressionEngine(new DefaultVariableProvider(variables));
        }

        private static object Run(ExpressionEngine engine, string formula)
        {
            ParseResult result = engine.Parse(formula);
            Assert.True(result.IsValid, result.IsValid ? "" : result.ErrorContent[0].Message);
            return engine.Evaluate(result.Expression);
        }

        [Fact]
        public void FormulaWithFunctionsComparisonAndLogicEvaluates()
        {
            Assert.Equal("OK", Run(CreateEngine(), "IF(Sqrt(16) > 3 AND NOT false, ToUpper(\"ok\"), \"no\")"));
        }

        [Theory]
        [InlineData("2 + 3 * 4 % 5", 4)]
        [InlineData("(2 + 3) * 4 - -1", 21)]
        [InlineData("-2 * 3 + 10 / 4", -3.5)]
        [InlineData("7 / 2", 3.5)]
        [InlineData("Round(ArcTan(1)) + Power(2, 3) + Abs(-1.5)", 54.5)]
        [InlineData("NOT 1 > 2 AND 3 = 3 OR false", true)]
        [InlineData("false AND true OR true", true)]
        [InlineData("2 <> 2.0 OR 3 >= 4 OR \"a\" == \"A\"", false)]
        [InlineData("\"a\\\"b\" + TrimWhitespace(\" c \")", "a\"bc")]
        public void OperatorsFollowPrecedenceAndTypes(string formula, object expected)
        {
            // 3 * 4 % 5 is 2, and adding 2 gives 4; 20 - -1 is 21; -6 + 2.5 is -3.5. 45 + 8 + 1.5
            // gives 54.5, so ArcTan answers in degrees. (false AND true) OR true is true,
            // consistent with AND applied before OR. 2 equals 2.0, and string equality is case
            // sensitive.
            Assert.Equal(expected, Run(CreateEngine(), formula));
        }

        [Fact]
        public void VariablesNullsAndDatesEvaluate()
        {
            ExpressionEngine engine = CreateEngine();
            string formula = "{Tank}.{Level} * 2 + {Tank}.{Level}";
            ParseResult result = engine.Parse(formula);

            // 2.5 * 2 + 2.5 is 7.5; the level appears twice but is one id, and Unparse returns the
            // formula unchanged.
            Assert.Equal(7.5, engine.Evaluate(result.Expression));
            Assert.Single(result.Expression.VariableIds);
            Assert.Equal(formula, engine.Unparse(result.Expression));
            // With ANSI_Nulls off, null equals null and an ordering comparison with null is false.
            Assert.Equal(true, Run(engine, "IsNull({Name}) AND {Name} = {Name} AND NOT {Name} < \"a\" AND {Name} <> \"a\""));
            // Date values arrive as the engine's TimeZoneTime and are read through IConvertible.
            Assert.Equal(202103, Run(engine, "Year({Day}) * 100 + Month({Day})"));
        }

        [Theory]
        [InlineData("1 + * 2", 4)]
        [InlineData("\"a\" + 1", 6)]
        [InlineData("Sqrt(\"x\")", 5)]
        [InlineData("Power(2)", 0)]
        [InlineData("IF(1, 2, 3)", 3)]
        [InlineData("2 * (3 + 4", 10)]
        [InlineData("Nope(1)", 0)]
        [InlineData("1 2", 2)]
        [InlineData("3 + \"abc", 4)]
        public void SyntaxAndTypeErrorsPointAtTheFault(string formula, int position)
        {
            ParseResult result = CreateEngine().Parse(formula);

            Assert.False(result.IsValid);
            // Positions point at: the second operator; the operand of a wrong type; the string
            // argument; the function name, for a wrong count or an unknown function; the
            // non-boolean condition; the end of an unclosed bracket; the stray second number; and
            // the opening quote of an unterminated string.
            Assert.Equal(position, result.ErrorContent[0].InvalidCharacterPosition);
        }
    }
}
