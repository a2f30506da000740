using System;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// The Hour function: the hour component of a date, read from its wall-clock time in its own
    /// time zone.
    /// </summary>
    internal class HourFunction : Function
    {
        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "Hour"; }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "Hour(date)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.HourFunctionDescription;
            }
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        public override GroupType Group
        {
            get { return GroupType.Date; }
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
            return typeof(int);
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
            // Only one date argument is accepted.
            return Index == 0 && DateAndTimeTypeHelper.IsDateTime(Type);
        }

        /// <summary>
        /// Evaluate the Hour function.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// IV0 is the date.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            DateTime date;
            try
            {
                date = DateAndTimeTypeHelper.GetDateTime(Values[0]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            // A date arrives as a TimeZoneTime, which converts to its wall-clock time.
            return date.Hour;
        }
        #endregion
    }
}
