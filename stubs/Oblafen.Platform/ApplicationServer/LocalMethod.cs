// Stand-in for the platform's in-process event sink (Oblafen.Platform.Core.Cdo.Connections), not the real platform code.
using System;
using System.Reflection;

namespace Oblafen.Platform.Core.Cdo.Connections
{
    /// <summary>A method of a local object that receives a connection's events.</summary>
    public class LocalMethod
    {
        private readonly object _target;
        private readonly MethodInfo _method;

        public LocalMethod(IServiceProvider serviceProvider, object target, MethodInfo method)
        {
            _target = target;
            _method = method;
        }

        internal void Invoke(object eventMessage)
        {
            _method.Invoke(_target, new object[] { eventMessage });
        }
    }
}
