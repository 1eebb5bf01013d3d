/*
 * Supplies string comparers for product names and version strings. ProductNamesComparer matches
 * two names in two ways: through group-to-model keyword rows, and by a trailing group phrase such
 * as "notebook pcs". Its static SanitizeProductName strips descriptive tags and ignored words from
 * a name. SanitizedProductNameComparer replaces the matching rule with containment in either
 * direction. GetHashCode puts every non-empty name in one bucket, so hash-based lookups always
 * fall through to Equals. VersionStringComparer hands its ordering to
 * TRService.Default.CompareVersion.
 */
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVEVO.ImageAssistant.ImagePal.Utility
{
    /// <summary>
    /// Compare product names:
    /// 1. Ignore special characters ' ', ',', ':', ';', '-', '(', ')'
    /// 2. Ignore text tags "IXVEVO EliteBook (Energy Star)"
    /// 3. Ignore word "IXVEVO and Bundle"
    /// </summary>
    public class ProductNamesComparer : IEqualityComparer<string>
    {
        /// <summary>
        /// If one name ends with a phrase from this list, it can match any name that contains that
        /// name minus its final character.
        /// </summary>
        static readonly string[] ProductNameGroups = new string[] { "notebook pcs", "desktop pcs", "point of sale systems", "thin clients", "workstations" };
        /// <summary>
        /// These are matched case-insensitively, so the lower-cased words still drop "IXVEVO".
        /// </summary>
        static readonly string[] ProductNameIgnoreWords = new string[] { "IXVEVO", "Bundle" };
        /// <summary>
        /// A tag is removed only when every one of its words appears among the name's words.
        /// </summary>
        static readonly string[] ProductNameIgnoreTags = new string[] { "notebook pc", "mobile workstation", "desktop mini pc", "microtower pc", "small form factor pc", "tower pc", "all-in-one pc", "all-in-one business pc", "base model", "(energy star)", "limited edition", "special edition", "(with pci slot)", "core-x", "xeon w" };
        /// <summary>
        /// The first entry of each row is a group keyword and the rest are model keywords. For
        /// example, name2 "commnb" matches name1 "elitebook 840".
        /// </summary>
        static readonly string[][] ProductGroupToModels = new string[][]
        {
            new string[]{ "commnb", "probook","zbook","elitebook","elite","zhan" },
            new string[]{ "commdt","prodesk","elitedesk","eliteone","proone" }
        };
        static readonly char[] ProductNameSeparators = new char[] { ' ', ',', ':', ';', '-', '(', ')' };

        public virtual bool Equals(string productName1, string productName2)
        {
            if (productName1.IsEmpty() || productName2.IsEmpty())
            {
                return false;
            }

            // remove empty chars and make them homogenous
            productName1 = productName1.Trim().ToLower();
            productName2 = productName2.Trim().ToLower();

            string[] product1Words = productName1.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string[] product2Words = productName2.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

            // This check only runs one way: the group keyword must be in the second name and the
            // model keyword in the first, so swapping the arguments can change the result.
            foreach (var productGroup in ProductGroupToModels)
            {
                if (product2Words.Contains(productGroup[0]))
                {
                    for (int i = 1; i < productGroup.Length; i++)
                    {
                        if (product1Words.Contains(productGroup[i]))
                        {
                            return true;
                        }
                    }
                }
            }

            //the solution from CDS SPL can contain extra words which are missing from the software title
            //as a result not all the solutions are being installed
            foreach (var productGroup in ProductNameGroups)
            {
                // && binds tighter than ||. Example: name1 "notebook pcs" becomes "notebook pc"
                // after the last character is dropped, and name2 "ixvevo notebook pc" contains it,
                // so the result is true.
                if (productName1.EndsWith(productGroup) && productName2.Contains(productName1.Remove(productName1.Length - 1, 1)) ||
                    productName2.EndsWith(productGroup) && productName1.Contains(productName2.Remove(productName2.Length - 1, 1)))
                {
                    return true;
                }
            }

            return false;
        }

        public int GetHashCode(string str)
        {
            // Only 0 and 1 are returned, so Equals alone decides matches among non-empty names.
            return string.IsNullOrEmpty(str) ? 0 : 1;
        }

        /// <summary>
        /// The cleaned name is both returned and passed out.
        /// </summary>
        public static string SanitizeProductName(string prodName, out string sanitizedName)
        {
            prodName = prodName.Trim().ToLower();
            string[] prodNameWords = prodName.Split(ProductNameSeparators, StringSplitOptions.RemoveEmptyEntries);

            // remove tags
            // "IXVEVO EliteBook X360 (G4) NOTEBOOK PC" ---> "IXVEVO EliteBook X360 (G4)" with "notebook pc" entry
            foreach (string tag in ProductNameIgnoreTags)
            {
                // For the tag "(energy star)", the words "energy" and "star" must both be present.
                // The Replace still needs the literal parenthesised text, so "energy star" without
                // parentheses stays in the name.
                if (tag.Split(ProductNameSeparators, StringSplitOptions.RemoveEmptyEntries).All(x => prodNameWords.Contains(x)))
                {
                    prodName = prodName.Replace(tag, string.Empty);
                }
            }
            // remove words: bundle, hp ...
            // "IXVEVO EliteBook 850 G5 Bundle" ---> "EliteBook 850 G5"
            string[] prodWords = (from word in prodName.Split(ProductNameSeparators, StringSplitOptions.RemoveEmptyEntries)
                                  where (!ProductNameIgnoreWords.Contains(word, StringComparer.CurrentCultureIgnoreCase))
                                  select word).ToArray();

            // Rejoining with single spaces also swaps every separator character for a space.
            sanitizedName = String.Join(" ", prodWords);

            return sanitizedName;
        }

        public static string[] SanitizeProductName(string[] productNames)
        {
            List<string> sanitizedProdNames = new List<string>();
            foreach (string prodName in productNames)
            {
                string sanitizedProdName;

                SanitizeProductName(prodName, out sanitizedProdName);
                // An empty result becomes " ", so every input keeps a non-empty entry at its own
                // index.
                switch (sanitizedProdName)
                {
                    case "":
                        { sanitizedProdName = " "; }
                        break;
                }
                sanitizedProdNames.Add(sanitizedProdName);
            }

            return sanitizedProdNames.ToArray();
        }
    }

    public class SanitizedProductNameComparer : ProductNamesComparer
    {
        /// <summary>
        /// Lower-cased containment in either direction counts as a match, so "elitebook 840"
        /// matches "elitebook 840 g5".
        /// </summary>
        public override bool Equals(string productName1, string productName2)
        {
            if (productName1.IsEmpty() || productName2.IsEmpty())
            {
                return false;
            }
            productName1 = productName1.Trim().ToLower();
            productName2 = productName2.Trim().ToLower();
            if (productName1.IndexOf(productName2, StringComparison.Ordinal) >= 0 || productName2.IndexOf(productName1, StringComparison.Ordinal) >= 0)
            {
                // we can't take care of every possible difference, so just do a simple string comparison
                return true;
            }

            // temporarily special for WS Slice tray application, which support both device of notebookpcs and tablet.
            if (productName2.Contains("notebook pcs") && productName1.Contains("tablet"))
            {
                return true;
            }
            return false;
        }
    }

    internal class VersionStringComparer<T> : IComparer<string>
    {
        readonly bool _ignoreMissingParts;

        public VersionStringComparer(bool ignoreMissingParts = false)
        {
            _ignoreMissingParts = ignoreMissingParts;
        }

        public int Compare(string x, string y)
        {
            // _ignoreMissingParts is passed through unchanged, and the sign of the result comes
            // from CompareVersion.
            return TRService.Default.CompareVersion(x, y, _ignoreMissingParts);
        }
    }

}
