/*
 * Extends the library OrOperator so that validation sees each operand type after
 * BinaryOperatorHelper.GetUnderlyingTypes. A wrapped type, such as a nullable one, is therefore
 * checked as its underlying type by the base rules.
 */
using System;
using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;
using Oblafen.Platform.Core.Expressions.Engine.Properties;
using Oblafen.Platform.Core.OblafenSystem.Types;

namespace Oblafen.Platform.Core.Expressions.Engine.Operators
{
		/// <summary>
		/// The logical ' .. or .. ' operator
		/// </summary>
		internal class OrOperator : USP.Express.Pro.Operators.OrOperator
		{
        public override bool Validate(Type[] Types, ref int InvalidArgument)
        {        
            return base.Validate(BinaryOperatorHelper.GetUnderlyingTypes(Types), ref InvalidArgument);
        }
		}
}
