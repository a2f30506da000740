/*
 * Carries the id of a variable that could not be found. ExpressionDefinition.GetExpressionString
 * catches it around name lookup and leaves that sub-id as normalized text, so rebuilding display
 * text does not stop on an unknown variable.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;
using Oblafen.Platform.Core.Expressions.Engine.Properties;


namespace Oblafen.Platform.Core.Expressions.Engine
{
	[Serializable]
	public class ExpressionVariableNotFoundException : Exception
	{
		#region Constructors

		public ExpressionVariableNotFoundException()
			: base(Resources.VariableNotFound)
		{
		}

		public ExpressionVariableNotFoundException(string message)
			: base(message)
		{
		}

		public ExpressionVariableNotFoundException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Restores the base exception state from serialized data.
		/// </summary>
		protected ExpressionVariableNotFoundException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		/// <summary>
		/// Gets the resource message through the parameterless constructor.
		/// </summary>
		internal ExpressionVariableNotFoundException(ExpressionVariableId expressionVariableId)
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
