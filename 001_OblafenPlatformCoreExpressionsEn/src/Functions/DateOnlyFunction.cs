using System;
using System.Globalization;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// The DateOnly function: the date part of a date written as a string, in the short date format
    /// of the current culture.
    /// </summary>
    internal class DateOnlyFunction : Function
    {
        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "DateOnly"; }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "DateOnly(date)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.DateOnlyFunctionDescription;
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
            return typeof(string);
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
        /// Evaluate the DateOnly function.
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

            // The date is read from the wall-clock time in the date's own time zone.
            return date.ToString("d", CultureInfo.CurrentCulture);
        }
        #endregion
    }
}
