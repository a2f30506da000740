// Stand-in for the USP.Express.Pro expression-parser library: the exceptions its parser and evaluator throw.
using System;

namespace USP.Express.Pro.Exceptions
{
    /// <summary>
    /// A formula that cannot be parsed. InvalidCharacterPosition is the 0-based index of the
    /// offending character in the string given to Parser.Parse.
    /// </summary>
    [Serializable]
    public class ParseException : Exception
    {
        public ParseException(string message, int invalidCharacterPosition)
            : base(message)
        {
            InvalidCharacterPosition = invalidCharacterPosition;
        }

        public int InvalidCharacterPosition { get; private set; }
    }

    /// <summary>
    /// A failure while a parsed tree is evaluated.
    /// </summary>
    [Serializable]
    public class EvaluateException : Exception
    {
        public EvaluateException()
            : base("The expression could not be evaluated.")
        {
        }

        public EvaluateException(string message)
            : base(message)
        {
        }

        public EvaluateException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }

    [Serializable]
    public class InvalidArgumentException : EvaluateException
    {
        public InvalidArgumentException()
            : base("A function or operator was given an invalid argument.")
        {
        }

        public InvalidArgumentException(string message)
            : base(message)
        {
        }
    }

    [Serializable]
    public class ArgumentOutOfRangeException : EvaluateException
    {
        public ArgumentOutOfRangeException()
            : base("An argument or result is outside the allowed range.")
        {
        }

        public ArgumentOutOfRangeException(string message)
            : base(message)
        {
        }
    }
}
