/*
 * Expression.Evaluate wraps evaluation, cast and format failures in this type and keeps the
 * original as the inner exception. ExpressionVariableEvaluationException derives from it, so
 * catching this type catches both.
 */
using System;
using System.Runtime.Serialization;


namespace Oblafen.Platform.Core.Expressions.Engine
{
	[Serializable]
	public class ExpressionEvaluationException : Exception
	{
		#region Constructors

		public ExpressionEvaluationException()
		{
		}

		public ExpressionEvaluationException(string message)
			: base(message)
		{
		}

		public ExpressionEvaluationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected ExpressionEvaluationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		#endregion Constructors
	}
}
