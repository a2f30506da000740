/*
 * Extends the library IFFunction so that the first argument is also accepted when
 * SystemDataTypes.GetUnderlyingType maps its type to bool. Argument positions and types not
 * covered by that check are still judged by the base InputTypeSupported.
 */
using System;
using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;
using Oblafen.Platform.Core.Expressions.Engine.Properties;
using Oblafen.Platform.Core.OblafenSystem.Types;


namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    internal class IFFunction : USP.Express.Pro.Functions.IFFunction
    {
        public override string Description {
            get {
                return Resources.IFFunctionDescription;
            }
        }
        protected override bool InputTypeSupported(Type Type, int Index)
        {
            // Index 0 is the only position given this extra rule. Mapping through
            // GetUnderlyingType lets a wrapped bool, such as a nullable one, count as bool before
            // the base rule is consulted.
            if (Index == 0 && SystemDataTypes.GetUnderlyingType(Type) == typeof(bool))
            {
                return true;
            }
            return base.InputTypeSupported(Type, Index);
        }
    }

}
