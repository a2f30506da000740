/*
 * Extends the library TodayFunction so that it also accepts one string argument naming a time
 * zone. Evaluate uses that zone, or the local zone when no argument is given, and converts the
 * current UTC time into it. It then keeps only the date part and passes it, together with the
 * zone, to DateAndTimeTypeHelper.PrepareDateTimeValue.
 */
using System;
using USP.Express.Pro;
using USP.Express.Pro.Exceptions;
using Oblafen.Platform.Core.Expressions.Engine.Properties;


namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
	internal class TodayFunction: USP.Express.Pro.Functions.TodayFunction
	{
				public override string Name {
						get {
							return "Today";
						}
				}
				
				public override string Syntax {
						get {
                            return "Today([timezone])";
						}
				}
				
				public override string Description {
						get {
                return Resources.TodayFunctionDescription;
						}
				}
				
        public override bool MultArgsSupported(int nCount)
				{
					// A count of exactly one is allowed on top of whatever counts the base already
					// permits.
					if(nCount == 1){return true;}
		
					return base.MultArgsSupported(nCount);
				}

        protected override bool InputTypeSupported(Type Type, int Index)
				{
					return TypeConverter.CanConvert(Type, typeof(String));						
				}
		
				public override object Evaluate (object[] Values)
				{
					TimeZoneInfo timezone;
					if(Values.Length >= 1)
					{
                        string input = Convert.ToString(Values[0]);
                        // The argument is turned into text and resolved as a time-zone ID by the
                        // helper.
                        timezone = DateAndTimeTypeHelper.GetTimeZoneByID(input);
					}
                    else
                    {
                        timezone = TimeZoneInfo.Local;
                    }
                    DateTime utData = DateTime.UtcNow;
                    // Converting before taking .Date matters: at 23:00 UTC, a zone three hours
                    // ahead is already on the next calendar day, so that later date is returned.
                    utData = TimeZoneInfo.ConvertTimeFromUtc(utData, timezone);
                    return DateAndTimeTypeHelper.PrepareDateTimeValue(utData.Date, timezone);
				}
	}
}
