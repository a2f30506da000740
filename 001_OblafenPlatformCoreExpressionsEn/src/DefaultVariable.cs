/*
 * Holds one variable's id, display name, type and optional value for DefaultVariableProvider, and
 * nests further variables under it through ChildVariables, so the provider can search the whole
 * tree depth-first by id or by display name.
 */
using System;
using System.Collections.Generic;

namespace Oblafen.Platform.Core.Expressions.Engine
{
    public class DefaultVariable
    {
        #region Private fields

        private ExpressionVariableId _id;
        private string _displayName;
        private Type _type;
        private object _value;
        /// <summary>
        /// Created in both constructors and exposed without a setter, so the list is never
        /// replaced; children are added by changing its contents.
        /// </summary>
        private List<DefaultVariable> _childVariables;

        #endregion

        #region Constructors

        /// <summary>
        /// Leaves the value null, so DefaultVariableProvider.GetVariableValue returns null for this
        /// variable, the same as it does for an unknown id.
        /// </summary>
        public DefaultVariable(ExpressionVariableId id, string displayName, Type type)
        {
            _id = id;
            _displayName = displayName;
            _type = type;
            _childVariables = new List<DefaultVariable>();
        }

        public DefaultVariable(ExpressionVariableId id, string displayName, Type type, object value)
        {
            _id = id;
            _displayName = displayName;
            _type = type;
            _value = value;
            _childVariables = new List<DefaultVariable>();
        }

        #endregion

        #region Properties
        /// <summary>
        /// Lookups match with Equals on this id, so changing it after the variable is in a provider
        /// changes which id finds it.
        /// </summary>
        public ExpressionVariableId Id
        {
            get
            {
                return _id;
            }
            set
            {
                _id = value;
            }
        }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
            set
            {
                _displayName = value;
            }
        }

        public Type Type
        {
            get
            {
                return _type;
            }
            set
            {
                _type = value;
            }
        }

        public object Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
            }
        }

        public List<DefaultVariable> ChildVariables
        {
            get
            {
                return _childVariables;
            }
        }
        
        #endregion 
    }
}
