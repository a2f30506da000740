// Stand-in for the platform's data read result (Oblafen.Platform.Core.DOR.Types), not the real platform code.
using System.Data;

namespace Oblafen.Platform.Core.DOR.Types
{
    /// <summary>The outcome of a read: a table or a single value.</summary>
    public class ReadResult
    {
        private readonly object _value;

        public ReadResult(object value)
        {
            _value = value;
        }

        public bool IsDataTable
        {
            get { return _value is DataTable; }
        }

        public DataTable AsDataTable()
        {
            return (DataTable)_value;
        }

        public object AsValue()
        {
            return _value;
        }
    }
}
