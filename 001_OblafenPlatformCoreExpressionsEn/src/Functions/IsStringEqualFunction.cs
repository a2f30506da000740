using System;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

using Oblafen.Platform.Core.OblafenSystem.Types;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// The IsStringEqual function: whether two strings have the same value.
    /// </summary>
    internal class IsStringEqualFunction : Function
    {
        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "IsStringEqual"; }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "IsStringEqual(string1, string2 [,ignoreCase])"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.IsStringEqualFunctionDescription;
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
            // The third argument is the optional ignoreCase flag.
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
                case 1:
                    isSupported = TypeConverter.CanConvert(Type, typeof(string));
                    break;
                case 2:
                    // As in ContainsString, a nullable boolean flag is also accepted.
                    isSupported = TypeConverter.CanConvert(SystemDataTypes.GetUnderlyingType(Type), typeof(bool));
                    break;
            }

            return isSupported;
        }

        /// <summary>
        /// Evaluate the IsStringEqual function.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// IV0 is the first string.
        /// IV1 is the second string.
        /// IV2 is the ignoreCase flag.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            string first;
            string second;

            // If passed, indicates the comparison should be case insensitive.
            bool ignoreCase = false;

            try
            {
                first = Convert.ToString(Values[0]);
                second = Convert.ToString(Values[1]);

                if (Values.Length > 2)
                {
                    ignoreCase = Convert.ToBoolean(Values[2]);
                }
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            // The comparison is ordinal, so the result does not depend on the server's culture.
            return string.Equals(first, second, ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }
        #endregion
    }
}
