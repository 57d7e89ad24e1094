// Stand-in for UnboundLib's networking: offline, NetworkingManager.RPC calls the named [UnboundRPC] method here at once.
using System;
using System.Reflection;

namespace UnboundLib.Networking
{
    [AttributeUsage(AttributeTargets.Method)]
    public class UnboundRPC : Attribute
    {
    }

    public static class NetworkingManager
    {
        public static void RPC(Type targetType, string methodName, params object[] data)
        {
            MethodInfo method = targetType.GetMethod(methodName, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (method == null || method.GetCustomAttribute<UnboundRPC>() == null)
            {
                throw new MissingMethodException(targetType.FullName, methodName + " (an [UnboundRPC] static method)");
            }
            method.Invoke(null, BindingFlags.DoNotWrapExceptions, null, data ?? new object[0], null);
        }
    }
}
