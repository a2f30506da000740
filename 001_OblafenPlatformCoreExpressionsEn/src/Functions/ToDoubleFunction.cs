using System;
using System.Globalization;
using USP.Express.Pro;
using Oblafen.Platform.Core.Expressions.Engine.Properties;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
		internal class ToDoubleFunction: USP.Express.Pro.Function
		{
				public override string Name {
						get {
							return "ToDouble";
						}
				}
				
				public override string Syntax {
						get {
							return "ToDouble(number)";
						}
				}
				
				public override string Description {
						get {
                return Resources.ToDoubleFunctionDescription;
						}
				}
				
				public override USP.Express.Pro.Constants.GroupType Group {
						get {
							return USP.Express.Pro.Constants.GroupType.Convert;
						}
				}
				
				public override object Evaluate (object[] Values)
				{
					// The invariant culture makes a string such as "2.25" parse as 2.25 regardless
					// of the machine's regional settings.
					return Convert.ToDouble(Values[0], CultureInfo.InvariantCulture);
				}
				
				protected override bool InputTypeSupported (Type Type, int Index)
				{
						return 
							TypeConverter.CanConvert (Type, typeof (double)) ||
							TypeConverter.CanConvert (Type, typeof (decimal)) ||
							TypeConverter.CanConvert (Type, typeof (string));
				}
		
				public override Type GetReturnType (Type[] Types)
				{
					return typeof(double);
				}
		}
}
