/*
 * Each test writes sample data files into a fresh folder, opens them through one data access
 * class, and checks what the lookups return. Tests that save then open the same path, stream or
 * folder again with a new instance, so a passing check shows the edit was written out and not only
 * held in memory. The later tests cover reference images read from folders, archives and raw
 * streams, the block files of SoftPaq records, file detail parsing and an XML round trip.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using IXVEVO.Manageability.Data.DAL.PlatformListDAL;
using IXVEVO.Manageability.Data.DAL.ReferenceCdsDAL;
using IXVEVO.Manageability.Data.DAL.ReferenceImageDAL;
using IXVEVO.Manageability.Data.DAL.SdmModelCatalogDAL;
using IXVEVO.Manageability.Data.DAL.SdmProductCatalogUpdateDAL;
using IXVEVO.Manageability.Data.DAL.SdmProductModelDAL;
using IXVEVO.Manageability.Data.DAL.SoftpaqInfoDAL;
using IXVEVO.Manageability.Data.Extensions;
using IXVEVO.Manageability.Data.Models.PlatformListModels;
using IXVEVO.Manageability.Data.Models.ReferenceImageModels;
using IXVEVO.Manageability.Data.Models.SpInfoModels;
using Xunit;

namespace IXVEVO.Tests.Data
{
    public class DataAccessTests
    {
        /// <summary>
        /// A zip holds a *platformList.xml entry; a cab holds the XML of its own base name.
        /// </summary>
        private static string WritePlatformList(string dir, string kind, string name = "list") =>
            kind == ".zip" ? DataSamples.WriteZip(dir, name + ".zip", ("data/platformList.xml", DataSamples.PlatformList))
            : kind == ".cab" ? DataSamples.WriteCab(dir, name + ".cab", name + ".xml", DataSamples.PlatformList)
            : DataSamples.Write(dir, name + ".xml", DataSamples.PlatformList);

        [Theory]
        [InlineData(".xml")]
        [InlineData(".zip")]
        [InlineData(".cab")]
        public void PlatformListReadsXmlZipAndCab(string kind)
        {
            // WritePlatformList picks the container by kind, so each run of the theory reads the
            // same platform list as plain XML, as a zip entry or as a cab entry.
            var platformList = new PlatformListDal(new FileInfo(WritePlatformList(CvaSamples.NewFolder(), kind)));

            // Lookups go by platform id or by system id; the lowercase "8b4f" finding the "8B4F"
            // entry shows that system id matching ignores case.
            Assert.Equal("8A78", platformList.GetPlatform(2001).SystemId);
            Assert.Equal("Windows 11", platformList.GetPlatformOses(1234).Single().OsDescription);
            Assert.Equal("Contoso Laptop", platformList.GetPlatforms("8b4f").Single().SystemFamily);
            // An id that is not in the list gives null rather than an exception.
            Assert.Null(platformList.GetPlatform(999));
        }

        [Theory]
        [InlineData(".xml")]
        [InlineData(".zip")]
        [InlineData(".cab")]
        public void PlatformListSavesInTheFormItWasReadFrom(string kind)
        {
            // The path is kept so that the file can be opened again after the save.
            string path = WritePlatformList(CvaSamples.NewFolder(), kind);
            var platformList = new PlatformListDal(new FileInfo(path));
            platformList.GetPlatform(1234).SystemFamily = "Saved";

            platformList.Save();

            // A second instance reads the file from disk, so the new family name proves that Save
            // wrote it back into the same container kind.
            Assert.Equal("Saved", new PlatformListDal(new FileInfo(path)).GetPlatform(1234).SystemFamily);
        }

        [Theory]
        [InlineData(".xml")]
        [InlineData(".cab")]
        public void PlatformListStreamLoadsAndSavesAsTheFileDoes(string kind)
        {
            var stream = new MemoryStream();
            // With the name "platformList", the cab's inner entry becomes platformList.xml, the
            // entry name the zip form also uses, because a stream carries no file name to go by.
            byte[] content = File.ReadAllBytes(WritePlatformList(CvaSamples.NewFolder(), kind, "platformList"));
            stream.Write(content, 0, content.Length);
            // The position goes back to zero after the write, so the constructor reads the content
            // from its start.
            stream.Position = 0;
            var platformList = new PlatformListDal(stream);
            Assert.Equal("8B4F", platformList.GetPlatform(1234).SystemId);
            platformList.GetPlatform(2001).SystemFamily = "Saved";

            platformList.Save();

            byte[] saved = stream.ToArray();
            // The first four bytes show the format that was written: "MSCF" is the cab signature
            // and "<?xm" opens an XML declaration, so a stream read as a cab is also saved as a
            // cab.
            Assert.Equal(kind == ".cab" ? "MSCF" : "<?xm", Encoding.ASCII.GetString(saved, 0, 4));
            Assert.Equal("Saved", new PlatformListDal(new MemoryStream(saved)).GetPlatform(2001).SystemFamily);
        }

        [Fact]
        public void ModelCatalogSelectsModelsSoftpaqsAndHardware()
        {
            var catalog = new ModelCatalogDal(new FileInfo(DataSamples.Write(CvaSamples.NewFolder(), "catalog.xml", DataSamples.ModelCatalog)));

            Assert.Equal(new[] { "1234" }, catalog.GetProductModels("100").Select(m => m.Id));
            // With false, the same OS id "100" yields model 1235 instead of 1234, so the flag
            // selects a different set of models.
            Assert.Equal(new[] { "1235" }, catalog.GetProductModels("100", false).Select(m => m.Id));
            Assert.Equal(new[] { "sp150000" }, catalog.GetSoftPaqs("100").Select(s => s.Id));
            // "SP140000" finds the entry written as "sp140000", so SoftPaq lookups ignore case.
            Assert.Equal("90", catalog.GetSoftPaq("SP140000").SupportedOS);
            Assert.Equal("WT64_2009", catalog.GetOS("100").SSMName);
            Assert.Equal("1033", catalog.GetLanguage(13).LCID);
            Assert.Equal("PCI\\VEN_8086", catalog.GetHardware("sp150000").Single().HardwareId);
            // The lowercase search text matches both models, so name matching ignores case.
            Assert.Equal(2, catalog.GetProductModelsWithNameContains("contoso laptop").Count);
        }

        [Fact]
        public void ModelCatalogSaveKeepsTheInlineSchemaAndTheEdits()
        {
            string path = DataSamples.Write(CvaSamples.NewFolder(), "catalog.xml", DataSamples.ModelCatalog);
            var catalog = new ModelCatalogDal(new FileInfo(path));
            // Before this edit only sp150000 is listed for OS 100.
            catalog.GetSoftPaq("sp140000").SupportedOS = "90,100";

            catalog.Save();

            // The saved file still holds the inline schema's NewDataSet element.
            Assert.Contains(":element name=\"NewDataSet\"", File.ReadAllText(path));
            // After the save, sp140000 supports "90,100" and so joins sp150000 for OS 100, which
            // raises the count from 1 to 2.
            Assert.Equal(2, new ModelCatalogDal(new FileInfo(path)).GetSoftPaqs("100").Count);
        }

        [Fact]
        public void ProductCatalogUpdateListsAndFiltersDeletedSoftpaqs()
        {
            var update = new ProductCatalogUpdateDal(new FileInfo(DataSamples.Write(CvaSamples.NewFolder(), "update.xml", DataSamples.CatalogUpdate)));

            Assert.Equal(2, update.GetProductCatalogUpdates().Count());
            // The id argument narrows the two updates to the single one for SP100000.
            Assert.Equal("sp150000", update.GetProductCatalogUpdates("SP100000").Single().Supersede);
            Assert.Equal("2.1", update.GetCatalogUpdate().ProductCatalog.CatalogVersion);
        }

        [Fact]
        public void ProductModelReadsTheEntryNamedByTheIdAndSavesIt()
        {
            // The entry names 123.xml and 12.xml share a prefix, so the lookup for "12" must match
            // the whole entry name.
            string path = DataSamples.WriteZip(CvaSamples.NewFolder(), "models.zip",
                ("123.xml", DataSamples.ProductModel(123, "Workstation")), ("12.xml", DataSamples.ProductModel(12, "Laptop")));
            var models = new ProductModelDal(new FileInfo(path));

            var model = models.GetProductModel("12");
            Assert.Equal("Laptop", model.Name);
            Assert.Equal(150000, model.OperatingSystems.Single().Languages.Single().Softpaqs.Single().Id);
            model.Name = "Saved";
            // Save writes the model back into its entry in the same zip.
            models.Save(model);

            Assert.Equal("Saved", new ProductModelDal(new FileInfo(path)).GetProductModel(12).Name);
            // The long overload reaches the other entry, which the save left unchanged.
            Assert.Equal("Workstation", models.GetProductModel(123L).Name);
            // An id with no entry gives null, while an id that is not a number throws.
            Assert.Null(models.GetProductModel(1));
            Assert.Throws<ArgumentException>(() => models.GetProductModel("x12"));
        }

        [Fact]
        public void ReferenceCdsFindsTheSystemFileBelowTheFolder()
        {
            string dir = CvaSamples.NewFolder();
            // The file sits one folder down, in 2024, so the search reaches below the given
            // folder.
            DataSamples.Write(dir, Path.Combine("2024", "8B4F_cds.xml"), DataSamples.Advisories);
            var cds = new ReferenceCdsDal(new DirectoryInfo(dir), "*.xml");

            // The lowercase system id still finds the file named 8B4F_cds.xml.
            Assert.Equal("BIOS advisory", cds.GetAdvisories("8b4f").Documents.Single().FullTitle);
            Assert.Equal("sp150000", cds.GetAdvisory("8B4F", "C0800").Softpaqs.Single().Softpaq);
            // A system with no file gives null.
            Assert.Null(cds.GetAdvisories("8A78"));
        }

        [Fact]
        public void ReferenceImagesAreReadFromAFolderAndSavedBackWithTheirDatesAndBiosData()
        {
            string dir = CvaSamples.NewFolder();
            DataSamples.Write(dir, "a.xml", DataSamples.ReferenceImage("8B4F"));
            DataSamples.Write(dir, Path.Combine("sub", "b.xml"), DataSamples.ReferenceImage("8A78"));
            // The data access object is disposable, so it is closed before the files are read
            // again.
            using (var images = new ReferenceImageDal(new DirectoryInfo(dir)))
            {
                // The image in sub/b.xml is found too; the ids are sorted because the test does
                // not depend on enumeration order.
                Assert.Equal(new[] { "8A78", "8B4F" }, images.GetReferenceImages().Select(i => i.SystemInfo.System.SystemId).OrderBy(s => s));
                var image = images.GetReferenceImages(i => i.SystemInfo.System.SystemId == "8B4F").Single();
                // Save writes the image back to a.xml, the file it was read from.
                images.Save(image);
            }

            // The static reader opens the saved file directly, apart from any instance, and the
            // checks below show that dates, BIOS settings, BIOS solution data and antivirus
            // entries survived the save.
            var saved = ReferenceImageDal.GetReferenceImage(new FileInfo(Path.Combine(dir, "a.xml")));
            Assert.Equal("2024-01-02", saved.DateCreated);
            Assert.Equal("2024-03-15", saved.DateLastModified);
            Assert.Equal("Enable", saved.BiosSettings.Single(s => s.Name == "Secure Boot").Value);
            var bios = saved.SystemInfo.System.Solutions.Single();
            Assert.Equal("03/15/2024", bios.BiosDate);
            Assert.Equal("F10", bios.IsApplicable.Bios.Family);
            Assert.Equal("Antivirus A", saved.SystemInfo.AntiVirus.Single().Name);
        }

        [Fact]
        public void ReferenceImagesAreReadFromAnArchiveStreamOrARawXmlStream()
        {
            string dir = CvaSamples.NewFolder();
            string zip = DataSamples.WriteZip(dir, "images.zip", ("a.xml", DataSamples.ReferenceImage("8B4F")), ("b.xml", DataSamples.ReferenceImage("8A78")));
            // The OS description holds non-ASCII letters and plus signs, so the raw stream read
            // must keep its text encoding intact.
            string raw = DataSamples.Write(dir, "raw.xml", DataSamples.ReferenceImage("8B4F", "Grüße + C++"));

            // A zip stream yields both of its entries as images.
            using (var images = new ReferenceImageDal(File.OpenRead(zip)))
            {
                Assert.Equal(2, images.GetReferenceImages(i => i.SystemInfo.System.SystemId.StartsWith("8")).Count());
            }

            using (var images = new ReferenceImageDal(File.OpenRead(raw)))
            {
                Assert.Equal("Grüße + C++", images.GetReferenceImages().Single().SystemInfo.System.OsDescription);
            }
        }

        [Fact]
        public void AReferenceImageReadFromTwoPathsIsOneImageAndANullDateReadsAsNone()
        {
            string dir = CvaSamples.NewFolder();
            DataSamples.Write(dir, "a.xml", DataSamples.ReferenceImage("8B4F"));
            DataSamples.Write(dir, Path.Combine("copy", "a.xml"), DataSamples.ReferenceImage("8B4F"));
            using (var images = new ReferenceImageDal(new DirectoryInfo(dir)))
            {
                // The same content under two paths counts as one image, so equality goes by
                // content and not by path.
                Assert.Single(images.GetReferenceImages().Distinct());
            }

            // The JSON reader turns a null date into "" and the eight-digit "20240315" into
            // "2024-03-15".
            var image = Newtonsoft.Json.JsonConvert.DeserializeObject<ReferenceImage>("{\"dateCreated\":null,\"dateLastModified\":\"20240315\"}");
            Assert.Equal("", image.DateCreated);
            Assert.Equal("2024-03-15", image.DateLastModified);
        }

        [Fact]
        public void AReferenceImageStreamThatIsNeitherArchiveNorXmlIsRejected()
        {
            string path = DataSamples.Write(CvaSamples.NewFolder(), "bad.xml", "not xml");

            // The constructor itself rejects a stream that is neither an archive nor XML, before
            // any lookup is made.
            Assert.Throws<ReferenceImageFormatException>(() => new ReferenceImageDal(File.OpenRead(path)));
        }

        [Fact]
        public void SoftpaqInfoFindsIdsInTheirBlockFileAndSavesNewAndChangedOnes()
        {
            string dir = CvaSamples.NewFolder();
            // The file name gives the block of ids it covers: 60500 to 60999, which holds 60723
            // and 60911.
            DataSamples.Write(dir, "Spinfo-60500-60999.xml", DataSamples.SoftpaqInfos(60723, 60911));
            var softpaqInfo = new SoftpaqInfoDal(new DirectoryInfo(dir));

            // An id written as "sp60723" resolves to the same record as the number 60723.
            Assert.Equal("Driver 60723", softpaqInfo.GetSoftpaqInfo("sp60723").Name);
            Assert.Equal(new[] { 60911 }, softpaqInfo.GetSoftpaqInfos(new[] { 60911 }).Select(s => s.SoftpaqId));
            // 61002 lies outside the existing block, yet a fresh instance finds it below, so
            // saving a new id stores it where later lookups look.
            softpaqInfo.Save(new SoftpaqInfo { SoftpaqId = 61002, Name = "Saved" });
            softpaqInfo.Save(new SoftpaqInfo { SoftpaqId = 60723, Name = "Renamed" });

            Assert.Equal("Saved", new SoftpaqInfoDal(new DirectoryInfo(dir)).GetSoftpaqInfo(61002).Name);
            Assert.Equal("Renamed", new SoftpaqInfoDal(new DirectoryInfo(dir)).GetSoftpaqInfo(60723).Name);
            // This instance is given its file list instead of a folder, and it saves and reads
            // within that list.
            var listed = new SoftpaqInfoDal(new[] { new FileInfo(Path.Combine(dir, "Spinfo-60500-60999.xml")) });
            listed.Save(new SoftpaqInfo { SoftpaqId = 60911, Name = "Listed" });
            Assert.Equal("Listed", listed.GetSoftpaqInfo(60911).Name);
            // 39999 is refused with ArgumentOutOfRangeException rather than giving null.
            Assert.Throws<ArgumentOutOfRangeException>(() => softpaqInfo.GetSoftpaqInfo(39999));
        }

        [Fact]
        public void SoftpaqInfoSearchYieldsACachedRecordOnce()
        {
            string dir = CvaSamples.NewFolder();
            DataSamples.Write(dir, "Spinfo-70500-70999.xml", DataSamples.SoftpaqInfos(70501, 70502));
            var softpaqInfo = new SoftpaqInfoDal(new DirectoryInfo(dir));
            // This lookup loads 70501 into the instance before the search runs.
            softpaqInfo.GetSoftpaqInfo(70501);

            var found = softpaqInfo.GetSoftpaqInfos(s => s.SoftpaqId > 70500 && s.SoftpaqId < 70600).Select(s => s.SoftpaqId);

            // Both ids appear exactly once, so the record loaded earlier is not yielded a second
            // time; they are sorted because the order is not asserted.
            Assert.Equal(new[] { 70501, 70502 }, found.OrderBy(id => id));
        }

        [Fact]
        public void AFileDetailKeepsItsVersionToItselfAndABiosDetailTakesTheGivenOne()
        {
            var details = new DetailFileInformation();

            // A file line and a BIOS line are given together with a separate version string.
            details.AddDetailFileInformation(new[] { "drv.sys=<WINSYSDIR>,0x2,0x0,0x5,0x1,WT64", "Q70_010203.bin=ROM,Q70,01,02,20,24" }, "01.02.03");

            // The file's fields 0x2, 0x0, 0x5 and 0x1 become the version 2.0.5.1.
            Assert.Equal("2.0.5.1", details.FileDetails.Single().Version);
            // The BIOS detail takes the passed version "01.02.03", not the numbers in its own
            // line.
            Assert.Equal("01.02.03", details.BiosDetails.Single().BiosVersion);
        }

        [Fact]
        public void SerializedXmlParsesBackAsText()
        {
            var root = new PlatformListRoot { DateLastModified = "2024-03-01" };

            // Serialize produces XML text that DeserializeXml, through XmlSerializer, reads back
            // to an equal value.
            Assert.Equal("2024-03-01", root.Serialize().DeserializeXml<PlatformListRoot>().DateLastModified);
        }
    }
}
