using CommunityToolkit.Mvvm.ComponentModel;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// The view model the download report's "what if" case (some SoftPaqs downloaded, some not)
    /// is named after; the report takes nothing from it.
    /// </summary>
    public class WhatIfViewModel : ObservableRecipient
    {
    }
}
