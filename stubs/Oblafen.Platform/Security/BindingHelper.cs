// Stand-in for the platform's binding helper (Oblafen.Platform.Core.Security.SecurityLibrary), not the real platform code.
using System;
using System.ServiceModel;
using System.ServiceModel.Description;

namespace Oblafen.Platform.Core.Security.SecurityLibrary
{
    /// <summary>Makes the endpoints a service offers to the internet.</summary>
    public static class BindingHelper
    {
        /// <summary>The HTTP port of internet endpoints; when 0, the port after the one of the endpoint's own address.</summary>
        public static int InternetPort { get; set; }

        /// <summary>A plain HTTP endpoint for the contract, on the same host and path as the given address.</summary>
        public static ServiceEndpoint GetHttpServiceEndpoint(ref ContractDescription contract, string endpointUrl)
        {
            var source = new Uri(endpointUrl);
            var http = new UriBuilder(source) { Scheme = Uri.UriSchemeHttp, Port = InternetPort > 0 ? InternetPort : source.Port + 1 };
            return new ServiceEndpoint(contract, new BasicHttpBinding(), new EndpointAddress(http.Uri));
        }
    }
}
