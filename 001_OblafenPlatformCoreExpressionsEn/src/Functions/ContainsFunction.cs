using System;
using System.Linq;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

using Oblafen.Platform.Core.OblafenSystem.Types;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// The Contains function.
    /// </summary>
    internal class ContainsFunction : Function
    {
        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get
            {
                // The expression name is ContainsString, not the class name.
                return "ContainsString";
            }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "ContainsString(textToFind, textToSearch [,ignoreCase])"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.ContainsFunctionDescription;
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
            // Two or three arguments are allowed; the third argument is the optional ignoreCase
            // flag.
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
            return typeof(bool);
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
                    isSupported = TypeConverter.CanConvert(Type, typeof(string));
                    break;
                case 2:
                    // The flag's type is unwrapped first, so a nullable boolean argument is also
                    // accepted.
                    isSupported = TypeConverter.CanConvert(SystemDataTypes.GetUnderlyingType(Type), typeof(bool));
                    break;
            }

            return isSupported;
        }

        /// <summary>
        /// Evaluate the contains function.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// IV0 is the textToFind.
        /// IV1 is the textToSearch.
        /// IV2 is the ignoreCase flag.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            string textToFind = string.Empty;
            string textToSearch = string.Empty;

            // If passed, indicates the comparison should be case insensitive.
            bool ignoreCase = false;

            try
            {
                // The argument order is textToFind first and the text to search second, which is
                // the reverse of String.Contains.
                textToFind = Convert.ToString(Values[0]);
                textToSearch = Convert.ToString(Values[1]);

                if (Values.Length > 2)
                {
                    ignoreCase = Convert.ToBoolean(Values[2]);
                }
            }
            catch
            {
                // Any conversion failure, including a flag that cannot be read as a boolean, is
                // reported as an invalid argument.
                throw new InvalidArgumentException(); 
            }

            if (ignoreCase)
            {
                // Both strings are lowercased using the current culture, so case-insensitive
                // results can vary with the server's culture.
                textToFind = textToFind.ToLower();
                textToSearch = textToSearch.ToLower();
            }

            // An empty textToFind always gives true. A null value converts to an empty string
            // instead of throwing.
            return textToSearch.Contains(textToFind);
        }
        #endregion
    }
}
