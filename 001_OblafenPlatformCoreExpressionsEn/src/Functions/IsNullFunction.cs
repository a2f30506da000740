/*
 * Extends the library IsNullFunction so that it accepts every argument type. When it gets exactly
 * one argument and that argument is null, it returns true directly; every other call goes to the
 * base Evaluate.
 */
using System;
using USP.Express.Pro;
using Oblafen.Platform.Core.Expressions.Engine.Properties;


namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    public class IsNullFunction : USP.Express.Pro.Functions.IsNullFunction
    {
        #region Methods
        public override object Evaluate(object[] Values)
        {
            // Only the single-argument form is short-circuited. With two or more values, or with
            // one non-null value, the base implementation decides.
            if (Values.Length == 1)
            {
                if (Values[0] == null)
                    return true;
            }
            return base.Evaluate(Values);
        }

        protected override bool InputTypeSupported(Type type, int index)
        {
            return true;
        }
        #endregion  
    }
}
