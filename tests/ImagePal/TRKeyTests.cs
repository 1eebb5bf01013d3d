/*
 * Tests TRKey.Get, which reads a captured configuration into a key that names the files to fetch
 * for it. Xml and System build that capture: System wraps elements in an ImagePal root of version
 * 3 with SystemInfo/System, and Xml gives a UTF-8 reader over the text. KnowledgeBaseTests and
 * TRAdvisoryTests use both helpers too.
 */
using System.IO;
using System.Text;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using Xunit;

namespace IXVEVO.Tests.ImagePal
{
    [Collection("ImagePal settings")]
    public class TRKeyTests
    {
        internal static StreamReader Xml(string xml)
        {
            return new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(xml)));
        }

        internal static string System(string elements)
        {
            return "<?xml version=\"1.0\" encoding=\"utf-8\"?><ImagePal><Version>3</Version><SystemInfo><System>" + elements + "</System></SystemInfo></ImagePal>";
        }

        [Fact]
        public void KeyOfACaptureNamesItsReferenceAndAdvisoryFiles()
        {
            // The lower-case system id comes out upper-case in the file names, and build 22631 is
            // split from 10.0.22631. DisplayVersion 23H2, not ReleaseId 2009, is used for both the
            // release in the name and the description.
            TRKey.Get(Xml(System("<ProductName>Contoso Laptop 14 G9</ProductName><SystemID>8b4f</SystemID><OSVersion>10.0.22631</OSVersion>" +
                                 "<OSArchitecture>64-bit</OSArchitecture><OSDescription>Microsoft Windows 11 Pro</OSDescription>" +
                                 "<ReleaseId>2009</ReleaseId><DisplayVersion>23H2</DisplayVersion>")),
                      out TRKey key, WorkFlowType.AnalyzeImage);

            Assert.True(key.IsValid);
            Assert.Equal("64", key.OSArchitecture);
            Assert.Equal("22631", key.OSBuildId);
            Assert.Equal("Microsoft Windows 11 Pro Version 23H2", key.OSDescriptionDisplay);
            // Windows 11 builds report 10.0 and are named 11.0; the legacy name has no release.
            Assert.Equal("8B4F_64_11.0.23H2.cab", key.Filenames(".cab", out string legacy, out string cds));
            Assert.Equal("8B4F_64_11.0.cab", legacy);
            Assert.Equal("8B4F_cds.cab", cds);
        }

        [Fact]
        public void ArmAndEmbeddedOsesGetTheirOwnNames()
        {
            // "ARM 64-bit Processor" splits into architecture 64 and processor ARM, joined as
            // ARM64 in the name. The IoT Enterprise description puts the key on the embedded
            // branch, which adds .embedded to the name. With no DisplayVersion, release 2009 is
            // used.
            TRKey.Get(Xml(System("<SystemID>8C12</SystemID><OSVersion>10.0.19045</OSVersion><OSArchitecture>ARM 64-bit Processor</OSArchitecture>" +
                                 "<OSDescription>Microsoft Windows 10 IoT Enterprise</OSDescription><ReleaseId>2009</ReleaseId>")),
                      out TRKey key, WorkFlowType.Unknown);

            Assert.Equal("64", key.OSArchitecture);
            Assert.Equal("ARM", key.OSArchitectureProcessor);
            Assert.Equal(OSWindows.BRANCH_EMBEDDED, key.OSBranch);
            Assert.Equal("8C12_ARM64_10.0.2009.embedded.xml", key.Filenames(".xml", out _, out _));
        }

        [Fact]
        public void ConfigurationWithoutSystemInformationGivesAnInvalidKey()
        {
            // Without a SystemInfo element there is nothing to key on, and Get marks the key
            // invalid rather than throwing.
            TRKey.Get(Xml("<ImagePal><Version>3</Version></ImagePal>"), out TRKey key, WorkFlowType.Unknown);
            Assert.False(key.IsValid);
        }
    }
}
