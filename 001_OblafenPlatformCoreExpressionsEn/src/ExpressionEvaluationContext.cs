using System.Reflection;
using System;
using System.Collections.Generic;
using USP.Express.Pro;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using System.Collections.ObjectModel;

namespace Oblafen.Platform.Core.Expressions.Engine
{
    /// <summary>
    /// Variable provider backed by named variables registered in code. An id such as "a.b.c" means
    /// the variable "a", then the property b on it, then the property c on that.
    /// </summary>
    public class ExpressionEvaluationContext : IExpressionVariableProvider
    {
        private Dictionary<string, VariableContext> _variables = new Dictionary<string, VariableContext>();

        /// <summary>
        /// Names must be 1 to 255 characters long.
        /// </summary>
        public static StringLengthValidator LengthValidator = new StringLengthValidator(1, 255);
        /// <summary>
        /// One letter followed by letters or digits only, so "x1" passes while "1x", "my_var" and
        /// "a.b" fail. Because dots are excluded, a registered name cannot be mistaken for a
        /// property path.
        /// </summary>
        public static RegexValidator NameValidator = new RegexValidator(@"^[a-zA-Z][a-z0-9A-Z]*$", "The variable name must be a single word, start with a letter, and contain only numbers and letters.");

        /// <summary>
        /// Walks the property chain using declared types only, without any instance. subIds[0] is
        /// the variable name and is skipped. Returns null as soon as a segment is not a public
        /// property. With a single segment it also returns null.
        /// </summary>
        private static PropertyInfo FindPropertyInfo(Type topLevelType, Collection<string> subIds)
        {
            PropertyInfo propInfo = null;

            // Starting at the FIRST object and property, iterate over all remaining properties describing the
            // given type, looking for the property values
            Type idPropertyType = topLevelType;
            for (int j = 1; j < subIds.Count; j++)
            {
                propInfo = idPropertyType.GetProperty(subIds[j]);

                if (propInfo == null)
                {
                    break;
                }

                idPropertyType = propInfo.PropertyType;
            }
            return propInfo;
        }

        /// <summary>
        /// Same walk over a live object. Values are read along the way, but the last property is
        /// not read, so the caller can read it from ownerObject. For "a.b.c", ownerObject ends up
        /// as the value of a.b; the walk stops with ownerObject null when a value on the way is
        /// null.
        /// </summary>
        private static PropertyInfo FindPropertyInfo(Object topLevelVariable, Collection<string> subIds, out Object ownerObject)
        {
            PropertyInfo propInfo = null;
            ownerObject = topLevelVariable;

            // Starting at the FIRST object and property, iterate over all remaining properties describing the
            // given type, looking for the property values
            for (int j = 1; j < subIds.Count && ownerObject != null; j++)
            {
                propInfo = ownerObject.GetType().GetProperty(subIds[j]);
                if (propInfo == null)
                {
                    break;
                }
                // The last segment's value is left unread here; GetVariableValue reads it from
                // ownerObject.
                if (j + 1 < subIds.Count)
                {
                    ownerObject = propInfo.GetValue(ownerObject, null);
                }
            }
            return propInfo;
        }

        protected virtual VariableContext GetVariableContext(string name)
        {
            return _variables[name];
        }

        protected virtual bool VariableExists(string name)
        {
            return _variables.ContainsKey(name);
        }

        protected virtual void SetVariableContext(string name, VariableContext variableContext)
        {
            _variables[name] = variableContext;
        }

        /// <summary>
        /// Returns all variables currently in the context.
        /// </summary>
        /// <returns></returns>
        protected virtual ICollection<VariableContext> GetVariables()
        {
            return _variables.Values;
        }

        public ExpressionVariableIdCollection GetVariableIds(string variableName, ExpressionVariableId parentId)
        {
            ExpressionVariableId variableId;
            if (parentId == null)
            {
                //we only want to check for the root name.
                //the user could not have possibly known how to enter the
                // "id" for a non applicable object like a string
                variableId = new ExpressionVariableId(variableName);
            } 
            else 
            {
                // Nested lookup: with parent "a" and name "b" the id becomes "a.b", which is then
                // checked as a property path.
                variableId = new ExpressionVariableId(parentId.Value + "." + variableName);
            }
            ExpressionVariableIdCollection foundIds = new ExpressionVariableIdCollection();
            if (VariableExists(variableId))
            {
                foundIds.Add(variableId);
            }
            return foundIds;
        }

        public bool VariableExists(ExpressionVariableId id)
        {
            Collection<string> subIds = id.SubIds;

            string variableName = subIds[0];

            bool exists = VariableExists(variableName);

            // For a path, the property chain must also resolve against the variable's declared
            // type.
            if (exists && subIds.Count > 1)
            {
                VariableContext ctx = GetVariableContext(variableName);
                PropertyInfo propInfo = FindPropertyInfo(ctx.Type, subIds);
                exists = propInfo != null;
            }
            return exists;
        }

        /// <summary>
        /// Only the last sub-id is returned as the name, so "a.b" gives "b", the name that
        /// GetVariableIds takes for it.
        /// </summary>
        public string GetVariableName(ExpressionVariableId id)
        {
            // SubId count can't be zero because our constructor won't allow that.
            // Therefore, the first 'SubId' will be the parsed name - which will
            // correspond to the VariableContext name.  The subsequent subIds
            // will be a series of property names of the previous sub-id.
            return id.TopLevelSubId;
        }

        public Type GetVariableType(ExpressionVariableId id)
        {
            // SubId count can't be zero because our constructor won't allow that.
            Collection<string> subIds = id.SubIds;

            // The first 'SubId' will be the parsed name - which will
            // correspond to the VariableContext name.
            string variableName = subIds[0];

            // This throws KeyNotFoundException for an unregistered name, and the same holds in
            // GetVariableValue.
            VariableContext variable = GetVariableContext(variableName);
            Type variableType = variable.Type;

            if (subIds.Count > 1)
            {
                // The subsequent subIds will be a series of property names of
                // the previous sub-id.  Therefore, to determine the type,
                // we must search all of the subIds

                PropertyInfo propInfo = FindPropertyInfo(variable.Type, subIds);
                // This assumes the path was already confirmed by VariableExists. An unresolved
                // path leaves propInfo null here.
                variableType = propInfo.PropertyType;
            }
            return variableType;
        }

        public object GetVariableValue(ExpressionVariableId id)
        {
            // SubId count can't be zero because our constructor won't allow that.
            Collection<string> subIds = id.SubIds;

            // The first 'SubId' will be the parsed name - which will
            // correspond to the VariableContext name.
            string variableName = subIds[0];

            VariableContext variable = GetVariableContext(variableName);
            object returnValue = variable.Value;

            // When the top-level value, or a value on the path, is null, the whole path evaluates
            // to null.
            if ((null != returnValue) && (subIds.Count > 1))
            {

                // The subsequent subIds will be a series of property names of
                // the previous sub-id.  Thus, to determine the property value,
                // we iterate these sub-id and retrieve the property values 
                // until we reach the end.
                object ownerObject;
                // The walk uses the runtime type of the value, while VariableExists and
                // GetVariableType use the declared type.
                PropertyInfo propInfo = FindPropertyInfo(variable.Value, subIds, out ownerObject);
                returnValue = (ownerObject == null) ? null : propInfo.GetValue(ownerObject, null);
            }
            return returnValue;
        }

        /// <summary>
        /// Checks run in order: duplicate name, reserved constant name (ignoring case), length,
        /// then pattern. Each failure throws before anything is stored.
        /// </summary>
        public void AddVariableContext(string name, Type type, object value)
        {
            if (VariableExists(name))
            {
                throw new ExpressionDuplicateVariableExpression(
                        "The expression context already contains a variable named '" + name + "'.");
            }

            if (ExpressionConstants.IsNameOfConstant(name))
            {
                throw new ExpressionVariableNameInvalidException("The name '" + name + "' is reserved and cannot be used as a variable name.");
            }

            // Validate for a valid string.  
            var result = LengthValidator.Validate(name);

            if (!(result.IsValid))
            {
                throw new ExpressionVariableNameInvalidException("The variable name '" + name +
                       "' is invalid.  It must not be empty, and must be less than 255 characters long.");
            }

            result = NameValidator.Validate(name);

            if (!(result.IsValid))
            {
                throw new ExpressionVariableNameInvalidException("The variable name '" + name + "' is invalid. " + NameValidator.MessageTemplate);
            }


            VariableContext variableContext = new VariableContext();
            variableContext.Name = name;
            variableContext.Type = type;
            variableContext.Value = value;
            SetVariableContext(name, variableContext);
        }

        /// <summary>
        /// Returns a fresh snapshot list, so changing it does not change the context.
        /// </summary>
        public List<VariableContext> VariableList
        {
            get
            {
                List<VariableContext> varList = new List<VariableContext>();
                ICollection<VariableContext> variables = GetVariables();
                foreach (VariableContext context in variables)
                {
                    varList.Add(context);
                }
                return varList;
            }
        }

    }
}
