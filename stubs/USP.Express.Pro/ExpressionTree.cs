// Stand-in for the USP.Express.Pro expression-parser library: the parsed tree and its evaluation.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using USP.Express.Pro.Exceptions;

namespace USP.Express.Pro
{
    /// <summary>
    /// A parsed formula. Evaluate takes the values of the used variables, with DBNull.Value for
    /// null.
    /// </summary>
    public class ExpressionTree
    {
        private static bool _ansiNulls = true;

        private readonly Node _root;
        private readonly ReadOnlyCollection<VariableLocation> _variableLocations;
        private readonly List<Variable> _usedVariables;

        internal ExpressionTree(Node root, IList<VariableLocation> variableLocations)
        {
            _root = root;
            _variableLocations = new ReadOnlyCollection<VariableLocation>(variableLocations);
            _usedVariables = new List<Variable>();
            foreach (VariableLocation location in variableLocations)
            {
                if (!_usedVariables.Contains(location.Variable))
                {
                    _usedVariables.Add(location.Variable);
                }
            }
        }

        /// <summary>
        /// When true (the default) a comparison with a null operand gives null, as in SQL. When
        /// false, null equals null, null differs from any value, and an ordering comparison
        /// with null is false.
        /// </summary>
        public static bool ANSI_Nulls
        {
            get { return _ansiNulls; }
            set { _ansiNulls = value; }
        }

        /// <summary>One entry per occurrence of a variable, in increasing Position order.</summary>
        public ReadOnlyCollection<VariableLocation> VariableLocations
        {
            get { return _variableLocations; }
        }

        /// <summary>A new collection on each call, one entry per variable used, values unset (DBNull).</summary>
        public VariableValuesCollection GetUsedVariables()
        {
            VariableValuesCollection values = new VariableValuesCollection();
            foreach (Variable variable in _usedVariables)
            {
                values.Add(new VariableValue(variable));
            }
            return values;
        }

        public Type GetReturnType()
        {
            return _root.Type;
        }

        public object Evaluate(VariableValuesCollection values)
        {
            Dictionary<Variable, object> valueMap = new Dictionary<Variable, object>();
            if (values != null)
            {
                foreach (VariableValue value in values)
                {
                    if (!valueMap.ContainsKey(value.Variable))
                    {
                        valueMap.Add(value.Variable, value.Value ?? DBNull.Value);
                    }
                }
            }
            return _root.Evaluate(valueMap);
        }

        internal static bool IsNull(object value)
        {
            return value == null || value is DBNull;
        }
    }

    internal abstract class Node
    {
        protected Node(int position, Type type)
        {
            Position = position;
            Type = type;
        }

        /// <summary>Index of the node's first character in the parsed string.</summary>
        public int Position { get; private set; }

        public Type Type { get; private set; }

        public abstract object Evaluate(Dictionary<Variable, object> values);

        protected static object[] EvaluateAll(IList<Node> nodes, Dictionary<Variable, object> values)
        {
            object[] results = new object[nodes.Count];
            for (int i = 0; i < nodes.Count; i++)
            {
                results[i] = nodes[i].Evaluate(values) ?? DBNull.Value;
            }
            return results;
        }

        protected static bool AnyNull(object[] values)
        {
            foreach (object value in values)
            {
                if (ExpressionTree.IsNull(value))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>Arithmetic faults are reported as evaluation errors; everything else passes through.</summary>
        protected static object Guard(Func<object> evaluate, string what)
        {
            try
            {
                return evaluate();
            }
            catch (DivideByZeroException exception)
            {
                throw new EvaluateException("Division by zero in " + what + ".", exception);
            }
            catch (OverflowException)
            {
                throw new USP.Express.Pro.Exceptions.ArgumentOutOfRangeException("Arithmetic overflow in " + what + ".");
            }
            catch (ArithmeticException exception)
            {
                throw new EvaluateException(exception.Message + " (" + what + ")", exception);
            }
        }
    }

    internal class LiteralNode : Node
    {
        private readonly object _value;

        public LiteralNode(int position, object value, Type type)
            : base(position, type)
        {
            _value = value;
        }

        public override object Evaluate(Dictionary<Variable, object> values)
        {
            return _value;
        }
    }

    internal class VariableNode : Node
    {
        private readonly Variable _variable;

        public VariableNode(int position, Variable variable)
            : base(position, variable.Type)
        {
            _variable = variable;
        }

        public override object Evaluate(Dictionary<Variable, object> values)
        {
            object value;
            if (!values.TryGetValue(_variable, out value))
            {
                throw new EvaluateException("No value was given for the variable '" + _variable.Name + "'.");
            }
            return value;
        }
    }

    internal class FunctionNode : Node
    {
        private readonly Function _function;
        private readonly List<Node> _arguments;

        public FunctionNode(int position, Function function, List<Node> arguments, Type type)
            : base(position, type)
        {
            _function = function;
            _arguments = arguments;
        }

        public override object Evaluate(Dictionary<Variable, object> values)
        {
            object[] arguments = EvaluateAll(_arguments, values);
            if (AnyNull(arguments) && _function.IsNullable(arguments))
            {
                return DBNull.Value;
            }
            return Guard(() => _function.Evaluate(arguments), _function.Name);
        }
    }

    internal class OperatorNode : Node
    {
        private readonly Operator _operator;
        private readonly List<Node> _operands;

        public OperatorNode(int position, Operator op, List<Node> operands, Type type)
            : base(position, type)
        {
            _operator = op;
            _operands = operands;
        }

        public override object Evaluate(Dictionary<Variable, object> values)
        {
            object[] operands = EvaluateAll(_operands, values);
            if (!_operator.AcceptsNulls && AnyNull(operands))
            {
                return _operator.NullResult;
            }
            return Guard(() => _operator.Evaluate(operands, true), "'" + _operator.Name + "'");
        }
    }
}
