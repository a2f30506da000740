/*
 * Extends the library unary minus so that it also negates time spans and decimals.
 * InputTypeSupported admits either type at position 0, and GetReturnType reports TimeSpan or
 * decimal for them. Evaluate negates them with TimeSpan.Negate or Decimal.Negate, and every other
 * type goes to the base.
 */
using System;
using System.Globalization;
using USP.Express.Pro;
using Oblafen.Platform.Core.Expressions.Engine.Properties;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;


namespace Oblafen.Platform.Core.Expressions.Engine.Operators
{
    /// <summary>
    /// Modifier that changes the Sign of an Integer or Double between + and -
    /// </summary>
    internal class MinusModifier : USP.Express.Pro.Operators.MinusModifier
    {
        #region Methods

        public override Type GetReturnType(Type[] Types)
        {
            // An empty type list skips both special cases and goes straight to the base.
            if (Types.Length >= 1)
            {
                if (DateAndTimeTypeHelper.IsTimeSpan(Types[0]))
                {
                    return typeof(TimeSpan);
                }
                // Only an exact decimal match is handled here. Other numeric types keep whatever
                // return type the base declares.
                if (Types[0].Equals(typeof(decimal)))
                {
                    return typeof(decimal);
                }
            }

            return base.GetReturnType(Types);
        }

        protected override bool InputTypeSupported(Type Type, int Index)
        {
            if (Index == 0)
            {
                if (DateAndTimeTypeHelper.IsTimeSpan(Type) || Type.Equals(typeof(decimal)))
                {
                    return true;
                }
            }

            return base.InputTypeSupported(Type, Index);
        }

        public override object Evaluate(object[] Values)
        {
            if (Values.Length >= 1)
            {
                // These runtime checks match the static ones in GetReturnType, so the value
                // produced has the declared type. For example, 1.5 hours becomes -1.5 hours and
                // 2.50m becomes -2.50m.
                if (DateAndTimeTypeHelper.IsTimeSpan(Values[0].GetType()))
                {
                    return DateAndTimeTypeHelper.GetTimeSpan(Values[0]).Negate();
                }
                if (Values[0].GetType().Equals(typeof(decimal)))
                {
                    return Decimal.Negate(Convert.ToDecimal(Values[0],CultureInfo.InvariantCulture));
                }

            }

            return base.Evaluate(Values);
        }

        #endregion
    }
}
