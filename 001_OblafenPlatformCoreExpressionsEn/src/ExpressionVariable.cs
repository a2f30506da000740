/*
 * A library variable that also carries the platform's dotted id, a display name and the value the
 * engine assigns before each evaluation.
 */
using System;

using USP.Express.Pro;
using Oblafen.Platform.Core.OblafenSystem.Types;

namespace Oblafen.Platform.Core.Expressions.Engine
{
	public class ExpressionVariable : Variable
	{
		#region Private Variables

		private ExpressionVariableId _id;
		private string _displayName;
		private object _value;

		#endregion

		#region Constructors

		internal ExpressionVariable(ExpressionVariableId id, string displayName, Type type)
			: base(id.ToString(), type)
		{
			_id = id;
			_displayName = displayName;
			// Holds the platform default for its type until the engine assigns a provider value.
			_value = SystemDataTypes.GetDefaultValue(type);
		}

		#endregion

		#region Properties

		public string DisplayName
		{
			get
			{
				return _displayName;
			}
			set
			{
				_displayName = value;
			}
		}

		public ExpressionVariableId Id
		{
			get
			{
				return _id;
			}
		}

		public object Value
		{
			get
			{
				return _value;
			}
			set
			{
				_value = value;
			}
		}

		#endregion

	}
}
