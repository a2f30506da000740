// Stand-in for the USP.Express.Pro expression-parser library: functions, operators, variables and their collections.
using System;
using System.Collections.ObjectModel;
using USP.Express.Pro.Constants;

namespace USP.Express.Pro
{
    /// <summary>
    /// What a name in a formula was found to be.
    /// </summary>
    public enum ItemType
    {
        None,
        ConstantItem,
        VariableItem,
        FunctionItem
    }

    /// <summary>
    /// A named, typed input of a formula. The parser matches the name exactly.
    /// </summary>
    public class Variable
    {
        private readonly string _name;
        private readonly Type _type;

        public Variable(string name, Type type)
        {
            _name = name;
            _type = type;
        }

        public string Name
        {
            get { return _name; }
        }

        public Type Type
        {
            get { return _type; }
        }
    }

    /// <summary>
    /// One occurrence of a variable in the parsed string.
    /// </summary>
    public class VariableLocation
    {
        internal VariableLocation(Variable variable, int position)
        {
            Variable = variable;
            Position = position;
        }

        public Variable Variable { get; private set; }

        /// <summary>0-based index of the variable's first character in the parsed string.</summary>
        public int Position { get; private set; }
    }

    /// <summary>
    /// The value given to one used variable for an evaluation.
    /// </summary>
    public class VariableValue
    {
        internal VariableValue(Variable variable)
        {
            Variable = variable;
            Value = DBNull.Value;
        }

        public Variable Variable { get; private set; }

        public object Value { get; set; }

        /// <summary>The declared type of the variable.</summary>
        public Type Type
        {
            get { return Variable.Type; }
        }
    }

    public class VariableValuesCollection : Collection<VariableValue>
    {
    }

    public class FunctionsCollection : Collection<Function>
    {
    }

    public class OperatorsCollection : Collection<Operator>
    {
    }

    /// <summary>
    /// A function callable by name. At parse time the argument count is checked with
    /// MultArgsSupported and each argument type with InputTypeSupported; the result type is
    /// GetReturnType. When IsNullable is true a null argument gives a null (DBNull) result
    /// without calling Evaluate.
    /// </summary>
    public abstract class Function
    {
        protected Function()
        {
        }

        public abstract string Name { get; }

        public abstract string Syntax { get; }

        public abstract string Description { get; }

        public abstract GroupType Group { get; }

        public abstract object Evaluate(object[] Values);

        protected internal abstract bool InputTypeSupported(Type Type, int Index);

        /// <summary>Unless a function says otherwise it gives a double.</summary>
        public virtual Type GetReturnType(Type[] Types)
        {
            return typeof(double);
        }

        /// <summary>Unless a function says otherwise it takes exactly one argument.</summary>
        public virtual bool MultArgsSupported(int nCount)
        {
            return nCount == 1;
        }

        public virtual bool IsNullable(object[] Values)
        {
            return true;
        }
    }

    /// <summary>
    /// A prefix modifier (one operand) or a binary operator (left operand [0], right [1]).
    /// Validate checks the operand types at parse time and names the bad one.
    /// </summary>
    public abstract class Operator
    {
        protected Operator()
        {
        }

        /// <summary>The text of the operator in a formula; word operators match ignoring case.</summary>
        public abstract string Name { get; }

        public abstract object Evaluate(object[] values);

        public virtual object Evaluate(object[] Values, bool IsCaseSensitive)
        {
            return Evaluate(Values);
        }

        public virtual Type GetReturnType(Type[] types)
        {
            return types[0];
        }

        public virtual bool Validate(Type[] types, ref int invalidArgument)
        {
            for (int i = 0; i < types.Length; i++)
            {
                if (!InputTypeSupported(types[i], i))
                {
                    invalidArgument = i;
                    return false;
                }
            }
            return true;
        }

        protected internal virtual bool InputTypeSupported(Type Type, int Index)
        {
            return true;
        }

        /// <summary>Binding strength: higher binds tighter.</summary>
        internal abstract int Precedence { get; }

        internal virtual bool IsModifier
        {
            get { return false; }
        }

        /// <summary>True when Evaluate is given null operands itself instead of the tree answering with NullResult.</summary>
        internal virtual bool AcceptsNulls
        {
            get { return false; }
        }

        internal virtual object NullResult
        {
            get { return DBNull.Value; }
        }
    }

    /// <summary>
    /// Widening conversions: a type to itself, to its nullable form, to object, to a base type or
    /// interface, and the implicit numeric widenings (int to long, int to double, ...).
    /// </summary>
    public static class TypeConverter
    {
        private static readonly Type[] _numericOrder =
        {
            typeof(sbyte), typeof(byte), typeof(short), typeof(ushort), typeof(char), typeof(int), typeof(uint),
            typeof(long), typeof(ulong), typeof(float), typeof(double), typeof(decimal)
        };

        // Row: from (in _numericOrder order); columns: to. 1 = implicit widening.
        private static readonly string[] _widening =
        {
            // sb b  s  us c  i  ui l  ul f  d  m
            "1,0,1,0,0,1,0,1,0,1,1,1", // sbyte
            "0,1,1,1,0,1,1,1,1,1,1,1", // byte
            "0,0,1,0,0,1,0,1,0,1,1,1", // short
            "0,0,0,1,0,1,1,1,1,1,1,1", // ushort
            "0,0,0,1,1,1,1,1,1,1,1,1", // char
            "0,0,0,0,0,1,0,1,0,1,1,1", // int
            "0,0,0,0,0,0,1,1,1,1,1,1", // uint
            "0,0,0,0,0,0,0,1,0,1,1,1", // long
            "0,0,0,0,0,0,0,0,1,1,1,1", // ulong
            "0,0,0,0,0,0,0,0,0,1,1,0", // float
            "0,0,0,0,0,0,0,0,0,0,1,0", // double
            "0,0,0,0,0,0,0,0,0,0,0,1", // decimal
        };

        public static bool CanConvert(Type from, Type to)
        {
            if (from == null || to == null)
            {
                return false;
            }
            if (from == to || to == typeof(object))
            {
                return true;
            }

            Type toUnderlying = Nullable.GetUnderlyingType(to);
            Type fromUnderlying = Nullable.GetUnderlyingType(from);
            if (toUnderlying != null)
            {
                return CanConvert(fromUnderlying ?? from, toUnderlying);
            }
            if (fromUnderlying != null)
            {
                return false;
            }

            int fromIndex = Array.IndexOf(_numericOrder, from);
            int toIndex = Array.IndexOf(_numericOrder, to);
            if (fromIndex >= 0 && toIndex >= 0)
            {
                return _widening[fromIndex][toIndex * 2] == '1';
            }

            return !from.IsValueType && to.IsAssignableFrom(from);
        }

        internal static bool IsNumeric(Type type)
        {
            Type underlying = Nullable.GetUnderlyingType(type) ?? type;
            return underlying != typeof(char) && Array.IndexOf(_numericOrder, underlying) >= 0;
        }

        internal static bool IsIntegral(Type type)
        {
            return IsNumeric(type) && CanConvert(Nullable.GetUnderlyingType(type) ?? type, typeof(decimal))
                && (Nullable.GetUnderlyingType(type) ?? type) != typeof(decimal);
        }

        /// <summary>The type both operands widen to, or null when neither widens to the other.</summary>
        internal static Type Wider(Type left, Type right)
        {
            if (CanConvert(left, right))
            {
                return right;
            }
            if (CanConvert(right, left))
            {
                return left;
            }
            return null;
        }
    }
}
