/*
 * The ordered location list an ExpressionDefinition keeps; entries must be in position order,
 * because offsets carry from one entry to the next.
 */
using System;
using System.Collections.ObjectModel;


namespace Oblafen.Platform.Core.Expressions.Engine
{
	[Serializable]
	public class ExpressionVariableLocationCollection : Collection<ExpressionVariableLocation>
	{
		#region Constructors

		public ExpressionVariableLocationCollection() : base()
		{
		}

		internal ExpressionVariableLocationCollection(ExpressionVariableLocationCollection copy)
			: base(new System.Collections.Generic.List<ExpressionVariableLocation>(copy))
		{
		}

		#endregion Constructors
	}
}
