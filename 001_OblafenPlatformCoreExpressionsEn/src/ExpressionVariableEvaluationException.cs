/*
 * An evaluation failure tied to one variable; it keeps that variable's id and carries it through
 * serialization. Because it derives from ExpressionEvaluationException, handlers for the general
 * evaluation exception also catch it.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Oblafen.Platform.Core.Expressions.Engine.Properties;


namespace Oblafen.Platform.Core.Expressions.Engine
{
	[Serializable]
	public class ExpressionVariableEvaluationException : ExpressionEvaluationException
	{
		#region Constructors

		public ExpressionVariableEvaluationException()
			: base(Resources.CannotEvaluateVariable)
		{
		}

		public ExpressionVariableEvaluationException(string message)
			: base(message)
		{
		}

		public ExpressionVariableEvaluationException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected ExpressionVariableEvaluationException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Reads back the id under the key that GetObjectData writes; the two key strings must
			// stay the same, or GetValue throws when the key is missing.
			_expressionVariableId = (ExpressionVariableId)info.GetValue("ExpressionVariableId", typeof(ExpressionVariableId));
		}

		/// <summary>
		/// Chains to the parameterless constructor so the resource message is used.
		/// </summary>
		internal ExpressionVariableEvaluationException(ExpressionVariableId expressionVariableId)
			: this()
		{
			this._expressionVariableId = expressionVariableId;
		}

		internal ExpressionVariableEvaluationException(string message, ExpressionVariableId expressionVariableId)
			: base(message)
		{
			this._expressionVariableId = expressionVariableId;
		}

		#endregion Constructors

		#region Properties

		public ExpressionVariableId ExpressionVariableId
		{
			get { return _expressionVariableId; }
		}

		#endregion Properties

		#region Others

		/// <summary>
		/// Adds the id to the serialized data before calling the base. The protected
		/// deserialization constructor reads it back.
		/// </summary>
		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// With null info nothing is added, and the base call then throws
			// ArgumentNullException.
			if (info != null)
			{
				info.AddValue("ExpressionVariableId", _expressionVariableId);
			}
			base.GetObjectData(info, context);
		}

		/// <summary>
		/// Set only by the internal constructors and by deserialization; the public constructors
		/// leave it null.
		/// </summary>
		private ExpressionVariableId _expressionVariableId;

		#endregion Others
	}
}
