/*
 * Drives the driver pack builder's main window through FormRunner: it fills the setup fields,
 * clicks buttons, sends key chords and then reads list views, text boxes and the files written.
 * xUnit creates a new instance for each test, so the constructor builds a fresh input tree of four
 * packages under a GUID-named root and Dispose deletes it. The shared defaults file is moved aside
 * first and restored afterwards, because the window writes it on close and reads it at start.
 * Analyze must come before Build, and Build before Compress or the summary export.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Schema;
using DriverPackBuilder;
using Xunit;
using static IXVEVO.Tests.DriverPackBuilder.FormRunner;

namespace IXVEVO.Tests.DriverPackBuilder
{
    /// <summary>
    /// The jobs of the driver pack builder's window, on an input folder of four packages:
    /// SP100 (DPB-compliant; WT64 paths src\audio and src\missing), SP101 (not compliant, made
    /// compliant by its .dpb with WT64 path drivers\net), SP102 (not compliant) and SP103
    /// (compliant, W764 paths only). The OS chosen is Windows 10 64-bit.
    /// </summary>
    public sealed class DriverPackBuilderTests : IDisposable
    {
        /// <summary>
        /// The test that checks defaults expects the window to write this machine-wide file when it
        /// closes and to read it at the next start.
        /// </summary>
        private static readonly string DefaultsFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
            "IXVEVO", "IXVEVO Driver Pack Builder", "DPBDefaults.ini");

        /// <summary>
        /// A new root per instance keeps each test's input, build and output folders apart.
        /// </summary>
        private readonly string _root = Path.Combine(Path.GetTempPath(), "dpb-" + Guid.NewGuid().ToString("N"));
        private readonly byte[] _savedDefaults;

        public DriverPackBuilderTests()
        {
            // Any existing defaults are kept as bytes and then deleted, so the window starts with
            // an empty setup. null means there was no file, and Dispose then only removes whatever
            // the test wrote.
            _savedDefaults = File.Exists(DefaultsFile) ? File.ReadAllBytes(DefaultsFile) : null;
            if (_savedDefaults != null)
            {
                File.Delete(DefaultsFile);
            }

            // Of SP100's two WT64 paths, only src\audio exists, so SP100 is expected to appear
            // once as Success and once as Failed. The W764 line must be ignored for WT64.
            Package("SP100", "Audio Driver", "1", "WT64_INFPath=src\\audio", "WT64_INFPath=src\\missing", "W764_INFPath=src\\w7");
            // With the extensions "inf", "SYS" and "??_", the build is expected to copy AUDIO.INF,
            // audio.sys, audio.dl_ and x64\audio64.sys but not the .cat or .txt file. This shows
            // that matching ignores case, that "??" matches two characters, and that subfolders
            // are included.
            Write("SP100/src/audio/AUDIO.INF", "SP100/src/audio/audio.sys", "SP100/src/audio/audio.cat", "SP100/src/audio/notes.txt",
                "SP100/src/audio/audio.dl_", "SP100/src/audio/x64/audio64.sys");
            // SP101's CVA says it is not compliant and lists no INF paths, so only the .dpb next
            // to it can make it compliant and give it a WT64 path.
            Package("SP101", "Network Driver", "0");
            File.WriteAllLines(In("SP101/SP101.dpb"), new[] { "[Private]", "DPB_Compliant=1", "[Devices_INFPath]", "WT64_INFPath=drivers\\net" });
            Write("SP101/drivers/net/net.inf", "SP101/drivers/net/net.sys");
            // SP102 has a WT64 path but is not compliant, so it stays unchecked and is not built.
            Package("SP102", "Utility", "0", "WT64_INFPath=tool");
            // SP103 is compliant but has only a W764 path, so building for WT64 is expected to
            // fail with "No INF path for [WT64]".
            Package("SP103", "Chipset Driver", "1", "W764_INFPath=chipset");
        }

        public void Dispose()
        {
            // File.Delete does not throw when the file is absent, so this also works for tests
            // that never closed a window.
            File.Delete(DefaultsFile);
            if (_savedDefaults != null)
            {
                File.WriteAllBytes(DefaultsFile, _savedDefaults);
            }

            Directory.Delete(_root, true);
        }

        [Fact]
        public void AnalyzeListsCompliantPackagesCheckedAndTheOthersUnchecked()
        {
            Run(form =>
            {
                // Rows are expected in the order compliant packages first, then the rest. Column 5
                // holds the id, column 4 the compliance, and the row's checkbox starts as that
                // compliance.
                Analyze(form);

                Assert.Same(Get<TabPage>(form, "tabPage_Build"), Get<TabControl>(form, "tabControl_Main").SelectedTab);
                var rows = Rows(form, "listView_Build");
                Assert.Equal(new[] { "SP100 Yes True", "SP101 Yes True", "SP103 Yes True", "SP102 No False" },
                    rows.Select(r => r.SubItems[5].Text + " " + r.SubItems[4].Text + " " + r.Checked));
                // Column 1 shows the General Version "1.0 A 1", not the VendorVersion, and column
                // 6 holds the full path of the CVA.
                Assert.Equal(new[] { "Audio Driver", "1.0 A 1", "Driver-Audio", "Driver", In("SP100/SP100.cva") },
                    new[] { 0, 1, 2, 3, 6 }.Select(i => rows[0].SubItems[i].Text));
                Assert.True(Get<Button>(form, "button_Build").Enabled);
            });
        }

        [Fact]
        public void BuildCopiesTheOsDirectoriesAndWritesTheFourFiles()
        {
            // The trailing "inf", "SYS" and "??_" go into the extension list before the script
            // runs. They are the filter that decides which files are copied.
            Run(form =>
            {
                Analyze(form);
                Get<Button>(form, "button_Build").PerformClick();

                string level2 = Get<TextBox>(form, "textBox_Level2").Text;
                // Spaces in the pack name become underscores in the build folder, and the folder
                // name also carries the OS key of the OS chosen at index 8.
                Assert.Equal(Path.Combine(_root, "build", "Pack_One", "eOB_WT64"), level2);
                // Only files inside subfolders are compared, which leaves out the readme, CSV, log
                // and manifest at the top level. Ordinal sorting makes the expected order fixed.
                Assert.Equal(new[] { "SP100/src/audio/AUDIO.INF", "SP100/src/audio/audio.dl_", "SP100/src/audio/audio.sys", "SP100/src/audio/x64/audio64.sys",
                        "SP101/drivers/net/net.inf", "SP101/drivers/net/net.sys" },
                    Directory.GetFiles(level2, "*", SearchOption.AllDirectories).Select(f => f.Substring(level2.Length + 1)).Where(f => f.Contains("/")).OrderBy(f => f, StringComparer.Ordinal));

                Assert.Same(Get<TabPage>(form, "tabPage_Summary"), Get<TabControl>(form, "tabControl_Main").SelectedTab);
                // Success rows come before Failed rows, and SP100 appears in both, because
                // src\missing does not exist. Column 1 holds the title.
                Assert.Equal(new[] { "Success SP100 Audio Driver", "Success SP101 Network Driver", "Failed SP100 Audio Driver", "Failed SP103 Chipset Driver" },
                    Rows(form, "listView_Summary").Select(r => r.Text + " " + r.SubItems[5].Text + " " + r.SubItems[1].Text));
                Assert.Contains("No INF path for [WT64]", Rows(form, "listView_Summary")[3].SubItems[8].Text);
                Assert.True(Get<Button>(form, "button_Compress").Enabled);

                string readme = File.ReadAllText(Path.Combine(level2, "readme.txt"));
                Assert.Contains("Driver Pack Name: Pack One", readme);
                // The readme shows the id in lower case, the VendorVersion 6.0.1, and the copied
                // path relative to the input folder with backslashes.
                Assert.Contains("[Success] - [sp100] - [Audio Driver]  - [6.0.1] - [Driver-Audio] - [Ok] - [SP100\\src\\audio]", readme);
                // Failed entries use a different line layout from Success lines, without the
                // dashes between fields, and end with the reason.
                Assert.Contains("[sp103] [Chipset Driver]  [6.0.1] [Driver-Audio] [No INF path for [WT64]]", readme);
                string csv = File.ReadAllText(Path.Combine(level2, "Driver_Pack_Contents.csv"));
                Assert.Contains(",,Success,101,Network Driver,6.0.1,SP101\\drivers\\net", csv);
                Assert.True(File.Exists(Path.Combine(level2, "DriverPackBuilder.log")));

                var settings = new XmlReaderSettings { ValidationType = ValidationType.Schema };
                // The schema the build writes next to the manifest is used to validate it, so Load
                // below throws if the two disagree.
                settings.Schemas.Add(null, Path.Combine(level2, "HPDriverPackManifest.xsd"));
                var manifest = new XmlDocument();
                using (var reader = XmlReader.Create(Path.Combine(level2, "HPDriverPackManifest.xml"), settings))
                {
                    manifest.Load(reader);
                }
                // Only packages that copied successfully are expected in the manifest, each with
                // the one directory that was copied.
                Assert.Equal(new[] { "sp100", "sp101" }, manifest.SelectNodes("//SoftPaqNumber").Cast<XmlNode>().Select(n => n.InnerText));
                Assert.Equal(new[] { "SP100\\src\\audio", "SP101\\drivers\\net" }, manifest.SelectNodes("//Dir").Cast<XmlNode>().Select(n => n.InnerText));
            }, "inf", "SYS", "??_");
        }

        [Fact]
        public void BuildTakesTheSetupAsItIsWhenBuildIsPressed()
        {
            Run(form =>
            {
                Analyze(form);
                // The setup is changed after Analyze. The build is expected to use the name and
                // the OS index 2 as they stand when Build is clicked, which makes all three
                // checked packages fail and renames the readme's pack.
                Get<ToolStripButton>(form, "toolStripButton_Back").PerformClick();
                Get<TextBox>(form, "textBox_Name").Text = "New Name";
                Get<ComboBox>(form, "comboBox_OS").SelectedIndex = 2;
                Get<ToolStripButton>(form, "toolStripButton_Next").PerformClick();
                Get<Button>(form, "button_Build").PerformClick();

                Assert.Equal(new[] { "Failed SP100", "Failed SP101", "Failed SP103" },
                    Rows(form, "listView_Summary").Select(r => r.Text + " " + r.SubItems[5].Text));
                Assert.Contains("Driver Pack Name: New Name", File.ReadAllText(Path.Combine(Get<TextBox>(form, "textBox_Level2").Text, "readme.txt")));
            });
        }

        [Fact]
        public void ASecondBuildFromTheBuildTabLeavesOnlyTheCheckedPackages()
        {
            Run(form =>
            {
                Analyze(form);
                Get<Button>(form, "button_Build").PerformClick();
                Get<ToolStripButton>(form, "toolStripButton_Back").PerformClick();
                // Unchecking SP101 and building again is expected to remove the earlier build's
                // SP101 folder, not only to skip copying it.
                Rows(form, "listView_Build")[1].Checked = false;
                Get<Button>(form, "button_Build").PerformClick();

                string level2 = Get<TextBox>(form, "textBox_Level2").Text;
                Assert.True(Directory.Exists(Path.Combine(level2, "SP100")));
                Assert.False(Directory.Exists(Path.Combine(level2, "SP101")));
                Assert.Equal(new[] { "Success SP100", "Failed SP100", "Failed SP103" },
                    Rows(form, "listView_Summary").Select(r => r.Text + " " + r.SubItems[5].Text));
            });
        }

        [Fact]
        public void CompressPacksTheDriverPackToZipAndToCab()
        {
            Run(form =>
            {
                Analyze(form);
                Get<Button>(form, "button_Build").PerformClick();
                // Container index 0 is expected to produce a .zip and index 1 a .cab, both named
                // from the pack name and the OS key in the output folder.
                Get<ComboBox>(form, "comboBox_Container").SelectedIndex = 0;
                Get<Button>(form, "button_Compress").PerformClick();
                Get<ComboBox>(form, "comboBox_Container").SelectedIndex = 1;
                Get<Button>(form, "button_Compress").PerformClick();
            });

            // The archives are checked after Run returns, when the window has closed.
            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(_root, "out", "Pack_One_WT64.zip")))
            {
                Assert.Contains("SP101/drivers/net/net.inf", zip.Entries.Select(e => e.FullName));
                Assert.Contains("readme.txt", zip.Entries.Select(e => e.FullName));
            }
            byte[] cab = File.ReadAllBytes(Path.Combine(_root, "out", "Pack_One_WT64.cab"));
            // Cabinet files begin with the "MSCF" signature, and their entry names are stored as
            // plain text. After backslashes are turned into slashes, the ASCII dump contains the
            // entry path.
            Assert.Equal("MSCF", Encoding.ASCII.GetString(cab, 0, 4));
            Assert.Contains("SP101/drivers/net/net.inf", Encoding.ASCII.GetString(cab).Replace('\\', '/'));
        }

        [Fact]
        public void DefaultsAreSavedAtCloseAndReadAtTheNextStart()
        {
            Run(form =>
            {
                // Only the setup is filled; no analysis is needed for the defaults to be saved.
                FillSetup(form);
                var extension = Get<ToolStripTextBox>(form, "toolStripTextBox_Extension");
                foreach (string text in new[] { "File.INF", ".sys" })
                {
                    // Entering "File.INF" and ".sys" is expected to store just "inf" and "sys":
                    // the text after the last dot, in lower case.
                    extension.Text = text;
                    Get<ToolStripButton>(form, "toolStripButton_AddExt").PerformClick();
                }
            });

            // The file is read after the first window has closed. OS index 8 is expected to be
            // saved as "OsBitness=wt64", and extensions as numbered keys starting at 0.
            string[] saved = File.ReadAllLines(DefaultsFile);
            Assert.Contains("OsBitness=wt64", saved);
            Assert.Contains("0=inf", saved);

            // This Run passes no extensions, so the list can only hold what the window read from
            // the defaults.
            Run(form =>
            {
                Assert.Equal("Pack One", Get<TextBox>(form, "textBox_Name").Text);
                Assert.Equal("Tester", Get<TextBox>(form, "textBox_Author").Text);
                Assert.Equal(In(""), Get<TextBox>(form, "textBox_InputDirectory").Text);
                Assert.Equal(Path.Combine(_root, "build"), Get<TextBox>(form, "textBox_BaseBuildDirectory").Text);
                Assert.Equal(Path.Combine(_root, "out"), Get<TextBox>(form, "textBox_OutputDirectory").Text);
                Assert.Equal(new[] { "inf", "sys" }, Get<ListBox>(form, "listBox_Extensions").Items.Cast<string>());
            });
        }

        [Fact]
        public void CtrlShiftCWritesADpbSampleThatTheNextAnalyzeReads()
        {
            Run(form =>
            {
                Analyze(form);
                var list = Get<ListView>(form, "listView_Build");
                // Rows 2 and 3 are SP103 and SP102. The list needs focus, and DoEvents processes
                // pending messages, before the key chord can reach it.
                list.Items[2].Selected = true;
                list.Items[3].Selected = true;
                list.Focus();
                Application.DoEvents();
                // Ctrl+Shift+C is expected to write a .dpb sample next to the CVA of each selected
                // row, even for SP103, which is already compliant.
                PressKeys(form, Keys.C | Keys.Shift | Keys.Control);

                Assert.StartsWith("[CVA File Information]", File.ReadAllText(In("SP103/SP103.dpb")));
                Assert.StartsWith("[CVA File Information]", File.ReadAllText(In("SP102/SP102.dpb")));
                Get<Button>(form, "button_ReAnalyze").PerformClick();
                // Re-analyzing reads the new SP102.dpb, which is expected to turn SP102's
                // compliance to "Yes".
                Assert.Equal("Yes", Rows(form, "listView_Build").Single(r => r.SubItems[5].Text == "SP102").SubItems[4].Text);
            });
        }

        [Fact]
        public void CtrlShiftXExportsTheBuildListToCsv()
        {
            // The export goes to a fixed file name in the temp folder, so it is deleted first to
            // keep an earlier run's file from passing the test.
            string csv = Path.Combine(Path.GetTempPath(), "Dpb_Build.csv");
            File.Delete(csv);
            Run(form =>
            {
                Analyze(form);
                PressKeys(form, Keys.X | Keys.Shift | Keys.Control);
            });

            string[] lines = File.ReadAllLines(csv);
            // The header row ends with a comma, but the data rows do not. lines[4] is the fourth
            // data row, SP102, the last in build order.
            Assert.Equal("Name,Version,Category,Type,DPB Compliant,SoftPaq ID,CVA File,", lines[0]);
            Assert.Equal("Utility,1.0 A 1,Driver-Audio,Driver,No,SP102," + In("SP102/SP102.cva"), lines[4]);
        }

        [Fact]
        public void CtrlShiftXExportsTheSummaryWithItsBlankCells()
        {
            string csv = Path.Combine(Path.GetTempPath(), "Dpb_Summary.csv");
            File.Delete(csv);
            Run(form =>
            {
                Analyze(form);
                Get<Button>(form, "button_Build").PerformClick();
                PressKeys(form, Keys.X | Keys.Shift | Keys.Control);
            });

            // The fourth summary row is the failed SP103. An empty cell sits between the CVA path
            // and the reason.
            Assert.Equal("Failed,Chipset Driver,1.0 A 1,Driver-Audio,Driver,SP103," + In("SP103/SP103.cva") + ",,No INF path for [WT64]", File.ReadAllLines(csv)[4]);
        }

        [Fact]
        public void TheBuildStripSelectsNoneTheDpbCompliantInvertedAndAll()
        {
            Run(form =>
            {
                Analyze(form);
                var select = Get<ToolStrip>(form, "toolStrip_Build").Items.OfType<ToolStripSplitButton>().Single();
                // Each action is applied to the checks left by the one before it. DPB-compliant
                // checks the first three rows, SP100, SP101 and SP103, Invert then leaves only
                // SP102, and All checks all four.
                Assert.Equal(new[] { "----", "xxx-", "---x", "xxxx" }, new[] { "Select None", "Select DPB-Compliant", "Invert", "Select All" }.Select(action =>
                {
                    select.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == action).PerformClick();
                    return string.Concat(Rows(form, "listView_Build").Select(r => r.Checked ? "x" : "-"));
                }));
            });
        }

        [Fact]
        public void AnalyzeOfAMissingInputDirectoryListsNothing()
        {
            Run(form =>
            {
                // With an input folder that does not exist, the window is expected to list
                // nothing, stay on the Setup tab and keep the Analyze button visible.
                Analyze(form, In("nowhere"));

                Assert.Empty(Rows(form, "listView_Build"));
                Assert.Same(Get<TabPage>(form, "tabPage_Setup"), Get<TabControl>(form, "tabControl_Main").SelectedTab);
                Assert.True(Get<Button>(form, "button_Analyze").Visible);
            });
        }

        /// <summary>
        /// Wraps FormRunner.Run so the given extensions are added to the list before the script
        /// runs. With none given, the list keeps what the window loaded.
        /// </summary>
        private void Run(Action<FormMain> script, params string[] extensions)
        {
            FormRunner.Run(form =>
            {
                Get<ListBox>(form, "listBox_Extensions").Items.AddRange(extensions);
                script(form);
            });
        }

        private void FillSetup(FormMain form, string input = null)
        {
            Get<TextBox>(form, "textBox_Name").Text = "Pack One";
            Get<TextBox>(form, "textBox_Author").Text = "Tester";
            // Index 8 is the OS every test builds for, the one the defaults file saves as "wt64".
            Get<ComboBox>(form, "comboBox_OS").SelectedIndex = 8;
            Get<TextBox>(form, "textBox_InputDirectory").Text = input ?? In("");
            Get<TextBox>(form, "textBox_BaseBuildDirectory").Text = Path.Combine(_root, "build");
            Get<TextBox>(form, "textBox_OutputDirectory").Text = Path.Combine(_root, "out");
        }

        private void Analyze(FormMain form, string input = null)
        {
            FillSetup(form, input);
            Get<Button>(form, "button_Analyze").PerformClick();
        }

        private static ListViewItem[] Rows(FormMain form, string list)
        {
            return Get<ListView>(form, list).Items.Cast<ListViewItem>().ToArray();
        }

        private string In(string path)
        {
            return Path.Combine(_root, "in", path).TrimEnd('/');
        }

        private void Package(string id, string title, string compliant, params string[] infPaths)
        {
            Directory.CreateDirectory(In(id));
            // Every package shares the same Version, VendorVersion, Category and Type, so only the
            // id, title, compliance and INF path lines tell them apart. The path lines are
            // appended after the Devices_INFPath header.
            File.WriteAllLines(In($"{id}/{id}.cva"), new[]
            {
                "[CVA File Information]", "CVA Version=2", "[Softpaq]", "SoftpaqNumber=" + id,
                "[General]", "Version=1.0 A 1", "VendorVersion=6.0.1", "Category=Driver-Audio", "Type=Driver",
                "[Software Title]", "US=" + title, "[Private]", "DPB_Compliant=" + compliant, "[Devices_INFPath]"
            }.Concat(infPaths));
        }

        private void Write(params string[] files)
        {
            foreach (string file in files)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(In(file)));
                // Each file's content is its own relative path, so no file is empty and a copied
                // file can be matched to its source.
                File.WriteAllText(In(file), file);
            }
        }
    }
}
