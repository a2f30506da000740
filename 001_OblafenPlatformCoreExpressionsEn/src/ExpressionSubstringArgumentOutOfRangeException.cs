using USP.Express.Pro.Exceptions;
using Oblafen.Platform.Core.Expressions.Engine.Properties;

namespace Oblafen.Platform.Core.Expressions.Engine
{
    /// <summary>
    /// Raised when a substring-style function is given bounds that fall outside its string. The
    /// message names the function and the string.
    /// </summary>
    public class ExpressionSubstringArgumentOutOfRangeException : EvaluateException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExpressionSubstringArgumentOutOfRangeException"/> class.
        /// </summary>
        /// <param name="function">The function.</param>
        /// <param name="theString">The string.</param>
        public ExpressionSubstringArgumentOutOfRangeException(string function, string theString)
            : base(GetMessage(function, theString))
        {
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <param name="function">The function.</param>
        /// <param name="theString">The string.</param>
        /// <returns></returns>
        public static string GetMessage(string function, string theString)
        {
            // A null string is shown as the text "null" so the message still formats.
            if (theString == null)
            {
                theString = "null";
            }

            return string.Format(Resources.SubstringArgumentError,
                                            function, theString);
        }
    }
}
