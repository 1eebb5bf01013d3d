/*
 * Holds the result of parsing one CVA file: one property per INI section, filled by CvaParser and
 * left null when the file has no matching section. A string property receives a section's raw
 * text. Any other property receives a section object whose type name equals the property name.
 * CvaParser reaches the private setters through reflection.
 */
using System.Diagnostics;
using IXVEVO.Manageability.Core.Cva.Sections;

namespace IXVEVO.Manageability.Core.Cva;

[DebuggerDisplay("{GetDebuggerDisplay(),nq}")]
public class CvaEntity
{
    /// <summary>
    /// Language key whose text Enhancements.ToString returns. Language keys come from the part of a
    /// section name before the first dot, e.g. US from US.Enhancements.
    /// </summary>
    public const string DEFAULT_LANGUAGE = "US";

    public string PrivateFixes { get; private set; }

    public string PrivateSoftpaqInstall { get; private set; }

    public CvaFileInformation CvaFileInformation { get; private set; }

    public General General { get; private set; }

    public InstallExecution InstallExecution { get; private set; }

    public SystemInformation SystemInformation { get; private set; }

    public Softpaq Softpaq { get; private set; }

    public Private Private { get; private set; }

    public DetailFileInformation DetailFileInformation { get; private set; }

    public DevicesInfPath DevicesInfPath { get; private set; }

    public ReturnCode ReturnCode { get; private set; }

    public SoftwareTitle SoftwareTitle { get; private set; }

    public SoftwareDescription SoftwareDescription { get; private set; }

    public Enhancements Enhancements { get; private set; }

    public Devices Devices { get; private set; }

    public SupportedLanguages SupportedLanguages { get; private set; }

    public ProfessionalInnovations ProfessionalInnovations { get; private set; }

    public OperatingSystems OperatingSystems { get; private set; }

    public string SoftwareDependencies { get; private set; }

    public Security Security { get; private set; }

    /// <summary>
    /// SoftwareDescription and Enhancements are created up front because CvaParser calls Parse on
    /// these existing instances for every language section. Each language is added to one object
    /// instead of the object being replaced per section.
    /// </summary>
    public CvaEntity()
    {
        SoftwareDescription = new SoftwareDescription();
        Enhancements = new Enhancements();
    }

    private string GetDebuggerDisplay()
    {
        return $"{Softpaq.SoftpaqNumber} - {SoftwareTitle}";
    }
}
