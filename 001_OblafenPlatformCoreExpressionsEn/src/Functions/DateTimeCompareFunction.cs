using System;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// The DateTimeCompare function: compares two dates as moments in time, whatever their time
    /// zones, giving -1 when the first is earlier, 0 when they are the same and 1 when it is later.
    /// </summary>
    internal class DateTimeCompareFunction : Function
    {
        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "DateTimeCompare"; }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "DateTimeCompare(date1, date2)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.DateTimeCompareFunctionDescription;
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
        /// Gets a value indicating whether MultArgsSupported.
        /// </summary>
        /// <param name="nCount">
        /// The number of arguments.
        /// </param>
        /// <returns>
        /// True if supported; otherwise, false.
        /// </returns>
        public override bool MultArgsSupported(int nCount)
        {
            return nCount == 2;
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
            return (Index == 0 || Index == 1) && DateAndTimeTypeHelper.IsDateTime(Type);
        }

        /// <summary>
        /// Evaluate the DateTimeCompare function.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// IV0 is the first date.
        /// IV1 is the second date.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            DateTime first;
            DateTime second;
            try
            {
                // Both dates are compared in UTC, as the ordering operators compare dates.
                first = DateAndTimeTypeHelper.GetTimeZoneTime(Values[0]).UTCTime;
                second = DateAndTimeTypeHelper.GetTimeZoneTime(Values[1]).UTCTime;
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            return Math.Sign(DateTime.Compare(first, second));
        }
        #endregion
    }
}
