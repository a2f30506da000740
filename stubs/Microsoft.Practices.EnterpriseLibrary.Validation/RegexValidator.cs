// Stand-in for Enterprise Library Validation's RegexValidator: a string that matches a pattern, with the message to show otherwise.
using System.Text.RegularExpressions;

namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    public class RegexValidator
    {
        private readonly Regex _regex;

        public RegexValidator(string pattern, string messageTemplate)
        {
            _regex = new Regex(pattern);
            MessageTemplate = messageTemplate;
        }

        public string MessageTemplate { get; }

        /// <summary>
        /// Anything that is not a string, null included, is invalid.
        /// </summary>
        public ValidationResults Validate(object target)
        {
            string text = target as string;
            return new ValidationResults(text != null && _regex.IsMatch(text));
        }
    }
}
