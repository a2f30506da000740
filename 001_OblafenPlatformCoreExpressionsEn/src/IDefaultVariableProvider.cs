/*
 * Adds to the variable provider contract a list of DefaultVariable entries exposed as a property.
 */
using System.Collections.Generic;

namespace Oblafen.Platform.Core.Expressions.Engine
{
    public interface IDefaultVariableProvider : IExpressionVariableProvider
    {
        List<DefaultVariable> VariableList { get; }
    }
}
