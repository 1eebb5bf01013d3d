/*
 * Gathers the results of an analysis into one JObject, section by section, and writes it out as
 * indented JSON. Each Add method sets a named top-level property, so calling it again replaces
 * that section rather than adding a second one. The summary sections are filled by reflection over
 * the summary structs, and the recommendations come from RecommendationValues. ResultsXML also
 * uses SummaryValues and RecommendationValues, so both formats carry the same field names. Save
 * writes only the sections added so far.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// The results of an analysis as JSON: where the configurations came from, the overall
    /// ratings, the summary of each area and the recommendations.
    /// </summary>
    public class ResultsJSON
    {
        /// <summary>
        /// The document that each Add method writes into and Save serialises; it starts empty.
        /// </summary>
        private readonly JObject _results = new JObject();

        /// <summary>
        /// The application and the time of the report.
        /// </summary>
        public void AddMetadata()
        {
            var assembly = Assembly.GetExecutingAssembly().GetName();
            // The "o" format gives a round-trip ISO 8601 local time with its offset.
            _results["Metadata"] = new JObject
            {
                ["Application"] = assembly.Name,
                ["Version"] = assembly.Version.ToString(),
                ["Created"] = DateTime.Now.ToString("o"),
            };
        }

        public void AddCaptureInfo(string target, string reference)
        {
            _results["CaptureInfo"] = new JObject { ["Target"] = target, ["Reference"] = reference };
        }

        public void AddOverallResults(CompareResultOverallType quality, CompareResultOverallType security)
        {
            _results["OverallResults"] = new JObject { ["Quality"] = quality.ToString(), ["Security"] = security.ToString() };
        }

        public void AddSystemInfo(TRSystemInfo.SummaryDisplay summary) => AddSummary("SystemInfo", summary);

        public void AddSecuritySummary(TRSecurityCenter.SummaryDisplay summary) => AddSummary("Security", summary);

        public void AddBIOSSettingsSummary(TRBIOSSettings.SummaryDisplay summary) => AddSummary("BIOSSettings", summary);

        public void AddDriverSummary(TRDevices.SummaryDisplay summary) => AddSummary("Drivers", summary);

        public void AddSoftwareSummary(TRSoftwareInstalled.SummaryDisplay summary) => AddSummary("Software", summary);

        public void AddFirmwareSummary(TRFirmware.SummaryDisplay summary) => AddSummary("Firmware", summary);

        public void AddRecommendations(Recommendations recommendations)
        {
            // Each reported recommendation becomes one JObject of nine properties, in the order
            // RecommendationValues yields them; a null Recommendations gives an empty array.
            _results["Recommendations"] = new JArray(RecommendationValues(recommendations).Select(values => new JObject(values.Select(v => new JProperty(v.Key, v.Value)))));
        }

        public void Save(string path)
        {
            // Writes the whole document at once and replaces any file already at the path.
            File.WriteAllText(path, _results.ToString(Formatting.Indented));
        }

        private void AddSummary(string name, object summary)
        {
            _results[name] = new JObject(SummaryValues(summary).Select(v => new JProperty(v.Key, v.Value)));
        }

        /// <summary>
        /// The text, number and yes/no values of a summary, by name; its colours and visibilities
        /// are for the screen only.
        /// </summary>
        internal static IEnumerable<KeyValuePair<string, object>> SummaryValues(object summary)
        {
            // Only public instance properties are read. For TRBIOSSettings.SummaryDisplay the
            // three int counts are kept, and the two Brush colours are dropped by the test below.
            foreach (var property in summary.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var type = property.PropertyType;
                // Strings, primitives such as int and bool, and enums are kept; enums from
                // System.Windows namespaces, such as visibilities, are left out as screen-only.
                if (type == typeof(string) || type.IsPrimitive || (type.IsEnum && !type.Namespace.StartsWith("System.Windows", StringComparison.Ordinal)))
                {
                    var value = property.GetValue(summary);
                    // Enums are written by name, so a rating appears as Warning rather than as its
                    // number.
                    yield return new KeyValuePair<string, object>(property.Name, type.IsEnum ? value?.ToString() : value);
                }
            }
        }

        /// <summary>
        /// The values of each recommendation reported: the items the list shows.
        /// </summary>
        internal static IEnumerable<KeyValuePair<string, object>[]> RecommendationValues(Recommendations recommendations)
        {
            // Only items for which IncludeInRecommendations returns true are reported; a null
            // recommendations gives an empty sequence.
            foreach (var r in recommendations?.Items.Where(i => recommendations.IncludeInRecommendations(i)) ?? Enumerable.Empty<Recommendation>())
            {
                yield return new[]
                {
                    new KeyValuePair<string, object>("Category", r.Category),
                    new KeyValuePair<string, object>("Component", r.Component),
                    new KeyValuePair<string, object>("TargetVersion", r.TargetVersion),
                    new KeyValuePair<string, object>("ReferenceVersion", r.ReferenceVersion),
                    new KeyValuePair<string, object>("SoftPaqName", r.SoftpaqName),
                    new KeyValuePair<string, object>("Solution", r.SolutionUriText),
                    new KeyValuePair<string, object>("ReleaseDate", r.SolutionReleaseDate),
                    new KeyValuePair<string, object>("Comments", r.Comments),
                    new KeyValuePair<string, object>("Selected", r.IsSelected),
                };
            }
        }
    }
}
