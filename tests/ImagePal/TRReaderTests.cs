/*
 * Runs each TR comparison reader over a target and a reference configuration built in memory as
 * XML, then checks the per-row results and recommendations in the reader's DT table and its
 * overall outcome. The constructor resets the logger, creates a ComparisonService (which assigns
 * itself to Default) and clears Solutions before every test. Config wraps section XML in the
 * ImagePal root. Solution builds the update entry that a reference item can carry. Row, Result and
 * Recommended read one row after Compare has returned true.
 */
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using IXVEVO.ImageAssistant.ImagePal;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using Xunit;

namespace IXVEVO.Tests.ImagePal
{
    /// <summary>
    /// Each reader compares a target and a reference configuration written here in the capture's
    /// form (/ImagePal with its sections).
    /// </summary>
    [Collection("ImagePal settings")]
    public class TRReaderTests
    {
        /// <summary>
        /// The comparison helpers of the program without the capture of this computer (WPF).
        /// </summary>
        internal class ComparisonService : TRService
        {
            public ComparisonService()
            {
                Default = this;
            }

            /// <summary>
            /// Gives no stream for the running machine's configuration, so both sides of every
            /// comparison come from the test's own XML.
            /// </summary>
            public override StreamReader GetThisComputerConfig()
            {
                return null;
            }
        }

        public TRReaderTests()
        {
            // The logger gets an empty string and its out value is discarded; this runs before any
            // reader code.
            Logger.InitializeDefault(string.Empty, out _);
            new ComparisonService();
            // GetSolution looks solutions up by row, so solutions left over from an earlier test's
            // comparison are removed first.
            Solutions.Clear();
        }

        private static StreamReader Config(string sections)
        {
            // Section text is joined in unescaped, so callers write & as &amp;, as the firmware
            // and device tests do.
            string xml = "<?xml version=\"1.0\" encoding=\"utf-8\"?><ImagePal><Version>3</Version>" + sections + "</ImagePal>";
            return new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
        }

        private static string Solution(string id, string releaseType)
        {
            // The ReleaseType decides the recommendation: Critical gives UpdateCritical for the
            // dock, and Recommended gives UpdateRecommended or AddRecommended.
            return $"<Solutions><UpdateInfo><Id>{id}</Id><Name>{id}</Name><Category>Software</Category><Version>2.0</Version><ReleaseType>{releaseType}</ReleaseType></UpdateInfo></Solutions>";
        }

        private static DataRow Row(TRBase reader, string column, string value)
        {
            // Single throws on zero or several matches, so every lookup also asserts that the
            // reader produced exactly one row for that key; ToString lets non-string columns be
            // matched too.
            return reader.DT.Rows.Cast<DataRow>().Single(r => r[column].ToString() == value);
        }

        private static CompareResultType Result(DataRow row)
        {
            // The column holds a boxed int, so it is unboxed to int before the enum cast.
            return (CompareResultType)(int)row[CompareResult.COL_COMPARE_RESULT_TYPE];
        }

        private static RecommendationType Recommended(DataRow row)
        {
            return (RecommendationType)(int)row[Recommendation.COL_RECOMMENDATION];
        }

        [Fact]
        public void BiosSettingsAreSameMismatchedAddedOrMissing()
        {
            var reader = new TRBIOSSettings();
            string Setting(string name, string value) => $"<BIOSSetting><Name>{name}</Name><Value>{value}</Value><Path>\\Security</Path></BIOSSetting>";
            // The first stream is the target and the second the reference: Serial Number, present
            // only in the first, comes back OnlyInTarget.
            bool ok = reader.Compare(
                Config("<BIOSSettings>" + Setting("Secure Boot", "Enable") + Setting("Fast Boot", "Disable") + Setting("Serial Number", "5CG1") + "</BIOSSettings>"),
                Config("<BIOSSettings>" + Setting("Secure Boot", "Enable") + Setting("Fast Boot", "Enable") + Setting("TPM State", "Enable") + "</BIOSSettings>"),
                out string error, out _);

            Assert.True(ok, error);
            Assert.Equal(CompareResultType.BothSame, Result(Row(reader, "Name", "Secure Boot")));
            Assert.Equal(CompareResultType.BothDiff, Result(Row(reader, "Name", "Fast Boot")));
            Assert.Equal(CompareResultType.OnlyInTarget, Result(Row(reader, "Name", "Serial Number")));
            Assert.Equal(CompareResultType.OnlyInBase, Result(Row(reader, "Name", "TPM State")));
            // The target's Serial Number setting is also exposed through TargetSerialNumber.
            Assert.Equal("5CG1", reader.TargetSerialNumber);
            // One difference plus one item on each side alone gives Warning as the overall result.
            Assert.Equal(CompareResultOverallType.Warning, reader.OverallResult);
        }

        [Fact]
        public void OlderFirmwareIsUpdatedWithTheReferencesSolution()
        {
            var reader = new TRFirmware();
            bool ok = reader.Compare(
                Config("<Firmware><Firmware><Type>Dock</Type><ModelId>G5</ModelId><DeviceId>USB\\VID_03F0&amp;PID_0488</DeviceId><Version>1.0.16</Version></Firmware>" +
                       "<Firmware><Type>Thunderbolt</Type><ModelId>TB</ModelId><DeviceId>PCI\\VEN_8086</DeviceId><Version>56.0</Version></Firmware></Firmware>"),
                Config("<Firmware><Firmware><Type>Dock</Type><ModelId>G5</ModelId><DeviceId>usb\\vid_03f0&amp;pid_0488</DeviceId><Version>1.0.18</Version>" + Solution("sp140000", "Critical") + "</Firmware>" +
                       "<Firmware><Type>Thunderbolt</Type><ModelId>TB</ModelId><DeviceId>PCI\\VEN_8086</DeviceId><Version>56.0</Version>" + Solution("sp140001", "Recommended") + "</Firmware></Firmware>"),
                out string error, out _);

            Assert.True(ok, error);
            // The target's id is upper-case and the reference's lower-case, yet a single row
            // exists under the reference's id, with &amp; read as &, so the two items were paired.
            DataRow dock = Row(reader, "DeviceId", "usb\\vid_03f0&pid_0488");
            Assert.Equal(CompareResultType.OutOfDate, Result(dock));
            Assert.Equal(RecommendationType.UpdateCritical, Recommended(dock));
            // VersionTarget keeps the target's 1.0.16, while the reference carries 1.0.18.
            Assert.Equal("1.0.16", dock["VersionTarget"]);
            // The reference item's solution is registered for the row and found again through it.
            Assert.Equal("sp140000", Solutions.GetSolution(dock).Info.Id);
            Assert.Equal(CompareResultType.BothSame, Result(Row(reader, "DeviceId", "PCI\\VEN_8086")));
            // The Thunderbolt entries are equal at 56.0, so the dock's Critical update alone turns
            // the overall result into Error.
            Assert.Equal(CompareResultOverallType.Error, reader.OverallResult);
        }

        [Fact]
        public void SoftwareIsMissingOnlyWhenTheReferenceHasASolution()
        {
            var reader = new TRSoftwareInstalled();
            string Software(string name, string version, string solution = "") => $"<Software><Name>{name}</Name><Version>{version}</Version><Vendor>V</Vendor>{solution}</Software>";
            bool ok = reader.Compare(
                Config("<SystemInfo><SoftwareInstalled>" + Software("Audio", "1.2") + Software("Tool", "3.0") + "</SoftwareInstalled></SystemInfo>"),
                Config("<SystemInfo><SoftwareInstalled>" + Software("Audio", "1.10", Solution("sp150000", "Recommended")) + Software("Hotkeys", "2.0", Solution("sp150001", "Recommended")) +
                       Software("Viewer", "9.0", "<Solutions/>") + "</SoftwareInstalled>" +
                       "<UWPApps><OEMID>x</OEMID><UWPApp><Name>Vendor.App</Name><Version>1.0</Version><PublisherDisplayName>Vendor</PublisherDisplayName></UWPApp></UWPApps></SystemInfo>"),
                out string error, out _);

            Assert.True(ok, error);
            // 1.2 is older than 1.10: the parts compare as numbers.
            Assert.Equal(CompareResultType.OutOfDate, Result(Row(reader, "Name", "Audio")));
            Assert.Equal(RecommendationType.UpdateRecommended, Recommended(Row(reader, "Name", "Audio")));
            // Hotkeys and Viewer both appear only in the reference, but only Hotkeys carries a
            // solution: that makes it Missing with AddRecommended.
            Assert.Equal(CompareResultType.Missing, Result(Row(reader, "Name", "Hotkeys")));
            Assert.Equal(RecommendationType.AddRecommended, Recommended(Row(reader, "Name", "Hotkeys")));
            // An empty Solutions element leaves the item OnlyInBase with no recommendation.
            Assert.Equal(CompareResultType.OnlyInBase, Result(Row(reader, "Name", "Viewer")));
            Assert.Equal(RecommendationType.None, Recommended(Row(reader, "Name", "Viewer")));
            Assert.Equal(CompareResultType.OnlyInTarget, Result(Row(reader, "Name", "Tool")));
            // Apps from the UWPApps section go into the same table as installed software, flagged
            // IsUwp.
            Assert.True((bool)Row(reader, "Name", "Vendor.App")["IsUwp"]);
        }

        [Fact]
        public void MissingQfeIsRecommendedWithItsArticle()
        {
            var reader = new TRQFEs();
            bool ok = reader.Compare(
                Config("<SystemInfo><QFEs><QFE><ID>KB5001</ID><Description>Update</Description></QFE></QFEs></SystemInfo>"),
                Config("<SystemInfo><QFEs><QFE><ID>KB5001</ID><Description>Update</Description></QFE><QFE><ID>KB5002</ID><Description>Security Update</Description></QFE></QFEs></SystemInfo>"),
                out string error, out _);

            Assert.True(ok, error);
            DataRow missing = Row(reader, "ID", "KB5002");
            Assert.Equal(CompareResultType.Missing, Result(missing));
            Assert.Equal(RecommendationType.AddRecommended, Recommended(missing));
            // The article link is built from the digits of the ID, 5002 from KB5002.
            Assert.Equal("https://support.microsoft.com/help/5002", missing[Recommendation.COL_RECOMMENDATION_LINK]);
            Assert.Equal(CompareResultType.BothSame, Result(Row(reader, "ID", "KB5001")));
        }

        [Fact]
        public void RootCertificateWithItsPrivateKeyIsAtRiskUnlessTheReferenceHasIt()
        {
            var reader = new TRCertificates();
            string Store(string certs) => $"<Certificates><Location><Name>LocalMachine</Name><Store><Name>Root</Name>{certs}</Store></Location></Certificates>";
            string Cert(string thumbprint, bool key) => $"<Cert><Name>{thumbprint}</Name><Issuer>CA</Issuer><Thumbprint>{thumbprint}</Thumbprint><HasPrivateKey>{key.ToString().ToLower()}</HasPrivateKey></Cert>";

            // AA has a private key but is also in the reference, and BB has none, so nothing is
            // flagged.
            Assert.True(reader.Compare(Config(Store(Cert("AA", true) + Cert("BB", false))), Config(Store(Cert("AA", true))), out string error, out _), error);
            Assert.True(reader.AllGood);

            // The same reader is compared again: CC has a private key and is absent from the
            // reference.
            Assert.True(reader.Compare(Config(Store(Cert("CC", true))), Config(Store(Cert("AA", true))), out error, out _), error);
            Assert.False(reader.AllGood);
            // The first row of the default view is the one that IsBadCertificate flags.
            Assert.True(reader.IsBadCertificate(reader.DT.DefaultView[0]));
        }

        [Fact]
        public void DevicesOfAReferenceWithoutADeviceTableAreInTheTargetOnly()
        {
            var reader = new TRDevices();
            bool ok = reader.Compare(
                Config("<Devices><Device><ClassGuid>{4d36e972-e325-11ce-bfc1-08002be10318}</ClassGuid><ClassName>Net</ClassName><ClassDesc>Network adapters</ClassDesc><FriendlyName>Ethernet</FriendlyName>" +
                       "<DeviceId>PCI\\VEN_8086&amp;DEV_15F3</DeviceId><HardwareId>PCI\\VEN_8086&amp;DEV_15F3</HardwareId><Manufacturer>Intel</Manufacturer><DriverProvider>Intel</DriverProvider><DriverDate>2024-01-01</DriverDate><DriverVersion>1.0</DriverVersion></Device></Devices>"),
                Config("<SystemInfo/>"),
                out string error, out _);

            Assert.True(ok, error);
            // A reference without a Devices section gives InTargetOnly, which is a different value
            // from the OnlyInTarget used by the other readers.
            Assert.Equal(CompareResultType.InTargetOnly, Result(Row(reader, TRDevices.COL_DEVICEID, "PCI\\VEN_8086&DEV_15F3")));
        }

        [Fact]
        public void BrokenReferenceIsReportedAgainstTheReference()
        {
            var reader = new TRQFEs();
            // The XML is cut off with its elements never closed, so it cannot be parsed.
            var broken = new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes("<ImagePal><SystemInfo>")));
            // The failure comes from the second stream, so errorInTarget is false and the error
            // text is not empty.
            Assert.False(reader.Compare(Config("<SystemInfo/>"), broken, out string error, out bool errorInTarget));
            Assert.False(errorInTarget);
            Assert.NotEmpty(error);
        }
    }
}
