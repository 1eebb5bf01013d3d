/*
 * Pairs a language name with a selected flag, both plain auto-properties.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    public class LanguageViewModel : ObservableRecipient
    {
        public string Language { get; set; }
        public bool IsSelected { get; set; }
    }
}
