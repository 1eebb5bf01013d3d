/*
 * Reads product references through the same XML reader the workflow uses and merges each product's
 * SoftPaqs into one shared list of SoftpaqUpdate rows. It then checks how that list is selected
 * from command-line options, and how the compare filter's flags pick rows out of a result table.
 * Solutions and the settings are static, so each product's read clears Solutions first, and the
 * tests share the "ImagePal settings" collection so they run one at a time.
 */
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using IXVEVO.ImageAssistant.ImagePal;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using Xunit;
using Option = IXVEVO.ImageAssistant.ImagePal.ViewModels.RecommendationsAnalysis.SelectComponentsOption;

namespace IXVEVO.Tests.ImagePal
{
    /// <summary>
    /// The silent Download SoftPaqs run as far as it goes without a window: the references of the
    /// saved products are read as the workflow reads them (each its own target), their SoftPaqs
    /// listed, and the list selected from the command line.
    /// </summary>
    [Collection("ImagePal settings")]
    public class DownloadSoftpaqsTests
    {
        public DownloadSoftpaqsTests()
        {
            Logger.InitializeDefault(string.Empty, out _);
            // Only the constructor's work is wanted here; the instance is not kept.
            new TRReaderTests.ComparisonService();
        }

        /// <summary>
        /// Builds one UpdateInfo element. SSMCompliant defaults to "false", and DPBCompliant is
        /// always "true", which the merged row is expected to carry.
        /// </summary>
        private static string Update(string id, string category, string releaseType, string ssm = "false")
        {
            return $"<UpdateInfo><Id>{id}</Id><Name>{id} name</Name><Category>{category}</Category><Version>1.0</Version>" +
                   $"<ReleaseType>{releaseType}</ReleaseType><SSMCompliant>{ssm}</SSMCompliant><DPBCompliant>true</DPBCompliant></UpdateInfo>";
        }

        /// <summary>
        /// Wraps the solutions in a complete reference document. The Solutions-Superseded element
        /// is written only when superseded text is given, so an empty string yields a reference
        /// with current updates only.
        /// </summary>
        private static StreamReader Reference(string solutions, string superseded = "")
        {
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><ImagePal><Version>3</Version><HPReference>Yes</HPReference>" +
                         "<Solutions>" + solutions + "</Solutions>" +
                         (superseded.Length > 0 ? "<Solutions-Superseded>" + superseded + "</Solutions-Superseded>" : string.Empty) +
                         "</ImagePal>";
            return new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
        }

        /// <summary>
        /// Reads one product's reference into the rows, as the workflow does for each product.
        /// </summary>
        private static void AddProduct(List<SoftpaqUpdate> rows, StreamReader reference, string product, string systemId)
        {
            // Solutions is static and is read right after the parse. Emptying it first keeps one
            // product's updates from being added again under the next product.
            Solutions.Clear();
            Assert.True(((TRService)TRService.Default).XmlGeneralInfo(false, TRConfiguration.Source.HPDotCom, reference, out string error, out _, true), error);
            // The fourth argument marks rows as superseded: false for Items, true for
            // ItemsSuperseded, as rows[2].IsSuperseded below shows.
            SoftpaqUpdate.AddSolutions(rows, Solutions.Items, false, product, systemId, null);
            SoftpaqUpdate.AddSolutions(rows, Solutions.ItemsSuperseded, true, product, systemId, null);
        }

        [Fact]
        public void SoftpaqsOfTheProductsReferencesAreListedOnceWithEveryProductTheyAreFor()
        {
            var rows = new List<SoftpaqUpdate>();
            // The first product has two current updates and one superseded update. Its "SP150000"
            // is written in upper case and must still merge with the second product's "sp150000".
            AddProduct(rows, Reference(Update("SP150000", "Driver - Network", "Critical") + Update("sp150001", "BIOS", "Recommended"), Update("sp140000", "Driver - Network", "Critical")),
                       "Elite 840", "8AB8");
            AddProduct(rows, Reference(Update("sp150000", "Driver - Network", "Critical") + Update("sp150002", "Software - Security", "Routine")), "Elite 860", "8AB9");

            // Expected order: the first product's current rows, then its superseded row, then the
            // one new row from the second product. The shared SoftPaq is merged into its existing
            // row, not added twice, and its id is compared without case.
            Assert.Equal(new[] { "sp150000", "sp150001", "sp140000", "sp150002" }, rows.Select(r => r.Id));
            var shared = rows[0];
            // A merged row collects products and system ids in the order the products were read.
            Assert.Equal(new[] { "Elite 840", "Elite 860" }, shared.SupportedProducts);
            Assert.Equal(new[] { "8AB8", "8AB9" }, shared.SupportedSystemIds);
            Assert.Equal("Driver - Network", shared.Category);
            Assert.Equal("true", shared.DPBCompliant);
            Assert.True(rows[2].IsSuperseded);
            Assert.False(rows[0].IsSuperseded);
        }

        [Fact]
        public void CommandLineSelectsTheKindsItNamesAndNoSupersededSoftpaq()
        {
            var rows = new List<SoftpaqUpdate>();
            AddProduct(rows, Reference(Update("sp1", "Driver - Audio", "Critical") + Update("sp2", "Firmware", "Recommended") +
                                       Update("sp3", "Software - Security", "Routine", "true"),
                                       Update("sp4", "Driver - Audio", "Critical")), "Elite 840", "8AB8");
            string[] Selected() => rows.Where(r => r.IsSelected).Select(r => r.Id).ToArray();

            // Each Select call replaces the earlier selection. Critical picks sp1 but not sp4,
            // because sp4 is superseded even though it is also Critical.
            SoftpaqUpdate.Select(rows, new[] { Option.Critical });
            Assert.Equal(new[] { "sp1" }, Selected());

            // sp3 is Routine and gets in only through its SSMCompliant "true".
            SoftpaqUpdate.Select(rows, new[] { Option.Recommended, Option.SSM });
            Assert.Equal(new[] { "sp2", "sp3" }, Selected());

            SoftpaqUpdate.Select(rows, new[] { Option.Routine });
            Assert.Equal(new[] { "sp3" }, Selected());

            // All selects every current row; the superseded sp4 is left out.
            SoftpaqUpdate.Select(rows, new[] { Option.All });
            Assert.Equal(new[] { "sp1", "sp2", "sp3" }, Selected());

            SoftpaqUpdate.Select(rows, new[] { Option.None });
            Assert.Empty(Selected());
        }

        [Fact]
        public void TabFilterShowsTheRowsTheSummaryAsksFor()
        {
            // One int column named CompareFilter.COLUMN, with one row per compare result type in
            // this order.
            var table = new DataTable();
            table.Columns.Add(CompareFilter.COLUMN, typeof(int));
            foreach (var result in new[] { CompareResultType.BothSame, CompareResultType.OnlyInBase, CompareResultType.YellowBang, CompareResultType.OutOfDate, CompareResultType.OnlyInTarget })
            {
                table.Rows.Add((int)result);
            }
            int[] Shown(WorkFlowCompareFilter filter)
            {
                // The filter's RowFilter text becomes the view's filter, and the view returns the
                // rows that pass in table order.
                table.DefaultView.RowFilter = filter.RowFilter(null);
                return table.DefaultView.Cast<DataRowView>().Select(r => (int)r[0]).ToArray();
            }

            var all = new WorkFlowCompareFilter { InTarget = true, InBase = true, BothDiff = true, BothSame = true };
            // With these four flags, all five rows pass, including YellowBang and OutOfDate.
            Assert.Equal(5, Shown(all).Length);

            // UnselectAll clears every flag. The single flag set afterwards then shows only its
            // own row.
            all.UnselectAll();
            all.YellowBang = true;
            Assert.Equal(new[] { (int)CompareResultType.YellowBang }, Shown(all));

            // Flags add up: OutOfDate and InBase together with YellowBang show three rows, in
            // table order.
            all.OutOfDate = true;
            all.InBase = true;
            Assert.Equal(new[] { (int)CompareResultType.OnlyInBase, (int)CompareResultType.YellowBang, (int)CompareResultType.OutOfDate }, Shown(all));

            all.UnselectAll();
            Assert.Empty(Shown(all));
        }
    }
}
