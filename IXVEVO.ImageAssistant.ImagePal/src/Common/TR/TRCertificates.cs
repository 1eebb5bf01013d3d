/*
 * Reads every Cert node of the target and of the reference into rows of the results table, keyed
 * by location, store and thumbprint. Each target row is marked as in both or only in the target,
 * and then the reference rows the target lacks are added as only in the reference. Read builds its
 * rows with NewRow(DT), so Compare must create the new DT before it reads. The table has no
 * recommendation or solution columns, and AllGood and IsBadCertificate judge risk straight from
 * its rows.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Common.TR
{
    /// <summary>
    /// Compares the certificates (/ImagePal/Certificates: Location/Store/Cert) of the target with
    /// the reference's, by store and thumbprint. A trusted root certificate whose private key is on
    /// the target, and which the reference does not have, puts the target at risk: whoever has
    /// that key can impersonate any site to it.
    /// </summary>
    public class TRCertificates : TRBase
    {
        private const string XPATH = "/ImagePal/Certificates/Location/Store/Cert";
        /// <summary>
        /// IsBadCertificate matches these store names case-insensitively, and only these two count
        /// as root stores.
        /// </summary>
        private static readonly string[] RootStores = { "Root", "AuthRoot" };

        public const string COL_LOCATION = "Location";
        public const string COL_STORE = "Store";
        public const string COL_NAME = "Name";
        public const string COL_ISSUER = "Issuer";
        public const string COL_THUMBPRINT = "Thumbprint";
        public const string COL_HAS_PRIVATE_KEY = "HasPrivateKey";

        public TRCertificates() : base(null)
        {
            // DT exists from construction, so AllGood can run before any comparison; an empty
            // table counts as all good.
            DT = CreateResultsTable();
        }

        /// <summary>
        /// No certificate of the target is a risk.
        /// </summary>
        public bool AllGood
        {
            get { return !DT.Rows.Cast<DataRow>().Any(IsBadCertificate); }
        }

        public bool IsBadCertificate(DataRowView row)
        {
            return IsBadCertificate(row.Row);
        }

        private static bool IsBadCertificate(DataRow row)
        {
            // All three must hold. The casts rely on Read always filling the compare result and a
            // bool HasPrivateKey.
            return (int)row[CompareResult.COL_COMPARE_RESULT_TYPE] == (int)CompareResultType.OnlyInTarget &&
                   (bool)row[COL_HAS_PRIVATE_KEY] &&
                   RootStores.Contains(row[COL_STORE].ToString(), StringComparer.OrdinalIgnoreCase);
        }

        public override bool Compare(StreamReader xmlTarget, StreamReader xmlReference, out string error, out bool errorInTarget, object param = null, CompareCallbacks callbacks = null)
        {
            Logger.Default.WriteLine("Analyzing certificates");
            error = string.Empty;
            // Starts true so that an exception while reading the target is reported against the
            // target; it becomes false just before the reference is read.
            errorInTarget = true;
            // Each comparison starts a new table, so rows from an earlier call are dropped.
            DT = CreateResultsTable();

            List<DataRow> targets;
            List<DataRow> references;
            try
            {
                targets = Read(xmlTarget);
                errorInTarget = false;
                references = Read(xmlReference);
            }
            catch (Exception ex)
            {
                error = ex.Message;
                return false;
            }

            // Keys compare case-insensitively, so thumbprints "ab12" and "AB12" in the same
            // location and store match. A key that occurs twice on one side is one set entry, but
            // both rows are still added.
            var referenceKeys = new HashSet<string>(references.Select(Key), StringComparer.OrdinalIgnoreCase);
            var targetKeys = new HashSet<string>(targets.Select(Key), StringComparer.OrdinalIgnoreCase);
            foreach (DataRow row in targets)
            {
                row[CompareResult.COL_COMPARE_RESULT_TYPE] = (int)(referenceKeys.Contains(Key(row)) ? CompareResultType.BothSame : CompareResultType.OnlyInTarget);
                DT.Rows.Add(row);
            }
            // A reference row whose key the target also has is not added; the target's row already
            // stands for it as BothSame.
            foreach (DataRow row in references.Where(r => !targetKeys.Contains(Key(r))))
            {
                row[CompareResult.COL_COMPARE_RESULT_TYPE] = (int)CompareResultType.OnlyInBase;
                DT.Rows.Add(row);
            }
            return true;
        }

        private List<DataRow> Read(StreamReader xml)
        {
            var rows = new List<DataRow>();
            if (xml == null)
            {
                return rows;
            }

            // Following the XPath Location/Store/Cert, the store is the cert's parent and the
            // location is the store's parent.
            foreach (XmlNode cert in XmlHelper.GetNodes(xml, XPATH))
            {
                XmlNode store = cert.ParentNode;
                DataRow row = NewRow(DT);
                row[COL_LOCATION] = Text(store.ParentNode, "Name");
                row[COL_STORE] = Text(store, "Name");
                row[COL_NAME] = Text(cert, "Name");
                row[COL_ISSUER] = Text(cert, "Issuer");
                row[COL_THUMBPRINT] = Text(cert, "Thumbprint");
                // Only "true" in any case, or "1", gives true; any other text, or a missing node,
                // gives false.
                row[COL_HAS_PRIVATE_KEY] = string.Equals(Text(cert, "HasPrivateKey"), "true", StringComparison.OrdinalIgnoreCase) || Text(cert, "HasPrivateKey") == "1";
                rows.Add(row);
            }
            return rows;
        }

        /// <summary>
        /// For example, location "LocalMachine", store "Root" and thumbprint "AB12" give
        /// "LocalMachine\Root\AB12". The name and issuer take no part, so a renamed certificate
        /// still matches.
        /// </summary>
        private static string Key(DataRow row)
        {
            return row[COL_LOCATION] + "\\" + row[COL_STORE] + "\\" + row[COL_THUMBPRINT];
        }

        private static string Text(XmlNode node, string name)
        {
            // A missing node or child gives an empty string; found text is trimmed.
            return node?.SelectSingleNode(name)?.InnerText.Trim() ?? string.Empty;
        }

        private DataTable CreateResultsTable()
        {
            DataColumn[] columns =
            {
                new DataColumn(COL_LOCATION, typeof(string)),
                new DataColumn(COL_STORE, typeof(string)),
                new DataColumn(COL_NAME, typeof(string)),
                new DataColumn(COL_ISSUER, typeof(string)),
                new DataColumn(COL_THUMBPRINT, typeof(string)),
                new DataColumn(COL_HAS_PRIVATE_KEY, typeof(bool))
            };
            // false, false: no recommendation and no solution columns.
            return CreateResultsTable(columns, false, false);
        }
    }
}
