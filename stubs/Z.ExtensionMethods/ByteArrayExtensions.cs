// Stand-in for the Z.ExtensionMethods library: byte array helpers the parts call (global namespace).
using System;

public static class ByteArrayExtensions
{
    /// <summary>
    /// The bytes as hexadecimal pairs separated by dashes, for example "4A-0F".
    /// </summary>
    public static string ToReadableString(this byte[] @this)
    {
        return BitConverter.ToString(@this);
    }
}
