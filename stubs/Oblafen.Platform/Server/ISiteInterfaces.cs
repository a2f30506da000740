// Stand-in for the application server's site interfaces (Oblafen.Platform.Core.Server.Interfaces), not the real platform code.
using System;
using System.Collections;
using System.Xml;
using Oblafen.Platform.Core.OblafenSystem;
using Oblafen.Platform.Core.OblafenSystem.MobileObject;

namespace Oblafen.Platform.Core.Server.Interfaces
{
    /// <summary>One endpoint of a service as the directory shows it.</summary>
    public interface IServiceEndpoint
    {
        string RestAddress();
        string Contract();
        string LdapName();
    }

    /// <summary>A service as the directory shows it.</summary>
    public interface IService
    {
        string Name();
        string LdapName();
        string Description();
        string[] Classifications();
        /// <summary>The service's endpoints, each an <see cref="IServiceEndpoint"/>.</summary>
        ICollection ServiceEndpoints();
    }

    /// <summary>A site the application server loads and whose service's lifecycle it drives.</summary>
    public interface IServiceProviderSite
    {
        Guid GetGuid();
        string BaseUrl { get; set; }
        IResponse CreateServiceProvider(string path);
        IResponse CreateServiceProviderXml(string xmlFragment, XmlNodeType fragmentType, XmlParserContext context);
        bool InquireAsync();
        IResponse Validate();
        Type GetServiceDescriptionType();
        object GetServiceProviderDescriptionObject();
        bool IsFatal();
        IService GetService();
        string GetConfigObject();
        string GetRestAddress();
        IResponse Load(string proto, string machine, int port, string VM, string restPath);
        MobileObjectData[] GetEndpoints();
        string[] GetLdapNames();
        IResponse Initialize(string[] names, object[] values);
        IResponse BuildModel();
        IResponse Start();
        IResponse Stop();
        IResponse Uninitialize();
        void Unload();
    }
}
