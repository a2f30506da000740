/*
 * Builds once, in the static constructor, the four constants the expression parser registers, and
 * lets ExpressionEvaluationContext reject variable names that clash with them.
 */
using USP.Express.Pro;
using USP.Express.Pro.Constants;

namespace Oblafen.Platform.Core.Expressions.Engine
{
    public static class ExpressionConstants
    {
        private static Constant[] _constantsList;

        /// <summary>
        /// Returns the shared array, not a copy, so replacing an element affects every later parser
        /// setup and name check.
        /// </summary>
        public static Constant[] GetExpressionConstants()
        {
            return _constantsList;
        }

        public static bool IsNameOfConstant(string name)
        {
            bool isConstantName = false;

            foreach (Constant constant in _constantsList)
            {
                // Both sides are lowered with the invariant culture, so the match ignores case; a
                // null name throws here.
                if (constant.Name.ToLowerInvariant().Equals(name.ToLowerInvariant()))
                {
                    isConstantName = true;
                    break;
                }
            }

            return isConstantName;
        }

        static ExpressionConstants()
        {
            _constantsList = new Constant[]
                                           {
                                               new PiConstant(),
                                               new EConstant(),
                                               new TrueConstant(),
                                               new FalseConstant()
                                           };
        }
    }
}
