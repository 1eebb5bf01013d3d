namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Null tests called as Extensions.IsNull(x), for any kind of value.
    /// </summary>
    public static class Extensions
    {
        public static bool IsNull(object value)
        {
            return value == null;
        }

        public static bool IsNotNull(object value)
        {
            return value != null;
        }
    }
}
