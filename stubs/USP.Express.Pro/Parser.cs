// Stand-in for the USP.Express.Pro expression-parser library: the tokenizer and precedence-climbing parser.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;
using USP.Express.Pro.Functions;
using USP.Express.Pro.Operators;

namespace USP.Express.Pro
{
    /// <summary>
    /// Parses formulas into ExpressionTrees. Grammar: numbers, double-quoted strings with
    /// backslash escapes, constants, variables (dotted names such as a.b are one name),
    /// function calls, parentheses, prefix modifiers (-, NOT) and binary operators by
    /// precedence (OR, AND, comparisons, + -, * / %). Every list is pre-filled and may be
    /// changed; the operators keep a fixed order so that an entry can be replaced in place.
    /// </summary>
    public class Parser
    {
        private readonly FunctionsCollection _functions = new FunctionsCollection();
        private readonly OperatorsCollection _operators = new OperatorsCollection();
        private readonly Collection<Constant> _constants = new Collection<Constant>();
        private readonly Collection<Variable> _variables = new Collection<Variable>();

        public Parser()
        {
            Function[] functions =
            {
                new AbsFunction(), new RoundFunction(), new LnFunction(), new LogFunction(), new Log10Function(),
                new PowerFunction(), new ExpFunction(), new SqrtFunction(), new SinFunction(), new CosFunction(),
                new TanFunction(), new CotFunction(), new ArcCosFunction(), new ArcCotFunction(), new ArcSinFunction(),
                new ArcTanFunction(), new IFFunction(), new IsNullFunction(), new UpperFunction(), new TrimFunction(),
                new TodayFunction(), new YearFunction(), new MonthFunction()
            };
            foreach (Function function in functions)
            {
                _functions.Add(function);
            }

            Operator[] operators =
            {
                new PlusOperator(), new MinusOperator(), new MultiplyOperator(), new DivideOperator(),
                new ModulusOperator(), new MinusModifier(), new IsLessThanOperator(), new IsLessThanOrEqualToOperator(),
                new IsGreaterThanOperator(), new IsGreaterThanOrEqualToOperator(), new IsEqualToOperator(),
                new IsBasicEqualToOperator(), new IsNotEqualToOperator(), new IsBasicNotEqualToOperator(),
                new AndOperator(), new OrOperator(), new NotOperator()
            };
            foreach (Operator op in operators)
            {
                _operators.Add(op);
            }

            Constant[] constants = { new PiConstant(), new EConstant(), new TrueConstant(), new FalseConstant() };
            foreach (Constant constant in constants)
            {
                _constants.Add(constant);
            }
        }

        public FunctionsCollection Functions
        {
            get { return _functions; }
        }

        public OperatorsCollection Operators
        {
            get { return _operators; }
        }

        protected Collection<Constant> Constants
        {
            get { return _constants; }
        }

        /// <summary>Variables known to the parser; a name found here is a variable.</summary>
        protected Collection<Variable> Variables
        {
            get { return _variables; }
        }

        /// <summary>Throws ParseException, whose InvalidCharacterPosition is the 0-based index of the offending character.</summary>
        public ExpressionTree Parse(string expression)
        {
            if (expression == null)
            {
                throw new ArgumentNullException("expression");
            }
            return new Run(this, expression).ParseAll();
        }

        /// <summary>
        /// Looks sItem up in Variables. Found: true, nIndex its index and nItemType VariableItem.
        /// Not found: false with nIndex -1.
        /// </summary>
        protected virtual bool IsVariable(string sItem, ref int nIndex, ref ItemType nItemType)
        {
            for (int i = 0; i < _variables.Count; i++)
            {
                if (string.Equals(_variables[i].Name, sItem, StringComparison.Ordinal))
                {
                    nIndex = i;
                    nItemType = ItemType.VariableItem;
                    return true;
                }
            }
            nIndex = -1;
            return false;
        }

        /// <summary>
        /// A letter or '_' first, then letters, digits, '_' and single dots between parts
        /// (a.b.c).
        /// </summary>
        protected virtual bool IsValidVariableName(string sName)
        {
            if (string.IsNullOrEmpty(sName) || !(char.IsLetter(sName[0]) || sName[0] == '_') || sName[sName.Length - 1] == '.')
            {
                return false;
            }
            for (int i = 1; i < sName.Length; i++)
            {
                char c = sName[i];
                if (c == '.' ? sName[i - 1] == '.' : !IsNameChar(c))
                {
                    return false;
                }
            }
            return true;
        }

        private static bool IsNameChar(char c)
        {
            return char.IsLetterOrDigit(c) || c == '_';
        }

        private enum TokenKind
        {
            Number,
            String,
            Name,
            Symbol,
            OpenParen,
            CloseParen,
            Comma,
            End
        }

        private class Token
        {
            public TokenKind Kind;
            public string Text;
            public object Value;
            public int Position;
        }

        /// <summary>The state of one parse: the token list and the variable locations found.</summary>
        private class Run
        {
            private readonly Parser _parser;
            private readonly string _text;
            private readonly List<Token> _tokens = new List<Token>();
            private readonly List<VariableLocation> _locations = new List<VariableLocation>();
            private int _current;

            public Run(Parser parser, string text)
            {
                _parser = parser;
                _text = text;
            }

            public ExpressionTree ParseAll()
            {
                Tokenize();
                if (Peek.Kind == TokenKind.End)
                {
                    throw new ParseException("The expression is empty.", Peek.Position);
                }
                Node root = ParseExpression(0);
                if (Peek.Kind != TokenKind.End)
                {
                    throw new ParseException("Unexpected '" + Peek.Text + "'.", Peek.Position);
                }
                return new ExpressionTree(root, _locations);
            }

            private Token Peek
            {
                get { return _tokens[_current]; }
            }

            private Token Next()
            {
                return _tokens[_current++];
            }

            private void Tokenize()
            {
                int pos = 0;
                while (pos < _text.Length)
                {
                    char c = _text[pos];
                    if (char.IsWhiteSpace(c))
                    {
                        pos++;
                    }
                    else if (char.IsDigit(c) || (c == '.' && pos + 1 < _text.Length && char.IsDigit(_text[pos + 1])))
                    {
                        pos = ReadNumber(pos);
                    }
                    else if (c == '"')
                    {
                        pos = ReadString(pos);
                    }
                    else if (char.IsLetter(c) || c == '_')
                    {
                        int start = pos;
                        while (pos < _text.Length && (IsNameChar(_text[pos]) || (_text[pos] == '.' && pos + 1 < _text.Length && IsNameChar(_text[pos + 1]))))
                        {
                            pos++;
                        }
                        Add(TokenKind.Name, _text.Substring(start, pos - start), null, start);
                    }
                    else if (c == '(' || c == ')' || c == ',')
                    {
                        Add(c == '(' ? TokenKind.OpenParen : c == ')' ? TokenKind.CloseParen : TokenKind.Comma, c.ToString(), null, pos);
                        pos++;
                    }
                    else
                    {
                        string symbol = LongestSymbolAt(pos);
                        if (symbol == null)
                        {
                            throw new ParseException("Unexpected character '" + c + "'.", pos);
                        }
                        Add(TokenKind.Symbol, symbol, null, pos);
                        pos += symbol.Length;
                    }
                }
                Add(TokenKind.End, "end of expression", null, _text.Length);
            }

            private void Add(TokenKind kind, string text, object value, int position)
            {
                _tokens.Add(new Token { Kind = kind, Text = text, Value = value, Position = position });
            }

            private string LongestSymbolAt(int pos)
            {
                string longest = null;
                foreach (Operator op in _parser._operators)
                {
                    string name = op.Name;
                    if (!string.IsNullOrEmpty(name) && !IsNameChar(name[0]) && string.CompareOrdinal(_text, pos, name, 0, name.Length) == 0
                        && (longest == null || name.Length > longest.Length))
                    {
                        longest = name;
                    }
                }
                return longest;
            }

            /// <summary>Digits with an optional fraction and exponent: int, then long, else double.</summary>
            private int ReadNumber(int start)
            {
                int pos = start;
                bool isReal = false;
                while (pos < _text.Length && char.IsDigit(_text[pos]))
                {
                    pos++;
                }
                if (pos < _text.Length && _text[pos] == '.')
                {
                    isReal = true;
                    pos++;
                    while (pos < _text.Length && char.IsDigit(_text[pos]))
                    {
                        pos++;
                    }
                }
                if (pos < _text.Length && (_text[pos] == 'e' || _text[pos] == 'E'))
                {
                    int exponent = pos + 1;
                    if (exponent < _text.Length && (_text[exponent] == '+' || _text[exponent] == '-'))
                    {
                        exponent++;
                    }
                    if (exponent < _text.Length && char.IsDigit(_text[exponent]))
                    {
                        isReal = true;
                        pos = exponent;
                        while (pos < _text.Length && char.IsDigit(_text[pos]))
                        {
                            pos++;
                        }
                    }
                }
                if (pos < _text.Length && (IsNameChar(_text[pos]) || _text[pos] == '.'))
                {
                    throw new ParseException("Invalid number.", pos);
                }

                string text = _text.Substring(start, pos - start);
                object value;
                int intValue;
                long longValue;
                if (!isReal && int.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out intValue))
                {
                    value = intValue;
                }
                else if (!isReal && long.TryParse(text, NumberStyles.None, CultureInfo.InvariantCulture, out longValue))
                {
                    value = longValue;
                }
                else
                {
                    value = double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
                }
                Add(TokenKind.Number, text, value, start);
                return pos;
            }

            /// <summary>A backslash takes the next character literally; \n, \r and \t are control characters.</summary>
            private int ReadString(int start)
            {
                StringBuilder value = new StringBuilder();
                int pos = start + 1;
                while (pos < _text.Length && _text[pos] != '"')
                {
                    char c = _text[pos];
                    if (c == '\\')
                    {
                        pos++;
                        if (pos >= _text.Length)
                        {
                            break;
                        }
                        c = _text[pos];
                        c = c == 'n' ? '\n' : c == 'r' ? '\r' : c == 't' ? '\t' : c;
                    }
                    value.Append(c);
                    pos++;
                }
                if (pos >= _text.Length)
                {
                    throw new ParseException("The string is not closed.", start);
                }
                Add(TokenKind.String, _text.Substring(start, pos + 1 - start), value.ToString(), start);
                return pos + 1;
            }

            private Operator FindOperator(Token token, bool modifier)
            {
                if (token.Kind != TokenKind.Symbol && token.Kind != TokenKind.Name)
                {
                    return null;
                }
                foreach (Operator op in _parser._operators)
                {
                    if (op.IsModifier == modifier && string.Equals(op.Name, token.Text, StringComparison.OrdinalIgnoreCase))
                    {
                        return op;
                    }
                }
                return null;
            }

            private Node ParseExpression(int minPrecedence)
            {
                Node left = ParseUnary();
                while (true)
                {
                    Token token = Peek;
                    Operator op = FindOperator(token, false);
                    if (op == null || op.Precedence < minPrecedence)
                    {
                        if (op == null && token.Kind == TokenKind.Symbol)
                        {
                            throw new ParseException("'" + token.Text + "' cannot follow an operand.", token.Position);
                        }
                        return left;
                    }
                    Next();
                    Node right = ParseExpression(op.Precedence + 1);
                    left = MakeOperatorNode(op, token, left.Position, left, right);
                }
            }

            private Node ParseUnary()
            {
                Token token = Peek;
                Operator op = FindOperator(token, true);
                if (op != null)
                {
                    Next();
                    Node operand = ParseExpression(op.Precedence);
                    return MakeOperatorNode(op, token, token.Position, operand);
                }
                return ParsePrimary();
            }

            private Node MakeOperatorNode(Operator op, Token token, int position, params Node[] operands)
            {
                Type[] types = new Type[operands.Length];
                for (int i = 0; i < operands.Length; i++)
                {
                    types[i] = operands[i].Type;
                }
                int invalidArgument = -1;
                if (!op.Validate(types, ref invalidArgument))
                {
                    bool known = invalidArgument >= 0 && invalidArgument < operands.Length;
                    throw new ParseException(
                        "The operator '" + token.Text + "' cannot be applied to " + (known ? types[invalidArgument].Name : "these operands") + ".",
                        known ? operands[invalidArgument].Position : token.Position);
                }
                return new OperatorNode(position, op, new List<Node>(operands), op.GetReturnType(types) ?? typeof(object));
            }

            private Node ParsePrimary()
            {
                Token token = Next();
                switch (token.Kind)
                {
                    case TokenKind.Number:
                    case TokenKind.String:
                        return new LiteralNode(token.Position, token.Value, token.Value.GetType());
                    case TokenKind.OpenParen:
                        Node inner = ParseExpression(0);
                        Expect(TokenKind.CloseParen, "')'");
                        return inner;
                    case TokenKind.Name:
                        return Peek.Kind == TokenKind.OpenParen ? ParseFunctionCall(token) : ParseName(token);
                    case TokenKind.End:
                        throw new ParseException("The expression ends where an operand is expected.", token.Position);
                    default:
                        throw new ParseException("Unexpected '" + token.Text + "' where an operand is expected.", token.Position);
                }
            }

            private void Expect(TokenKind kind, string what)
            {
                Token token = Next();
                if (token.Kind != kind)
                {
                    throw new ParseException(what + " expected but found '" + token.Text + "'.", token.Position);
                }
            }

            private Node ParseFunctionCall(Token name)
            {
                Function function = null;
                foreach (Function candidate in _parser._functions)
                {
                    if (string.Equals(candidate.Name, name.Text, StringComparison.OrdinalIgnoreCase))
                    {
                        function = candidate;
                        break;
                    }
                }
                if (function == null)
                {
                    throw new ParseException("Unknown function '" + name.Text + "'.", name.Position);
                }

                Next(); // (
                List<Node> arguments = new List<Node>();
                if (Peek.Kind != TokenKind.CloseParen)
                {
                    arguments.Add(ParseExpression(0));
                    while (Peek.Kind == TokenKind.Comma)
                    {
                        Next();
                        arguments.Add(ParseExpression(0));
                    }
                }
                Expect(TokenKind.CloseParen, "',' or ')'");

                if (!function.MultArgsSupported(arguments.Count))
                {
                    throw new ParseException("The function '" + function.Name + "' does not take " + arguments.Count + " argument(s).", name.Position);
                }
                Type[] types = new Type[arguments.Count];
                for (int i = 0; i < arguments.Count; i++)
                {
                    types[i] = arguments[i].Type;
                    if (!function.InputTypeSupported(types[i], i))
                    {
                        throw new ParseException("Argument " + (i + 1) + " of '" + function.Name + "' cannot be of type " + types[i].Name + ".", arguments[i].Position);
                    }
                }
                return new FunctionNode(name.Position, function, arguments, function.GetReturnType(types) ?? typeof(object));
            }

            private Node ParseName(Token name)
            {
                foreach (Constant constant in _parser._constants)
                {
                    if (string.Equals(constant.Name, name.Text, StringComparison.OrdinalIgnoreCase))
                    {
                        return new LiteralNode(name.Position, constant.Value, constant.Type);
                    }
                }

                int index = -1;
                ItemType itemType = ItemType.None;
                if (_parser.IsVariable(name.Text, ref index, ref itemType) && index >= 0 && index < _parser._variables.Count)
                {
                    Variable variable = _parser._variables[index];
                    _locations.Add(new VariableLocation(variable, name.Position));
                    return new VariableNode(name.Position, variable);
                }
                throw new ParseException("Unknown name '" + name.Text + "'.", name.Position);
            }
        }
    }
}
