/*
 * Answers the engine's variable queries from a tree of DefaultVariable objects rooted in one list.
 * Every query walks the tree depth-first, visiting a variable before its children. Lookups by id
 * stop at the first match, while lookups by name collect every match. The Get methods return null
 * for an unknown id.
 */
using System;
using System.Collections.Generic;

namespace Oblafen.Platform.Core.Expressions.Engine
{
    public class DefaultVariableProvider : IDefaultVariableProvider, IExpressionVariableProvider
    {
        #region Private variables

        private List<DefaultVariable> _variableList;

        #endregion

        #region properties

        public List<DefaultVariable> VariableList
        {
            get
            {
                return _variableList;
            }
        }
        #endregion

        #region IExpressionVariable

        public DefaultVariableProvider()
        {
            _variableList = new List<DefaultVariable>();
        }

        /// <summary>
        /// Keeps the given list itself, so variables the caller adds to it later are seen by
        /// lookups.
        /// </summary>
        public DefaultVariableProvider(List<DefaultVariable> variableList)
        {
            _variableList = variableList;
        }

        /// <summary>
        /// Several ids come back when more than one variable anywhere in the tree has that display
        /// name, and ExpressionPreParser reports that as an error instead of substituting.
        /// </summary>
        public virtual ExpressionVariableIdCollection GetVariableIds(string variableName, ExpressionVariableId parentId)
        {
            return FindVariables(variableName, parentId);
        }

        public virtual bool VariableExists(ExpressionVariableId id)
        {
            return (FindVariable(id) != null);
        }

        public virtual string GetVariableName(ExpressionVariableId id)
        {
            DefaultVariable var = FindVariable(id);

            if (var == null)
                return null;

            return var.DisplayName;
        }

        public virtual Type GetVariableType(ExpressionVariableId id)
        {
            DefaultVariable var = FindVariable(id);

            if (var == null)
                return null;

            return var.Type;
        }

        /// <summary>
        /// A null result does not tell an unknown id from a variable whose value is null;
        /// VariableExists separates the two.
        /// </summary>
        public virtual object GetVariableValue(ExpressionVariableId id)
        {
            DefaultVariable var = FindVariable(id);

            if (var == null)
                return null;

            return var.Value;
        }
        #endregion 

        #region Private Methods
        private DefaultVariable FindVariable(ExpressionVariableId id)
        {
            return FindVariable(id, _variableList);
        }

        #endregion

        #region Private Static Methods
        /// <summary>
        /// Pre-order search: if two variables share an id, the one reached first wins, a parent
        /// before its children and earlier list entries before later ones.
        /// </summary>
        static private DefaultVariable FindVariable(ExpressionVariableId id, List<DefaultVariable> variableList)
        {
            foreach (DefaultVariable var in variableList)
            {
                if (var.Id.Equals(id))
                    return var;

                DefaultVariable foundVar = FindVariable(id, var.ChildVariables);
                if (foundVar != null)
                    return foundVar;
            }
            return null;
        }

        private ExpressionVariableIdCollection FindVariables(string name, ExpressionVariableId parentId)
        {
            ExpressionVariableIdCollection variablesFound = new ExpressionVariableIdCollection();

            FindVariables(name, parentId, _variableList, variablesFound);

            return variablesFound;
        }

        static private void FindVariables(string name,
            ExpressionVariableId parentId,
            List<DefaultVariable> variableList,
            ExpressionVariableIdCollection variablesFound)
        {
            foreach (DefaultVariable var in variableList)
            {
                // Display names compare with ==, which is ordinal and case-sensitive.
                if (var.DisplayName == name)
                {
                    variablesFound.Add(var.Id);
                }

                FindVariables(name, parentId, var.ChildVariables, variablesFound);
            }
        }
        #endregion 
    }
}
