// Stand-in for the Z.ExtensionMethods library: object helpers the parts call (global namespace).
public static class ObjectExtensions
{
    public static bool IsNotNull<T>(this T @this) where T : class
    {
        return @this != null;
    }
}
