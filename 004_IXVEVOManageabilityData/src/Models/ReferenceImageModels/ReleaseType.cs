namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    /// <summary>
    /// XmlEnum maps the upper-case members to mixed-case XML text, so "Critical" reads back as
    /// CRITICAL.
    /// </summary>
    public enum ReleaseType
    {
        [System.Xml.Serialization.XmlEnum(Name = "Critical")]
        CRITICAL,

        [System.Xml.Serialization.XmlEnum(Name = "Recommended")]
        RECOMMENDED,

        [System.Xml.Serialization.XmlEnum(Name = "Routine")]
        ROUTINE
    }
}
