using System;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// The Find function: the zero-based position of the first occurrence of a text in a string,
    /// or -1 when it does not occur.
    /// </summary>
    internal class FindFunction : Function
    {
        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "Find"; }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "Find(textToFind, textToSearch)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.FindFunctionDescription;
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
                case 1:
                    isSupported = TypeConverter.CanConvert(Type, typeof(string));
                    break;
            }

            return isSupported;
        }

        /// <summary>
        /// Evaluate the Find function.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// IV0 is the textToFind.
        /// IV1 is the textToSearch.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            string textToFind;
            string textToSearch;
            try
            {
                // The argument order follows ContainsString: the text to find comes first.
                textToFind = Convert.ToString(Values[0]);
                textToSearch = Convert.ToString(Values[1]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            // The comparison is ordinal, so the result does not depend on the server's culture. An empty
            // textToFind is found at position 0.
            return textToSearch.IndexOf(textToFind, StringComparison.Ordinal);
        }
        #endregion
    }
}
