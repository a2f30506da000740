using System;
using System.Globalization;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// The Left function: the first characters of a string.
    /// </summary>
    internal class LeftFunction : Function
    {
        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "Left"; }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "Left(string, length)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.LeftFunctionDescription;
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
                    isSupported = TypeConverter.CanConvert(Type, typeof(string));
                    break;
                case 1:
                    // Any number is accepted as the length; it is rounded to an integer.
                    isSupported = TypeConverter.CanConvert(Type, typeof(int)) || TypeConverter.CanConvert(Type, typeof(double)) || TypeConverter.CanConvert(Type, typeof(decimal));
                    break;
            }

            return isSupported;
        }

        /// <summary>
        /// Evaluate the Left function.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// IV0 is the string.
        /// IV1 is the number of characters to take.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            string text;
            int length;
            try
            {
                text = Convert.ToString(Values[0]);
                length = Convert.ToInt32(Values[1], CultureInfo.InvariantCulture);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            if (length < 0)
            {
                throw new ExpressionSubstringArgumentOutOfRangeException(this.Name, text);
            }

            // A length beyond the end of the string gives the whole string.
            return text.Substring(0, Math.Min(length, text.Length));
        }
        #endregion
    }
}
