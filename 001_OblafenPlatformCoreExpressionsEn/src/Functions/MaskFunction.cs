using System;
using System.Globalization;
using System.Text;

using USP.Express.Pro;
using USP.Express.Pro.Constants;
using USP.Express.Pro.Exceptions;

namespace Oblafen.Platform.Core.Expressions.Engine.Functions
{
    /// <summary>
    /// The Mask function: fills the placeholders of a mask with the characters of a value, from
    /// left to right, for example Mask("5551234567", "(000) 000-0000") gives "(555) 123-4567".
    /// '0' takes a character and one is required; '9' and '&amp;' take one if any are left; '#'
    /// takes an optional digit, '+' or '-'; 'L' takes a required letter. '?' writes a literal
    /// question mark; '%' and '$' write the percent and currency symbols, '.' and ',' the decimal
    /// and group separators, all of the current culture. '&gt;' and '&lt;' turn what follows to
    /// upper or lower case. A backslash writes the mask character after it literally; any other
    /// character is written as it is. Characters left over when the mask is filled are dropped.
    /// </summary>
    internal class MaskFunction : Function
    {
        #region Constants

        /// <summary>
        /// The characters that have a meaning in a mask, and so may be escaped with a backslash.
        /// </summary>
        private const string MaskCharacters = "09#L?&%$.,<>\\";

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the name.
        /// </summary>
        public override string Name
        {
            get { return "Mask"; }
        }

        /// <summary>
        /// Gets the syntax.
        /// </summary>
        public override string Syntax
        {
            get { return "Mask(value, mask)"; }
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public override string Description
        {
            get
            {
                return Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.MaskFunctionDescription;
            }
        }

        /// <summary>
        /// Gets the group.
        /// </summary>
        public override GroupType Group
        {
            get { return GroupType.Text; }
        }

        /// <summary>
        /// Gets a value indicating whether MultArgsSupported.
        /// </summary>
        /// <param name="nCount">
        /// The number of arguments.
        /// </param>
        /// <returns>
        /// True if supported; otherwise, false.
        /// </returns>
        public override bool MultArgsSupported(int nCount)
        {
            return nCount == 2;
        }

        /// <summary>
        /// Gets the return type.
        /// </summary>
        /// <param name="Types">
        /// The Types.
        /// </param>
        /// <returns>
        /// The type.
        /// </returns>
        public override Type GetReturnType(Type[] Types)
        {
            return typeof(string);
        }

        #endregion
        #region Protected Methods

        /// <summary>
        /// Gets a value indicating whether the input type is supported.
        /// </summary>
        /// <param name="Type">
        /// The input type.
        /// </param>
        /// <param name="Index">
        /// The input index.
        /// </param>
        /// <returns>
        /// True if the type is supported; otherwise, false.
        /// </returns>
        protected override bool InputTypeSupported(Type Type, int Index)
        {
            bool isSupported = false;
            switch (Index)
            {
                case 0:
                    // A number is masked by its digits.
                    isSupported = TypeConverter.CanConvert(Type, typeof(string)) || TypeConverter.CanConvert(Type, typeof(int)) || TypeConverter.CanConvert(Type, typeof(double)) || TypeConverter.CanConvert(Type, typeof(decimal));
                    break;
                case 1:
                    isSupported = TypeConverter.CanConvert(Type, typeof(string));
                    break;
            }

            return isSupported;
        }

        /// <summary>
        /// Evaluate the Mask function.
        /// </summary>
        /// <param name="Values">
        /// The values.
        /// IV0 is the value to mask.
        /// IV1 is the mask.
        /// </param>
        /// <returns>
        /// The result.
        /// </returns>
        public override object Evaluate(object[] Values)
        {
            string text;
            string mask;
            try
            {
                text = Convert.ToString(Values[0], CultureInfo.InvariantCulture);
                mask = Convert.ToString(Values[1]);
            }
            catch
            {
                throw new InvalidArgumentException();
            }

            NumberFormatInfo numberFormat = NumberFormatInfo.CurrentInfo;
            StringBuilder result = new StringBuilder();
            int position = 0;

            // 0 keeps the case, 1 turns to upper case and -1 to lower case.
            int caseShift = 0;

            for (int i = 0; i < mask.Length; i++)
            {
                string output = null;
                char maskCharacter = mask[i];
                switch (maskCharacter)
                {
                    case '\\':
                        // Only a mask character may be escaped.
                        i++;
                        if (i >= mask.Length || MaskCharacters.IndexOf(mask[i]) < 0)
                        {
                            throw new EvaluateException(Oblafen.Platform.Core.Expressions.Engine.Properties.Resources.UnrecognizedEscapedMaskCharException);
                        }
                        output = mask[i].ToString();
                        break;
                    case '0':
                        if (position >= text.Length)
                        {
                            throw new InvalidArgumentException();
                        }
                        output = text[position++].ToString();
                        break;
                    case '9':
                    case '&':
                        if (position < text.Length)
                        {
                            output = text[position++].ToString();
                        }
                        break;
                    case '#':
                        if (position < text.Length && (char.IsDigit(text[position]) || text[position] == '+' || text[position] == '-'))
                        {
                            output = text[position++].ToString();
                        }
                        break;
                    case 'L':
                        if (position >= text.Length || !char.IsLetter(text[position]))
                        {
                            throw new InvalidArgumentException();
                        }
                        output = text[position++].ToString();
                        break;
                    case '%':
                        output = numberFormat.PercentSymbol;
                        break;
                    case '$':
                        output = numberFormat.CurrencySymbol;
                        break;
                    case '.':
                        output = numberFormat.NumberDecimalSeparator;
                        break;
                    case ',':
                        output = numberFormat.NumberGroupSeparator;
                        break;
                    case '>':
                        caseShift = 1;
                        break;
                    case '<':
                        caseShift = -1;
                        break;
                    default:
                        // '?' and every other character are written as they are.
                        output = maskCharacter.ToString();
                        break;
                }

                if (output != null)
                {
                    if (caseShift > 0)
                    {
                        output = output.ToUpper(CultureInfo.CurrentCulture);
                    }
                    else if (caseShift < 0)
                    {
                        output = output.ToLower(CultureInfo.CurrentCulture);
                    }
                    result.Append(output);
                }
            }

            return result.ToString();
        }
        #endregion
    }
}
