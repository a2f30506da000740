using System.Globalization;
using System;
using UspOperators = USP.Express.Pro.Operators;

namespace Oblafen.Platform.Core.Expressions.Engine.Operators
{
    /// <summary>
    /// This class overrides the standard implementation of the multiplication
    /// operator so that decimal types are supported in addition to the types
    /// already supported.
    /// </summary>
    internal class MultiplyOperator : UspOperators.MultiplyOperator
    {
        #region Public Methods

        /// <summary>
        /// Evaluates the decimal multiplication operator with the right hand
        /// and left hand side parameters supplied within the values array.  
        /// </summary>
        /// <param name="values">
        /// An array containing the left hand and right hand parameters in 
        /// positions 0 and 1 respectively.
        /// </param>
        /// <returns>The result of the decimal multiplication operator.</returns>
        public override object Evaluate(object[] values)
        {
            // The decimal path is tried before the base operator, so any pair the helper accepts
            // is multiplied as decimal and never reaches the base type rules. InvariantCulture
            // keeps string operands from being read with the current culture's separators.
            if (BinaryOperatorHelper.DecimalParameters(values))
                return Convert.ToDecimal(values[0], CultureInfo.InvariantCulture) * Convert.ToDecimal(values[1], CultureInfo.InvariantCulture);

            // Everything the helper rejects keeps the base library's behaviour unchanged.
            return base.Evaluate(values);
        }

        /// <summary>
        /// Gets the return type of the multiplication operator based on the supplied
        /// types. 
        /// </summary>
        /// <param name="types">The types to be evaluated.</param>
        /// <returns>The return type of the evaluate method.</returns>
        public override Type GetReturnType(Type[] types)
        {
            // A null from the helper means "not a decimal case", and only then is the base return
            // type used. This mirrors the order in Evaluate so the declared type matches the value
            // produced.
            Type returnType = BinaryOperatorHelper.GetReturnType(types);

            if (returnType == null)
                returnType = base.GetReturnType(types);

            return returnType;
        }

        /// <summary>
        /// Returns a Boolean value indicating whether these types can
        /// be multiplied together.
        /// </summary>
        /// <param name="types">An array of types indicating the left
        /// and right hand side arguments of the expression.</param>
        /// <param name="invalidArgument">The position of the invalid argument.</param>
        /// <returns><b>True</b> if the types can be multiplied; otherwise,
        /// <b>false</b>.</returns>
        public override bool Validate(Type[] types, ref int invalidArgument)
        {
            // Numeric pairs accepted here are reported valid without consulting the base. Other
            // pairs fall through, so invalidArgument is only set by the base.
            if (BinaryOperatorHelper.ValidateNumericTypes(types))
                return true;

            return base.Validate(types, ref invalidArgument);
        }

        #endregion Public Methods

    }
}
