using System;

namespace Oblafen.Platform.Core.Expressions.Engine
{
    /// <summary>
    /// Implementation Constraints:
    /// GetVariableIds, Make sure the returned Id in the ExpressionVariableIdCollection match Keys in name, the name is
    /// the result of the method GetVariableName(id).
    /// VariableExists, If the Id is registered has been registered for GetVariableIds, return true.
    /// GetVariableName, the name should be the same as what is used in GetVariableIds.
    /// GetVariableType, the type should be same as expected type.
    /// GetVariableValue, the type should be same as expected type.
    /// </summary>
    public interface IExpressionVariableProvider
    {
        /// <summary>
        /// Each returned id must map back to its key through GetVariableName.
        /// </summary>
        ExpressionVariableIdCollection GetVariableIds(string variableName, ExpressionVariableId parentId);
        /// <summary>
        /// Returns true exactly for ids that GetVariableIds can return.
        /// </summary>
        bool VariableExists(ExpressionVariableId id);
        string GetVariableName(ExpressionVariableId id);
        Type GetVariableType(ExpressionVariableId id);
        /// <summary>
        /// The value's type must match GetVariableType for the same id.
        /// </summary>
        object GetVariableValue(ExpressionVariableId id);
    }
}
