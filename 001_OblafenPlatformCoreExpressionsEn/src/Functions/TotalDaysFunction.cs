/*
 * Defines a TotalDays function in the Date group that takes one time-span argument and returns its
 * length in days as a double, fraction included. Only a first argument recognised by
 * DateAndTimeTypeHelper.IsTimeSpan is admitted.
 */
using System;
using USP.Express.Pro;
using USP.Express.Pro.Exceptions;
using Oblafen.Platform.Core.Expressions.Engine.Properties;


namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
		internal class TotalDaysFunction: Function
		{
			#region Constructors
				public TotalDaysFunction()
				{
				}
			#endregion

				public override string Name {
						get {
							return "TotalDays";
						}
				}
				
				public override string Syntax {
						get {
							return "TotalDays(timespan)";
						}
				}
				
				public override string Description {
						get {
                return Resources.TotalDaysFunctionDescription;
						}
				}
				
				public override USP.Express.Pro.Constants.GroupType Group {
						get {
							return USP.Express.Pro.Constants.GroupType.Date;
						}
				}
				
        protected override bool InputTypeSupported(Type Type, int Index)
				{
					if(Index == 0 && DateAndTimeTypeHelper.IsTimeSpan (Type))
					{
						return true;
					}
		
					return false;						
				}
		
				public override object Evaluate (object[] Values)
				{
					TimeSpan ts;
					try
					{
						// A failed extraction surfaces as InvalidArgumentException.
						ts = DateAndTimeTypeHelper.GetTimeSpan(Values[0]);						
					}
                    catch { throw new InvalidArgumentException(); }
					// For example, 36 hours gives 1.5.
					return ts.TotalDays;					
				}
	  }
}
