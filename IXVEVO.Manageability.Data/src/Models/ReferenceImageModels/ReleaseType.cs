/*
 * Three release levels that XML serialization reads and writes as Critical, Recommended and
 * Routine instead of the member names.
 */
namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    public enum ReleaseType
    {
        [global::System.Xml.Serialization.XmlEnum(Name = "Critical")]
        CRITICAL,

        [global::System.Xml.Serialization.XmlEnum(Name = "Recommended")]
        RECOMMENDED,

        [global::System.Xml.Serialization.XmlEnum(Name = "Routine")]
        ROUTINE
    }
}
