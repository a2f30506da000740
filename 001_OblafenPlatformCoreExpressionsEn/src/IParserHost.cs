/*
 * Internal lookup that resolves a variable id string to a USP.Express.Pro.Variable.
 */
namespace Oblafen.Platform.Core.Expressions.Engine
{
    interface IParserHost
    {
        USP.Express.Pro.Variable GetVariable(string variableIdString);
    }
}
