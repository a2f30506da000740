/*
 * A named collection of variable ids; the list constructor wraps the given list, so a change made
 * through either one is visible in both.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;


namespace Oblafen.Platform.Core.Expressions.Engine
{
	public class ExpressionVariableIdCollection : Collection<ExpressionVariableId>
	{
		#region Constructors

		public ExpressionVariableIdCollection() : base()
		{
		}

		public ExpressionVariableIdCollection(IList<ExpressionVariableId> list) : base(list)
		{
		}

		#endregion Constructors
	}
}
