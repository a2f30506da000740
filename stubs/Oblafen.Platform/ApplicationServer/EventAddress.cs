// Stand-in for the platform's event source address (Oblafen.Platform.Core.Events), not the real platform code.
namespace Oblafen.Platform.Core.Events
{
    /// <summary>The directory URL address of the entry whose events are wanted.</summary>
    public class EventAddress
    {
        public EventAddress(string address)
        {
            Address = address;
        }

        public string Address { get; private set; }
    }
}
