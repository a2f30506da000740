/*
 * Carries the id of a variable whose name is invalid. ExpressionDefinition.GetExpressionString
 * catches it around name lookup and keeps the normalized sub-id text instead of failing.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Oblafen.Platform.Core.Expressions.Engine.Properties;


namespace Oblafen.Platform.Core.Expressions.Engine
{
	[Serializable]
	public class ExpressionVariableNameInvalidException : Exception
	{
		#region Constructors

		public ExpressionVariableNameInvalidException()
			: base(Resources.VariableNameInvalid)
		{
		}

		public ExpressionVariableNameInvalidException(string message)
			: base(message)
		{
		}

		public ExpressionVariableNameInvalidException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Restores the base exception state from serialized data.
		/// </summary>
		protected ExpressionVariableNameInvalidException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Gets the resource message through the parameterless constructor.
		/// </summary>
		internal ExpressionVariableNameInvalidException(ExpressionVariableId expressionVariableId)
			: this()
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

		[SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Stores the id under the key "ExpressionVariableId" before the base data; with null
			// info only the base call runs, and it throws ArgumentNullException.
			if (info != null)
			{
				info.AddValue("ExpressionVariableId", _expressionVariableId);
			}
			base.GetObjectData(info, context);
		}

		private ExpressionVariableId _expressionVariableId;

		#endregion Others
	}
}
