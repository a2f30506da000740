/*
 * Defines a TimeOfDay function in the Date group that takes one date-time argument and returns, as
 * a TimeSpan, the time elapsed since that day's midnight. InputTypeSupported admits only a first
 * argument that DateAndTimeTypeHelper.IsDateTime accepts. Evaluate extracts the value with
 * GetDateTime.
 */
using System;
using USP.Express.Pro;
using USP.Express.Pro.Exceptions;
using Oblafen.Platform.Core.Expressions.Engine.Properties;
namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
		internal class TimeOfDayFunction : Function
		{
				public TimeOfDayFunction ()
				{
				}
								
				public override string Name {
						get {
							return "TimeOfDay";
						}
				}
				
				public override string Syntax {
						get {
							return "TimeOfDay(date)";
						}
				}
				
				public override string Description {
						get {
                return Resources.TimeOfDayFunctionDescription;
						}
				}
				
				public override USP.Express.Pro.Constants.GroupType Group {
						get {
							return USP.Express.Pro.Constants.GroupType.Date;
						}
				}

        public override Type GetReturnType(Type[] Types)
				{
					return typeof(TimeSpan);
				}
				
        protected override bool InputTypeSupported(Type Type, int Index)
				{
					if(Index == 0 && DateAndTimeTypeHelper.IsDateTime(Type))
					{
						return true;
					}
		
					return false;						
				}
		
				public override object Evaluate (object[] Values)
				{
					DateTime date;
					try
					{
						// Any failure while extracting the date is rethrown as the library's
						// InvalidArgumentException, so callers see a single error type.
						date = DateAndTimeTypeHelper.GetDateTime(Values[0]);
					}
                    catch { throw new InvalidArgumentException(); }
					// For a value at 14:30 this returns the TimeSpan 14:30:00, whatever the date
					// is.
					return date.TimeOfDay;					
				}
		}
		
}
