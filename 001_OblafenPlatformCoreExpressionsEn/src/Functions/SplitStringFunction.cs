using System;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// The Split string function.
    /// This function splits the given string by the specified delimiter string,
    /// or by a comma ',' if no delimiter is provided.
    /// </summary>
    internal class SplitStringFunction : Function
    {
        #region Constants

        /// <summary>
        /// The default delimiter.
        /// </summary>
        private const string DefaultDelimiter = ",";

        #endregion

        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="SplitStringFunction"/> class.
        /// </summary>
        public SplitStringFunction()
            : base()
        {
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get
            {
                return "Split";
            }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            // The syntax text shows the string[] result so users know the output is an array.
            get { return "string[] Split(stringToSplit [, delimiterString])"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.SplitStringDescription;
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
            // One or two arguments are allowed; the second is the optional delimiter.
            return nCount == 1 || nCount == 2;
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
            // The return type is always a string array, whatever the input types are.
            return typeof(string[]);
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
            }

            return isSupported;
        }

        /// <summary>
        /// Evaluate the Split string function.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// IV0 is the string to split.
        /// IV1 is the delimiter to split on.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            // The string to split.
            string stringToSplit = Convert.ToString(Values[0]);

            // A comma is used when no delimiter argument is given.
            string delimiter = SplitStringFunction.DefaultDelimiter;

            // get the passed in delimiter.
            if (Values.Length > 1)
            {
                // The delimiter is the whole string, not a set of separate characters, so "ab"
                // splits only where "ab" appears together.
                delimiter = Convert.ToString(Values[1]);
            }

            // Empty entries are kept, for example "a,,b" gives three parts, and an empty input
            // gives one empty string. An empty delimiter is treated by .NET as no split.
            return stringToSplit.Split(new string[] { delimiter }, StringSplitOptions.None);
        }
        #endregion
    }
}
