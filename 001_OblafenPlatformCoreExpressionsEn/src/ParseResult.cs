namespace Oblafen.Platform.Core.Expressions.Engine
{
    /// <summary>
    /// The result of a parse operation.  This will be IsValid = false and
    /// a set of errors on the operation could not be executed.
    /// </summary>
    public class ParseResult
    {
        #region Private Member Variables
        /// <summary>
        /// May be kept even when errors exist, so check IsValid before evaluating.
        /// </summary>
        private Expression _expression;
        private ParseErrorCollection _errorContent;
        #endregion Private Member Variables

        #region Internal Constructors

        /// <summary>
        /// Creates a ParseResult object instance using the expression that resulted from the
        /// parse operation.
        /// </summary>
        /// <param name="expression">The expression that represents the compiled form of the 
        /// string provided to the Parse method.</param>
        internal ParseResult(Expression expression)
        {
            // An empty collection makes IsValid true.
            _expression = expression;
            _errorContent = new ParseErrorCollection();
        }

        /// <summary>
        /// Creates a ParseResult object instance using the expression that resulted from the
        /// parse operation as well as the collection of errors from the parsing operation.
        /// </summary>
        /// <param name="expression">The expression that represents the compiled form of the 
        /// string provided to the Parse method.</param>
        /// <param name="parseErrorCollection">The collection of errors that occurred during the parse operation.</param>
        internal ParseResult(Expression expression, ParseErrorCollection parseErrorCollection)
        {
            _expression = expression;
            // The caller's collection is stored as is, so later additions to it change IsValid. A
            // null collection makes IsValid throw.
            _errorContent = parseErrorCollection;
        }

        /// <summary>
        /// Creates a ParseResult object instance using the expression that resulted from the
        /// parse operation as well as a single error from the parsing operation.
        /// </summary>
        /// <param name="expression">The expression that represents the compiled form of the 
        /// string provided to the Parse method.</param>
        /// <param name="parseError">A single error that occurred during the parsing operation.</param>
        internal ParseResult(Expression expression, ParseError parseError)
        {
            _expression = expression;
            _errorContent = new ParseErrorCollection();
            // A single error always makes IsValid false.
            _errorContent.Add(parseError);
        }
        #endregion Internal Constructors

        #region Public Properties

        /// <summary>
        /// Indication of the parsing operation was successful or not.  If IsValid == false
        /// the ErrorCount should contain some number &gt; 0.  Otherwise, the expression property of
        /// the object is not null and can be evaluated.
        /// </summary>
        public bool IsValid
        {
            // Validity depends only on the error count, not on whether Expression is null.
            get
            {
                //The operation was valid if it had no parse errors.
                return _errorContent.Count == 0;
            }
        }

        /// <summary>
        /// The parsed form of the original string provided to the Expression Engine.
        /// </summary>
        public Expression Expression
        {
            get
            {
                return _expression;
            }
        }

        /// <summary>
        /// A collection of the error objects that are encountered during a parsing
        /// operation.  Each error object contains a description of the problem and
        /// the position in the source expression string where the error occurred.
        /// </summary>
        public ParseErrorCollection ErrorContent
        {
            get
            {
                return _errorContent;
            }
        }

        #endregion
    }


}
