/*
 * Holds an expression in serializable form: the normalized text plus the position of each variable
 * reference inside it. GetExpressionString turns that text back into display form by asking
 * variable providers for names. ReplaceVariableId rewrites one leading sub-id in both the text and
 * the location list. Both walk the locations in list order and carry a running offset, so the
 * locations must be sorted by ascending position and must match the current text. Only the
 * constructors check MaxExpressionStringLength; the property setters and XML deserialization do
 * not.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using Oblafen.Platform.Core.Expressions.Engine.Properties;

namespace Oblafen.Platform.Core.Expressions.Engine
{
	[Serializable()]
	public class ExpressionDefinition : ICloneable
	{
		/// <summary>
		/// Upper bound in characters, enforced here and by ExpressionEngine.Parse before
		/// pre-parsing.
		/// </summary>
		public const int MaxExpressionStringLength = 4096;
		private string _normalizedExpressionString;
		private ExpressionVariableLocationCollection _variableLocations;

		#region Constructors

		public ExpressionDefinition()
		{
			_normalizedExpressionString = string.Empty;
			_variableLocations = new ExpressionVariableLocationCollection();
		}

		public ExpressionDefinition(string expressionString)
		{
			if (expressionString.Length > MaxExpressionStringLength)
			{
				throw new ExpressionStringTooLongException(expressionString.Length);
			}

			_normalizedExpressionString = expressionString;
			_variableLocations = new ExpressionVariableLocationCollection();
		}

		internal ExpressionDefinition(string normalizedExpressionString, ExpressionVariableLocationCollection variableLocations)
		{
			if (normalizedExpressionString.Length > MaxExpressionStringLength)
			{
				throw new ExpressionStringTooLongException(normalizedExpressionString.Length);
			}

			_normalizedExpressionString = normalizedExpressionString;
			_variableLocations = variableLocations;
		}

		#endregion Constructors

		#region Properties

		public string NormalizedExpressionString
		{
			get
			{
				return _normalizedExpressionString;
			}
			set
			{
				_normalizedExpressionString = value;
			}
		}

		public ExpressionVariableLocationCollection VariableLocations
		{
			get
			{
				return _variableLocations;
			}
			set
			{
				_variableLocations = value;
			}
		}

		internal static XmlSerializer XmlSerializer
		{
			get
			{
				return _xmlSerializer;
			}
		}

		#endregion Properties

		#region Methods

		public string GetExpressionString(IExpressionVariableProvider variableProvider)
		{
			// Wraps the single provider in a manager so both overloads share one path.
			return GetExpressionString(new ExpressionVariableProviderManager(new IExpressionVariableProvider[] { variableProvider }));
		}
		public string GetExpressionString(ExpressionVariableProviderManager variableProviderManager)
		{
			// Only the sub-ids listed in each location's SubIdIndexesWhereNameUsed are replaced,
			// and offset is the total length change so far. Example: a location at 0 holds "x.y"
			// with index 1 listed, and the name comes back as "Total". The one-character "y" at
			// 0+2 becomes five characters, so every later position moves by 4.
			string unparsedExpressionString = _normalizedExpressionString;
			Hashtable parseReadyNames = new Hashtable();
			int offset = 0;
			for (int i = 0; i < _variableLocations.Count; i++)
			{
				ExpressionVariableLocation location = _variableLocations[i];

				for (int j = 0; j < location.SubIdIndexesWhereNameUsed.Count; j++)
				{
					ExpressionVariableId qualifiedSubId = location.Id.GetQualifiedSubId(location.SubIdIndexesWhereNameUsed[j]);
					int nonqualifiedPosition;
					ExpressionVariableId nonqualifiedSubId = location.Id.GetNonqualifiedSubId(location.SubIdIndexesWhereNameUsed[j], out nonqualifiedPosition);
					if (qualifiedSubId != null)
					{
						string variableName;

						// Names are cached by qualified prefix, which compares by value, so a
						// prefix used several times is looked up once.
						if (parseReadyNames.ContainsKey(qualifiedSubId))
						{
							variableName = (string)parseReadyNames[qualifiedSubId];
						}
						else
						{
							try
							{
								variableName = variableProviderManager.GetVariableName(qualifiedSubId);
							}
							catch (ExpressionVariableNotFoundException)
							{
								// A missing or invalid name leaves that sub-id's normalized text
								// in place and adds nothing to offset.
								continue;
							}
							catch (ExpressionVariableNameInvalidException)
							{
								continue;
							}

							variableName = ExpressionEngine.CreateParseReadyVariableName(variableName);
						}

						unparsedExpressionString = unparsedExpressionString.Remove(location.Position + nonqualifiedPosition + offset, nonqualifiedSubId.Value.Length);
						unparsedExpressionString = unparsedExpressionString.Insert(location.Position + nonqualifiedPosition + offset, variableName);
						offset += variableName.Length - nonqualifiedSubId.Value.Length;

						parseReadyNames[qualifiedSubId] = variableName;
					}
				}
			}
			return unparsedExpressionString;
		}

		/// <summary>
		/// Only locations whose first sub-id equals oldId change; the others are copied with
		/// shifted positions. For "old.x + old" with newId "n", the first location becomes "n.x" at
		/// 0 and offset becomes -2. The second moves from 8 to 6, giving "n.x + n".
		/// </summary>
		public void ReplaceVariableId(string oldId, string newId)
		{
			ExpressionVariableLocationCollection newLoc = new ExpressionVariableLocationCollection();
			int offset = 0;
			foreach (ExpressionVariableLocation loc in VariableLocations)
			{
				if (loc.Id.SubIds[0] == oldId)
				{
					System.Collections.Generic.List<string> SubIdsArray = new System.Collections.Generic.List<string>(loc.Id.SubIds);
					SubIdsArray.RemoveAt(0);
					SubIdsArray.Insert(0, newId);
					ExpressionVariableId newSubId = new ExpressionVariableId(SubIdsArray.ToArray());
					ExpressionVariableLocation newEvLocation = new ExpressionVariableLocation(newSubId, loc.Position + offset, newSubId.ToString().Length);
					// The same index collection object is shared with the old location, not
					// copied.
					newEvLocation.SubIdIndexesWhereNameUsed = loc.SubIdIndexesWhereNameUsed;
					newLoc.Add(newEvLocation);

					// The old length is removed at the shifted position, and the new id text is
					// inserted at the same spot.
					this.NormalizedExpressionString = this.NormalizedExpressionString.Remove(loc.Position + offset, loc.Length);
					this.NormalizedExpressionString = this.NormalizedExpressionString.Insert(newEvLocation.Position, newEvLocation.Id.ToString());

					offset += newEvLocation.Length - loc.Length;
				}
				else
				{
					newLoc.Add(new ExpressionVariableLocation(loc.Id, loc.Position + offset, loc.Length, loc.SubIdIndexesWhereNameUsed));
				}
			}
			this.VariableLocations = newLoc;
		}

		#endregion Methods

		#region ICloneable Members

		public object Clone()
		{
			// Copies the location list into a new collection but shares the location objects;
			// going through the internal constructor checks the length limit again.
			return new ExpressionDefinition(this.NormalizedExpressionString, new ExpressionVariableLocationCollection(this.VariableLocations));
		}

		#endregion

		/// <summary>
		/// Built once and reused through the XmlSerializer property by ExpressionEngine's save and
		/// load.
		/// </summary>
		private static XmlSerializer _xmlSerializer = new XmlSerializer(typeof(ExpressionDefinition));
	}
}
