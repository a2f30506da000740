/*
 * A dotted variable id such as "a.bc.d", stored as one string and split on '.' when needed. The
 * sub-id helpers find a segment by index and return either the prefix up to it or the segment
 * alone; ExpressionDefinition uses them to swap segments for display names. Equality and hashing
 * use the string, so instances with the same text act as the same key.
 */
using System;
using System.Collections.ObjectModel;
using System.Text;
using System.Xml.Serialization;


namespace Oblafen.Platform.Core.Expressions.Engine
{
	[Serializable]
	public class ExpressionVariableId
	{
		#region Private Variables

		private string _value;

		#endregion Private Variables

		#region Constructors

		/// <summary>
		/// Leaves the value null; XmlSerializer needs a public parameterless constructor and sets
		/// Value afterwards.
		/// </summary>
		public ExpressionVariableId()
		{
		}

		public ExpressionVariableId(string value)
		{
			_value = value;
		}

		public ExpressionVariableId(string[] subIds)
		{
			_value = BuildCompositeIdString(subIds);
		}

		#endregion Constructors

		#region Properties

		public string Value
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

		/// <summary>
		/// Left out of XML, so only Value is written.
		/// </summary>
		[XmlIgnore]
		public Collection<string> SubIds
		{
			get
			{
				// Split always returns at least one element, so "a" gives one sub-id and "" gives
				// one empty sub-id.
				return new Collection<string>(_value.Split(SubIdDelimiter));
			}
		}

		public string TopLevelSubId
		{
			get
			{
				// Returns the last segment, so "a.bc.d" gives "d".
				string topLevelSubId = null;

				Collection<string> subIds = this.SubIds;
				if (subIds.Count > 0)
				{
					topLevelSubId = subIds[subIds.Count - 1];
				}

				return topLevelSubId;
			}
		}

		#endregion Properties

		#region Methods

		public ExpressionVariableId GetQualifiedSubId(int subIdIndex)
		{
			// For "a.bc.d" and index 1, the segment starts at 2 with length 2, giving "a.bc"; an
			// index past the last segment gives null.
			ExpressionVariableId qualifiedSubId = null;

			int length;
			int position = GetSubIdPosition(subIdIndex, out length);
			if (position >= 0)
			{
				qualifiedSubId = new ExpressionVariableId(_value.Substring(0, position + length));
			}

			return qualifiedSubId;
		}

		internal ExpressionVariableId GetNonqualifiedSubId(int subIdIndex, out int position)
		{
			// Same lookup, but returns only the segment ("bc" in that example) with its start 2 in
			// position. When the index is too large, position is -1 and the result is null.
			ExpressionVariableId nonqualifiedSubId = null;

			int length;
			position = GetSubIdPosition(subIdIndex, out length);
			if (position >= 0)
			{
				nonqualifiedSubId = new ExpressionVariableId(_value.Substring(position, length));
			}

			return nonqualifiedSubId;
		}

		private int GetSubIdPosition(int index, out int length)
		{
			// Skips index delimiters from the start, then measures to the next delimiter or the
			// end. For index 2 on "a.bc.d", the delimiters at 1 and 4 move position to 5; there is
			// no later delimiter, so length is 6 - 5 = 1.
			int position = 0;
			length = 0;

			for (int i = 0; i < index; i++)
			{
				position = _value.IndexOf(SubIdDelimiter, position);
				if (position == -1)
				{
					return -1;
				}
				else
				{
					position++;
				}
			}

			int nextDelimiter = _value.IndexOf(SubIdDelimiter, position + 1);
			if (nextDelimiter > 0)
			{
				length = nextDelimiter - position;
			}
			else
			{
				length = _value.Length - position;
			}

			return position;
		}

		internal int GetSubIdIndex(int position)
		{
			// Counts delimiters at or before position, which gives the index of the segment
			// holding it: position 3 in "a.bc.d" sees the delimiter at 1 and gives 1.
			int index = 0;

			for (int i = position; i >= 0; i--)
			{
				if (_value[i] == SubIdDelimiter)
				{
					index++;
				}
			}

			return index;
		}

		internal static string BuildCompositeIdString(string[] subIds)
		{
			// Joins the parts with '.', so ["a", "bc"] gives "a.bc" and an empty array gives an
			// empty string.
			StringBuilder compositeId = new StringBuilder();

			for (int i = 0; i < subIds.Length; i++)
			{
				if (i > 0)
				{
					compositeId.Append(SubIdDelimiter);
				}
				compositeId.Append(subIds[i]);
			}
			return compositeId.ToString();
		}

		public override string ToString()
		{
			return _value.ToString();
		}

		public override bool Equals(object obj)
		{
			ExpressionVariableId other = obj as ExpressionVariableId;
			return (other != null && _value.Equals(other.Value));
		}

		public override int GetHashCode()
		{
			return _value.GetHashCode();
		}

		#endregion Methods

		internal const char SubIdDelimiter = '.';
	}
}
