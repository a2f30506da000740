/*
 * Defines a ToDecimal conversion function in the Convert group. It accepts any argument that
 * converts to double, decimal or string and always declares decimal as its return type. Evaluate
 * converts the first value with Convert.ToDecimal under the invariant culture.
 */
using System;
using System.Globalization;
using USP.Express.Pro;
using Oblafen.Platform.Core.Expressions.Engine.Properties;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
		internal class ToDecimalFunction: USP.Express.Pro.Function
		{
				public override string Name {
						get {
							return "ToDecimal";
						}
				}
				
				public override string Syntax {
						get {
							return "ToDecimal(number)";
						}
				}
				
				public override string Description {
						get {
                return Resources.ToDecimalFunctionDescription;
						}
				}
				
				public override USP.Express.Pro.Constants.GroupType Group {
						get {
							return USP.Express.Pro.Constants.GroupType.Convert;
						}
				}
				
				public override object Evaluate (object[] Values)
				{
					// The invariant culture makes a string such as "1.5" parse as 1.5 regardless
					// of the machine's regional settings.
					return Convert.ToDecimal(Values[0], CultureInfo.InvariantCulture);
				}
				
				protected override bool InputTypeSupported (Type Type, int Index)
				{
						return 
							TypeConverter.CanConvert (Type, typeof(double)) ||
							TypeConverter.CanConvert (Type, typeof(decimal)) ||
							TypeConverter.CanConvert (Type, typeof(string));
				}
		
				public override Type GetReturnType (Type[] Types)
				{
					return typeof(decimal);
				}
		}
}
