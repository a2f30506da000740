using System;

namespace Oblafen.Platform.Core.Expressions.Engine
{
    /// <summary>
    /// This class provides a description of an error that occured while parsing
    /// an expression.  This class is returned in the ErrorContent collection
    /// on a Parse Result object when calling the Parse method of the Expression Engine
    /// class.  This provides developer the ability to notify the user when there is a 
    /// problem during their parsing operation and how to correctly identify and resolve 
    /// the problem.
    /// </summary>
    public class ParseError
    {
        #region Private Variables

        /// <summary>
        /// Null when the error came from a message rather than an exception.
        /// </summary>
        private Exception _parseException;
        /// <summary>
        /// Zero is also the value when no position was given, so it cannot be told apart from an
        /// error at the first character.
        /// </summary>
        private int _invalidCharacterPosition = 0;
        private String _message = String.Empty;

        #endregion Private Variables

        #region Internal Constructors

        /// <summary>
        /// Creates a ParseError instance using a Comet exception to load the string local
        /// information about the error.  The error is also tied back to the original expression
        /// string that is being parsed by the Expression Engine using the 
        /// invalidCharacterPosition argument.
        /// </summary>
        /// <param name="parseException">The exception that represents the error during the parse process.</param>
        /// <param name="invalidCharacterPosition">The character position in the expression where the error occurred.</param>
        internal ParseError(Exception parseException, int invalidCharacterPosition)
        {
            _parseException = parseException;
            // The message is copied at construction, so later changes to the exception's message
            // are not seen. A null exception throws here.
            _message = parseException.Message;
            _invalidCharacterPosition = invalidCharacterPosition;
        }

        /// <summary>
        /// Creates a ParseError instance using a locally defined error message to represent
        /// the problem that occurred during the expression parse.
        /// </summary>
        /// <param name="errorMessage">A local error message describing the parse problem.</param>
        internal ParseError(String errorMessage)
        {
            // The position is left at 0 by this constructor.
            _message = errorMessage;
        }

        /// <summary>
        /// Creates a ParseError instance using a loal error message and identifies the position
        /// where the error occurs in the expression during parsing.
        /// </summary>
        /// <param name="errorMessage">A local error message describing the parse problem.</param>
        /// <param name="invalidCharacterPosition">The character position in the expression that cause the error.</param>
        internal ParseError(String errorMessage, int invalidCharacterPosition)
        {
            _message = errorMessage;
            _invalidCharacterPosition = invalidCharacterPosition;
        }

        #endregion Internal Constructors

        #region Public Properties

        /// <summary>
        /// The character position in the expression string where the error occurred.
        /// </summary>
        public int InvalidCharacterPosition
        {
            get
            {
                return _invalidCharacterPosition;
            }
        }

        /// <summary>
        /// A string representing the reason for the error that occurred.
        /// </summary>
        public string Message
        {
            get
            {
                return _message;
            }
        }

        /// <summary>
        /// The original Comet exception if one caused the parse error.
        /// </summary>
        internal Exception Exception
        {
            get
            {
                return _parseException;
            }
        }

        #endregion Public Properties
    }
}
