using System;

#if UNITY_IPHONE
using System.Runtime.CompilerServices;
#endif

public sealed class MonoPInvokeCallbackAttribute : System.Attribute
{
    public MonoPInvokeCallbackAttribute(Type type) { }
}
