using System;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// The Len function: the number of characters in a string.
    /// </summary>
    internal class LenFunction : Function
    {
        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "Len"; }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "Len(string)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.LenFunctionDescription;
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
            return Index == 0 && TypeConverter.CanConvert(Type, typeof(string));
        }

        /// <summary>
        /// Evaluate the Len function.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// IV0 is the string.
        /// </param>
        /// <returns>
        /// The length of the string.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            string text;
            try
            {
                text = Convert.ToString(Values[0]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            // A null value converts to an empty string, so its length is 0.
            return text.Length;
        }
        #endregion
    }
}
