/*
 * Extends the library DivideOperator so that when one operand is decimal and the other converts to
 * decimal, both are divided in decimal. GetReturnType declares decimal for exactly those pairs and
 * double for the rest. Validate first accepts any pair that
 * BinaryOperatorHelper.ValidateNumericTypes approves and only then asks the base.
 */
using System;
using System.Globalization;
using Oblafen.Platform.Core.Expressions.Engine.Properties;
using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;


namespace Oblafen.Platform.Core.Expressions.Engine.Operators
{
    /// <summary>
    /// mathematical operator
    /// </summary>
    internal class DivideOperator : USP.Express.Pro.Operators.DivideOperator
    {
        public override object Evaluate(object[] values)
        {
            // For example, 1m and 3 are divided as decimals. Two doubles go to the base Evaluate.
            if (BinaryOperatorHelper.DecimalParameters(values))
            {
                return Convert.ToDecimal(values[0], CultureInfo.InvariantCulture) / Convert.ToDecimal(values[1], CultureInfo.InvariantCulture);
            }

            return base.Evaluate(values);
        }

        public override Type GetReturnType(Type[] types)
        {
            // The declared type is decimal for the same pairs that Evaluate divides in decimal.
            return ((types[0] == typeof(Decimal) && TypeConverter.CanConvert(types[1], typeof(Decimal))) ||
                    (types[1] == typeof(Decimal) && TypeConverter.CanConvert(types[0], typeof(Decimal)))) ? typeof(Decimal) : typeof(Double);
        }

        public override bool Validate(Type[] types, ref int invalidArgument)
        {
            // A numeric pair approved here never reaches the base check, so the base can only
            // reject pairs outside this rule.
            if (BinaryOperatorHelper.ValidateNumericTypes(types))
            {
                return true;
            }

            return base.Validate(types, ref invalidArgument);
        }
    }
}
