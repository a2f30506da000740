using System;
using System.Collections.ObjectModel;

namespace Oblafen.Platform.Core.Expressions.Engine
{
    /// <summary>
    /// Pre-parses a string representing an expression.  This removes all unecessary white space
    /// from the expresion for faster parses later.
    /// </summary>
    internal class PreParseResult
    {
        #region Private Member Variables
        /// <summary>
        /// This is the compacted form; positions reported against it must go through
        /// GetOriginalCharacterPosition.
        /// </summary>
        private string _normalizedExpressionString;
        private Collection<VariableReplacement> _variableReplacements;
        private Collection<ParseError> _errors;
        #endregion Private Member Variables

        #region Public Constructors

        /// <summary>
        /// Creates an instance of this class using the normalized (compressed) form of the expression and
        /// the subset of variables that had to be renamed during the compression operation.  This is passed
        /// to the actual parser for additional work.
        /// </summary>
        /// <param name="normalizedExpressionString">The normalized form of the provided expression.</param>
        /// <param name="variableReplacements">A collection of the new ids contained in the normalized expression.</param>
        /// <param name="errors">The errors found while normalizing the expression.</param>
        public PreParseResult(String normalizedExpressionString, Collection<VariableReplacement> variableReplacements, Collection<ParseError> errors)
        {
            _normalizedExpressionString = normalizedExpressionString;
            _variableReplacements = variableReplacements;
            // Stored by reference; a null collection makes Successful throw.
            _errors = errors;
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// The pre-parsed form of the original expression that will be passed to the
        /// Comet parser.
        /// </summary>
        public String NormalizedExpressionString
        {
            get
            {
                return _normalizedExpressionString;
            }
        }

        /// <summary>
        /// A collection of all the variables that were renamed.  This will include the original id that
        /// appeared in the expression and the new name that was rebound to.
        /// </summary>
        public Collection<VariableReplacement> VariableReplacements
        {
            get
            {
                return _variableReplacements;
            }
        }
        /// <summary>
        /// Collection of errors returned by pre parsing ExpressionString
        /// </summary>
        public Collection<ParseError> Errors
        {
            get { return _errors; }
        }
        /// <summary>
        /// A flag that indicates the result of the pre-parse.  It is true when
        /// the pre-parse produced no errors.
        /// </summary>
        public bool Successful
        {
            get
            {
                return _errors.Count == 0;
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Searches the sub-collection of variables to find if any of these indeces
        /// contains our expression variable id indecex.  We must do this because 
        /// some of the sub ids may have been removed during a renaming operation.
        /// </summary>
        /// <param name="id">The id of the variable to be tested.</param>
        /// <param name="position">The position of the variable to be tested.</param>
        /// <returns>The actual set of indeces of the sub-variables of this id.</returns>
        public SubIdIndexCollection GetReplacedSubIdIndexes(ExpressionVariableId id, int position)
        {
            // Stays empty when no replacement lies inside the id's span.
            SubIdIndexCollection subIndexes = new SubIdIndexCollection();
            
            // A replacement counts only if it lies wholly inside the id's text in the normalized
            // string, from position to position plus the id's length. For example, an id of length
            // 10 at position 4 takes replacements in 4..14.
            foreach (VariableReplacement renameResult in _variableReplacements)
            {
                //If this renamed id is within the boundaries of our sub id then we have something 
                //to test.
                if (renameResult.NewPosition >= position && renameResult.NewPosition + renameResult.NewName.Length <= position + id.ToString().Length)
                {
                    //Determine if the index is in the subvariables collection.
                    int index = id.GetSubIdIndex(renameResult.NewPosition - position);

                    //Only a non-negative index refers to a sub-variable.
                    if (index >= 0)
                        subIndexes.Add(index);
                }
            }

            // Duplicates are added as found; the order follows the replacement list.
            return subIndexes;
        }


        /// <summary>
        /// Calculates the original character position, based on what we had before normalization, and the recorded replacements from normalization.
        /// </summary>
        /// <param name="normalizedCharacterPosition">The character position of the normalized expression</param>
        /// <returns>The corresponding character position with the original expression</returns>
        /// <remarks>
        /// The calculated character position could be innaccurate if the problem we are trying
        /// to locate resides within a variable name (ie: the expression is: "{ant&lt;&gt;}]" and the error is at the '&gt;' char.  
        /// Normlized expression is like "v1]" and parser tells us that ']' is the char causing the error.  Adding back in the whitespace
        /// results in "{v1]}", and the ']' symbol, yes the correct symbol in question, is at char position 3.  But it is inside the variable name 
        /// surrounded by those special curley brackets - hence the reason we got the name invalid exception.
        /// However, in the situation where the parser is telling us about a normalized operator or function etc, then the
        /// original character position will be correct.  Some rules for whitespace affecting character position:
        /// 1. If the whitespace is directly before or after (never inside) of a binary operator, then this is the cause of all inaccuracies.
        /// 2. If the whitespace is directly before (never during or after) a function, then it is also the cause of any innaccuracies.
        /// eg:  UPPER(" a") yields the formula "U(\"a\"" and gets parser error that '(' was expected.  Since the original position is 9,
        /// that is what gets returned.
        /// 3. If it's a variable names that creates the innaccuracy, then the Parse method must perform additional checks for innaccuracy
        /// and modify the exception accordingly.  (name invalid exceptions etc.)
        /// </remarks>
        public int GetOriginalCharacterPosition(int normalizedCharacterPosition)
        {
            // Only replacements that end at or before the position shift it, so positions inside a
            // name stay inexact.
            int originalCharacterPosition = normalizedCharacterPosition;

            // Find all variable replacements BEFORE normalizedCharacterPosition.
            foreach (VariableReplacement variableReplacement in VariableReplacements)
            {
                // If the new position + new name length (ie end of name in normalized string) <= normalizedCharacterPosition then 
                // we know the replacement occurred before normalizedCharacterPosition, therefore we accumulate the whitespace in 
                // adjust originalCharacterPosition
                if (variableReplacement.NewPosition + variableReplacement.NewName.Length <= normalizedCharacterPosition)
                    originalCharacterPosition += variableReplacement.OldName.Length - variableReplacement.NewName.Length;
            }

            // Each earlier replacement adds old length minus new length. For example, "{ant }"
            // renamed "v1" at position 0 turns normalized position 5 into 5 + (6 − 2) = 9.
            return originalCharacterPosition;
        }

        #endregion Public Methods
        /// <summary>
        /// Records one rename made while compacting, giving both names and positions so lengths and
        /// offsets can be mapped between the two strings.
        /// </summary>
        internal class VariableReplacement
        {
            #region Private Variables

            private String _oldName;
            private String _newName;
            private int _oldPosition;
            private int _newPosition;

            #endregion Private Variables

            #region Public Constructor

            public VariableReplacement(String oldName, String newName, int oldPosition, int newPosition)
            {
                _oldName = oldName;
                _newName = newName;
                _oldPosition = oldPosition;
                _newPosition = newPosition;
            }

            #endregion Public Constructor

            #region Public Properties

            /// <summary>
            /// The new name of the variable.
            /// </summary>
            public String NewName
            {
                get
                {
                    return _newName;
                }
            }

            /// <summary>
            /// The old name of the variable.
            /// </summary>
            public String OldName
            {
                get
                {
                    return _oldName;
                }
            }

            /// <summary>
            /// The position of the variable in the original expresion.
            /// </summary>
            public int OldPosition
            {
                get
                {
                    return _oldPosition;
                }
            }

            /// <summary>
            /// The position of the variable in the new expression.
            /// </summary>
            public int NewPosition
            {
                get
                {
                    return _newPosition;
                }
            }

            #endregion Public Properties
        }
    }
}
