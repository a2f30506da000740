using System;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// The Substitute function: replaces every occurrence of one text in a string with another.
    /// </summary>
    internal class SubstituteFunction : Function
    {
        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "Substitute"; }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "Substitute(string, oldText, newText)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.SubstituteFunctionDescription;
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
                case 1:
                case 2:
                    isSupported = TypeConverter.CanConvert(Type, typeof(string));
                    break;
            }

            return isSupported;
        }

        /// <summary>
        /// Evaluate the Substitute function.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// IV0 is the string.
        /// IV1 is the text to replace.
        /// IV2 is the replacement text.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            string text;
            string oldText;
            string newText;
            try
            {
                text = Convert.ToString(Values[0]);
                oldText = Convert.ToString(Values[1]);
                newText = Convert.ToString(Values[2]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            // There is nothing to replace when the text to find is empty, so the string is returned as is.
            if (oldText.Length == 0)
            {
                return text;
            }

            // The match is exact and case-sensitive.
            return text.Replace(oldText, newText);
        }
        #endregion
    }
}
