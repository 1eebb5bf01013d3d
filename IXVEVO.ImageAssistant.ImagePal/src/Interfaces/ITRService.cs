using IXVEVO.ImageAssistant.ImagePal.Common.TR;

namespace IXVEVO.ImageAssistant.ImagePal.Interfaces
{
    /// <summary>
    /// The comparison helpers the TR readers and view models share, and the general information of
    /// the reference configuration being compared against (TRService implements it).
    /// </summary>
    public interface ITRService
    {
        TRGeneralInfo ReferenceGeneralInfo { get; }

        int CompareVersion(string str1, string str2, bool ignoreMissingVerParts = false);

        int CompareDate(string dt1, string dt2);

        bool IsProviderMicrosoft(string provider);

        string EscSqlValue(string str);

        string EscSqlLikeValue(string str);
    }
}
