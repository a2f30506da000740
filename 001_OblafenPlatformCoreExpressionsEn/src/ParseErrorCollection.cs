using System.Collections.ObjectModel;
namespace Oblafen.Platform.Core.Expressions.Engine
{
    /// <summary>
    /// This class is a collection of errors that represent the null parse errors
    /// found during the Parse operation.
    /// </summary>
    public class ParseErrorCollection : Collection<ParseError>
    {
        #region Public Constructors

        /// <summary>
        /// Creates an instance of a ParseErrorCollection that be used to output
        /// errors that occurred during a parse operation.
        /// </summary>
        public ParseErrorCollection()
        {
        }
        #endregion Public Constructors
    }
}
