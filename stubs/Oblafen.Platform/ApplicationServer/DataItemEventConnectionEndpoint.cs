// Stand-in for the platform's data item change event source (Oblafen.Platform.Core.Events.BuiltIn), not the real platform code.
using Oblafen.Platform.Core.ClientTools.ServiceDirectory.Interfaces;

namespace Oblafen.Platform.Core.Events.BuiltIn
{
    /// <summary>The change events of one data item: an entry's address and the item's name (its OpId).</summary>
    public class DataItemEventConnectionEndpoint
    {
        public DataItemEventConnectionEndpoint(IServiceDirectory serviceDirectory, EventAddress address)
        {
            ServiceDirectory = serviceDirectory;
            Address = address;
        }

        public IServiceDirectory ServiceDirectory { get; private set; }

        public EventAddress Address { get; private set; }

        public string OpId { get; private set; }

        public void SetOpId(string opId)
        {
            OpId = opId;
        }
    }
}
