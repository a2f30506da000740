using System;
using System.Globalization;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// The Format function: a value written as a string with a .NET format string, for example
    /// Format(7, "000") gives "007".
    /// </summary>
    internal class FormatFunction : Function
    {
        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "Format"; }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "Format(value, format)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.FormatFunctionDescription;
            }
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        public override GroupType Group
        {
            get { return GroupType.Text; }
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
            bool isSupported = false;
            switch (Index)
            {
                case 0:
                    // Any value may be formatted; one that is not formattable is written as it is.
                    isSupported = true;
                    break;
                case 1:
                    isSupported = TypeConverter.CanConvert(Type, typeof(string));
                    break;
            }

            return isSupported;
        }

        /// <summary>
        /// Evaluate the Format function.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// IV0 is the value.
        /// IV1 is the format string.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            object value = Values[0];
            string format;
            try
            {
                format = Convert.ToString(Values[1]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            // A date is formatted as its wall-clock time in its own time zone.
            if (value is TimeZoneTime)
            {
                value = DateAndTimeTypeHelper.GetDateTime(value);
            }

            // The current culture is used, since the result is meant for display. A bad format string
            // raises a FormatException, which the expression reports as an evaluation error.
            IFormattable formattable = value as IFormattable;
            if (formattable != null)
            {
                return formattable.ToString(format, CultureInfo.CurrentCulture);
            }

            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }
        #endregion
    }
}
