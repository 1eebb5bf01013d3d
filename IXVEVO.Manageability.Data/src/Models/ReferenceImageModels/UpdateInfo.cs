/*
 * Holds one update package record that XmlSerializer, Json.NET and System.Text.Json can all read
 * and write. In XML, Supersedes, ColId and ItemId become attributes, the rest become child
 * elements, and Contents becomes a Content wrapper of DPItem entries. Because of
 * MemberSerialization.OptIn, Json.NET writes only the properties marked with JsonProperty.
 * Ordering and equality follow different rules: CompareTo sorts by SoftpaqId alone, while Equals
 * and GetHashCode cover every property except ColId and ItemId, comparing strings without regard
 * to case. ShouldSerializeContents keeps an absent or empty Content list out of the output.
 */
using IXVEVO.Manageability.Data.ComplexDataClasses;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace IXVEVO.Manageability.Data.Models.ReferenceImageModels
{
    /// <summary>Update Information.</summary>
    [Serializable]
    [XmlRoot(ElementName = "UpdateInfo")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    [JsonObject(MemberSerialization.OptIn)]
    [DataContract]
    public class UpdateInfo : IEquatable<UpdateInfo>, IComparable<UpdateInfo>, IComparable
    {
        #region Properties
        /// <summary>Supersedes attribute.</summary>
        [XmlAttribute(AttributeName = "Supersedes")]
        [JsonProperty("supersedes")]
        [JsonPropertyName("supersedes")]
        public string Supersedes { get; set; }

        /// <summary>ColId attribute.</summary>
        [XmlAttribute(AttributeName = "ColId")]
        [JsonProperty("colId")]
        [JsonPropertyName("colId")]
        public string ColId { get; set; }

        /// <summary>ItemId attribute.</summary>
        [XmlAttribute(AttributeName = "ItemId")]
        [JsonProperty("itemId")]
        [JsonPropertyName("itemId")]

        public string ItemId { get; set; }

        /// <summary>Softpaq or Driver Id.</summary>
        [XmlElement(ElementName = "Id")]
        [JsonProperty("id")]
        [JsonPropertyName("id")]
        public string SoftpaqId { get; set; }

        /// <summary>Package Name.</summary>
        [XmlElement(ElementName = "Name")]
        [JsonProperty("name")]
        [JsonPropertyName("name")]
        public string Name { get; set; }

        /// <summary>Package Category.</summary>
        [XmlElement(ElementName = "Category")]
        [JsonProperty("category")]
        [JsonPropertyName("category")]
        public string Category { get; set; }

        /// <summary>Package Version.</summary>
        [XmlElement(ElementName = "Version")]
        [JsonProperty("version")]
        [JsonPropertyName("version")]
        public SerializableVersion Version { get; set; }

        /// <summary>Vendor.</summary>
        [XmlElement(ElementName = "Vendor")]
        [JsonProperty("vendor")]
        [JsonPropertyName("vendor")]
        public string Vendor { get; set; }

        /// <summary>Release Type.</summary>
        [XmlElement(ElementName = "ReleaseType")]
        [JsonProperty("releaseType")]
        [JsonPropertyName("releaseType")]
        public ReleaseType ReleaseType { get; set; }

        /// <summary>SSMCompliant.</summary>
        [XmlElement(ElementName = "SSMCompliant")]
        [JsonProperty("ssmCompliant")]
        [JsonPropertyName("ssmCompliant")]
        public string SsmCompliant { get; set; }

        /// <summary>DPBCompliant.</summary>
        [XmlElement(ElementName = "DPBCompliant")]
        [JsonProperty("dpbCompliant")]
        [JsonPropertyName("dpbCompliant")]
        public string DpbCompliant { get; set; }

        /// <summary>SilentInstall.</summary>
        [XmlElement(ElementName = "SilentInstall")]
        [JsonProperty("silentInstall")]
        [JsonPropertyName("silentInstall")]
        public string SilentInstall { get; set; }

        /// <summary>Url.</summary>
        [XmlElement(ElementName = "Url")]
        [JsonProperty("url")]
        [JsonPropertyName("url")]
        public string Url { get; set; }

        /// <summary>Release Notes.</summary>
        [XmlElement(ElementName = "ReleaseNotesUrl")]
        [JsonProperty("releaseNotesUrl")]
        [JsonPropertyName("releaseNotesUrl")]
        public string ReleaseNotesUrl { get; set; }

        /// <summary>CvaUrl.</summary>
        [XmlElement(ElementName = "CvaUrl")]
        [JsonProperty("cvaUrl")]
        [JsonPropertyName("cvaUrl")]
        public string CvaUrl { get; set; }

        /// <summary>Md5 Hash.</summary>
        [XmlElement(ElementName = "MD5")]
        [JsonProperty("md5")]
        [JsonPropertyName("md5")]
        public string Md5 { get; set; }

        /// <summary>Sha256 Hash.</summary>
        [XmlElement(ElementName = "SHA256")]
        [JsonProperty("sha256")]
        [JsonPropertyName("sha256")]
        public string Sha256 { get; set; }

        /// <summary>File Size.</summary>
        [XmlElement(ElementName = "Size")]
        [JsonProperty("size")]
        [JsonPropertyName("size")]
        public string Size { get; set; }

        /// <summary>Date Released.</summary>
        [XmlElement(ElementName = "DateReleased")]
        [JsonProperty("dateReleased")]
        [JsonPropertyName("dateReleased")]
        public string DateReleased { get; set; }

        /// <summary>Supported Languages.</summary>
        [XmlElement(ElementName = "SupportedLanguages")]
        [JsonProperty("supportedLanguages")]
        [JsonPropertyName("supportedLanguages")]
        public string SupportedLanguage { get; set; }

        /// <summary>Supported Operating Systems.</summary>
        [XmlElement(ElementName = "SupportedOS")]
        [JsonProperty("supportedOs")]
        [JsonPropertyName("supportedOs")]
        public string SupportedOs { get; set; }

        /// <summary>Package Description.</summary>
        [XmlElement("Description")]
        [JsonProperty("description")]
        [JsonPropertyName("description")]
        public string Description { get; set; }

        /// <summary>Content Types.</summary>
        [XmlElement(ElementName = "ContentTypes")]
        [JsonProperty("contentTypes")]
        [JsonPropertyName("contentTypes")]
        public string ContentTypes { get; set; }

        /// <summary>Contents.</summary>
        [XmlArray(ElementName = "Content")]
        [XmlArrayItem(ElementName = "DPItem")]
        [JsonProperty("content")]
        [JsonPropertyName("content")]
        public List<DriverPackItem> Contents { get; set; }

        /// <summary>Detail File Information.</summary>
        [XmlElement("DetailFileInformation")]
        [JsonProperty("detailFileInformation")]
        [JsonPropertyName("detailFileInformation")]
        public DetailFileInformation DetailFileInformation { get; set; }

        /// <summary>
        /// Read by the debugger through the class-level DebuggerDisplay attribute; the nq specifier
        /// shows this text without surrounding quotes.
        /// </summary>
        protected string DebuggerDisplay => "UpdateInfo - " + ToString();

        public override string ToString()
        {
            // Only the ID, name and superseded ID are shown, and null values print as empty text,
            // e.g. "SoftpaqId: sp1, Name: , Supersedes: ".
            return $"SoftpaqId: {SoftpaqId}, Name: {Name}, Supersedes: {Supersedes}";
        }
        #endregion

        #region Comparable Members
        /// <summary>
        /// Non-generic overload for untyped sorting, such as sorting an object array. A null
        /// argument places this instance after it, and an argument of any other type throws instead
        /// of returning an order.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null) return 1;
            if (ReferenceEquals(this, obj)) return 0;

            // The as-cast yields null for any non-UpdateInfo object, which sends it to the throw
            // below.
            var other = obj as UpdateInfo;
            if (other == null)
                throw new ArgumentException("Object must be of type UpdateInfo");
            // Hands off to the typed overload so both paths share one ordering rule.
            return CompareTo(other);
        }

        /// <summary>
        /// Orders by SoftpaqId alone with ordinal, case-insensitive comparison, so "SP100" and
        /// "sp100" compare as 0 even when every other field differs. A result of 0 therefore does
        /// not mean Equals returns true.
        /// </summary>
        public int CompareTo(UpdateInfo other)
        {
            if (ReferenceEquals(this, other))
                return 0;
            // ReSharper disable once UseNullPropagation
            if (other == null)
                return 1;
            // string.Compare places a null SoftpaqId before any non-null one, and two nulls
            // compare as 0.
            return string.Compare(SoftpaqId, other.SoftpaqId, StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region Overrides
        /// <summary>
        /// Field-by-field equality over every property except ColId and ItemId, so two records that
        /// differ only in those two are equal. Strings are compared with OrdinalIgnoreCase, so an
        /// Md5 of "ABCD" equals "abcd", while null and an empty string are not equal.
        /// </summary>
        public bool Equals(UpdateInfo other)
        {
            if (ReferenceEquals(other, null))
                return false;
            if (ReferenceEquals(this, other))
                return true;
            // Version uses static object.Equals: two nulls are equal, and otherwise
            // SerializableVersion's own Equals decides. Contents match when both hold the same
            // reference (including both null), or when both are non-null with equal
            // DriverPackItems in the same order. A null list and an empty list are not equal here,
            // even though ShouldSerializeContents treats both as absent. For
            // DetailFileInformation, a null on this side matches only a null on the other.
            return string.Equals(Supersedes, other.Supersedes, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(SoftpaqId, other.SoftpaqId, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(Name, other.Name, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(Category, other.Category, StringComparison.OrdinalIgnoreCase)
                   && Equals(Version, other.Version)
                   && string.Equals(Vendor, other.Vendor, StringComparison.OrdinalIgnoreCase)
                   && ReleaseType == other.ReleaseType
                   && string.Equals(SsmCompliant, other.SsmCompliant, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(DpbCompliant, other.DpbCompliant, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(SilentInstall, other.SilentInstall, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(Url, other.Url, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(ReleaseNotesUrl, other.ReleaseNotesUrl, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(CvaUrl, other.CvaUrl, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(Md5, other.Md5, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(Sha256, other.Sha256, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(Size, other.Size, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(DateReleased, other.DateReleased, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(SupportedLanguage, other.SupportedLanguage, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(SupportedOs, other.SupportedOs, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(Description, other.Description, StringComparison.OrdinalIgnoreCase)
                   && string.Equals(ContentTypes, other.ContentTypes, StringComparison.OrdinalIgnoreCase)
                   && (Contents == other.Contents || (Contents != null && other.Contents != null && Contents.SequenceEqual(other.Contents)))
                   && (DetailFileInformation?.Equals(other.DetailFileInformation) ?? other.DetailFileInformation == null);
        }

        /// <summary>
        /// Requires an exact runtime type match, so an instance of a derived class never equals a
        /// plain UpdateInfo with the same values. This keeps a.Equals(b) and b.Equals(a) in
        /// agreement.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;
            if (ReferenceEquals(this, obj))
                return true;
            // The cast cannot fail once GetType has matched, and the typed overload then does the
            // field comparison.
            return obj.GetType() == GetType() && Equals((UpdateInfo)obj);
        }

        /// <summary>
        /// Mixes the same fields that Equals compares, in a fixed order, so equal instances give
        /// equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = new HashCode();
            // Each string goes through the OrdinalIgnoreCase comparer, so "ABC" and "abc"
            // contribute the same value, matching Equals. Null becomes an empty string, so null
            // and "" hash alike even though Equals tells them apart, which a hash is allowed to
            // do.
            hashCode.Add(Supersedes ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(SoftpaqId ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Name ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Category ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Version ?? string.Empty);
            hashCode.Add(Vendor ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            // The enum is added as its underlying int, matching the plain == comparison in Equals.
            hashCode.Add((int)ReleaseType);
            hashCode.Add(SsmCompliant ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(DpbCompliant ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(SilentInstall ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Url ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(ReleaseNotesUrl ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(CvaUrl ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Md5 ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Sha256 ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Size ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(DateReleased ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(SupportedLanguage ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(SupportedOs ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Description ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            hashCode.Add(ContentTypes ?? string.Empty, StringComparer.OrdinalIgnoreCase);
            // Items are added in list order, matching the ordered SequenceEqual in Equals. A null
            // list and an empty list add nothing and therefore hash the same.
            if (Contents != null)
                foreach (var item in Contents)
                    hashCode.Add(item);
            // HashCode.Add takes a null value without throwing; otherwise the object's own
            // GetHashCode is used.
            hashCode.Add(DetailFileInformation);

            return hashCode.ToHashCode();
        }

        /// <summary>
        /// Routes through static object.Equals: two nulls give true, one null gives false, and
        /// otherwise the virtual Equals(object) runs, so the exact-type check applies to == as
        /// well.
        /// </summary>
        public static bool operator ==(UpdateInfo left, UpdateInfo right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(UpdateInfo left, UpdateInfo right)
        {
            // Exact negation of ==, so the two operators can never both be true.
            return !Equals(left, right);
        }
        #endregion

        #region Serialization Methods for Contents
        /// <summary>Method to exclude the empty Contents from DriverPackCatalog Serialization.</summary>
        /// <returns>True if not empty, False otherwise.</returns>
        public bool ShouldSerializeContents()
        {
            // XmlSerializer and Json.NET call a ShouldSerialize method named after the property
            // before writing it. Comparing against true turns a null list into false, so a null or
            // empty Contents omits the Content element rather than writing an empty wrapper.
            return Contents?.Any() == true;
        }
        #endregion
    }
}
