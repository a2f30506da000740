// Stand-in for the application server's service control contract (Oblafen.Platform.Core.Server.Interfaces), not the real platform code.
using System.ServiceModel;
using Oblafen.Platform.Core.OblafenSystem;
using Oblafen.Platform.Core.Server.ServerTypes;

namespace Oblafen.Platform.Core.Server.Interfaces
{
    /// <summary>The lifecycle operations a hosted service offers to its site.</summary>
    [ServiceContract]
    [ServiceKnownType(typeof(Response))]
    [ServiceKnownType(typeof(AppResponse))]
    public interface IServiceControl
    {
        [OperationContract]
        [FaultContract(typeof(ServerCannotProceedFault))]
        IResponse Initialize(string[] names, object[] values);

        [OperationContract]
        [FaultContract(typeof(ServerCannotProceedFault))]
        IResponse BuildModel();

        [OperationContract]
        [FaultContract(typeof(ServerCannotProceedFault))]
        IResponse Start();

        [OperationContract]
        [FaultContract(typeof(ServerCannotProceedFault))]
        IResponse Stop();

        [OperationContract]
        [FaultContract(typeof(ServerCannotProceedFault))]
        IResponse Uninitialize();
    }
}
