/*
 * Holds XML samples in each file format the data sources read, and writes them to disk as plain
 * files, zip archives or cabinet files. The catalog samples put a small inline schema before their
 * ProductCatalog inside a NewDataSet root, while the others are bare ImagePal documents. Write
 * creates any folders named in the entry, WriteZip stores each entry as text, and WriteCab packs
 * one file. The CompressionLevel alias picks the cabinet library's enum, because
 * System.IO.Compression has one of the same name.
 */
using System.IO;
using System.IO.Compression;
using CompressionLevel = Microsoft.Deployment.Compression.CompressionLevel;
using Microsoft.Deployment.Compression.Cab;

namespace IXVEVO.Tests.Data
{
    /// <summary>
    /// Small data files of each kind the data sources read, written into temp folders.
    /// </summary>
    internal static class DataSamples
    {
        /// <summary>
        /// The schema declares only the NewDataSet root element and is placed at the start of every
        /// NewDataSet sample.
        /// </summary>
        private const string Schema =
            "<xs:schema id=\"NewDataSet\" xmlns=\"\" xmlns:xs=\"http://www.w3.org/2001/XMLSchema\"><xs:element name=\"NewDataSet\" /></xs:schema>";

        /// <summary>
        /// Platform 8A78 has no SystemFamily element while 8B4F has one, so readers of this sample
        /// meet both the present and the absent case.
        /// </summary>
        public const string PlatformList =
            "<ImagePal><DateLastModified>2024-03-01</DateLastModified>" +
            "<Platform><SystemID>8B4F</SystemID><SystemFamily>Contoso Laptop</SystemFamily>" +
            "<ProductName Id=\"1234\" DPBCompliant=\"true\">Contoso Laptop 14 G9</ProductName>" +
            "<OS Id=\"100\"><OSDescription>Windows 11</OSDescription></OS></Platform>" +
            "<Platform><SystemID>8A78</SystemID><ProductName Id=\"2001\" DPBCompliant=\"true\">Contoso Notebook 14 G8</ProductName>" +
            "<OS Id=\"90\"><OSDescription>Windows 10</OSDescription></OS></Platform></ImagePal>";

        /// <summary>
        /// The two models share SystemID 8B4F but differ in DPBCompliant. sp140000 names OS 90,
        /// which this catalog does not define, and the HW entry ties a hardware id to sp150000.
        /// </summary>
        public const string ModelCatalog =
            "<NewDataSet>" + Schema + "<ProductCatalog CatalogVersion=\"2.1\">" +
            "<ProductLine Id=\"1\"><Name>Contoso</Name><ProductFamily Id=\"10\"><Name>800</Name>" +
            "<ProductModel Id=\"1234\"><Name>Contoso Laptop 14 G9</Name><ShortName>840</ShortName><SystemID>8B4F</SystemID><DPBCompliant>true</DPBCompliant><SupportedOSID>100</SupportedOSID></ProductModel>" +
            "<ProductModel Id=\"1235\"><Name>Contoso Laptop 16 G9</Name><ShortName>860</ShortName><SystemID>8B4F</SystemID><DPBCompliant>false</DPBCompliant><SupportedOSID>100</SupportedOSID></ProductModel>" +
            "</ProductFamily></ProductLine>" +
            "<OperatingSystem Id=\"100\"><Name>Windows 11</Name><MSName>Windows 11 64-bit</MSName><SSMName>WT64_2009</SSMName><OSBase>11</OSBase></OperatingSystem>" +
            "<Language Id=\"13\"><Name>English</Name><LCID>1033</LCID></Language>" +
            "<Softpaq Id=\"sp150000\"><SupportedOS>100</SupportedOS></Softpaq><Softpaq Id=\"sp140000\"><SupportedOS>90</SupportedOS></Softpaq>" +
            "<HW><HWID>PCI\\VEN_8086</HWID><SP>sp150000</SP></HW></ProductCatalog></NewDataSet>";

        /// <summary>
        /// One DelSoftpaq carries a Supersede attribute and the other has none.
        /// </summary>
        public const string CatalogUpdate =
            "<NewDataSet>" + Schema + "<ProductCatalog CatalogVersion=\"2.1\"><DelSPList>" +
            "<DelSoftpaq Id=\"sp100000\" Colid=\"1\" Supersede=\"sp150000\" /><DelSoftpaq Id=\"sp100001\" Colid=\"2\" />" +
            "</DelSPList></ProductCatalog></NewDataSet>";

        public const string Advisories =
            "<ImagePal><doc><object_name>c0800</object_name><full_title>BIOS advisory</full_title>" +
            "<Softpaqs><Softpaq>sp150000</Softpaq></Softpaqs></doc></ImagePal>";

        /// <summary>
        /// The id and name are inserted without XML escaping, so they must not contain characters
        /// such as "&lt;" or "&amp;". The SP Id here is the bare number, with no "sp" prefix.
        /// </summary>
        public static string ProductModel(int id, string name) =>
            "<NewDataSet>" + Schema + "<ProductCatalog CatalogVersion=\"2.1\">" +
            $"<ProductModel Id=\"{id}\"><Name>{name}</Name><SystemID>8B4F</SystemID><OS Id=\"100\"><Lang Id=\"13\"><SP Id=\"150000\" S=\"N\" /></Lang></OS></ProductModel>" +
            "</ProductCatalog></NewDataSet>";

        /// <summary>
        /// The system id and OS description are inserted without escaping. DateCreated and
        /// DateLastModified use the eight-digit year-month-day form, while BiosDate uses
        /// month/day/year with slashes.
        /// </summary>
        public static string ReferenceImage(string systemId, string osDescription = "Windows 11") =>
            "<ImagePal><Version>3</Version><DateCreated>20240102</DateCreated><DateLastModified>20240315</DateLastModified>" +
            $"<SystemInfo><System><SystemID>{systemId}</SystemID><OSDescription>{osDescription}</OSDescription>" +
            "<Solutions><UpdateInfo BiosDate=\"03/15/2024\"><Id>sp150000</Id><IsApplicable><BIOS Family=\"F10\" /></IsApplicable></UpdateInfo></Solutions></System>" +
            "<AntiVirus><Product><Name>Antivirus A</Name><State>On</State></Product></AntiVirus></SystemInfo>" +
            "<BIOSSettings><BIOSSetting><Name>Secure Boot</Name><Value>Enable</Value><Path>\\Security</Path><Class>BIOSEnumeration</Class></BIOSSetting></BIOSSettings></ImagePal>";

        /// <summary>
        /// With no ids the result is just "&lt;ImagePal&gt;&lt;/ImagePal&gt;". Id 5 adds one
        /// Softpaq element with Id 5 and Name "Driver 5".
        /// </summary>
        public static string SoftpaqInfos(params int[] ids)
        {
            string xml = "<ImagePal>";
            foreach (int id in ids)
            {
                xml += $"<Softpaq><Id>{id}</Id><Name>Driver {id}</Name></Softpaq>";
            }

            return xml + "</ImagePal>";
        }

        public static string Write(string dir, string name, string content)
        {
            string path = Path.Combine(dir, name);
            // Creating the parent folder lets a name such as "sub/file.xml" work, and it does
            // nothing when the folder already exists.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        public static string WriteZip(string dir, string name, params (string Entry, string Content)[] entries)
        {
            string path = Path.Combine(dir, name);
            using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
            {
                foreach (var (entry, content) in entries)
                {
                    // Each entry's writer is disposed before the next entry is created, because a
                    // ZipArchive in Create mode allows only one open entry stream at a time.
                    using (var writer = new StreamWriter(zip.CreateEntry(entry).Open()))
                    {
                        writer.Write(content);
                    }
                }
            }

            return path;
        }

        public static string WriteCab(string dir, string name, string entry, string content)
        {
            // Pack reads a whole folder, so the single entry is written into a fresh scratch
            // folder first. This keeps any other files out of the cabinet.
            string source = CvaSamples.NewFolder();
            Write(source, entry, content);
            string path = Path.Combine(dir, name);
            // false leaves subfolders of the scratch folder out of the cabinet, and the null
            // argument means no progress handler.
            new CabInfo(path).Pack(source, false, CompressionLevel.Normal, null);
            return path;
        }
    }
}
