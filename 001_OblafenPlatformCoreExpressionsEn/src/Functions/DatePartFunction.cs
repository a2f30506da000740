using System;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// The DatePart function: one component of a date, named by its first argument: "Y" year,
    /// "M" month, "D" day, "H" hour, "N" minute, "S" second, "MS" millisecond.
    /// </summary>
    internal class DatePartFunction : Function
    {
        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "DatePart"; }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "DatePart(component, date)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.DatePartFunctionDescription;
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
            bool isSupported = false;
            switch (Index)
            {
                case 0:
                    isSupported = TypeConverter.CanConvert(Type, typeof(string));
                    break;
                case 1:
                    isSupported = DateAndTimeTypeHelper.IsDateTime(Type);
                    break;
            }

            return isSupported;
        }

        /// <summary>
        /// Evaluate the DatePart function.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// IV0 is the component.
        /// IV1 is the date.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            string component;
            DateTime date;
            try
            {
                component = Convert.ToString(Values[0]).Trim().ToUpperInvariant();
                date = DateAndTimeTypeHelper.GetDateTime(Values[1]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            // The components are read from the wall-clock time in the date's own time zone; their names
            // are not case-sensitive.
            switch (component)
            {
                case "Y":
                    return date.Year;
                case "M":
                    return date.Month;
                case "D":
                    return date.Day;
                case "H":
                    return date.Hour;
                case "N":
                    return date.Minute;
                case "S":
                    return date.Second;
                case "MS":
                    return date.Millisecond;
                default:
                    throw new InvalidArgumentException();
            }
        }
        #endregion
    }
}
