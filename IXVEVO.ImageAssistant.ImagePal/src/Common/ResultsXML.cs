/*
 * Builds the same sections as ResultsJSON under one Results element. It reuses ResultsJSON's
 * SummaryValues and RecommendationValues, so the field names match, and every section goes through
 * Set so that calling an Add method twice leaves a single element.
 */
using System.Linq;
using System.Xml.Linq;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// The results of an analysis as XML, with the same content as ResultsJSON.
    /// </summary>
    public class ResultsXML
    {
        private readonly XElement _results = new XElement("Results");

        public void AddCaptureInfo(string target, string reference)
        {
            Set(new XElement("CaptureInfo", new XElement("Target", target), new XElement("Reference", reference)));
        }

        public void AddOverallResults(CompareResultOverallType quality, CompareResultOverallType security)
        {
            // The enum ratings become element text by name, for example Quality holding Warning.
            Set(new XElement("OverallResults", new XElement("Quality", quality), new XElement("Security", security)));
        }

        public void AddSystemInfo(TRSystemInfo.SummaryDisplay summary) => AddSummary("SystemInfo", summary);

        public void AddBIOSSettingsSummary(TRBIOSSettings.SummaryDisplay summary) => AddSummary("BIOSSettings", summary);

        public void AddDriverSummary(TRDevices.SummaryDisplay summary) => AddSummary("Drivers", summary);

        public void AddSoftwareSummary(TRSoftwareInstalled.SummaryDisplay summary) => AddSummary("Software", summary);

        public void AddFirmwareSummary(TRFirmware.SummaryDisplay summary) => AddSummary("Firmware", summary);

        public void AddRecommendations(Recommendations recommendations)
        {
            // Each recommendation becomes a Recommendation element with one child per value; a
            // null value gives an empty child element.
            Set(new XElement("Recommendations", ResultsJSON.RecommendationValues(recommendations)
                .Select(values => new XElement("Recommendation", values.Select(v => new XElement(v.Key, v.Value))))));
        }

        public void WriteAsXml(string path)
        {
            // Saves with a UTF-8 declaration and no standalone attribute, replacing any file at
            // the path.
            new XDocument(new XDeclaration("1.0", "utf-8", null), _results).Save(path);
        }

        private void AddSummary(string name, object summary)
        {
            Set(new XElement(name, ResultsJSON.SummaryValues(summary).Select(v => new XElement(v.Key, v.Value))));
        }

        private void Set(XElement section)
        {
            // Removing the old section first keeps section names unique; the new one is appended
            // at the end, so a replaced section moves after the others.
            _results.Element(section.Name)?.Remove();
            _results.Add(section);
        }
    }
}
