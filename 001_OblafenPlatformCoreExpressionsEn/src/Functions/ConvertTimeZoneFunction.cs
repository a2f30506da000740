using System;
using System.Linq;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

using Oblafen.Platform.Core.OblafenSystem.Types;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// Converts the provided date from its current timezone to the timezone indicated by the provided timezone ID.
    /// </summary>
    internal class ConvertTimeZoneFunction : Function
    {
        public ConvertTimeZoneFunction()
            : base()
        {
        }

        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get
            {
                return "ConvertTimeZone";
            }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "ConvertTimeZone(date, timeZoneID)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.ConvertTimeZoneFunctionDescription;
            }
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        public override GroupType Group
        {
            get { return GroupType.Time; }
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
            return Count == 2;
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
            // First argument is a date in any timezone, second argument is the target timezone ID.
            if (Index == 0)
            {
                // Only the date argument is checked by the date/time helper. The time zone ID only
                // needs to convert to a string.
                return DateAndTimeTypeHelper.IsDateTime(Type);
            }

            // Any index other than 0 or 1 is rejected.
            return Index == 1 && TypeConverter.CanConvert(Type, typeof(string));
        }

        /// <summary>
        /// Converts the date to the target timezone.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// </param>
        /// <returns>
        /// The value.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            TimeZoneTime existingDate;
            string timeZoneID;

            try
            {
                existingDate = DateAndTimeTypeHelper.GetTimeZoneTime(Values[0]);
                // The text is taken as given. A bad ID is only detected by the lookup below,
                // outside the try block.
                timeZoneID = Convert.ToString(Values[1]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            // This lookup is outside the try block, so an unknown ID surfaces as whatever
            // exception the helper throws, not as InvalidArgumentException.
            TimeZoneInfo toTimeZone = DateAndTimeTypeHelper.GetTimeZoneByID(timeZoneID);

            // The time instant is kept the same and only the local clock time changes.
            // SpecifyTimeZone keeps the clock time instead.
            return existingDate.ConvertTimeZone(toTimeZone);
        }
        #endregion
    }
}
