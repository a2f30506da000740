using System;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Functions;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// The Abs Function.
    /// </summary>
    internal class AbsFunction : USP.Express.Pro.Functions.AbsFunction
    {
        #region Public Properties

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description 
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.AbsFunctionDescription;
            }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Evaluates the Abs function.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            // Only a boxed decimal stays decimal, so the result matches GetReturnType. Any other
            // input, integers included, goes through double.
            if (Values[0].GetType() == typeof(decimal))
            {
                return Math.Abs(Convert.ToDecimal(Values[0], System.Globalization.CultureInfo.InvariantCulture));
            }

            return Math.Abs(Convert.ToDouble(Values[0], System.Globalization.CultureInfo.InvariantCulture));
        }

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
            // The input is accepted if it converts to either double or decimal.
            return (TypeConverter.CanConvert(Type, typeof(double)) || TypeConverter.CanConvert(Type, typeof(decimal)));
        }

        /// <summary>
        /// Gets the return type.
        /// </summary>
        /// <param name="Types">
        /// The input types.
        /// </param>
        /// <returns>
        /// The output type.
        /// </returns>
        public override Type GetReturnType(Type[] Types)
        {
            // Decimal for a decimal argument, else double, as Evaluate returns.
            return (Types[0] == typeof(decimal)) ? typeof(decimal) : typeof(double);
        }

        #endregion
    }
}
