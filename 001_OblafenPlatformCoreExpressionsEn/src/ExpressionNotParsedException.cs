/*
 * Thrown by Expression and ExpressionEngine members that need a parsed tree when the expression
 * has none, such as one from a failed parse. The parameterless constructor takes its message from
 * the resources.
 */
using System;
using System.Runtime.Serialization;
using Oblafen.Platform.Core.Expressions.Engine.Properties;


namespace Oblafen.Platform.Core.Expressions.Engine
{
	[Serializable]
	public class ExpressionNotParsedException : Exception
	{
		#region Constructors

		public ExpressionNotParsedException()
			: base(Resources.ExpressionNotParsed)
		{
		}

		public ExpressionNotParsedException(string message)
			: base(message)
		{
		}

		public ExpressionNotParsedException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected ExpressionNotParsedException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		#endregion Constructors
	}
}
