/*
 * Thrown by ExpressionEvaluationContext.AddVariableContext when the name is already in the
 * context; it carries only the message.
 */
using System;

namespace Oblafen.Platform.Core.Expressions.Engine
{
    [Serializable()]
    public class ExpressionDuplicateVariableExpression : Exception
    {
        private ExpressionVariableId _expressionVariableId;

        public ExpressionDuplicateVariableExpression(string message)
            : base(message)
        {
        }

    }
}
