// Stand-in for the platform's Response class (Oblafen.Platform.Core.OblafenSystem), not the real platform code.
using System.Runtime.Serialization;

namespace Oblafen.Platform.Core.OblafenSystem
{
    /// <summary>A complete response with a status and, on failure, an error text.</summary>
    [DataContract]
    public class Response : IResponse
    {
        public Response() : this(true, null) { }

        public Response(bool status, string error)
        {
            Status = status;
            Error = error;
        }

        [DataMember]
        public bool Status { get; set; }

        [DataMember]
        public string Error { get; set; }

        public bool GetStatus() { return Status; }

        public string GetError() { return Error; }

        public virtual bool IsComplete() { return true; }

        public virtual int GetWait() { return 0; }
    }
}
