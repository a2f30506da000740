// Stand-in for the USP.Express.Pro expression-parser library: its built-in functions.
using System;
using System.Globalization;
using USP.Express.Pro.Constants;

namespace USP.Express.Pro.Functions
{
    /// <summary>
    /// A function of numbers that computes in double.
    /// </summary>
    public abstract class MathFunction : Function
    {
        private readonly string _name;
        private readonly string _syntax;
        private readonly string _description;

        internal MathFunction(string name, string syntax, string description)
        {
            _name = name;
            _syntax = syntax;
            _description = description;
        }

        public override string Name { get { return _name; } }

        public override string Syntax { get { return _syntax; } }

        public override string Description { get { return _description; } }

        public override GroupType Group { get { return GroupType.Math; } }

        protected internal override bool InputTypeSupported(Type Type, int Index)
        {
            return TypeConverter.IsNumeric(Type);
        }

        public override object Evaluate(object[] Values)
        {
            double[] arguments = new double[Values.Length];
            for (int i = 0; i < Values.Length; i++)
            {
                arguments[i] = Convert.ToDouble(Values[i], CultureInfo.InvariantCulture);
            }
            return Compute(arguments);
        }

        internal abstract double Compute(double[] x);

        internal const double DegreesPerRadian = 180.0 / Math.PI;
    }

    public class AbsFunction : MathFunction
    {
        public AbsFunction() : base("Abs", "Abs(number)", "Returns the absolute value of a number.") { }

        public override object Evaluate(object[] Values)
        {
            if (Values[0] is decimal)
            {
                return Math.Abs((decimal)Values[0]);
            }
            return base.Evaluate(Values);
        }

        internal override double Compute(double[] x) { return Math.Abs(x[0]); }
    }

    public class RoundFunction : MathFunction
    {
        public RoundFunction() : base("Round", "Round(number[, digits])", "Rounds a number to the nearest integer or to the given number of fractional digits.") { }

        public override bool MultArgsSupported(int nCount) { return nCount == 1 || nCount == 2; }

        protected internal override bool InputTypeSupported(Type Type, int Index)
        {
            return Index == 0 ? TypeConverter.IsNumeric(Type) : TypeConverter.CanConvert(Type, typeof(int));
        }

        public override object Evaluate(object[] Values)
        {
            int digits = Values.Length > 1 ? Convert.ToInt32(Values[1], CultureInfo.InvariantCulture) : 0;
            if (Values[0] is decimal)
            {
                return Math.Round((decimal)Values[0], digits);
            }
            return Math.Round(Convert.ToDouble(Values[0], CultureInfo.InvariantCulture), digits);
        }

        internal override double Compute(double[] x) { return Math.Round(x[0]); }
    }

    public class LnFunction : MathFunction
    {
        public LnFunction() : base("Ln", "Ln(number)", "Returns the natural logarithm of a number.") { }

        internal override double Compute(double[] x) { return Math.Log(x[0]); }
    }

    /// <summary>Log(x) is the natural logarithm; Log(x, base) the logarithm in that base.</summary>
    public class LogFunction : MathFunction
    {
        public LogFunction() : base("Log", "Log(number[, base])", "Returns the logarithm of a number, natural or in the given base.") { }

        public override bool MultArgsSupported(int nCount) { return nCount == 1 || nCount == 2; }

        internal override double Compute(double[] x) { return x.Length > 1 ? Math.Log(x[0], x[1]) : Math.Log(x[0]); }
    }

    public class Log10Function : MathFunction
    {
        public Log10Function() : base("Log10", "Log10(number)", "Returns the base 10 logarithm of a number.") { }

        internal override double Compute(double[] x) { return Math.Log10(x[0]); }
    }

    public class PowerFunction : MathFunction
    {
        public PowerFunction() : base("Power", "Power(number, exponent)", "Returns a number raised to a power.") { }

        public override bool MultArgsSupported(int nCount) { return nCount == 2; }

        internal override double Compute(double[] x) { return Math.Pow(x[0], x[1]); }
    }

    public class ExpFunction : MathFunction
    {
        public ExpFunction() : base("Exp", "Exp(number)", "Returns e raised to the given power.") { }

        internal override double Compute(double[] x) { return Math.Exp(x[0]); }
    }

    public class SqrtFunction : MathFunction
    {
        public SqrtFunction() : base("Sqrt", "Sqrt(number)", "Returns the square root of a number.") { }

        internal override double Compute(double[] x) { return Math.Sqrt(x[0]); }
    }

    /// <summary>The trigonometric functions take angles in degrees, as the Arc* functions return them.</summary>
    public class SinFunction : MathFunction
    {
        public SinFunction() : base("Sin", "Sin(degrees)", "Returns the sine of an angle in degrees.") { }

        internal override double Compute(double[] x) { return Math.Sin(x[0] / DegreesPerRadian); }
    }

    public class CosFunction : MathFunction
    {
        public CosFunction() : base("Cos", "Cos(degrees)", "Returns the cosine of an angle in degrees.") { }

        internal override double Compute(double[] x) { return Math.Cos(x[0] / DegreesPerRadian); }
    }

    public class TanFunction : MathFunction
    {
        public TanFunction() : base("Tan", "Tan(degrees)", "Returns the tangent of an angle in degrees.") { }

        internal override double Compute(double[] x) { return Math.Tan(x[0] / DegreesPerRadian); }
    }

    public class CotFunction : MathFunction
    {
        public CotFunction() : base("Cot", "Cot(degrees)", "Returns the cotangent of an angle in degrees.") { }

        internal override double Compute(double[] x) { return 1.0 / Math.Tan(x[0] / DegreesPerRadian); }
    }

    public class ArcCosFunction : MathFunction
    {
        public ArcCosFunction() : base("ArcCos", "ArcCos(number)", "Returns the angle in degrees whose cosine is the number.") { }

        internal override double Compute(double[] x) { return Math.Acos(x[0]) * DegreesPerRadian; }
    }

    public class ArcCotFunction : MathFunction
    {
        public ArcCotFunction() : base("ArcCot", "ArcCot(number)", "Returns the angle in degrees whose cotangent is the number.") { }

        internal override double Compute(double[] x) { return (Math.PI / 2 - Math.Atan(x[0])) * DegreesPerRadian; }
    }

    public class ArcSinFunction : MathFunction
    {
        public ArcSinFunction() : base("ArcSin", "ArcSin(number)", "Returns the angle in degrees whose sine is the number.") { }

        internal override double Compute(double[] x) { return Math.Asin(x[0]) * DegreesPerRadian; }
    }

    public class ArcTanFunction : MathFunction
    {
        public ArcTanFunction() : base("ArcTan", "ArcTan(number)", "Returns the angle in degrees whose tangent is the number.") { }

        internal override double Compute(double[] x) { return Math.Atan(x[0]) * DegreesPerRadian; }
    }

    /// <summary>
    /// IF(condition, whenTrue, whenFalse). A null condition counts as false; the chosen branch
    /// is returned even when the other is null.
    /// </summary>
    public class IFFunction : Function
    {
        public override string Name { get { return "IF"; } }

        public override string Syntax { get { return "IF(condition, valueIfTrue, valueIfFalse)"; } }

        public override string Description { get { return "Returns the second argument when the condition is true, else the third."; } }

        public override GroupType Group { get { return GroupType.Logical; } }

        public override bool MultArgsSupported(int nCount) { return nCount == 3; }

        protected internal override bool InputTypeSupported(Type Type, int Index)
        {
            return Index != 0 || Type == typeof(bool) || Type == typeof(object);
        }

        public override Type GetReturnType(Type[] Types)
        {
            return TypeConverter.Wider(Types[1], Types[2]) ?? typeof(object);
        }

        public override bool IsNullable(object[] Values) { return false; }

        public override object Evaluate(object[] Values)
        {
            bool condition = !ExpressionTree.IsNull(Values[0]) && Convert.ToBoolean(Values[0], CultureInfo.InvariantCulture);
            return condition ? Values[1] : Values[2];
        }
    }

    /// <summary>
    /// IsNull(value) tells whether the value is null (or DBNull); IsNull(value, replacement)
    /// gives the replacement for a null value and the value otherwise.
    /// </summary>
    public class IsNullFunction : Function
    {
        public override string Name { get { return "IsNull"; } }

        public override string Syntax { get { return "IsNull(value[, replacement])"; } }

        public override string Description { get { return "Tells whether a value is null, or replaces a null value with the second argument."; } }

        public override GroupType Group { get { return GroupType.Logical; } }

        public override bool MultArgsSupported(int nCount) { return nCount == 1 || nCount == 2; }

        protected internal override bool InputTypeSupported(Type Type, int Index) { return true; }

        public override Type GetReturnType(Type[] Types)
        {
            return Types.Length == 1 ? typeof(bool) : TypeConverter.Wider(Types[0], Types[1]) ?? typeof(object);
        }

        public override bool IsNullable(object[] Values) { return false; }

        public override object Evaluate(object[] Values)
        {
            bool isNull = ExpressionTree.IsNull(Values[0]);
            if (Values.Length == 1)
            {
                return isNull;
            }
            return isNull ? Values[1] : Values[0];
        }
    }

    /// <summary>A function of one string that gives a string.</summary>
    public abstract class TextFunction : Function
    {
        public override GroupType Group { get { return GroupType.Text; } }

        protected internal override bool InputTypeSupported(Type Type, int Index)
        {
            return TypeConverter.CanConvert(Type, typeof(string));
        }

        public override Type GetReturnType(Type[] Types) { return typeof(string); }

        public override object Evaluate(object[] Values)
        {
            // Not Convert.ToString: a value of a type declared object may be a date wrapper whose
            // IConvertible.ToString refuses; its own ToString() is used instead.
            IFormattable formattable = Values[0] as IFormattable;
            return Compute(Values[0] as string ?? (formattable != null ? formattable.ToString(null, CultureInfo.InvariantCulture) : Values[0].ToString()));
        }

        internal abstract string Compute(string text);
    }

    public class UpperFunction : TextFunction
    {
        public override string Name { get { return "Upper"; } }

        public override string Syntax { get { return "Upper(string)"; } }

        public override string Description { get { return "Converts a string to upper case."; } }

        internal override string Compute(string text) { return text.ToUpper(CultureInfo.InvariantCulture); }
    }

    public class TrimFunction : TextFunction
    {
        public override string Name { get { return "Trim"; } }

        public override string Syntax { get { return "Trim(string)"; } }

        public override string Description { get { return "Removes white space from both ends of a string."; } }

        internal override string Compute(string text) { return text.Trim(); }
    }

    /// <summary>Today() is the local date at midnight.</summary>
    public class TodayFunction : Function
    {
        public override string Name { get { return "Today"; } }

        public override string Syntax { get { return "Today()"; } }

        public override string Description { get { return "Returns the current date with the time set to midnight."; } }

        public override GroupType Group { get { return GroupType.Date; } }

        public override bool MultArgsSupported(int nCount) { return nCount == 0; }

        protected internal override bool InputTypeSupported(Type Type, int Index) { return false; }

        public override Type GetReturnType(Type[] Types) { return typeof(DateTime); }

        public override object Evaluate(object[] Values) { return DateTime.Today; }
    }

    /// <summary>A date part; dates are read through IConvertible, so any date-like value works.</summary>
    public abstract class DatePartFunction : Function
    {
        public override GroupType Group { get { return GroupType.Date; } }

        protected internal override bool InputTypeSupported(Type Type, int Index)
        {
            return Index == 0 && (TypeConverter.CanConvert(Type, typeof(DateTime?)) || Type == typeof(object));
        }

        public override Type GetReturnType(Type[] Types) { return typeof(int); }

        public override object Evaluate(object[] Values)
        {
            return Part(Convert.ToDateTime(Values[0], CultureInfo.InvariantCulture));
        }

        internal abstract int Part(DateTime date);
    }

    public class YearFunction : DatePartFunction
    {
        public override string Name { get { return "Year"; } }

        public override string Syntax { get { return "Year(date)"; } }

        public override string Description { get { return "Returns the year of a date."; } }

        internal override int Part(DateTime date) { return date.Year; }
    }

    public class MonthFunction : DatePartFunction
    {
        public override string Name { get { return "Month"; } }

        public override string Syntax { get { return "Month(date)"; } }

        public override string Description { get { return "Returns the month (1-12) of a date."; } }

        internal override int Part(DateTime date) { return date.Month; }
    }
}
