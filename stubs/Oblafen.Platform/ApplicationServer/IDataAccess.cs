// Stand-in for the platform's data access service (Oblafen.Platform.Core.DOR.Interfaces), not the real platform code.
using Oblafen.Platform.Core.DOR.Types;

namespace Oblafen.Platform.Core.DOR.Interfaces
{
    public interface IDataAccess
    {
        ReadResult ReadData(ReadRequest request);
    }
}
