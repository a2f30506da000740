using System;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// Returns the current date and time.
    /// </summary>
    internal class CurrentDateTimeFunction : Function
    {
        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get
            {
                return "CurrentDateTime";
            }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.CurrentDateTimeFunctionDescription;
            }
        }

        /// <summary>
        /// Evaluate the CurrentDateTime function.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// IV0 is the timeZoneID, optional, defaults to the local timezone.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            TimeZoneInfo timeZone;

            // With one argument it is treated as a time zone ID; with no arguments the server's
            // local time zone is used.
            if (Values.Length >= 1)
            {
                string timeZoneID = Convert.ToString(Values[0]);
                timeZone = DateAndTimeTypeHelper.GetTimeZoneByID(timeZoneID);
            }
            else
            {
                timeZone = TimeZoneInfo.Local;
            }

            // The time always starts from UTC and is then prepared for the chosen zone, so the
            // server's clock setting does not shift the result.
            return DateAndTimeTypeHelper.PrepareDateTimeValue(DateTime.UtcNow, timeZone);
        }

        /// <summary>
        /// Gets the return type.
        /// </summary>
        /// <param name="Types">
        /// The Types.
        /// </param>
        /// <returns>
        /// The type.
        /// </returns>
        public override Type GetReturnType(Type[] Types)
        {
            return typeof(DateTime);
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        public override GroupType Group
        {
            get { return GroupType.Time; }
        }

        /// <summary>
        /// Gets a value indicating whether Function supports Multiple Parameters.
        /// </summary>
        /// <param name="Count">
        /// The number of Parameters.
        /// </param>
        /// <returns>
        /// True if supports multiple parameters; otherwise false.
        /// </returns>
        public override bool MultArgsSupported(int Count)
        {
            // Zero or one argument is allowed, matching the optional time zone in the syntax.
            return Count == 0 || Count == 1;
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "CurrentDateTime([timezone])"; }
        }
        #endregion

        #region Protected Methods

        /// <summary>
        /// Gets a value indicating whether the input type is supported.
        /// </summary>
        /// <param name="Type">
        /// The input type.
        /// </param>
        /// <param name="Index">
        /// The input index.
        /// </param>
        /// <returns>
        /// True if the type is supported; otherwise, false.
        /// </returns>
        protected override bool InputTypeSupported(Type Type, int Index)
        {
            // Only the single optional argument, at index 0, is checked; it must convert to a
            // string.
            return Index == 0 && TypeConverter.CanConvert(Type, typeof(string));
        }
        #endregion
    }
}
