/*
 * Tests the knowledge base loader and how it picks rules. KnowledgeBase.Init reads either a zip of
 * XML files, built in memory by Zip, or a single XML stream, and its results land in the static
 * KnowledgeBase.Items and KnowledgeBase.Urls. Analyse sends a capture with a chosen BIOS version
 * through TRKey.Get, so the shared analysis target holds that version before ProcessKBInfos
 * matches rules against it. Nothing here resets the knowledge base between tests, so each test
 * calls Init itself.
 */
using System.IO;
using System.IO.Compression;
using System.Text;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using Xunit;

namespace IXVEVO.Tests.ImagePal
{
    /// <summary>
    /// The knowledge base and TRKey.AnalysisTarget are shared, so these tests run with the other
    /// tests of shared state, one at a time.
    /// </summary>
    [Collection("ImagePal settings")]
    public class KnowledgeBaseTests
    {
        public KnowledgeBaseTests()
        {
            Logger.InitializeDefault(string.Empty, out _);
        }

        /// <summary>
        /// leaveOpen is true, so disposing the archive writes the zip's central directory yet
        /// leaves the MemoryStream usable; the stream is then rewound so Init reads from the start.
        /// Each entry's writer is closed before the next CreateEntry, because an archive in Create
        /// mode allows only one open entry at a time.
        /// </summary>
        private static MemoryStream Zip(params (string name, string xml)[] files)
        {
            var stream = new MemoryStream();
            using (var archive = new ZipArchive(stream, ZipArchiveMode.Create, true))
            {
                foreach (var (name, xml) in files)
                {
                    using (var writer = new StreamWriter(archive.CreateEntry(name).Open(), Encoding.UTF8))
                    {
                        writer.Write(xml);
                    }
                }
            }
            stream.Position = 0;
            return stream;
        }

        private static void Analyse(string biosVersion)
        {
            // The key is discarded, since only the effect on the shared analysis target is wanted.
            // The test below expects the BIOS family to be the first word of BiosVersion2, so "F11
            // Ver. 01.10.00" counts as family F11.
            TRKey.Get(TRKeyTests.Xml(TRKeyTests.System($"<SystemID>8B4F</SystemID><OSVersion>10.0.19045</OSVersion><OSArchitecture>64-bit</OSArchitecture><BiosVersion2>{biosVersion}</BiosVersion2>")),
                      out _, WorkFlowType.AnalyzeImage);
        }

        [Fact]
        public void DownloadedKnowledgeBaseJoinsTheRulesOfAllItsFiles()
        {
            KnowledgeBase.Init(false, Zip(
                ("drivers.xml", "<KnowledgeBase><Urls><Url Name=\"UwpInstallNote\">https://kb.example/uwp</Url></Urls>" +
                                "<Drivers><Driver Mode=\"Ignore\"><DeviceId>ROOT\\SMARTCARD</DeviceId><Offline>true</Offline><Softpaq><Id>sp1</Id></Softpaq></Driver></Drivers></KnowledgeBase>"),
                ("_ignore_recommendations.xml", "<KnowledgeBase><Softpaqs><Softpaq InstallSequence=\"5\"><Id>sp2</Id><ReleaseTypeOverride>Critical</ReleaseTypeOverride>" +
                                                "<IgnoreRecommendations><IgnoreRecommendation Category=\"Drivers\" Workflow=\"AnalyzeImage\"/></IgnoreRecommendations></Softpaq></Softpaqs></KnowledgeBase>")));

            // Rules from both files end up in one set: the driver comes from drivers.xml and the
            // SoftPaq from _ignore_recommendations.xml. InstallSequence "5" is read as the number
            // 5, and the Workflow attribute as a WorkFlowType value.
            Assert.Single(KnowledgeBase.Items.Drivers);
            Assert.Equal(KnowledgeBase.KBDriverModes.Ignore, KnowledgeBase.Items.Drivers[0].Mode);
            Assert.True(KnowledgeBase.Items.Drivers[0].Offline);
            Assert.Equal("sp1", KnowledgeBase.Items.Drivers[0].Softpaq.Id);
            Assert.Equal("Critical", KnowledgeBase.Items.Softpaqs[0].ReleaseTypeOverride);
            Assert.Equal(5, KnowledgeBase.Items.Softpaqs[0].InstallSequence);
            Assert.Equal(WorkFlowType.AnalyzeImage, KnowledgeBase.Items.Softpaqs[0].IgnoreRecommendations[0].Workflow);
            Assert.Equal("https://kb.example/uwp", KnowledgeBase.Urls.Get(KnowledgeBase.Urls.UwpInstallNote, KnowledgeBase.Urls.UwpInstallNoteDefault));
        }

        [Fact]
        public void UnreadableKnowledgeBaseGivesNoRules()
        {
            // The XML stops after <Drivers>, so it cannot be parsed. Items is still set, with no
            // drivers, and the URL lookup falls back to the default passed in.
            KnowledgeBase.Init(false, new MemoryStream(Encoding.UTF8.GetBytes("<KnowledgeBase><Drivers>")));

            Assert.NotNull(KnowledgeBase.Items);
            Assert.Empty(KnowledgeBase.Items.Drivers);
            Assert.Equal(KnowledgeBase.Urls.UwpInstallNoteDefault, KnowledgeBase.Urls.Get(KnowledgeBase.Urls.UwpInstallNote, KnowledgeBase.Urls.UwpInstallNoteDefault));
        }

        [Fact]
        public void RuleAppliesThroughTheFirstInfoTheAnalysedBiosFamilyMeets()
        {
            KnowledgeBase.Init(false, new MemoryStream(Encoding.UTF8.GetBytes(
                "<KnowledgeBase><BIOS><BIOS><Version>01.12</Version>" +
                "<Info Action=\"Update\" Type=\"Critical\"><Comments>Q78 fix</Comments><IsApplicable><BIOS Family=\"Q78\"/></IsApplicable></Info>" +
                "<Info Type=\"Recommended\"><IsApplicable><BIOS Family=\"F10\"/><BIOS Family=\"F11\"/></IsApplicable></Info>" +
                "</BIOS></BIOS></KnowledgeBase>")));
            KnowledgeBase.KBInfo[] infos = KnowledgeBase.Items.BIOS[0].Info;

            // F11 fails the first Info, which asks for Q78, and meets the second, which lists F10
            // and F11, so the second Info is returned.
            Analyse("F11 Ver. 01.10.00");
            KnowledgeBase.KBInfo info = KnowledgeBase.Instance.ProcessKBInfos(infos, KnowledgeBase.Action.Remove);
            Assert.Equal(KnowledgeBase.KnowledgeType.Recommended, info.Type);
            // An Info that names no action takes the caller's default.
            Assert.Equal(KnowledgeBase.Action.Remove, info.Action);

            // Q78 meets the first Info, which names Update itself, so the caller's Undefined is
            // not used.
            Analyse("Q78 Ver. 01.10.00");
            info = KnowledgeBase.Instance.ProcessKBInfos(infos, KnowledgeBase.Action.Undefined);
            Assert.Equal(KnowledgeBase.Action.Update, info.Action);
            Assert.Equal("Q78 fix", info.Comments);

            // P80 appears in neither Info, so none applies and the result is null.
            Analyse("P80 Ver. 01.10.00");
            Assert.Null(KnowledgeBase.Instance.ProcessKBInfos(infos, KnowledgeBase.Action.Undefined));
            // A node without conditions always applies.
            Assert.True(KnowledgeBase.Instance.IsApplicable(new KnowledgeBase.KBNode()));
        }
    }
}
