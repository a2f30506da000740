/*
 * Defines a Trunc function in the Convert group that drops the fractional part of a number. A
 * decimal input stays decimal and any other input is treated as double. InputTypeSupported admits
 * types that convert to double or decimal, and GetReturnType reports decimal only when the first
 * argument's static type is decimal.
 */
using System;
using System.Globalization;
using USP.Express.Pro;
using Oblafen.Platform.Core.Expressions.Engine.Properties;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
		internal class TruncFunction: USP.Express.Pro.Function
		{
				public override string Name {
						get {
							return "Trunc";
						}
				}
				
				public override string Syntax {
						get {
							return "TRUNC(number)";
						}
				}
				
				public override string Description {
						get {
                return Resources.TruncFunctionDescription;
						}
				}
				
				public override USP.Express.Pro.Constants.GroupType Group {
						get {
							return USP.Express.Pro.Constants.GroupType.Convert;
						}
				}
				
		public override object Evaluate (object[] Values)
		{
			// The branch is chosen by runtime type and truncation moves toward zero: -2.7m becomes
			// -2m, and the double -2.7 becomes -2.
			if(Values[0].GetType() == typeof(Decimal))
			{
			return Math.Truncate(Convert.ToDecimal(Values[0], CultureInfo.InvariantCulture));
			}
			else
			{
			return Math.Truncate(Convert.ToDouble(Values[0], CultureInfo.InvariantCulture));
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
