/*
 * Models one <doc> record of a reference document list. Single child elements map to strings,
 * wrapped groups map to string lists, and nested types hold the operating systems and the softpaq
 * entries. Equality walks every member in declaration order: strings are compared ordinally
 * ignoring case, lists go through the ItemsEqual extension, and the nested OperatingSystems object
 * uses its own Equals. GetHashCode mixes the same members, using the ItemsHash extension for lists
 * and the nested object's hash. It therefore relies on OperatingSystemsReferenceCds and
 * SoftpaqReferenceCds keeping their own hashes consistent with their equality.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Serialization;
using IXVEVO.Manageability.Data.Extensions;

namespace IXVEVO.Manageability.Data.Models.ReferenceCdsModels
{
    [Serializable]
    [XmlRoot(ElementName = "doc")]
    [DebuggerDisplay("{DebuggerDisplay,nq}")]
    public class DocReferenceCds : IEquatable<DocReferenceCds>
    {
        #region Data Members

        [XmlElement(ElementName = "ZipName")]
        [JsonProperty("zipName")]
        public string ZipName { get; set; }

        /// <summary>
        /// Priority is kept and compared as text, so "01" and "1" are different values.
        /// </summary>
        [XmlElement(ElementName = "priority")]
        [JsonProperty("priority")]
        public string Priority { get; set; }

        [XmlElement(ElementName = "document_type")]
        [JsonProperty("documentType")]
        public string DocumentType { get; set; }

        /// <summary>
        /// XmlArray with XmlArrayItem expects a wrapper element, as in
        /// &lt;document_type_details&gt;&lt;document_type_detail&gt;x&lt;/document_type_detail&gt;&lt;/document_type_details&gt;.
        /// Items placed directly under &lt;doc&gt; without the wrapper are not read into this list.
        /// </summary>
        [XmlArray(ElementName = "document_type_details")]
        [XmlArrayItem(ElementName = "document_type_detail")]
        [JsonProperty("documentTypeDetails")]
        public List<string> DocumentTypeDetails { get; set; }

        [XmlElement(ElementName = "original_docid")]
        [JsonProperty("originalDocid")]
        public string OriginalDocId { get; set; }

        [XmlElement(ElementName = "content_version")]
        [JsonProperty("contentVersion")]
        public string ContentVersion { get; set; }

        [XmlElement(ElementName = "creation_date")]
        [JsonProperty("creationDate")]
        public string CreationDate { get; set; }

        [XmlElement(ElementName = "content_update_date")]
        [JsonProperty("contentUpdateDate")]
        public string ContentUpdateDate { get; set; }

        [XmlElement(ElementName = "object_name")]
        [JsonProperty("objectName")]
        public string ObjectName { get; set; }

        [XmlElement(ElementName = "ia_identifier")]
        [JsonProperty("iaIdentifier")]
        public string IaIdentifier { get; set; }

        [XmlElement(ElementName = "language_code")]
        [JsonProperty("languageCode")]
        public string LanguageCode { get; set; }

        [XmlArray(ElementName = "regions")]
        [XmlArrayItem(ElementName = "region")]
        [JsonProperty("regions")]
        public List<string> Regions { get; set; }

        [XmlElement(ElementName = "full_title")]
        [JsonProperty("fullTitle")]
        public string FullTitle { get; set; }

        [XmlArray(ElementName = "product_group_names")]
        [XmlArrayItem(ElementName = "product_group_name")]
        [JsonProperty("productGroupNames")]
        public List<string> ProductGroupNames { get; set; }

        /// <summary>
        /// A single nested element rather than a list; the XML names of its OSRaw and OS children
        /// are defined by OperatingSystemsReferenceCds.
        /// </summary>
        [XmlElement(ElementName = "OperatingSystems")]
        [JsonProperty("operatingSystems")]
        public OperatingSystemsReferenceCds OperatingSystems { get; set; }

        [XmlArray(ElementName = "ComponentVersions")]
        [XmlArrayItem(ElementName = "Version")]
        [JsonProperty("componentVersions")]
        public List<string> ComponentVersions { get; set; }

        /// <summary>
        /// Each &lt;Softpaq&gt; item inside &lt;Softpaqs&gt; becomes a SoftpaqReferenceCds whose
        /// element text is its value, so softpaq comparisons ignore case through that class.
        /// </summary>
        [XmlArray(ElementName = "Softpaqs")]
        [XmlArrayItem(ElementName = "Softpaq")]
        [JsonProperty("softpaqs")]
        public List<SoftpaqReferenceCds> Softpaqs { get; set; }

        #endregion


        #region IEquatable<DocReferenceCds> Members

        public bool Equals(DocReferenceCds other)
        {
            if (other is null)
            {
                return false;
            }

            if (ReferenceEquals(this, other))
            {
                return true;
            }

            // The && chain returns false at the first member that differs. "Title" and "TITLE"
            // count as equal, while null and "" do not. OperatingSystems goes through the static
            // object.Equals, which treats two nulls as equal and a single null as unequal before
            // calling the nested Equals.
            return string.Equals(ZipName, other.ZipName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(Priority, other.Priority, StringComparison.OrdinalIgnoreCase)
                && string.Equals(DocumentType, other.DocumentType, StringComparison.OrdinalIgnoreCase)
                && DocumentTypeDetails.ItemsEqual(other.DocumentTypeDetails)
                && string.Equals(OriginalDocId, other.OriginalDocId, StringComparison.OrdinalIgnoreCase)
                && string.Equals(ContentVersion, other.ContentVersion, StringComparison.OrdinalIgnoreCase)
                && string.Equals(CreationDate, other.CreationDate, StringComparison.OrdinalIgnoreCase)
                && string.Equals(ContentUpdateDate, other.ContentUpdateDate, StringComparison.OrdinalIgnoreCase)
                && string.Equals(ObjectName, other.ObjectName, StringComparison.OrdinalIgnoreCase)
                && string.Equals(IaIdentifier, other.IaIdentifier, StringComparison.OrdinalIgnoreCase)
                && string.Equals(LanguageCode, other.LanguageCode, StringComparison.OrdinalIgnoreCase)
                && Regions.ItemsEqual(other.Regions)
                && string.Equals(FullTitle, other.FullTitle, StringComparison.OrdinalIgnoreCase)
                && ProductGroupNames.ItemsEqual(other.ProductGroupNames)
                && Equals(OperatingSystems, other.OperatingSystems)
                && ComponentVersions.ItemsEqual(other.ComponentVersions)
                && Softpaqs.ItemsEqual(other.Softpaqs);
        }

        public override bool Equals(object obj)
        {
            if (obj is null)
            {
                return false;
            }

            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Checks the exact runtime type before casting, so a subclass never equals a base
            // instance.
            return obj.GetType() == GetType() && Equals((DocReferenceCds)obj);
        }

        public override int GetHashCode()
        {
            // Strings are added as value-or-"" with the case-insensitive comparer, which matches
            // Equals and makes null and "" share a hash. Lists contribute one value each from
            // ItemsHash.
            var hashCode = new HashCode();
            hashCode.Add(ZipName ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Priority ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(DocumentType ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(DocumentTypeDetails.ItemsHash());
            hashCode.Add(OriginalDocId ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(ContentVersion ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(CreationDate ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(ContentUpdateDate ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(ObjectName ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(IaIdentifier ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(LanguageCode ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(Regions.ItemsHash());
            hashCode.Add(FullTitle ?? "", StringComparer.OrdinalIgnoreCase);
            hashCode.Add(ProductGroupNames.ItemsHash());
            // This adds OperatingSystemsReferenceCds.GetHashCode, which reflects only its two list
            // counts. Documents that differ just in OS names therefore still hash alike, and
            // Equals separates them.
            hashCode.Add(OperatingSystems);
            hashCode.Add(ComponentVersions.ItemsHash());
            hashCode.Add(Softpaqs.ItemsHash());
            return hashCode.ToHashCode();
        }

        public static bool operator ==(DocReferenceCds left, DocReferenceCds right)
        {
            // object.Equals settles null operands, then defers to the overridden Equals(object).
            return Equals(left, right);
        }

        public static bool operator !=(DocReferenceCds left, DocReferenceCds right)
        {
            return !Equals(left, right);
        }

        #endregion

        #region Other

        public override string ToString()
        {
            return "DocReferenceCds: " + IaIdentifier + " - " + FullTitle;
        }

        private string DebuggerDisplay => "DocReferenceCds - " + ToString();

        #endregion
    }
}
