/*
 * Replaces the library rounding so that a decimal input rounds in decimal and any other input
 * rounds as double, with an optional second argument giving the number of digits. GetReturnType
 * makes the same decimal-or-double choice from the static type of the first argument.
 * InputTypeSupported admits any type that converts to double or decimal.
 */
using System;
using System.Globalization;
using USP.Express.Pro;
using USP.Express.Pro.Exceptions;
using Oblafen.Platform.Core.Expressions.Engine.Properties;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
	internal class RoundFunction: USP.Express.Pro.Functions.RoundFunction
	{
				public override string Description {
						get {
                return Resources.RoundFunctionDescription;
						}
				}
		public override object Evaluate (object[] Values)
		{
			// The branch is chosen by the runtime type of the first value. Math.Round's default
			// rounds to even, so 2.345m with 2 digits gives 2.34m and the double 2.5 alone gives
			// 2.
			if(Values[0].GetType() == typeof(Decimal))
			{
				if(Values.Length > 1)
				{
			return Math.Round(Convert.ToDecimal(Values[0], CultureInfo.InvariantCulture), Convert.ToInt32(Values[1], CultureInfo.InvariantCulture));
				}
				else
				{
			return Math.Round(Convert.ToDecimal(Values[0], CultureInfo.InvariantCulture));
				}
			}
			else
			{
				if(Values.Length > 1)
				{
			return Math.Round(Convert.ToDouble(Values[0], CultureInfo.InvariantCulture), Convert.ToInt32(Values[1], CultureInfo.InvariantCulture));
				}
				else
				{
			return Math.Round(Convert.ToDouble(Values[0], CultureInfo.InvariantCulture));
				}
			}
		}

    protected override bool InputTypeSupported(Type Type, int Index)
        {
            return TypeConverter.CanConvert(Type, typeof(double)) || TypeConverter.CanConvert(Type, typeof(Decimal));
        }

        public override Type GetReturnType(Type[] Types)
        {
            return (Types[0] == typeof(Decimal)) ? typeof(Decimal) : typeof(double);
        }

	}
}
