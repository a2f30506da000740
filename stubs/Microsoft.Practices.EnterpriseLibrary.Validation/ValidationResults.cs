// Stand-in for Enterprise Library Validation's ValidationResults: the outcome of one Validate call.
namespace Microsoft.Practices.EnterpriseLibrary.Validation
{
    public class ValidationResults
    {
        internal ValidationResults(bool isValid)
        {
            IsValid = isValid;
        }

        public bool IsValid { get; }
    }
}
