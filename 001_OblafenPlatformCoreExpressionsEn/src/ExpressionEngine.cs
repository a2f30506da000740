/*
 * Parses, evaluates, unparses and stores expressions against a set of variable providers. Parsing
 * a string pre-parses it to a normalized form and hands that form to one reused library parser. It
 * then records where each variable landed so the display text can be rebuilt later; parsing a
 * stored definition skips the pre-parse. Evaluation first copies each variable's value from the
 * provider manager into the expression. Saving and loading use XML of the definition, and loading
 * re-parses so the returned Expression can be evaluated.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Text;

using System.Xml.Serialization;

using USP.Express.Pro;
using USP.Express.Pro.Exceptions;
using Oblafen.Platform.Core.Expressions.Engine.Properties;
using Oblafen.Platform.Core.OblafenSystem.Types;

namespace Oblafen.Platform.Core.Expressions.Engine
{
	public class ExpressionEngine : IParserHost
	{
		#region Private Variables

		private ExpressionParser _parser;
		private ExpressionVariableProviderManager _expressionVariableProviderManager;

		#endregion Private Variables

		#region Constructors

		static ExpressionEngine()
		{
			// Sets a static flag on the library's tree type once, before any engine exists, so it
			// applies to every tree in the process.
			USP.Express.Pro.ExpressionTree.ANSI_Nulls = false;
		}

		public ExpressionEngine()
		{
			_parser = new ExpressionParser(this);
			// With an empty provider list, no variable name or value can be resolved.
			_expressionVariableProviderManager = new ExpressionVariableProviderManager(new IExpressionVariableProvider[0]);
		}

		public ExpressionEngine(ExpressionVariableProviderManager expressionVariableProviderManager)
		{
			_parser = new ExpressionParser(this);
			_expressionVariableProviderManager = expressionVariableProviderManager;
		}

		public ExpressionEngine(IExpressionVariableProvider expressionVariableProvider)
		{
			_parser = new ExpressionParser(this);
			_expressionVariableProviderManager = new ExpressionVariableProviderManager(new IExpressionVariableProvider[] { expressionVariableProvider });
		}

		#endregion Constructors

		#region Properties

		public ExpressionVariableProviderManager ExpressionVariableProviderManager
		{
			get
			{
				return _expressionVariableProviderManager;
			}
		}

		public FunctionsCollection Functions
		{
			get
			{
				return _parser.Functions;
			}
		}

		public OperatorsCollection Operators
		{
			get
			{
				return _parser.Operators;
			}
		}

		#endregion Properties

		#region Methods

		public ParseResult Parse(string expressionString)
		{
			if (expressionString == null)
			{
				throw new ArgumentNullException("expressionString");
			}
			// Checked before pre-parsing, so oversized input fails with
			// ExpressionStringTooLongException instead of a parse error.
			if (expressionString.Length > ExpressionDefinition.MaxExpressionStringLength)
			{
				throw new ExpressionStringTooLongException(expressionString.Length);
			}

			ParseResult parseResult;
			ExpressionPreParser preParser = new ExpressionPreParser(_expressionVariableProviderManager);
			PreParseResult preParseResult = preParser.PreParse(expressionString);

			if (preParseResult.Successful)
			{
				try
				{
					// The one parser instance is reused by every call on this engine, so its state
					// is cleared before each parse.
					_parser.Clear();
					ExpressionTree expressionTree = _parser.Parse(preParseResult.NormalizedExpressionString);

					ExpressionDefinition expressionDefinition = CreateExpressionDefinition(preParseResult, expressionTree);
					parseResult = new ParseResult(new Expression(expressionDefinition, expressionTree));
				}
				catch (ParseException exception)
				{
					// The parser reports a position in the normalized text; it is mapped back so
					// the error points into the caller's original string.
					int originalCharacterPosition = preParseResult.GetOriginalCharacterPosition(exception.InvalidCharacterPosition);
					// A failed result still carries an Expression, built from the raw string with
					// no tree, so IsParsed is false.
					parseResult = new ParseResult(new Expression(expressionString), new ParseError(exception, originalCharacterPosition));
				}
			}
			else
			{
				// Pre-parse errors are copied into a new collection, and the library parser never
				// runs in this branch.
				ParseErrorCollection errors = new ParseErrorCollection();
				foreach (ParseError error in preParseResult.Errors)
				{
					errors.Add(error);
				}
				parseResult = new ParseResult(new Expression(expressionString), errors);
			}

			return parseResult;
		}

		/// <summary>
		/// Parses the stored normalized text as it is, so error positions refer to the normalized
		/// text. A failed result's Expression keeps only that text, without the variable locations.
		/// </summary>
		public ParseResult Parse(ExpressionDefinition expressionDefinition)
		{
			if (expressionDefinition == null)
			{
				throw new ArgumentNullException("expressionDefinition");
			}

			ParseResult parseResult;

			try
			{
				_parser.Clear();
				ExpressionTree expressionTree = _parser.Parse(expressionDefinition.NormalizedExpressionString);

				parseResult = new ParseResult(new Expression(expressionDefinition, expressionTree));
			}
			catch (ParseException exception)
			{
				parseResult = new ParseResult(new Expression(expressionDefinition.NormalizedExpressionString), new ParseError(exception, exception.InvalidCharacterPosition));
			}

			return parseResult;
		}

		private static ExpressionDefinition CreateExpressionDefinition(PreParseResult preParseResult, ExpressionTree expressionTree)
		{
			// Each location's length is that of the full dotted id. Its name-used indexes come
			// from the pre-parse result at that position, and GetExpressionString needs them later
			// to restore display names.
			ExpressionVariableLocationCollection locations = new ExpressionVariableLocationCollection();

			foreach (VariableLocation location in expressionTree.VariableLocations)
			{
				ExpressionVariableId id = ((ExpressionVariable)location.Variable).Id;
				int position = location.Position;
				int length = id.ToString().Length;
				SubIdIndexCollection subIdIndexesWhereNameUsed = preParseResult.GetReplacedSubIdIndexes(id, position);
				locations.Add(new ExpressionVariableLocation(id, position, length, subIdIndexesWhereNameUsed));
			}

			return new ExpressionDefinition(preParseResult.NormalizedExpressionString, locations);
		}

		public string Unparse(Expression expression)
		{
			if (expression == null)
			{
				throw new ArgumentNullException("expression");
			}

			// Works from the definition, not the tree, so an unparsed Expression can also be
			// turned back into text.
			return expression.ExpressionDefinition.GetExpressionString(_expressionVariableProviderManager);
		}

		public static string CreateParseReadyVariableName(string variableName)
		{
			return ExpressionPreParser.CreatePreParseReadyVariableName(variableName);
		}

		/// <summary>
		/// Builds a dotted name one sub-id at a time, asking the provider for the name of each
		/// qualified prefix. For "a.b" it asks for "a" and then "a.b", using the raw sub-id when
		/// the name is null or empty. Provider exceptions are not caught here.
		/// </summary>
		public static string CreateParseReadyVariableName(ExpressionVariableId id, IExpressionVariableProvider provider)
		{
			if (id == null)
			{
				throw new ArgumentNullException("id");
			}

			StringBuilder parseReadyName = new StringBuilder();
			Collection<string> subIds = id.SubIds;
			for (int i = 0; i < subIds.Count; i++)
			{
				if (i > 0)
				{
					parseReadyName.Append(ExpressionVariableId.SubIdDelimiter);
				}

				ExpressionVariableId qualifiedSubId = id.GetQualifiedSubId(i);
				string displayName = provider.GetVariableName(qualifiedSubId);
				if (string.IsNullOrEmpty(displayName))
				{
					parseReadyName.Append(subIds[i]);
				}
				else
				{
					parseReadyName.Append(CreateParseReadyVariableName(displayName));
				}
			}

			return parseReadyName.ToString();
		}

		public object Evaluate(Expression expression)
		{
			// typeof(object) is a non-null target, so the conversion step in Expression.Evaluate
			// still runs, unlike Expression.Evaluate() with no type.
			return Evaluate(expression, typeof(object));
		}
		public object Evaluate(Expression expression, Type targetType)
		{
			if (!expression.IsParsed)
			{
				throw new ExpressionNotParsedException();
			}

			// Values are fetched from the providers on every call, so each evaluation sees the
			// providers' current values.
			ExpressionVariableCollection variables = expression.Variables;
			foreach (ExpressionVariable variable in variables)
			{
				variable.Value = _expressionVariableProviderManager.GetVariableValue(variable.Id);
			}

			return expression.Evaluate(targetType);
		}

		public string SaveToXml(Expression expression)
		{
			if (expression == null)
			{
				throw new ArgumentNullException("expression");
			}

			StringBuilder xmlText = new StringBuilder();
			// The definition is written with the invariant culture into an in-memory string.
			using (TextWriter stream = new StringWriter(xmlText, CultureInfo.InvariantCulture))
			{
				ExpressionDefinition.XmlSerializer.Serialize(stream, expression.ExpressionDefinition);
			}

			return xmlText.ToString();
		}

		public Expression LoadFromXml(string xml)
		{
			ExpressionDefinition expressionDefinition = LoadExpressionDefinitionFromXml(xml);
			try
			{
				// Re-parsing rebuilds the tree and the variable list, which the XML does not
				// contain.
				ParseResult parseResult = Parse(expressionDefinition);

				if (!parseResult.IsValid)
				{
					// Only the first parse error's exception becomes the inner exception.
					throw new ExpressionDeserializationException(parseResult.ErrorContent[0].Exception);
				}

				return parseResult.Expression;
			}
			catch (ExpressionStringTooLongException ex)
			{
				throw new ExpressionDeserializationException(ex);
			}
		}

		private static ExpressionDefinition LoadExpressionDefinitionFromXml(string xml)
		{
			ExpressionDefinition expressionDefinition;
			using (TextReader stream = new StringReader(xml))
			{
				try
				{
					expressionDefinition = ExpressionDefinition.XmlSerializer.Deserialize(stream) as ExpressionDefinition;
				}
				catch (InvalidOperationException ex)
				{
					throw new ExpressionDeserializationException(ex);
				}
			}

			return expressionDefinition;
		}

		public Variable GetVariable(string variableIdString)
		{
			return _expressionVariableProviderManager.GetVariable(new ExpressionVariableId(variableIdString));
		}

		public static bool IsValidExpressionTargetType(Type targetType)
		{
			bool ret = false;
			// The unwrapped type must be a supported platform type and also appear in
			// _validExpressionTargetTypes. ulong, for example, returns false because it is not
			// listed.
			Type unwrappedTargetType = Oblafen.Platform.Core.OblafenSystem.Types.SystemDataTypes.GetUnderlyingType(targetType);

			if (Oblafen.Platform.Core.OblafenSystem.Types.SystemDataTypes.IsSupportedType(unwrappedTargetType))
			{
				foreach (Type type in _validExpressionTargetTypes)
				{
					if (unwrappedTargetType == type)
					{
						ret = true;
						break;
					}
				}
			}
			return ret;
		}

		public static bool CanConvert(Type sourceType, Type targetType)
		{
			bool ret = false;

			// True only when the target passes IsValidExpressionTargetType and the platform's
			// MightCoerceTo accepts the source and target pair.
			if (ExpressionEngine.IsValidExpressionTargetType(targetType))
			{
				if (Oblafen.Platform.Core.OblafenSystem.Types.SystemDataTypeConversions.MightCoerceTo(sourceType, targetType))
					ret = true;
			}

			return ret;
		}

		/// <summary>
		/// Sixteen allowed result types, compared one by one against the unwrapped type, so their
		/// order does not matter.
		/// </summary>
		private static readonly Type[] _validExpressionTargetTypes = new Type[] {
			typeof(bool),
			typeof(byte),
			typeof(char),
			typeof(short),
			typeof(int),
			typeof(long),
			typeof(DateTime),
			typeof(decimal),
			typeof(double),
			typeof(sbyte),
			typeof(float),
			typeof(string),
			typeof(TimeSpan),
			typeof(ushort),
			typeof(uint),
			typeof(object)
		};

		#endregion Methods
	}
}
