/*
 * Builds a table of customer advisories, product change notifications and bulletins that apply to
 * the product read from a target XML stream, taking them from a reference XML document. Compare
 * reads the target's TRKey first. When MergeDT is set, it copies the rows of the previous DT
 * before replacing the table. It then deserializes the reference stream into a second TRAdvisory
 * and filters its docs by language and product. It adds one row per new ID/type pair and passes
 * the matched docs to Solutions.AttachAdvisories. Product matching runs through IsProductNameEqual
 * and SanitizeProductName, which compare names as unordered word sets once descriptive tags are
 * stripped.
 */
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace IXVEVO.ImageAssistant.ImagePal.Common.TR
{
    /// <summary>
    /// The same class is the target type for deserializing the reference XML, whose root element is
    /// ImagePal and whose "doc" elements fill Docs.
    /// </summary>
    [XmlRoot("ImagePal", IsNullable = false)]
    public class TRAdvisory : TRBase
    {
        // Names of columns in the results DataTable
        public const string COL_DOCID = "Id";
        public const string COL_TYPE = "Type";
        public const string COL_TITLE = "Title";
        public const string COL_LAST_UPDATED = "LastUpdated";
        public const string COL_LAST_UPDATED_FORMATTED = "LastUpdatedFormatted";
        /// <summary>
        /// This column holds the CDSPlusDoc object itself rather than text, so GetDataFromCurrentDT
        /// can cast it back when rows are merged.
        /// </summary>
        public const string COL_CDSPLUSDOC = "CDSDoc";
        public const string COL_TITLE_URL = "TitleUrl";

        private const string TWO_LETTER_LANGUAGE_CODE_ZH = "zh";

        /// <summary>
        /// DataView sort expression that lists the most recently updated documents first.
        /// </summary>
        public static readonly string DEFAULT_DATA_SORT = $"{COL_LAST_UPDATED} DESC";
        /// <summary>
        /// Used by IsProductNameEqual when a family is known: a reference name ending in one of
        /// these group names matches only if the target family starts with one of the listed
        /// prefixes. The groups are tried in this order and the first match decides.
        /// </summary>
        public static readonly ProductGroupFamilies[] ProductFamilies = new ProductGroupFamilies[]
        {
        new ("notebook pcs", new string[] { "103C_5336AN" }),
        new ("desktop pcs", new string[] { "103C_53307F" }),
        new ("point of sale systems", new string[] { "103C_5330US" }),
        new ("thin clients", new string[] { "103C_53302C" }),
        new ("workstations", new string[] { "103C_53335X" }),
        new ("x2 pcs", new string[] { "103C_5336AN" })
        };

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the instance it fills
        /// from the reference XML.
        /// </summary>
        public TRAdvisory() : base(null)
        {
        }

        /// <summary>
        /// After deserialization this holds every doc in the reference file; Compare overwrites its
        /// own Docs with only the docs matched for the target product.
        /// </summary>
        [XmlElement("doc")]
        public CDSPlusDoc[] Docs { get; set; }

        public override bool Compare(StreamReader xmlTarget, StreamReader xmlReferenceCDS, out string error, out bool errorInTarget, object param = null, CompareCallbacks callbacks = null)
        {
            Logger.Default.WriteLine("Analyzing advisory information");

            errorInTarget = false;
            error = string.Empty;

            //  validate target targetKey first
            TRKey targetKey = null;
            // If the key can't be read, the method logs and returns before touching DT, so the
            // previous results stay in place.
            try
            {
                TRKey.Get(xmlTarget, out targetKey, WorkFlowType.Unknown);
            }
            catch
            {
                Logger.Default.WriteLine("Exception analyzing advisories : can't get TRKey ");
                return string.IsNullOrEmpty(error);
            }

            // Used only in log messages below.
            string prodName = targetKey.ProductName;

            NotifyGetDataView(callbacks, null, null);
            List<AdvisoryData> rowsToMerge = new List<AdvisoryData>();
            // The old rows must be copied out here, because the next step replaces DT and drops
            // them.
            if (MergeDT && DT != null)
            {
                GetDataFromCurrentDT(rowsToMerge);
            }
            DT = CreateResultsTable();
            // The merged rows are added once, before the new ones, so the duplicate check below
            // also covers the earlier results.
            AddAnyRowsFromMergedDT(rowsToMerge);

            // With no reference stream the new table holds only the merged rows.
            if (xmlReferenceCDS is not null)
            {
                TRAdvisory cdsadv = null;

                try
                {
                    // If deserialization throws, cdsadv stays null and the docs block below is
                    // skipped.
                    var serializer = new XmlSerializer(GetType());
                    cdsadv = (TRAdvisory)serializer.Deserialize(xmlReferenceCDS);
                }
                catch (Exception ex)
                {
                    Logger.Default.WriteLine("Exception deserializing advisories for: " + prodName);
                    Logger.Default.WriteLine("Exception " + ex.Message);
                }

                try
                {
                    if (cdsadv?.Docs is not null)
                    {
                        // For Chinese the code becomes the culture name with '-' turned into '_'
                        // and HK into TW. For example, zh-HK becomes zh_TW and zh-CN becomes
                        // zh_CN. FindProduct then keeps docs whose LanguageCode starts with that
                        // code.
                        string langCode = CultureInfo.CurrentCulture.TwoLetterISOLanguageName;
                        if (langCode.EqualsIgnoreCase(TWO_LETTER_LANGUAGE_CODE_ZH))
                        {
                            langCode = CultureInfo.CurrentCulture.TextInfo.CultureName.Replace("-", "_").Replace("HK", "TW");
                        }

                        // Find localized docs in the CDS XML file associated with this platform, matching the locale language code
                        Docs = FindProduct(cdsadv.Docs, langCode, targetKey.ProductName, targetKey.SystemFamily);

                        // This product is also looked up under the name without "Folio"; Union
                        // keeps only one of any docs that compare equal.
                        if (targetKey.ProductName == "IXVEVO EliteBook Folio 1040 G3")
                        {
                            CDSPlusDoc[] docs1040 = FindProduct(cdsadv.Docs, langCode, "IXVEVO EliteBook 1040 G3", targetKey.SystemFamily);

                            Docs = Docs.Union(docs1040).ToArray();
                        }

                        // When locale language code is non-English, also find the English-language documents. These will contain links to translated documents, written in a non-English language.
                        if (!(langCode.Equals("en", StringComparison.OrdinalIgnoreCase)))
                        {
                            // An English doc is kept only if it links to a version in the current
                            // language and none of its linked object names is already among the
                            // localized docs. For example, with "de", an English doc whose German
                            // link is missing from Docs is added so the user still gets the
                            // document.
                            IEnumerable<CDSPlusDoc> englishDocs = FindProduct(cdsadv.Docs, "en", targetKey.ProductName, targetKey.SystemFamily)
                                                                    .Where(enDoc => enDoc.ConnectedLanguages.IsNotNullOrEmpty() && enDoc.ConnectedLanguages.Any(q => q.LanguageCode.StartsWith(langCode, StringComparison.OrdinalIgnoreCase)) &&
                                                                    !Docs.Any(doc => enDoc.ConnectedLanguages.Any(enConnected => enConnected.ObjectName.EqualsIgnoreCase(doc.ObjectName))));
                            Docs = Docs.Union(englishDocs).ToArray();
                        }

                        List<CDSPlusDoc> productSpecificADV = new List<CDSPlusDoc>();

                        // The checks run in order, so a doc flagged as both a customer advisory
                        // and a bulletin is typed as an advisory. Docs of any other kind get no
                        // row and are not passed on.
                        foreach (CDSPlusDoc doc in Docs)
                        {
                            bool bCanAddItem = true;
                            DataRow dr = DT.NewRow();

                            if (doc.IsCustomerAdvisory)
                            {
                                dr[COL_TYPE] = CDSPlusDoc.DOCTYPE_ADVISORY_CUSTOMER;
                                dr[CompareResultTypeKey] = CompareResultCategory.HAVE_CDS_ADV;
                            }
                            else if (doc.IsProductChangeNotification)
                            {
                                dr[COL_TYPE] = CDSPlusDoc.DOCTYPE_PCN_PCN;
                                dr[CompareResultTypeKey] = CompareResultCategory.HAVE_CDS_PCN;
                            }

                            else if (doc.IsBulletin)
                            {
                                dr[COL_TYPE] = CDSPlusDoc.DOCTYPE_BULLETIN;
                                dr[CompareResultTypeKey] = CompareResultCategory.HAVE_CDS_BULLETIN;
                            }
                            else
                            {
                                bCanAddItem = false;
                            }
                            if (bCanAddItem)
                            {
                                // The row ID prefers OriginalDocId, falls back to ObjectName, and
                                // is empty when both are missing.
                                string docIdValue = String.IsNullOrEmpty(doc.OriginalDocId) ? (String.IsNullOrEmpty(doc.ObjectName) ? String.Empty : doc.ObjectName) : doc.OriginalDocId;

                                // Values are escaped before being placed in the filter string
                                // because IDs may contain quotes. The check also covers the merged
                                // rows added earlier.
                                if (DT.Select($"{COL_DOCID} = '{TRSrv.EscSqlValue(docIdValue)}' AND {COL_TYPE} = '{TRSrv.EscSqlValue(dr[COL_TYPE].ToString())}'").Length == 0) //Skip doc if same ID and type already in DataTable
                                {
                                    dr[COL_DOCID] = docIdValue;
                                    dr[COL_CDSPLUSDOC] = doc;
                                    dr[COL_TITLE] = doc.FullTitle;
                                    dr[COL_LAST_UPDATED] = doc.UpdateDate;
                                    dr[COL_LAST_UPDATED_FORMATTED] = doc.UpdateDate.ToShortDateString();
                                    dr[COL_TITLE_URL] = doc.WebLink();

                                    DT.Rows.Add(dr);
                                }
                                // The doc is passed on even when its row was skipped as a
                                // duplicate.
                                productSpecificADV.Add(doc);
                            }
                        }
                        Solutions.AttachAdvisories(productSpecificADV.ToArray());
                    }
                }
                catch
                {
                    // Rows added before the exception stay in DT.
                    Logger.Default.WriteLine("Exception analyzing advisories for: " + prodName + " ");
                }
            }

            return string.IsNullOrEmpty(error);
        }

        /// <summary>Add rows from current DT Datatable to rowsToMerge list</summary>
        /// <param name="rowsToMerge"></param>
        public void GetDataFromCurrentDT(List<AdvisoryData> rowsToMerge)
        {
            // Only the ID is compared, case-insensitively, so the first of two rows sharing an ID
            // is kept even when their types differ.
            foreach (DataRow row in DT.Select())
            {
                AdvisoryData advisory = new()
                {
                    type = row[COL_TYPE] as string,
                    title = row[COL_TITLE] as string,
                    formattedUpdate = row[COL_LAST_UPDATED_FORMATTED] as string,
                    update = (DateTime)row[COL_LAST_UPDATED],
                    docID = row[COL_DOCID] as string,
                    doc = (CDSPlusDoc)row[COL_CDSPLUSDOC],
                    resultType = (int)row[CompareResultTypeKey],
                    titleUrl = row[COL_TITLE_URL] as string
                };
                if (!rowsToMerge.Any(ad => ad.docID.EqualsIgnoreCase(advisory.docID)))
                {
                    rowsToMerge.Add(advisory);
                }
            }
        }

        public override void GetRecommendations()
        {
            // Only adds a log line; the recommendations themselves come from the base class.
            Logger.Default.WriteLine("Setting up recommendations for advisories");
            base.GetRecommendations();
        }

        public void Reset()
        {
            // Clears results by swapping in a new empty table with the same columns.
            DT = CreateResultsTable();
        }

        /// <summary>Remove any extraneous tags and words from the specified product name</summary>
        /// <param name="prodName">Product name</param>
        /// <param name="sanitizedName">Returned product name, with the ignored words removed</param>
        /// <returns>Array of words in the sanitized product name</returns>
        public static string[] SanitizeProductName(string prodName, out string sanitizedName)
        {
            // Remove any extraneous description tags in the product name
            foreach (string tag in ProductNameIgnoreTags)
            {
                // String.Replace is ordinal and case-sensitive, so the lowercase tags match only
                // the lowercased names that IsProductNameEqual passes in. For example, "hp
                // elitebook 840 g3 notebook pc" becomes "hp elitebook 840 g3 ", then splits and
                // drops "hp", giving elitebook, 840, g3.
                prodName = prodName.Replace(tag, string.Empty);
            }

            // Ignore certain words that appear with some product names
            string[] words = prodName.Split(ProductNameSeparators, StringSplitOptions.RemoveEmptyEntries).Where(word => !ProductNameIgnoreWords.Contains(word)).ToArray();

            // The sanitized name is the remaining words joined by single spaces.
            sanitizedName = string.Join(" ", words);

            return words;
        }

        /// <summary>
        /// Removed as substrings in array order before the name is split into words.
        /// </summary>
        private static readonly string[] ProductNameIgnoreTags = new[] {
            "notebook pc", "mobile workstation", "convertible workstation", "desktop mini pc", "microtower pc", "small form factor pc", "tower pc", "all-in-one pc", "all-in-one business pc", "base model", "(energy star)", "limited edition", "special edition", "(with pci slot)", "tablet", "folio", "model 5810",
        };

        /// <summary>
        /// Compared as whole words with exact case after splitting.
        /// </summary>
        private static readonly string[] ProductNameIgnoreWords = new[] {"hp", "bundle"};

        /// <summary>
        /// A hyphen separates words, so "g3-a" becomes the two words g3 and a.
        /// </summary>
        private static readonly char[] ProductNameSeparators = new[] { ' ', ',', ':', ';', '-', '(', ')' };

        /// <summary>Add rows to DataTable results of type object[] to merge results that exist in previous DataTable result form Compare operation</summary>
        /// <param name="rowsToMerge"></param>
        private void AddAnyRowsFromMergedDT(List<AdvisoryData> rowsToMerge)
        {
            // Every column is copied, including the result type, so merged rows keep their
            // original category.
            foreach (AdvisoryData RowToMerge in rowsToMerge)
            {
                DataRow dr = DT.NewRow();
                dr[COL_TYPE] = RowToMerge.type;
                dr[COL_DOCID] = RowToMerge.docID;
                dr[COL_CDSPLUSDOC] = RowToMerge.doc;
                dr[COL_TITLE] = RowToMerge.title;
                dr[COL_LAST_UPDATED] = RowToMerge.update;
                dr[COL_LAST_UPDATED_FORMATTED] = RowToMerge.formattedUpdate;
                dr[CompareResultTypeKey] = RowToMerge.resultType;
                dr[COL_TITLE_URL] = RowToMerge.titleUrl;
                DT.Rows.Add(dr);
            }
        }

        /// <summary>Create a DataTable with columns to hold compare results</summary>
        private DataTable CreateResultsTable()
        {
            // The column types must match the values Compare and AddAnyRowsFromMergedDT write, or
            // adding a row throws.
            DataColumn[] dCols = new[]
            {
                    new DataColumn(COL_DOCID, typeof(string)),
                    new DataColumn(COL_CDSPLUSDOC, typeof(CDSPlusDoc)),
                    new DataColumn(COL_TYPE, typeof(string)),
                    new DataColumn(COL_TITLE, typeof(string)),
                    new DataColumn(COL_LAST_UPDATED, typeof(DateTime)),
                    new DataColumn(COL_LAST_UPDATED_FORMATTED, typeof(string)),
                    new DataColumn(COL_TITLE_URL, typeof(string))
                };

            return CreateResultsTable(dCols, false, false);
        }

        /// <summary>Find products for the specified locale, matching the specified product name and family</summary>
        private CDSPlusDoc[] FindProduct(CDSPlusDoc[] docs, string langCode, string productName, string family) => Array.FindAll(Array.FindAll(docs, d => d.LanguageCode.IndexOf(langCode, 0, StringComparison.OrdinalIgnoreCase) == 0), d => d.Products.Names.Any(p => IsProductNameEqual(p, productName, family)));

        /// <summary>
        /// Both names are trimmed and lowercased. With a family, a reference name counts as a group
        /// name if it equals one or ends with one and the target starts with the rest of it. For
        /// example, "hp elitebook notebook pcs" leaves "hp elitebook ", which prefixes "hp
        /// elitebook 840 g3". The result then depends only on the family prefix check, with no word
        /// comparison. A prodesk target also matches a reference "business desktop" group name.
        /// </summary>
        private bool IsProductNameEqual(string cdsProdName, string targetProdName, string family)
        {
            cdsProdName = cdsProdName.Trim().ToLower();
            targetProdName = targetProdName.Trim().ToLower();

            if (!string.IsNullOrEmpty(family))
            {
                foreach (ProductGroupFamilies group in ProductFamilies)
                {
                    if ((cdsProdName.Length > group.Name.Length && cdsProdName.EndsWith(group.Name) && (targetProdName.StartsWith(cdsProdName.Replace(group.Name, string.Empty)) || (targetProdName.Contains("prodesk") && cdsProdName.Contains("business desktop")))) || cdsProdName == group.Name)
                    {
                        return group.Families.Any(fam => family.IndexOf(fam, 0, StringComparison.CurrentCultureIgnoreCase) == 0);
                    }
                }
            }
            else if (targetProdName.Contains("prodesk") && cdsProdName.Equals("hp business desktop pcs"))
            {
                // Without a family, ProDesk targets match the generic business desktop entry
                // directly.
                return true;
            }

            // When no group rule decided, the sanitized names must have the same word count and
            // the same words in any order. For example, "elitebook 840 g3" equals "840 g3
            // elitebook", but one extra word fails.
            string[] srcWords = SanitizeProductName(cdsProdName, out cdsProdName);
            string[] compWords = SanitizeProductName(targetProdName, out targetProdName);

            if (srcWords.Length == compWords.Length)
            {
                return srcWords.OrderBy(a => a).SequenceEqual(compWords.OrderBy(b => b), StringComparer.CurrentCultureIgnoreCase);
            }

            return false;
        }

        /// <summary>
        /// Pairs a lowercase product group name with the family prefixes that identify it.
        /// </summary>
        public class ProductGroupFamilies
        {
            public string[] Families;
            public string Name;

            public ProductGroupFamilies(string prodGroup, string[] families)
            {
                Name = prodGroup;
                Families = families;
            }
        }

        /// <summary>
        /// Holds one result row's values while DT is replaced, so the earlier results can be added
        /// back to the new table.
        /// </summary>
        public class AdvisoryData
        {
            public CDSPlusDoc doc { get; set; }
            public string docID { get; set; }
            public string formattedUpdate { get; set; }
            public int resultType { get; set; }
            public string title { get; set; }
            public string titleUrl { get; set; }
            public string type { get; set; }
            public DateTime update { get; set; }
        }
    }
}
