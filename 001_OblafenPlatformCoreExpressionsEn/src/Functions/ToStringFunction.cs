/*
 * Defines a ToString conversion function in the Convert group that accepts any argument type,
 * always declares string as its result and reports itself as never nullable. Evaluate turns a null
 * or DBNull first value into the literal text "NULL" and calls the value's own ToString otherwise.
 */
using System;
using USP.Express.Pro;
using USP.Express.Pro.Constants;
using Oblafen.Platform.Core.Expressions.Engine.Properties;
using Oblafen.Platform.Core.OblafenSystem.Types;


namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    public class ToStringFunction : Function
    {
        public override string Name
        {
            get
            {
                return "ToString";
            }
        }

        public override string Syntax
        {
            get
            {
                return "ToString(object)";
            }
        }

        public override string Description
        {
            get
            {
                return Resources.ToStringFunctionDescription;
            }
        }

        public override USP.Express.Pro.Constants.GroupType Group
        {
            get
            {
                return USP.Express.Pro.Constants.GroupType.Convert;
            }
        }
        public override object Evaluate(object[] Values)
        {
            // Starting from "NULL" keeps the result non-null even for missing values, which
            // matches IsNullable returning false below.
            string retValue = "NULL";
            if (Values[0] != null && !Convert.IsDBNull(Values[0]))
            {
                retValue = Values[0].ToString();
            }
            return retValue;
        }

        public override Type GetReturnType(Type[] Types)
        {

            return typeof(String);
        }

        /// <summary>
        /// Always false, whatever the inputs, because Evaluate never returns null.
        /// </summary>
        public override bool IsNullable(object[] Values)
        {
            return false;
        }

        protected override bool InputTypeSupported(Type Type, int Index)
        {
            return true;
        }
    }
}
