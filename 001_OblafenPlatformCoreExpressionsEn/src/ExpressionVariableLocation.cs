/*
 * Records where one variable reference sits in a normalized expression string: its id, start,
 * length and which sub-id indexes are shown by display name. ExpressionDefinition shifts these
 * positions while it rewrites the text, so they must match the string they came from.
 */
using System;
using Oblafen.Platform.Core.Expressions.Engine.Properties;


namespace Oblafen.Platform.Core.Expressions.Engine
{
	[Serializable]
	public class ExpressionVariableLocation
	{
		#region Private Variables

		private ExpressionVariableId _id;
		private int _position;
		private int _length;
		private SubIdIndexCollection _subIdIndexesWhereNameUsed;

		#endregion Private Variables

		#region Constructors

		/// <summary>
		/// Leaves the id and the index collection null for XmlSerializer.
		/// </summary>
		public ExpressionVariableLocation()
		{
		}

		public ExpressionVariableLocation(ExpressionVariableId id, int position, int length, SubIdIndexCollection subIdIndexesWhereNameUsed)
		{
			// Rejects a null id or index collection and a negative position or length; the
			// property setters make none of these checks.
			if (id == null)
			{
				throw new ArgumentNullException("id");
			}
			if (position < 0)
			{
				throw new ArgumentOutOfRangeException("position");
			}
			if (length < 0)
			{
				throw new ArgumentOutOfRangeException("length");
			}
			if (subIdIndexesWhereNameUsed == null)
			{
				throw new ArgumentNullException("subIdIndexesWhereNameUsed");
			}

			_id = id;
			_position = position;
			_length = length;
			_subIdIndexesWhereNameUsed = subIdIndexesWhereNameUsed;
		}

		/// <summary>
		/// With an empty index collection, GetExpressionString leaves every sub-id of this
		/// reference as stored.
		/// </summary>
		public ExpressionVariableLocation(ExpressionVariableId id, int position, int length)
			: this(id, position, length, new SubIdIndexCollection())
		{
		}

		#endregion Constructors

		#region Properties

		public ExpressionVariableId Id
		{
			get
			{
				return _id;
			}
			set
			{
				_id = value;
			}
		}

		public int Position
		{
			get
			{
				return _position;
			}
			set
			{
				_position = value;
			}
		}

		public int Length
		{
			get
			{
				return _length;
			}
			set
			{
				_length = value;
			}
		}

		public SubIdIndexCollection SubIdIndexesWhereNameUsed
		{
			get
			{
				return _subIdIndexesWhereNameUsed;
			}
			set
			{
				_subIdIndexesWhereNameUsed = value;
			}
		}

		#endregion Properties
	}
}
