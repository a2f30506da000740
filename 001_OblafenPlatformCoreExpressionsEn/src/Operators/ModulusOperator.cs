/*
 * Extends the library modulus operator so that a decimal pair is computed in decimal. The return
 * type comes from BinaryOperatorHelper.GetReturnType, with the base as fallback. Numeric pairs
 * approved by ValidateNumericTypes are accepted before the base check.
 */
using System;
using USP.Express.Pro;
using Oblafen.Platform.Core.Expressions.Engine.Properties;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;
using System.Globalization;


namespace Oblafen.Platform.Core.Expressions.Engine.Operators
{
    internal class ModulusOperator : USP.Express.Pro.Operators.ModulusOperator
    {
        public override object Evaluate(object[] values)
        {
            if (BinaryOperatorHelper.DecimalParameters(values))
            {
                // The decimal remainder keeps the dividend's sign: 7.5m % 2 gives 1.5m and -7.5m %
                // 2 gives -1.5m.
                return Convert.ToDecimal(values[0], CultureInfo.InvariantCulture) % Convert.ToDecimal(values[1], CultureInfo.InvariantCulture);
            }

            return base.Evaluate(values);
        }

        public override Type GetReturnType(Type[] types)
        {
            Type type = BinaryOperatorHelper.GetReturnType(types);
            if (type == null)
            {
                type = base.GetReturnType(types);
            }
            return type;

        }

        public override bool Validate(Type[] types, ref int invalidArgument)
        {
            if (BinaryOperatorHelper.ValidateNumericTypes(types))
            {
                return true;
            }

            return base.Validate(types, ref invalidArgument);
        }

    }
}
