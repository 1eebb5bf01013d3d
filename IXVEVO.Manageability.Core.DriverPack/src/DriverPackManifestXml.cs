/*
 * Writes a driver pack's XML manifest to the path given at construction. WriteFile opens one UTF-8
 * writer and writes the root element with its schema attributes. It then calls WriteInfo for the
 * title, local creation time, author and tool version, and WriteIncludedSoftPaq for results with
 * status Ok, each giving its number, title, version and driver directories. Each WriteFile call
 * creates or overwrites the file.
 */
using Microsoft.Extensions.Logging;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace IXVEVO.Manageability.Core.DriverPack
{
    /// <summary>
    /// Write the Driver Pack manifest XML that lists the included SoftPaqs and their directories
    /// </summary>
    public class DriverPackManifestXml
    {
        private string _path;
        private readonly ILogger _logger;

        /// <summary>
        /// Construct the class with the target path to the manifest file
        /// </summary>
        /// <param name="path"></param>
        /// <param name="logger"></param>
        public DriverPackManifestXml(string path, ILogger logger = null)
        {
            _path = path;
            // A missing logger becomes the no-op NullLogger, so callers may omit it.
            _logger = logger == null ? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance : logger;
        }

        /// <summary>
        /// Write the file
        /// </summary>
        /// <param name="driverPackName"></param>
        /// <param name="analyzeResultList"></param>
        public void WriteFile(string driverPackName, List<AnalyzeResult> analyzeResultList)
        {
            // The using block disposes the writer even if a later write throws, so the file handle
            // is released.
            using (XmlWriter w = new XmlTextWriter(_path, System.Text.Encoding.UTF8))
            {
                w.WriteStartDocument();
                w.WriteStartElement("HPDriverPack");
                w.WriteAttributeString("schemaVersion", "1.0");
                // Declares the xsi prefix so the next attribute can name the schema file without a
                // target namespace.
                w.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
                w.WriteAttributeString("xsi", "noNamespaceSchemaLocation", null, Constants.ManifestSchemaFileName);

                WriteInfo(w, driverPackName);
                WriteIncludedSoftPaq(w, analyzeResultList);

                // Closes the root element; every element opened in the two helpers must already be
                // closed here.
                w.WriteEndElement();
                w.WriteEndDocument();
                w.Flush();
                w.Close();
            }
            
        }

        /// <summary>
        /// Write out the Manifest "Info" section
        /// </summary>
        /// <param name="xmlWriter"></param>
        /// <param name="driverPackName"></param>
        private void WriteInfo(XmlWriter xmlWriter, string driverPackName)
        {
           
            xmlWriter.WriteStartElement("Info");
            xmlWriter.WriteStartElement("DriverPackTitle");
            xmlWriter.WriteString(driverPackName);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("CreatedTime");
            // The format has no offset or fractional seconds, so readers get local wall-clock time
            // to the second.
            var createdTime = System.DateTime.SpecifyKind(System.DateTime.Now, System.DateTimeKind.Local);
            xmlWriter.WriteString(createdTime.ToString("yyyy-MM-ddTHH:mm:ss"));
            xmlWriter.WriteEndElement();
            // The CSV label constant doubles as the tag name, so it must remain a valid XML
            // element name.
            xmlWriter.WriteStartElement(Constants.AuthorLabel);
            xmlWriter.WriteString(Constants.Author);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("GeneratedBy");
            xmlWriter.WriteStartElement("Tool");
            xmlWriter.WriteString(Constants.Author);
            xmlWriter.WriteEndElement();
            xmlWriter.WriteStartElement("Version");
            // Same assembly version the CSV footer prints, so both outputs identify the same
            // build.
            xmlWriter.WriteString(System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());
            xmlWriter.WriteEndElement();
            // Closes GeneratedBy, and the next line closes Info; the nesting must balance or the
            // document is malformed.
            xmlWriter.WriteEndElement();
            xmlWriter.WriteEndElement();
        }

        /// <summary>
        /// Write the section that lists the included SoftPaqs and their driver directories
        /// </summary>
        /// <param name="xmlWriter"></param>
        /// <param name="analyzeResultList"></param>
        private void WriteIncludedSoftPaq(XmlWriter xmlWriter, List<AnalyzeResult> analyzeResultList)
        {
            xmlWriter.WriteStartElement("IncludedSoftPaq");

            // Only Ok results are written, and these must carry a Cva because its title and
            // version are read without null checks.
            foreach (var analyzeResult in analyzeResultList.Where(x => x.Status == AnalyzeStatus.Ok))
            {
                xmlWriter.WriteStartElement("SoftPaq");
                xmlWriter.WriteStartElement("SoftPaqNumber");
                // The full id with its prefix, unlike the CSV, which strips the prefix.
                xmlWriter.WriteString(analyzeResult.GetId());
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("SoftPaqTitle");
                // Interpolation formats the title as text whatever its type, giving empty text for
                // null.
                xmlWriter.WriteString($"{analyzeResult.Cva.SoftwareTitle}");
                xmlWriter.WriteEndElement();
                xmlWriter.WriteStartElement("Version");
                xmlWriter.WriteString(analyzeResult.Cva.General.VendorVersion);
                xmlWriter.WriteEndElement();
                // An Ok result with no InfPaths still gets an empty IncludedDir element.
                xmlWriter.WriteStartElement("IncludedDir");
                foreach (var path in analyzeResult.InfPaths)
                {
                    xmlWriter.WriteStartElement("Dir");
                    xmlWriter.WriteString(path);
                    xmlWriter.WriteEndElement();
                }
                xmlWriter.WriteEndElement();
                xmlWriter.WriteEndElement();
            }    
            // Closes IncludedSoftPaq; with no Ok results it is written empty.
            xmlWriter.WriteEndElement();
        }
    }

}
