// Stand-in for the platform's data read request (Oblafen.Platform.Core.DOR.Types), not the real platform code.
namespace Oblafen.Platform.Core.DOR.Types
{
    /// <summary>A read of the given columns of the resource at Query, narrowed by Filters (for example "OpId").</summary>
    public class ReadRequest
    {
        public ReadRequest(string query, string[] columns)
        {
            Query = query;
            Columns = columns;
            Filters = new Parameter[0];
        }

        public string Query { get; private set; }

        public string[] Columns { get; private set; }

        public Parameter[] Filters { get; set; }
    }
}
