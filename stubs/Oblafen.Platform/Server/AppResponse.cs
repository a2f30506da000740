// Stand-in for the application server's AppResponse (Oblafen.Platform.Core.Server.ServerTypes), not the real platform code.
using System;
using System.Runtime.Serialization;
using Oblafen.Platform.Core.OblafenSystem;

namespace Oblafen.Platform.Core.Server.ServerTypes
{
    /// <summary>
    /// A response that gathers the responses added to it: it fails when any of them fails, keeps their errors
    /// and asks the caller to wait as long as the longest wait among them.
    /// </summary>
    [DataContract]
    public class AppResponse : Response
    {
        public AppResponse() { }

        public AppResponse(bool status, string error) : base(status, error) { }

        /// <summary>A new successful response.</summary>
        public static AppResponse OK { get { return new AppResponse(); } }

        /// <summary>Milliseconds the caller should wait before asking again; the response is complete when none.</summary>
        [DataMember]
        public int Wait { get; set; }

        public void AddResponse(IResponse response)
        {
            if (response == null)
                return;
            if (!response.GetStatus())
            {
                Status = false;
                var error = response is Response r ? r.GetError() : "failed";
                Error = string.IsNullOrEmpty(Error) ? error : Error + Environment.NewLine + error;
            }
            if (!response.IsComplete())
                Wait = Math.Max(Wait, response.GetWait());
        }

        public override bool IsComplete() { return Wait <= 0; }

        public override int GetWait() { return Wait; }
    }
}
