// Stand-in for the platform's reflection helper (Oblafen.Platform.Core.Cdo.Connections), not the real platform code.
using System;
using System.Reflection;

namespace Oblafen.Platform.Core.Cdo.Connections
{
    public static class Reflect
    {
        public static MethodInfo Method<T>(Action<T> method)
        {
            return method.Method;
        }
    }
}
