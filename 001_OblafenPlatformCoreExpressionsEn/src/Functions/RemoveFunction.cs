using System;
using System.Globalization;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// The Remove function: a new string in which the characters from a zero-based position are
    /// deleted, like String.Remove.
    /// </summary>
    internal class RemoveFunction : Function
    {
        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "Remove"; }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "Remove(string, startIndex [, count])"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.RemoveFunctionDescription;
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
            // The count is optional; without it the rest of the string is deleted.
            return nCount == 2 || nCount == 3;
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
                case 2:
                    // Any number is accepted as the position or count; it is rounded to an integer.
                    isSupported = TypeConverter.CanConvert(Type, typeof(int)) || TypeConverter.CanConvert(Type, typeof(double)) || TypeConverter.CanConvert(Type, typeof(decimal));
                    break;
            }

            return isSupported;
        }

        /// <summary>
        /// Evaluate the Remove function.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// IV0 is the string.
        /// IV1 is the zero-based position.
        /// IV2 is the number of characters to delete, optional.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            string text;
            int startIndex;
            int count = 0;
            try
            {
                text = Convert.ToString(Values[0]);
                startIndex = Convert.ToInt32(Values[1], CultureInfo.InvariantCulture);
                if (Values.Length > 2)
                {
                    count = Convert.ToInt32(Values[2], CultureInfo.InvariantCulture);
                }
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            // Without a count everything from the position to the end is deleted; the range must lie
            // within the string.
            if (Values.Length < 3)
            {
                count = text.Length - startIndex;
            }

            if (startIndex < 0 || count < 0 || startIndex > text.Length - count)
            {
                throw new ExpressionSubstringArgumentOutOfRangeException(this.Name, text);
            }

            return text.Remove(startIndex, count);
        }
        #endregion
    }
}
