/*
 * Supplies values for the variables an expression tree uses, looking each one up by id among this
 * collection's ExpressionVariable items.
 */
using System;
using System.Collections.ObjectModel;
using USP.Express.Pro;

namespace Oblafen.Platform.Core.Expressions.Engine
{
    class ExpressionVariableCollection : System.Collections.ObjectModel.Collection<ExpressionVariable>
    {
        /// <summary>
        /// Every used variable must be an ExpressionVariable with a matching id here; the first one
        /// without a match throws ExpressionVariableEvaluationException, and values already
        /// assigned to earlier variables stay set.
        /// </summary>
        internal VariableValuesCollection FillVariableValues(ExpressionTree expressionTree)
        {
            //Now we need to hand in the variable values for variables used in this expression.
            VariableValuesCollection toReturn = expressionTree.GetUsedVariables();

            foreach (VariableValue usedVariable in toReturn)
            {
                ExpressionVariableId id = ((ExpressionVariable)usedVariable.Variable).Id;

                object value;
                bool foundValue = GetVariableValue(id, out value);

                if (foundValue)
                {
                    usedVariable.Value = value;
                }
                else
                {
                    //oh boy, this is bad...we don't have a value for this!
                    throw new ExpressionVariableEvaluationException(id);
                }
            }
            return toReturn;
        }

        private bool GetVariableValue(ExpressionVariableId variableId, out object value)
        {
            bool foundValue = false;
            value = null;

            // Linear scan; with duplicate ids, the earliest item wins.
            foreach (ExpressionVariable variable in this.Items)
            {
                if (variable.Id.Equals(variableId))
                {
                    value = variable.Value;
                    if(value == null)
                    {
                        // A null value becomes DBNull.Value, which
                        // DateAndTimeTypeHelper.PrepareDateTimeValues skips when wrapping date
                        // values.
                        value = DBNull.Value;
                    }
                    
                    foundValue = true;
                    break;
                }
            }

            return foundValue;
        }
    }
}
