using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;

namespace IXVEVO.ImageAssistant.ImagePal.Models
{
    [XmlRoot("ImagePal", IsNullable = false)]
    public class CDSPlusDoc
    {
        /// <summary>
        /// The original title of this doc
        /// </summary>
        [XmlElement("full_title")]
        public string FullTitle { get; set; }

        // These are read from the actual base files docId/locale folder

        /// <summary>
        /// The actual full path of source file used to create this XML document
        /// </summary>
        public string ZipName;
        /// <summary>
        /// Document directory base
        /// </summary>
        [XmlIgnore]
        public string DocBase;

        [XmlElement("priority")]
        public Int32 Priority;

        /// <summary>
        /// Like Release Note, Advisory, Bulletin, Supplimental Information, etc.
        /// </summary>
        [XmlElement("document_type")]
        public string DocType;
        /// <summary>
        /// For Advisories, this will be Customer Advisory or Supplimental Information
        /// For Bulletins, this will be Customer Bulletin or Security Bulletin
        /// </summary>
        [XmlElement("document_type_details")]
        public DocTypeDetails TypeDetails;

        [XmlElement("original_docid")]
        public string OriginalDocId;
        [XmlElement("content_version")]
        public int ContentVersion;

        // Keep these strings because of other potential date format
        [XmlElement("creation_date")]
        public string CreationDateStr;
        [XmlElement("content_update_date")]
        public string UpdateDateStr;

        /// <summary>
        /// This is also the Id for searching in HPCDS to get its URL
        /// </summary>
        [XmlElement("object_name")]
        public string ObjectName;

        /// <summary>
        /// This is only used for share report pdf - to build cross reference links inside triplet documents
        /// </summary>
        [XmlElement("ia_identifier")]
        public string CrossReferenceId;

        [XmlElement("language_code")]
        public string LanguageCode;

        [XmlElement("regions")]
        public DocRegions Regions;

        /// <summary>
        /// HPCDS names (search) for products from doc.xml, not device name to display (cds name -> device name mapping exists)
        /// </summary>
        [XmlElement("product_group_names")]
        public DocProducts Products;

        [XmlElement("OperatingSystems")]
        public DocOperatingSystems OSes;

        [XmlElement("Softpaqs")]
        public DocSoftpaqs Softpaqs;

        [XmlElement("ComponentVersions")]
        public DocComponentVersions ComponentVersions;

        [XmlArray("ConnectedLanguages")]
        [XmlArrayItem("ConnectedLanguage")]
        public ConnectedLanguage[] ConnectedLanguages;

        /// <summary>
        /// DateTime.Parse uses the current culture and throws on text it cannot read; an empty or
        /// null string gives DateTime.MinValue.
        /// </summary>
        public DateTime CreationDate { get { return CreationDateStr.IsNotNullOrEmpty() ? DateTime.Parse(CreationDateStr) : DateTime.MinValue; } }
        public DateTime UpdateDate { get { return UpdateDateStr.IsNotNullOrEmpty() ? DateTime.Parse(UpdateDateStr) : DateTime.MinValue; } }

        public string WebLink()
        {
            // LanguageCode is expected as language_region, for example "en_us", giving a path
            // segment "us-en"; a code with no underscore gives null, and a null LanguageCode or
            // ObjectName throws.
            string[] arr = LanguageCode.Split('_');
            if (arr.Length > 1)
                return string.Format("https://support.vendor.example/{0}-{1}/document/{2}", arr[1].ToLower(), arr[0].ToLower(), ObjectName.ToLower());
            else
                return null;
        }     

        public static readonly string DOCTYPE_PCN = "Product Change Notification";
        /// <summary>
        /// Same text as DOCTYPE_PCN; one matches the document type, the other the type detail.
        /// </summary>
        public static readonly string DOCTYPE_PCN_PCN = "Product Change Notification";
        public static readonly string DOCTYPE_SUPPORTINFO = "Support Information";
        public static readonly string DOCTYPE_ADVISORY = "Advisory";
        public static readonly string DOCTYPE_ADVISORY_CUSTOMER = "Customer Advisory";
        public static readonly string DOCTYPE_BULLETIN = "Bulletin";
        public static readonly string DOCTYPE_BULLETIN_CUSTOMER = "Customer Bulletin";
        public static readonly string DOCTYPE_BULLETIN_SECURITY = "Security Bulletin";

        public static readonly string[] DOCTYPE_DETAILS = { DOCTYPE_PCN_PCN, DOCTYPE_ADVISORY_CUSTOMER, DOCTYPE_BULLETIN_CUSTOMER, DOCTYPE_BULLETIN_SECURITY };

        /// <summary>
        /// Document type and detail are compared ignoring case; TypeDetails.Names being null makes
        /// Contains throw.
        /// </summary>
        public bool IsCustomerAdvisory { get { return string.Compare(DocType, DOCTYPE_ADVISORY, true) == 0 && TypeDetails.Names.Contains(DOCTYPE_ADVISORY_CUSTOMER, StringComparer.OrdinalIgnoreCase); } }
        public bool IsProductChangeNotification { get { return string.Compare(DocType, DOCTYPE_PCN, true) == 0 && TypeDetails.Names.Contains(DOCTYPE_PCN_PCN, StringComparer.OrdinalIgnoreCase); } }
        /// <summary>
        /// A bulletin may be typed as "Bulletin" or "Security Bulletin", and must also carry either
        /// a customer or security detail.
        /// </summary>
        public bool IsBulletin { get { return (string.Compare(DocType, DOCTYPE_BULLETIN, true) == 0 || string.Compare(DocType, DOCTYPE_BULLETIN_SECURITY, true) == 0) && (TypeDetails.Names.Contains(DOCTYPE_BULLETIN_CUSTOMER, StringComparer.OrdinalIgnoreCase) || TypeDetails.Names.Contains(DOCTYPE_BULLETIN_SECURITY, StringComparer.OrdinalIgnoreCase)); } }
       

        public struct ConnectedLanguage
        {
            [XmlElement("LanguageCode")]
            public string LanguageCode;

            /// <summary>
            /// Document Id of other connected languages
            /// </summary>
            [XmlElement("ObjectName")]
            public string ObjectName;
        }

        public struct DocComponentVersions
        {
            [XmlElement("Version")]
            public string[] Names;
        }

        public struct DocOperatingSystems
        {
            [XmlElement("OSRaw")]
            public string[] RawNames;
            [XmlElement("OS")]
            public string[] Names;
        }

        public struct DocProducts
        {
            [XmlElement("product_group_name")]
            public string[] Names;

            [XmlIgnore]
            public string[] Links;
        }
        public struct DocRegions
        {
            [XmlElement("region")]
            public string[] Names;
        }

        public struct DocSoftpaqs
        {
            [XmlElement("Softpaq")]
            public string[] Names;
        }

        public struct DocTypeDetails
        {
            [XmlElement("document_type_detail")]
            public string[] Names;
        }
    }

    public class CDSPlusDocComparer : IEqualityComparer<CDSPlusDoc>
    {
        /// <summary>
        /// Identity is OriginalDocId followed by FullTitle, compared ignoring case in the current
        /// culture; the hash below must use the same key and comparer to stay consistent.
        /// </summary>
        public bool Equals(CDSPlusDoc doc1, CDSPlusDoc doc2)
        {
            // Two items are equal if their ids are equal.
            if (doc2 == null && doc1 == null)
                return true;
            else if (doc1 == null | doc2 == null)
                return false;

            // Ids and titles are joined without a separator, so "A"+"BC" and "AB"+"C" compare
            // equal.
            string key1 = string.Format("{0}{1}", doc1.OriginalDocId, doc1.FullTitle);
            string key2 = string.Format("{0}{1}", doc2.OriginalDocId, doc2.FullTitle);

            return key1.Equals(key2, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// Throws on a null document, although Equals accepts nulls.
        /// </summary>
        public int GetHashCode(CDSPlusDoc doc)
        {
            string key = string.Format("{0}{1}", doc.OriginalDocId, doc.FullTitle);
            return StringComparer.CurrentCultureIgnoreCase.GetHashCode(key);
        }
    }
}
