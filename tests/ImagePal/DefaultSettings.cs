using System.ComponentModel;
using System.Configuration;
using IXVEVO.ImageAssistant.ImagePal.Properties;

namespace IXVEVO.Tests.ImagePal
{
    /// <summary>
    /// Settings.Default is shared by the ImagePal tests: each starts from the default user settings.
    /// </summary>
    internal static class DefaultSettings
    {
        public static void Restore()
        {
            foreach (SettingsProperty property in Settings.Default.Properties)
            {
                if (property.Attributes[typeof(UserScopedSettingAttribute)] != null)
                    Settings.Default[property.Name] = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString((string)property.DefaultValue);
            }
        }
    }
}
