// Stand-in for the Z.ExtensionMethods library: Guid helpers the parts call (global namespace).
using System;

public static class GuidExtensions
{
    public static bool IsNotEmpty(this Guid @this)
    {
        return @this != Guid.Empty;
    }
}
