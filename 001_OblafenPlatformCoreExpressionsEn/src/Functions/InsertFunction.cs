using System;
using System.Globalization;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// The Insert function: a new string in which a text is inserted at a zero-based position,
    /// like String.Insert.
    /// </summary>
    internal class InsertFunction : Function
    {
        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "Insert"; }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "Insert(string, startIndex, value)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.InsertFunctionDescription;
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
            return nCount == 3;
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
                case 2:
                    isSupported = TypeConverter.CanConvert(Type, typeof(string));
                    break;
                case 1:
                    // Any number is accepted as the position; it is rounded to an integer.
                    isSupported = TypeConverter.CanConvert(Type, typeof(int)) || TypeConverter.CanConvert(Type, typeof(double)) || TypeConverter.CanConvert(Type, typeof(decimal));
                    break;
            }

            return isSupported;
        }

        /// <summary>
        /// Evaluate the Insert function.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// IV0 is the string.
        /// IV1 is the zero-based position.
        /// IV2 is the text to insert.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            string text;
            int startIndex;
            string value;
            try
            {
                text = Convert.ToString(Values[0]);
                startIndex = Convert.ToInt32(Values[1], CultureInfo.InvariantCulture);
                value = Convert.ToString(Values[2]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            // The position may be the string's length, which appends the value.
            if (startIndex < 0 || startIndex > text.Length)
            {
                throw new ExpressionSubstringArgumentOutOfRangeException(this.Name, text);
            }

            return text.Insert(startIndex, value);
        }
        #endregion
    }
}
