/*
 * Extends the library YearFunction, names it "Year" and takes its description from Resources. It
 * also accepts a first argument whose type DateAndTimeTypeHelper.IsDateTime recognises.
 */
using System;

using USP.Express.Pro;

using Oblafen.Platform.Core.Expressions.Engine.Properties;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    internal class YearFunction : USP.Express.Pro.Functions.YearFunction
    {

        public override string Name
        {
            get
            {
                return "Year";
            }
        }

        public override string Description
        {
            get
            {
                return Resources.YearFunctionDescription;
            }
        }

        protected override bool InputTypeSupported(Type Type, int Index)
        {
            // Only index 0 gets the extra date check, and a type the base already accepts is still
            // accepted through the fallback below.
            if (Index == 0 && DateAndTimeTypeHelper.IsDateTime(Type))
            {
                return true;
            }

            return base.InputTypeSupported(Type, Index);
        }

    }
}
