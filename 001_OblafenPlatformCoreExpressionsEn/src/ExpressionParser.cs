using System;

using USP.Express.Pro;
using USP.Express.Pro.Operators;

namespace Oblafen.Platform.Core.Expressions.Engine
{
    /// <summary>
    /// Parser preset with this engine's functions and constants, and with its own versions of the
    /// standard arithmetic, comparison and logic operators. Unknown names can be resolved through
    /// the host.
    /// </summary>
    class ExpressionParser : Parser
    {
        private IParserHost m_parserHost;

        public ExpressionParser(IParserHost parserHost)
        {
            m_parserHost = parserHost;

            SetupFunctions();
            SetupOperators();
            SetupConstants();
        }

        private void SetupFunctions()
        {
            Functions.Clear();
            foreach (Function function in StandardFunctions.GetStandardExpressionFunctions())
            {
                this.Functions.Add(function);
            }
        }

        private void SetupOperators()
        {

            // Each replacement takes the position of the library operator it replaces, so the
            // library's operator order is unchanged. If a type is not present, nothing is added.
            ReplaceOperator(typeof(PlusOperator), new Operators.PlusOperator());
            ReplaceOperator(typeof(MinusOperator), new Operators.MinusOperator());
            ReplaceOperator(typeof(MultiplyOperator), new Operators.MultiplyOperator());
            ReplaceOperator(typeof(DivideOperator), new Operators.DivideOperator());
            ReplaceOperator(typeof(ModulusOperator), new Operators.ModulusOperator());
            ReplaceOperator(typeof(MinusModifier), new Operators.MinusModifier());


            ReplaceOperator(typeof(IsLessThanOperator), new Operators.IsLessThanOperator());
            ReplaceOperator(typeof(IsLessThanOrEqualToOperator), new Operators.IsLessThanOrEqualToOperator());
            ReplaceOperator(typeof(IsGreaterThanOperator), new Operators.IsGreaterThanOperator());
            ReplaceOperator(typeof(IsGreaterThanOrEqualToOperator), new Operators.IsGreaterThanOrEqualToOperator());

            // Since by default in TimeZoneTime we usually perform DateTime comparisons, the default
            // operators will compare DateTimes the right way.  But in those cases where we've matched
            // strings to dates, the comparison will be incorrect and we'll get culture-specific comparisons,
            // which we don't want to support in our grids or in Dataview Expressions.  To fix this we
            // override the comparison operators with an implementation that knows how to call the
            // CompareTo method on a string type.
            ReplaceOperator(typeof(IsEqualToOperator), new Operators.IsEqualToOperator());
            ReplaceOperator(typeof(IsBasicEqualToOperator), new Operators.IsBasicEqualToOperator());
            ReplaceOperator(typeof(IsNotEqualToOperator), new Operators.IsNotEqualToOperator());
            ReplaceOperator(typeof(IsBasicNotEqualToOperator), new Operators.IsBasicNotEqualToOperator());
            ReplaceOperator(typeof(AndOperator), new Operators.AndOperator());
            ReplaceOperator(typeof(OrOperator), new Operators.OrOperator());
            ReplaceOperator(typeof(NotOperator), new Operators.NotOperator());
        }

        private void ReplaceOperator(Type operatorType, Operator op)
        {
            for (int i = 0; i < Operators.Count; i++)
            {
                if (Operators[i].GetType() == operatorType)
                {
                    Operators[i] = op;
                    // Only the first instance of each operator type is replaced.
                    return; // Once found, no need to continue iterating.
                }
            }
        }

        private void SetupConstants()
        {
            Constants.Clear();
            foreach (Constant constant in ExpressionConstants.GetExpressionConstants())
            {
                this.Constants.Add(constant);
            }
        }

        /// <summary>
        /// When the base parser does not know a name, the host is asked for it and the result is
        /// appended to Variables. nIndex then points at the new entry. A null from the host means
        /// the name is not a variable.
        /// </summary>
        protected override bool IsVariable(string sItem, ref int nIndex, ref ItemType nItemType)
        {
            bool isVariable = base.IsVariable(sItem, ref nIndex, ref nItemType);
            if (!isVariable && nIndex == -1 && IsValidVariableName(sItem) && m_parserHost != null)
            {
                Variable var = m_parserHost.GetVariable(sItem);
                if (null == var)
                {
                    return false;
                }
                Variables.Add(var);
                nIndex = Variables.Count - 1;
                nItemType = ItemType.VariableItem;
                isVariable = true;
            }

            return isVariable;
        }

        /// <summary>
        /// Drops the variables the host resolved, so they are not carried into the next parse.
        /// </summary>
        public void Clear()
        {
            Variables.Clear();
        }
    }
}
