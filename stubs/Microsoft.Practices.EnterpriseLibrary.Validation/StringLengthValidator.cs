// Stand-in for Enterprise Library Validation's StringLengthValidator: a string whose length lies within inclusive bounds.
namespace Microsoft.Practices.EnterpriseLibrary.Validation.Validators
{
    public class StringLengthValidator
    {
        private readonly int _lowerBound;
        private readonly int _upperBound;

        public StringLengthValidator(int lowerBound, int upperBound)
        {
            _lowerBound = lowerBound;
            _upperBound = upperBound;
        }

        /// <summary>
        /// Anything that is not a string, null included, is invalid.
        /// </summary>
        public ValidationResults Validate(object target)
        {
            string text = target as string;
            return new ValidationResults(text != null && text.Length >= _lowerBound && text.Length <= _upperBound);
        }
    }
}
