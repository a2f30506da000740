using System;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

using Oblafen.Platform.Core.OblafenSystem.Types;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// Specifies the timezone of the provided date as indicated by the provided timezone ID.
    /// </summary>
    internal class SpecifyTimeZoneFunction : Function
    {
        public SpecifyTimeZoneFunction()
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
                return "SpecifyTimeZone";
            }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "SpecifyTimeZone(date, timeZoneID)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.SpecifyTimeZoneFunctionDescription;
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
                return DateAndTimeTypeHelper.IsDateTime(Type);
            }

            return Index == 1 && TypeConverter.CanConvert(Type, typeof(string));
        }

        /// <summary>
        /// Specifies the timezone of the date.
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
                // The ID is taken as given here; only the conversion of the two values is covered
                // by this try block.
                timeZoneID = Convert.ToString(Values[1]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            // This lookup is outside the try block, so an unknown ID is not turned into
            // InvalidArgumentException.
            TimeZoneInfo toTimeZone = DateAndTimeTypeHelper.GetTimeZoneByID(timeZoneID);

            // The clock time is kept and only the zone is reattached, so the instant in time
            // changes. ConvertTimeZone keeps the instant instead.
            return existingDate.SpecifyTimeZone(toTimeZone);
        }
        #endregion
    }
}
