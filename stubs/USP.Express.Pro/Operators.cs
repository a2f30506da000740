// Stand-in for the USP.Express.Pro expression-parser library: its built-in operators.
using System;
using System.Globalization;
using USP.Express.Pro.Exceptions;

namespace USP.Express.Pro.Operators
{
    /// <summary>
    /// Numeric operators: integers compute in long and give the wider operand type (long when
    /// neither widens to the other), decimals in decimal, anything else in double.
    /// </summary>
    public abstract class ArithmeticOperator : Operator
    {
        internal ArithmeticOperator()
        {
        }

        public override bool Validate(Type[] types, ref int invalidArgument)
        {
            for (int i = 0; i < types.Length; i++)
            {
                if (!TypeConverter.IsNumeric(types[i]) && types[i] != typeof(object))
                {
                    invalidArgument = i;
                    return false;
                }
            }
            return true;
        }

        public override Type GetReturnType(Type[] types)
        {
            Type left = Unwrap(types[0]);
            Type right = Unwrap(types[types.Length - 1]);
            if (left == typeof(object) || right == typeof(object))
            {
                return typeof(object);
            }
            if (left == typeof(decimal) || right == typeof(decimal))
            {
                return typeof(decimal);
            }
            if (!TypeConverter.IsIntegral(left) || !TypeConverter.IsIntegral(right))
            {
                return typeof(double);
            }
            return TypeConverter.Wider(left, right) ?? typeof(long);
        }

        public override object Evaluate(object[] values)
        {
            Type left = values[0].GetType();
            Type right = values[values.Length - 1].GetType();
            if (left == typeof(decimal) || right == typeof(decimal))
            {
                return Compute(ToDecimals(values));
            }
            if (TypeConverter.IsIntegral(left) && TypeConverter.IsIntegral(right))
            {
                long[] operands = new long[values.Length];
                for (int i = 0; i < values.Length; i++)
                {
                    operands[i] = Convert.ToInt64(values[i], CultureInfo.InvariantCulture);
                }
                long result = Compute(operands);
                Type type = GetReturnType(new[] { left, right });
                return type == typeof(long) ? result : Convert.ChangeType(result, type, CultureInfo.InvariantCulture);
            }
            return Compute(ToDoubles(values));
        }

        internal abstract long Compute(long[] x);

        internal abstract double Compute(double[] x);

        internal abstract decimal Compute(decimal[] x);

        internal static Type Unwrap(Type type)
        {
            return Nullable.GetUnderlyingType(type) ?? type;
        }

        internal static double[] ToDoubles(object[] values)
        {
            return Array.ConvertAll(values, v => Convert.ToDouble(v, CultureInfo.InvariantCulture));
        }

        internal static decimal[] ToDecimals(object[] values)
        {
            return Array.ConvertAll(values, v => Convert.ToDecimal(v, CultureInfo.InvariantCulture));
        }
    }

    /// <summary>Adds numbers, or joins two strings.</summary>
    public class PlusOperator : ArithmeticOperator
    {
        public override string Name { get { return "+"; } }

        internal override int Precedence { get { return 5; } }

        public override bool Validate(Type[] types, ref int invalidArgument)
        {
            if (types[0] == typeof(string) && types[1] == typeof(string))
            {
                return true;
            }
            if (types[0] == typeof(string) || types[1] == typeof(string))
            {
                // A string joins only another string, so the other operand is the bad one.
                invalidArgument = types[0] == typeof(string) ? 1 : 0;
                return false;
            }
            return base.Validate(types, ref invalidArgument);
        }

        public override Type GetReturnType(Type[] types)
        {
            return types[0] == typeof(string) && types[1] == typeof(string) ? typeof(string) : base.GetReturnType(types);
        }

        public override object Evaluate(object[] values)
        {
            if (values[0] is string && values[1] is string)
            {
                return (string)values[0] + (string)values[1];
            }
            return base.Evaluate(values);
        }

        internal override long Compute(long[] x) { return checked(x[0] + x[1]); }

        internal override double Compute(double[] x) { return x[0] + x[1]; }

        internal override decimal Compute(decimal[] x) { return x[0] + x[1]; }
    }

    public class MinusOperator : ArithmeticOperator
    {
        public override string Name { get { return "-"; } }

        internal override int Precedence { get { return 5; } }

        internal override long Compute(long[] x) { return checked(x[0] - x[1]); }

        internal override double Compute(double[] x) { return x[0] - x[1]; }

        internal override decimal Compute(decimal[] x) { return x[0] - x[1]; }
    }

    public class MultiplyOperator : ArithmeticOperator
    {
        public override string Name { get { return "*"; } }

        internal override int Precedence { get { return 6; } }

        internal override long Compute(long[] x) { return checked(x[0] * x[1]); }

        internal override double Compute(double[] x) { return x[0] * x[1]; }

        internal override decimal Compute(decimal[] x) { return x[0] * x[1]; }
    }

    /// <summary>Divides in double (decimal when an operand is decimal), so 7 / 2 is 3.5.</summary>
    public class DivideOperator : ArithmeticOperator
    {
        public override string Name { get { return "/"; } }

        internal override int Precedence { get { return 6; } }

        public override Type GetReturnType(Type[] types)
        {
            Type type = base.GetReturnType(types);
            return type == typeof(decimal) || type == typeof(object) ? type : typeof(double);
        }

        public override object Evaluate(object[] values)
        {
            if (values[0] is decimal || values[1] is decimal)
            {
                return Compute(ToDecimals(values));
            }
            return Compute(ToDoubles(values));
        }

        internal override long Compute(long[] x) { return x[0] / x[1]; }

        internal override double Compute(double[] x) { return x[0] / x[1]; }

        internal override decimal Compute(decimal[] x) { return x[0] / x[1]; }
    }

    public class ModulusOperator : ArithmeticOperator
    {
        public override string Name { get { return "%"; } }

        internal override int Precedence { get { return 6; } }

        internal override long Compute(long[] x) { return x[0] % x[1]; }

        internal override double Compute(double[] x) { return x[0] % x[1]; }

        internal override decimal Compute(decimal[] x) { return x[0] % x[1]; }
    }

    /// <summary>Prefix minus: negates a number, keeping its type.</summary>
    public class MinusModifier : ArithmeticOperator
    {
        public override string Name { get { return "-"; } }

        internal override int Precedence { get { return 7; } }

        internal override bool IsModifier { get { return true; } }

        public override bool Validate(Type[] types, ref int invalidArgument)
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

        protected internal override bool InputTypeSupported(Type Type, int Index)
        {
            return TypeConverter.IsNumeric(Type) || Type == typeof(object);
        }

        public override Type GetReturnType(Type[] types)
        {
            Type type = Unwrap(types[0]);
            // Negating an unsigned or small integer may leave its range, so those give long.
            return TypeConverter.IsIntegral(type) && !TypeConverter.CanConvert(type, typeof(int)) && type != typeof(long)
                ? typeof(long)
                : type == typeof(byte) || type == typeof(ushort) ? typeof(int) : type;
        }

        public override object Evaluate(object[] values)
        {
            object value = values[0];
            if (value is decimal)
            {
                return -(decimal)value;
            }
            if (value is float)
            {
                return -(float)value;
            }
            if (TypeConverter.IsIntegral(value.GetType()))
            {
                long result = checked(-Convert.ToInt64(value, CultureInfo.InvariantCulture));
                Type type = GetReturnType(new[] { value.GetType() });
                return type == typeof(long) ? result : Convert.ChangeType(result, type, CultureInfo.InvariantCulture);
            }
            return -Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }

        internal override long Compute(long[] x) { return -x[0]; }

        internal override double Compute(double[] x) { return -x[0]; }

        internal override decimal Compute(decimal[] x) { return -x[0]; }
    }

    /// <summary>
    /// Compares two values: numbers by value, strings ordinally (ignoring case when not case
    /// sensitive), and any other pair of one kind through IComparable, dates read through
    /// IConvertible. A null operand gives null when ANSI_Nulls is on, otherwise false.
    /// </summary>
    public abstract class ComparisonOperator : Operator
    {
        internal ComparisonOperator()
        {
        }

        internal override int Precedence { get { return 4; } }

        internal override object NullResult
        {
            get { return ExpressionTree.ANSI_Nulls ? (object)DBNull.Value : false; }
        }

        public override Type GetReturnType(Type[] types) { return typeof(bool); }

        public override bool Validate(Type[] types, ref int invalidArgument)
        {
            Type left = ArithmeticOperator.Unwrap(types[0]);
            Type right = ArithmeticOperator.Unwrap(types[1]);
            if (left == typeof(object) || right == typeof(object) || left == right
                || (TypeConverter.IsNumeric(left) && TypeConverter.IsNumeric(right)))
            {
                return true;
            }
            invalidArgument = 1;
            return false;
        }

        public override object Evaluate(object[] values)
        {
            return Evaluate(values, true);
        }

        public override object Evaluate(object[] Values, bool IsCaseSensitive)
        {
            return Test(Compare(Values[0], Values[1], IsCaseSensitive));
        }

        internal abstract bool Test(int comparison);

        internal static int Compare(object left, object right, bool caseSensitive)
        {
            Type leftType = left.GetType();
            Type rightType = right.GetType();
            if (TypeConverter.IsNumeric(leftType) && TypeConverter.IsNumeric(rightType))
            {
                if (left is decimal || right is decimal)
                {
                    return Convert.ToDecimal(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDecimal(right, CultureInfo.InvariantCulture));
                }
                if (TypeConverter.IsIntegral(leftType) && TypeConverter.IsIntegral(rightType) && left is ulong == right is ulong)
                {
                    return Convert.ToInt64(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToInt64(right, CultureInfo.InvariantCulture));
                }
                return Convert.ToDouble(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDouble(right, CultureInfo.InvariantCulture));
            }
            if (left is string && right is string)
            {
                return string.Compare((string)left, (string)right, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase);
            }
            if (leftType == rightType && left is IComparable)
            {
                return ((IComparable)left).CompareTo(right);
            }
            if (IsDate(left) && IsDate(right))
            {
                return Convert.ToDateTime(left, CultureInfo.InvariantCulture).CompareTo(Convert.ToDateTime(right, CultureInfo.InvariantCulture));
            }
            throw new InvalidArgumentException("A " + leftType.Name + " cannot be compared with a " + rightType.Name + ".");
        }

        /// <summary>A DateTime, or a value that converts itself to one.</summary>
        private static bool IsDate(object value)
        {
            if (value is DateTime)
            {
                return true;
            }
            IConvertible convertible = value as IConvertible;
            if (convertible == null || value is string || convertible.GetTypeCode() != TypeCode.Object)
            {
                return false;
            }
            try
            {
                convertible.ToDateTime(CultureInfo.InvariantCulture);
                return true;
            }
            catch (InvalidCastException)
            {
                return false;
            }
        }

        internal static bool AreEqual(object left, object right, bool caseSensitive)
        {
            if ((TypeConverter.IsNumeric(left.GetType()) && TypeConverter.IsNumeric(right.GetType())) || (left is string && right is string))
            {
                return Compare(left, right, caseSensitive) == 0;
            }
            if (left.GetType() != right.GetType() && IsDate(left) && IsDate(right))
            {
                return Compare(left, right, caseSensitive) == 0;
            }
            return left.Equals(right);
        }
    }

    public class IsLessThanOperator : ComparisonOperator
    {
        public override string Name { get { return "<"; } }

        internal override bool Test(int comparison) { return comparison < 0; }
    }

    public class IsLessThanOrEqualToOperator : ComparisonOperator
    {
        public override string Name { get { return "<="; } }

        internal override bool Test(int comparison) { return comparison <= 0; }
    }

    public class IsGreaterThanOperator : ComparisonOperator
    {
        public override string Name { get { return ">"; } }

        internal override bool Test(int comparison) { return comparison > 0; }
    }

    public class IsGreaterThanOrEqualToOperator : ComparisonOperator
    {
        public override string Name { get { return ">="; } }

        internal override bool Test(int comparison) { return comparison >= 0; }
    }

    /// <summary>
    /// Equality ("=="): numbers by value, strings ordinally, anything else through Equals. With
    /// ANSI_Nulls off, null equals null and differs from every value; with it on, a null operand
    /// gives null.
    /// </summary>
    public class IsEqualToOperator : ComparisonOperator
    {
        public override string Name { get { return "=="; } }

        internal override bool AcceptsNulls { get { return true; } }

        internal override bool Test(int comparison) { return comparison == 0; }

        public override object Evaluate(object[] Values, bool IsCaseSensitive)
        {
            bool leftNull = ExpressionTree.IsNull(Values[0]);
            bool rightNull = ExpressionTree.IsNull(Values[1]);
            if (leftNull || rightNull)
            {
                return ExpressionTree.ANSI_Nulls ? (object)DBNull.Value : leftNull == rightNull;
            }
            return AreEqual(Values[0], Values[1], IsCaseSensitive);
        }
    }

    /// <summary>Equality written "=".</summary>
    public class IsBasicEqualToOperator : IsEqualToOperator
    {
        public override string Name { get { return "="; } }
    }

    /// <summary>Inequality ("!="), the negation of IsEqualToOperator.</summary>
    public class IsNotEqualToOperator : ComparisonOperator
    {
        public override string Name { get { return "!="; } }

        internal override bool AcceptsNulls { get { return true; } }

        internal override bool Test(int comparison) { return comparison != 0; }

        public override object Evaluate(object[] Values, bool IsCaseSensitive)
        {
            bool leftNull = ExpressionTree.IsNull(Values[0]);
            bool rightNull = ExpressionTree.IsNull(Values[1]);
            if (leftNull || rightNull)
            {
                return ExpressionTree.ANSI_Nulls ? (object)DBNull.Value : leftNull != rightNull;
            }
            return !AreEqual(Values[0], Values[1], IsCaseSensitive);
        }
    }

    /// <summary>Inequality written "&lt;&gt;".</summary>
    public class IsBasicNotEqualToOperator : IsNotEqualToOperator
    {
        public override string Name { get { return "<>"; } }
    }

    /// <summary>
    /// Boolean operators with three-valued logic: a null operand gives null unless the other
    /// operand already decides the result.
    /// </summary>
    public abstract class LogicalOperator : Operator
    {
        internal LogicalOperator()
        {
        }

        internal override bool AcceptsNulls { get { return true; } }

        public override Type GetReturnType(Type[] types) { return typeof(bool); }

        protected internal override bool InputTypeSupported(Type Type, int Index)
        {
            return Type == typeof(bool) || Type == typeof(object);
        }

        /// <summary>null for a null operand, otherwise the operand as a bool.</summary>
        internal static bool? ToBool(object value)
        {
            return ExpressionTree.IsNull(value) ? (bool?)null : Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        internal static object Box(bool? value)
        {
            return value.HasValue ? (object)value.Value : DBNull.Value;
        }
    }

    public class AndOperator : LogicalOperator
    {
        public override string Name { get { return "AND"; } }

        internal override int Precedence { get { return 2; } }

        public override object Evaluate(object[] values)
        {
            return Box(ToBool(values[0]) & ToBool(values[1]));
        }
    }

    public class OrOperator : LogicalOperator
    {
        public override string Name { get { return "OR"; } }

        internal override int Precedence { get { return 1; } }

        public override object Evaluate(object[] values)
        {
            return Box(ToBool(values[0]) | ToBool(values[1]));
        }
    }

    /// <summary>Prefix NOT; it takes a whole comparison, so NOT a = b is NOT (a = b).</summary>
    public class NotOperator : LogicalOperator
    {
        public override string Name { get { return "NOT"; } }

        internal override int Precedence { get { return 3; } }

        internal override bool IsModifier { get { return true; } }

        public override object Evaluate(object[] values)
        {
            return Box(!ToBool(values[0]));
        }
    }
}
