/*
 * Wraps one expression: its stored definition, the parsed tree when parsing succeeded, and the
 * variables that tree uses. IsParsed only checks whether a tree is held, and only the constructor
 * that takes a tree fills the variable list, so on objects from the other constructors every
 * tree-dependent member throws ExpressionNotParsedException. Evaluation expects variable values to
 * be set first, as ExpressionEngine.Evaluate does. It then runs the tree and converts the result
 * to the requested type.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using USP.Express.Pro;
using USP.Express.Pro.Exceptions;
using Oblafen.Platform.Core.Expressions.Engine.Properties;
using Oblafen.Platform.Core.OblafenSystem.Types;


namespace Oblafen.Platform.Core.Expressions.Engine
{
	public class Expression
	{
		#region Private Variables

		private ExpressionTree _expressionTree;
		private ExpressionVariableCollection _variables;
		private ExpressionDefinition _expressionDefinition;

		#endregion Private Variables

		#region Constructors

		public Expression()
		{
			_variables = new ExpressionVariableCollection();
			_expressionDefinition = new ExpressionDefinition();
		}

		internal Expression(string expressionString)
		{
			_variables = new ExpressionVariableCollection();
			_expressionDefinition = new ExpressionDefinition(expressionString);
		}

		internal Expression(ExpressionDefinition expressionDefinition)
		{
			_variables = new ExpressionVariableCollection();
			_expressionDefinition = expressionDefinition;
		}

		internal Expression(ExpressionDefinition expressionDefinition, ExpressionTree expressionTree)
		{
			_variables = new ExpressionVariableCollection();
			_expressionDefinition = expressionDefinition;
			_expressionTree = expressionTree;
			// Must run after _expressionTree is assigned, because it reads the used variables from
			// the tree.
			SetupVariableCollection();
		}

		#endregion Constructors

		#region Properties

		public bool IsParsed
		{
			get
			{
				return _expressionTree != null;
			}
		}

		public Type ReturnType
		{
			get
			{
				if (!IsParsed)
				{
					throw new ExpressionNotParsedException();
				}

				return _expressionTree.GetReturnType();
			}
		}

		/// <summary>
		/// Replacing the definition does not re-parse, and does not change the tree or the variable
		/// list.
		/// </summary>
		public ExpressionDefinition ExpressionDefinition
		{
			get
			{
				return _expressionDefinition;
			}
			set
			{
				_expressionDefinition = value;
			}
		}

		internal ExpressionTree ExpressionTree
		{
			get
			{
				return _expressionTree;
			}
		}

		internal ExpressionVariableCollection Variables
		{
			get
			{
				if (!IsParsed)
				{
					throw new ExpressionNotParsedException();
				}
				return _variables;
			}
		}

		public Collection<ExpressionVariableId> VariableIds
		{
			get
			{
				if (!IsParsed)
				{
					throw new ExpressionNotParsedException();
				}

				// A new collection is built on each call, so changing it does not affect the
				// expression's variables.
				Collection<ExpressionVariableId> variableIds = new Collection<ExpressionVariableId>();
				foreach (ExpressionVariable variable in this.Variables)
				{
					variableIds.Add(variable.Id);
				}
				return variableIds;
			}
		}

		#endregion Properties

		#region Methods

		public object Evaluate(Type targetType)
		{
			if (!IsParsed)
			{
				throw new ExpressionNotParsedException();
			}

			object value = null;

			try
			{
				// Values are built from _variables matched against this tree, then the date/time
				// step prepares them before the tree runs.
				VariableValuesCollection values = _variables.FillVariableValues(_expressionTree);
				DateAndTimeTypeHelper.PrepareDateTimeValues(values);
				value = _expressionTree.Evaluate(values);

				// A null target type, as passed by Evaluate(), skips conversion, and a null result
				// is returned unconverted whatever the target. Conversion tries the platform
				// coercion first and falls back to Convert.ChangeType with the current culture.
				if (targetType != null && value != null)
				{
					value = DateAndTimeTypeHelper.TryExtractDateTimeValue(value);
					object convertedValue;
					bool convertSucceeded = SystemDataTypeConversions.TryCoerceTo(value, targetType, null, out convertedValue);

					if (convertSucceeded == false)
						convertedValue = Convert.ChangeType(value, targetType, CultureInfo.CurrentCulture);

					value = convertedValue;
				}
			}
			catch (EvaluateException exception)
			{
				throw new ExpressionEvaluationException(exception.Message, exception);
			}
			catch (InvalidCastException exception)
			{
				// When conversion was attempted, the message names the result's runtime type and
				// the target type; value here is the extracted, not yet converted result.
				string message = exception.Message;
				if (targetType != null && value != null)
				{
					message = String.Format(
						Resources.ResultTypeConversionFailed,
						value.GetType().Name,
						targetType.Name
					);
				}
				throw new ExpressionEvaluationException(message, exception);
			}
			catch (FormatException exception)
			{
				throw new ExpressionEvaluationException(exception.Message, exception);
			}

			return value;
		}
		public object Evaluate()
		{
			return Evaluate(null);
		}

		/// <summary>
		/// Rebuilds the list from scratch; each used variable must be an ExpressionVariable, or the
		/// cast throws InvalidCastException.
		/// </summary>
		private void SetupVariableCollection()
		{
			_variables.Clear();

			VariableValuesCollection tempValues = _expressionTree.GetUsedVariables();
			foreach (VariableValue value in tempValues)
			{
				_variables.Add((ExpressionVariable)value.Variable);
			}
		}

		#endregion Methods
	}
}
