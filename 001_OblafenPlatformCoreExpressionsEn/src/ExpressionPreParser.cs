/*
 * Rewrites an expression so each brace-delimited variable reference becomes the text of the single
 * id the provider manager resolves it to. PreParse walks the characters once, tracking
 * double-quoted strings, and the static helpers decide token bounds from runs of braces, where
 * doubled braces are escapes. A token right after "name." is resolved under that prefix.
 * Unresolved or ambiguous tokens are copied unchanged and reported as errors.
 */
using System;
using System.Collections.Generic;
using System.Text;
using USP.Express.Pro;
using System.Collections.ObjectModel;
using System.Globalization;

namespace Oblafen.Platform.Core.Expressions.Engine
{
    // Curly braces inside a variable name must be escaped by doubling up
    //     ie   'easy' vs 'e{{a}}sy'
    class ExpressionPreParser
    {
        internal const char VariableNameStartDelimiter = '{';
        internal const char VariableNameEndDelimiter = '}';

        internal static readonly string VariableNameStartDelimiterEscape = new string(VariableNameStartDelimiter, 2);
        internal static readonly string VariableNameEndDelimiterEscape = new string(VariableNameEndDelimiter, 2);

        private ExpressionVariableProviderManager _expressionVariableProviderManager;

        internal ExpressionPreParser(ExpressionVariableProviderManager expressionVariableProviderManager)
        {
            _expressionVariableProviderManager = expressionVariableProviderManager;
        }

        internal PreParseResult PreParse(string expressionString)
        {
            Collection<PreParseResult.VariableReplacement> replacements = new Collection<PreParseResult.VariableReplacement>();
            Collection<ParseError> errors = new Collection<ParseError>();
            char[] expressionCharArray = expressionString.ToCharArray();
            StringBuilder normalizedStringBuilder = new StringBuilder();
            bool inString = false;
            bool inEscapingContext = false;
            int pos = 0;
            // Running total of original token length minus replacement length, used to map an
            // original position to its place in the normalized text.
            int lengthDifference = 0;

            while (pos < expressionCharArray.Length)
            {
                string variableName;
                // Testing inString first means braces inside a quoted literal are copied as plain
                // characters and never looked up.
                if (!inString && GetVariableName(expressionCharArray, pos, out variableName))
                {
                    // The prefix is read from the text written so far, so for "{A}.{B}" it is A's
                    // replacement text rather than the original braces.
                    ExpressionVariableId prefixVariableId = ExtractPrefixId(normalizedStringBuilder.ToString());
                    IList<ExpressionVariableId> ids = _expressionVariableProviderManager.GetVariableIds(ExtractVariableName(variableName), prefixVariableId);

                    if (ids.Count == 1)
                    {
                        //ids[0] gives us the global id of the variable.
                        ExpressionVariableId defaultVariableId = ids[0];

                        // SubId count can't be zero because our constructor won't allow that.  
                        // Only add the top level since we are only trying to get a unique text
                        // value to identify the object once it hits the parser.
                        string value = defaultVariableId.TopLevelSubId.ToString();

                        normalizedStringBuilder.Append(value);

                        // Example: in "{Unit Price} * {Qty}", if the 12-character first token
                        // becomes 2 characters, lengthDifference becomes 10, and "{Qty}" at
                        // original position 15 is recorded at 5, right after the 5 characters
                        // written so far.
                        replacements.Add(new PreParseResult.VariableReplacement(variableName, 
                            value, pos, pos - lengthDifference));

                        pos += variableName.Length;
                        lengthDifference += variableName.Length - value.Length;
                    }
                    else if (ids.Count == 0)
                    {
                        // No match: the error keeps the original position, and the braces stay so
                        // the later parse sees the token unchanged.
                        string message = string.Format(CultureInfo.CurrentCulture, Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.VariableNotFoundWithArgument, variableName, expressionString, pos); 
                        ParseError parseError = new ParseError(message, pos);
                        errors.Add(parseError);
                        normalizedStringBuilder.Append(new string(expressionCharArray, pos, variableName.Length));
                        pos += variableName.Length;
                    }
                    else // ids.Count > 1
                    {
                        // Several matches, such as two variables with the same display name in a
                        // DefaultVariableProvider tree, give an error rather than a guess.
                        string message = string.Format(CultureInfo.CurrentCulture, Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.MultipleVariablesFound, variableName); 
                        ParseError parseError = new ParseError(message, pos);
                        errors.Add(parseError);
                        normalizedStringBuilder.Append(new string(expressionCharArray, pos, variableName.Length));
                        pos += variableName.Length;
                    }
                }
                else
                {
                    // Inside a string, a backslash marks the next character as escaped, so \" does
                    // not end the string; outside a string only a double quote matters.
                    if (inString)
                    {
                        if (inEscapingContext)
                        {
                            inEscapingContext = false;
                        }
                        else if (expressionCharArray[pos] == '\\') // Means its an escape character
                        {
                            inEscapingContext = true;
                        }
                        else if (expressionCharArray[pos] == '"')
                        {
                            inString = false;
                        }
                    }
                    else if (expressionCharArray[pos] == '"')
                    {
                        inString = true;
                    }

                    normalizedStringBuilder.Append(expressionCharArray[pos]);
                    pos++;
                }
            }
            return new PreParseResult(normalizedStringBuilder.ToString(), replacements, errors);
        }

        /// <summary>
        /// Returns null unless the text ends with '.'. Otherwise it scans back from before the dot
        /// over letters, digits, '_' and '.'. Example: "a + order.lines." stops at the space at 3
        /// and gives "order.lines".
        /// </summary>
        internal static ExpressionVariableId ExtractPrefixId(string normalizedExpressionString)
        {
            ExpressionVariableId prefixVariableId = null;
            int prefixIdEnd = normalizedExpressionString.Length - 1;
            if (prefixIdEnd >= 0 && normalizedExpressionString.Length > prefixIdEnd && normalizedExpressionString[prefixIdEnd] == '.')
            {
                // We have an id prefix.

                int prefixIdStart = 0;
                for (int i = prefixIdEnd - 1; i >= 0; i--)
                {
                    if (IsValidIdCharacter(normalizedExpressionString[i]) == false)
                    {
                        prefixIdStart = i + 1;
                        break;
                    }
                }

                prefixVariableId = new ExpressionVariableId(normalizedExpressionString.Substring(prefixIdStart, prefixIdEnd - prefixIdStart));
            }
            return prefixVariableId;
        }

        private static bool IsValidIdCharacter(char c)
        {
            return (char.IsLetterOrDigit(c) || c == '_' || c == '.');
        }

        /// <summary>
        /// Unescaping runs before the outer delimiters are stripped and pairs braces left to right,
        /// so "{{{a}" becomes "{{a}" and then "{a", and "{e{{a}}sy}" becomes "e{a}sy".
        /// </summary>
        internal static string ExtractVariableName(string variableName)
        {
            // First we must unescape any escaped curly brace characters, 
            // otherwise our name will not match, as it would still have the
            // extra escaping curly brace character.
            variableName = variableName.Replace(VariableNameStartDelimiterEscape, new string(VariableNameStartDelimiter, 1));
            variableName = variableName.Replace(VariableNameEndDelimiterEscape, new string(VariableNameEndDelimiter, 1));

            // now get rid of the delimiters:
            return variableName.Substring(1, variableName.Length - 2);
        }

        internal static string CreatePreParseReadyVariableName(string variableName)
        {
            // Escape any curly brace characters by doubling them, so that
            // the name can be recovered unchanged by ExtractVariableName.
            variableName = variableName.Replace(new string(VariableNameStartDelimiter, 1), VariableNameStartDelimiterEscape);
            variableName = variableName.Replace(new string(VariableNameEndDelimiter, 1), VariableNameEndDelimiterEscape);

            // Now add the name delimiters.
            return VariableNameStartDelimiter + variableName + VariableNameEndDelimiter;
        }

        /// <summary>
        /// A token runs from the brace at pos to the first closing brace FindVariableNameEnd
        /// accepts; on false, PreParse copies the brace as an ordinary character, for example a
        /// lone "{".
        /// </summary>
        internal static bool GetVariableName(char[] expressionCharArray, int pos, out string variableName)
        {
            variableName = null;
            if (IsVariableNameStart(expressionCharArray, pos) == false)
            {
                return false;
            }

            int i = FindVariableNameEnd(expressionCharArray, pos);
            if (i == -1)
            {
                return false;
            }

            variableName = new string(expressionCharArray, pos, i - pos + 1);
            return true;
        }

        /// <summary>
        /// Only the first brace of a run is tested, and the run must be odd: one delimiter plus
        /// escaped pairs. "{{a" gives 2, so both braces are copied; "{{{a" gives 3.
        /// </summary>
        internal static bool IsVariableNameStart(char[] expressionCharArray, int pos)
        {
            if (expressionCharArray[pos] != VariableNameStartDelimiter)
            {
                return false;
            }

            // We need one character of lookback to find {{ and not match on it
            if (pos > 0 && expressionCharArray[pos - 1] == VariableNameStartDelimiter)
            {
                return false;
            }

            int count = 0;
            for (; (pos < expressionCharArray.Length) && (expressionCharArray[pos] == VariableNameStartDelimiter); pos++)
            {
                count++;
            }

            return (count % 2) != 0;  // Means we found an odd number of { s
        }

        /// <summary>
        /// Mirror of IsVariableNameStart: only the last brace of a run qualifies, and its backward
        /// run must be odd. In "{a}}}" the brace at 4 ends the name; the one at 3 is rejected.
        /// </summary>
        internal static bool IsVariableNameEnd(char[] expressionCharArray, int pos)
        {
            if (expressionCharArray[pos] != VariableNameEndDelimiter)
            {
                return false;
            }

            // We need one character of lookahead to find }} and not match on it
            if (pos + 1 < expressionCharArray.Length && expressionCharArray[pos + 1] == VariableNameEndDelimiter)
            {
                return false;
            }
            int count = 0;
            for (; (pos > 0) && (expressionCharArray[pos] == VariableNameEndDelimiter); pos--)
            {
                count++;
            }

            return (count % 2) != 0;  // Means we found an odd number of } s
        }

        internal static int FindVariableNameEnd(char[] expressionCharArray, int pos)
        {
            for (int i = pos; i < expressionCharArray.Length; i++)
            {
                if (IsVariableNameEnd(expressionCharArray, i))
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
