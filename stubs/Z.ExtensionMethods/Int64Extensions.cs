// Stand-in for the Z.ExtensionMethods library: long helpers the parts call (global namespace).
using System;

public static class Int64Extensions
{
    /// <summary>
    /// Converts to int; throws OverflowException outside the int range.
    /// </summary>
    public static int ToInt32(this long @this)
    {
        return Convert.ToInt32(@this);
    }
}
