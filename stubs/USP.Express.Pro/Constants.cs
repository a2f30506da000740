// Stand-in for the USP.Express.Pro expression-parser library: constants and function groups.
using System;

namespace USP.Express.Pro
{
    /// <summary>
    /// A named value that a formula may use; names are matched ignoring case.
    /// </summary>
    public abstract class Constant
    {
        public abstract string Name { get; }

        public abstract object Value { get; }

        public virtual Type Type
        {
            get { return Value.GetType(); }
        }
    }
}

namespace USP.Express.Pro.Constants
{
    /// <summary>
    /// The group a function is listed under.
    /// </summary>
    public enum GroupType
    {
        Math,
        Logical,
        Convert,
        Text,
        Date,
        Time,
        Duration
    }

    public class PiConstant : Constant
    {
        public override string Name { get { return "pi"; } }

        public override object Value { get { return Math.PI; } }
    }

    public class EConstant : Constant
    {
        public override string Name { get { return "e"; } }

        public override object Value { get { return Math.E; } }
    }

    public class TrueConstant : Constant
    {
        public override string Name { get { return "true"; } }

        public override object Value { get { return true; } }
    }

    public class FalseConstant : Constant
    {
        public override string Name { get { return "false"; } }

        public override object Value { get { return false; } }
    }
}
