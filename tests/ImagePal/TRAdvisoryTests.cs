/*
 * Tests how TRAdvisory compares a captured configuration with an advisories file and fills its DT
 * table. Target builds the capture for a product, and Advisories wraps doc elements from Doc in
 * the ImagePal root. Compare runs the comparison under en-US, and Ids reads the doc ids back in
 * sorted order. The constructor creates a TRReaderTests.ComparisonService and clears Solutions
 * before each test.
 */
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using Xunit;

namespace IXVEVO.Tests.ImagePal
{
    /// <summary>
    /// The advisories of a product read from an advisories file (/ImagePal with its doc elements),
    /// as the workflows compare a configuration with it.
    /// </summary>
    [Collection("ImagePal settings")]
    public class TRAdvisoryTests
    {
        public TRAdvisoryTests()
        {
            Logger.InitializeDefault(string.Empty, out _);
            // The instance is not kept; only creating it matters for the comparisons below.
            new TRReaderTests.ComparisonService();
            Solutions.Clear();
        }

        private static StreamReader Target(string product) =>
            TRKeyTests.Xml(TRKeyTests.System($"<ProductName>{product}</ProductName><SystemID>8B4F</SystemID><OSVersion>10.0.22631</OSVersion><OSArchitecture>64-bit</OSArchitecture>"));

        private static StreamReader Advisories(string docs) =>
            TRKeyTests.Xml("<?xml version=\"1.0\" encoding=\"utf-8\"?><ImagePal>" + docs + "</ImagePal>");

        /// <summary>
        /// A doc belongs to a product through its product_group_name, and its language_code en_us
        /// lines up with the en-US culture that Compare sets.
        /// </summary>
        private static string Doc(string id, string product) =>
            $"<doc><document_type>Advisory</document_type><document_type_details><document_type_detail>Customer Advisory</document_type_detail></document_type_details>" +
            $"<original_docid>{id}</original_docid><content_update_date>2024-02-01</content_update_date><object_name>{id}</object_name><language_code>en_us</language_code>" +
            $"<full_title>Advisory {id}</full_title><product_group_names><product_group_name>{product}</product_group_name></product_group_names></doc>";

        /// <summary>
        /// Compares a configuration of the product with the advisories file as a user of an English
        /// Windows does (the documents are chosen by the user's language).
        /// </summary>
        private static bool Compare(TRAdvisory advisories, string product, string docs)
        {
            // The culture is put back in finally, so a failing comparison does not leave en-US in
            // force for later tests on this thread.
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("en-US");
            try
            {
                return advisories.Compare(Target(product), Advisories(docs), out _, out _);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// The ids are sorted so the assert does not depend on the order in which rows were added.
        /// </summary>
        private static string[] Ids(TRAdvisory advisories) => advisories.DT.Rows.Cast<DataRow>().Select(r => (string)r[TRAdvisory.COL_DOCID]).OrderBy(id => id).ToArray();

        [Fact]
        public void AdvisoriesOfTheProductLoadFromTheAdvisoriesFile()
        {
            var advisories = new TRAdvisory();
            // c02 names another product, so only c01 becomes a row.
            Assert.True(Compare(advisories, "Contoso Laptop 14 G9", Doc("c01", "Contoso Laptop 14 G9") + Doc("c02", "Other Desktop")));

            Assert.Equal(new[] { "c01" }, Ids(advisories));
            // The title URL is built from the doc id, c01.
            Assert.Equal("https://support.vendor.example/us-en/document/c01", advisories.DT.Rows[0][TRAdvisory.COL_TITLE_URL]);
        }

        [Fact]
        public void MergedRunKeepsTheEarlierRowsWhenALaterFileHasNoDocument()
        {
            var advisories = new TRAdvisory();
            Compare(advisories, "Contoso Laptop 14 G9", Doc("c01", "Contoso Laptop 14 G9"));
            // With MergeDT set, a later comparison adds to DT instead of replacing it. The empty
            // file for the desktop product adds nothing, and the last run adds c02.
            advisories.MergeDT = true;
            Compare(advisories, "Contoso Desktop", string.Empty);
            Compare(advisories, "Contoso Desktop", Doc("c02", "Contoso Desktop"));

            Assert.Equal(new[] { "c01", "c02" }, Ids(advisories));
        }
    }
}
