/*
 * Extends the library equality operator so that a time-span left operand is valid only against a
 * time-span right operand, and all other pairs are validated by the base on their underlying
 * types. IsBasicEqualToOperator inherits all of this and only reports the name "=".
 */
using System;
using USP.Express.Pro;
using USP.Express.Pro.Exceptions;
using USP.Express.Pro.Constants;
using Oblafen.Platform.Core.Expressions.Engine.Properties;

namespace Oblafen.Platform.Core.Expressions.Engine.Operators
{
    internal class IsEqualToOperator : USP.Express.Pro.Operators.IsEqualToOperator
    {
        public override bool Validate(Type[] Types, ref int InvalidArgument)
        {
            if (DateAndTimeTypeHelper.IsTimeSpan(Types[0]))
            {
                if (!DateAndTimeTypeHelper.IsTimeSpan(Types[1]))
                {
                    // Setting 1 marks the right-hand operand as the one that failed validation.
                    InvalidArgument = 1;
                    return false;
                }
                return true;
            }

            return base.Validate(BinaryOperatorHelper.GetUnderlyingTypes(Types), ref InvalidArgument);

        }
    }

    // This operator is without SPACES 
    internal class IsBasicEqualToOperator : IsEqualToOperator
    {
        public override string Name
        {
            get
            {
                return "=";
            }
        }
    }
}
