using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using IXVEVO.ImageAssistant.ImagePal.Common.TR;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.ImageAssistant.ImagePal.Resources;
using IXVEVO.ImageAssistant.ImagePal.ViewModels;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using static IXVEVO.ImageAssistant.ImagePal.ViewModels.RecommendationsAnalysis;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// The status of a silent run, written as JSON (and XML) when the run ends: the operation,
    /// how its last step went, the exit code, the overall ratings and the SoftPaqs the run
    /// handled, each with what became of it.
    /// </summary>
    public class SoftPaqViewReport
    {
        private readonly JObject _report = new JObject();
        private readonly Dictionary<string, JObject> _softpaqs = new Dictionary<string, JObject>(StringComparer.OrdinalIgnoreCase);

        public void SetProductName(string productName)
        {
            _report["ProductName"] = productName;
        }

        /// <summary>
        /// The operation and its last step, as the status collector has them.
        /// </summary>
        public void SetMinimalData(string operation, WmiProviderHelper status)
        {
            _report["Operation"] = operation;
            _report["LastOperation"] = status.LastOperation.ToString();
            _report["LastOperationStatus"] = status.LastOperationStatus.ToString();
            _report["LastOperationStatusDescription"] = status.LastOperationStatusDescription;
        }

        /// <summary>
        /// The operation with the overall quality rating and that of the security settings.
        /// </summary>
        public void SetOverallData(CompareResultOverallType quality, TRSecurityCenter securityCenter, string operation, WmiProviderHelper status)
        {
            SetMinimalData(operation, status);
            _report["OverallQuality"] = quality.ToString();
            _report["OverallSecurity"] = securityCenter?.OverallResult.ToString();
        }

        /// <summary>
        /// Records the recommendations the selection, categories and subcategories of the run
        /// take, with what the step did to their SoftPaqs.
        /// </summary>
        public void AddRecommendations(SubOperationType operation, Recommendations recommendations, SelectComponentsOption[] selections,
                                       RecommendationCategory[] categories, RecommendationSubCategory[] subCategories)
        {
            foreach (var recommendation in recommendations?.Items ?? Enumerable.Empty<Recommendation>())
            {
                if ((categories != null && categories.Length > 0 && !categories.Contains(recommendation.CategoryInt)) ||
                    (subCategories != null && subCategories.Length > 0 && !(recommendation.CvaCategory ?? string.Empty).MatchesCvaSubCategory(subCategories)))
                {
                    continue;
                }
                var solution = Solutions.GetSolution(recommendation);
                if (solution != null && IsSelected(solution, selections))
                {
                    Record(operation, solution, recommendation);
                }
            }
        }

        /// <summary>
        /// Records one SoftPaq the run handled, when the selection and categories take it.
        /// </summary>
        public void AddSoftPaq(SubOperationType operation, SolutionSoftpaq solution, SelectComponentsOption[] selections, RecommendationCategory[] categories)
        {
            if ((categories == null || categories.Length == 0 || categories.Contains(solution.Info.Category.CvaCategoryToRecommendationCategory())) && IsSelected(solution, selections))
            {
                Record(operation, solution, solution.TheRecommendation);
            }
        }

        /// <summary>
        /// The exit code the application ends with.
        /// </summary>
        public void SetExitCode()
        {
            _report["ExitCode"] = Environment.ExitCode;
        }

        public void WriteAsJson(string path)
        {
            File.WriteAllText(path, Report().ToString(Formatting.Indented));
        }

        public void WriteAsXml(string path)
        {
            var json = Report();
            var root = new XElement("ImagePal", json.Properties().Where(p => p.Name != "SoftPaqs").Select(p => new XElement(p.Name, p.Value.ToString())),
                new XElement("SoftPaqs", _softpaqs.Values.Select(sp => new XElement("SoftPaq", sp.Properties().Select(p => new XElement(p.Name, p.Value.ToString()))))));
            new XDocument(new XDeclaration("1.0", "utf-8", null), root).Save(path);
        }

        private JObject Report()
        {
            _report["SoftPaqs"] = new JArray(_softpaqs.Values);
            return _report;
        }

        private void Record(SubOperationType operation, SolutionSoftpaq solution, Recommendation recommendation)
        {
            string id = string.IsNullOrEmpty(solution.Info.Id) ? recommendation?.SolutionUriText ?? solution.Info.Name : solution.Info.Id;
            if (!_softpaqs.TryGetValue(id, out var softpaq))
            {
                _softpaqs[id] = softpaq = new JObject
                {
                    ["Id"] = solution.Info.Id,
                    ["Name"] = solution.Info.Name,
                    ["Category"] = solution.Info.Category,
                    ["ReleaseType"] = solution.Info.ReleaseType,
                    ["Version"] = solution.Info.Version,
                    ["TargetComponent"] = recommendation?.Component,
                    ["TargetVersion"] = recommendation?.TargetVersion,
                    ["ReferenceVersion"] = recommendation?.ReferenceVersion,
                };
            }

            softpaq["Operation"] = operation.ToString();
            softpaq["Url"] = solution.Info.Url;
            softpaq["DownloadedPath"] = solution.DownloadedPath;
            softpaq["Extracted"] = solution.SoftpaqExtracted;
            softpaq["UnpackFolder"] = solution.UnpackFolderPath;
            softpaq["InstallStatus"] = solution.InstallationStatus.ToString();
            softpaq["InstallExitCode"] = solution.InstallExitCode;
            softpaq["FailedUrl"] = solution.FailedURI;
            softpaq["Error"] = solution.FailedURIErrMessage;
        }

        /// <summary>
        /// Whether the selection of the run (All, Critical, Recommended, Routine, SSM) takes the
        /// SoftPaq; no selection takes all.
        /// </summary>
        private static bool IsSelected(SolutionSoftpaq solution, SelectComponentsOption[] selections)
        {
            if (selections == null || selections.Length == 0 || selections.Contains(SelectComponentsOption.All))
            {
                return true;
            }
            string releaseType = solution.Info.ReleaseType ?? string.Empty;
            return selections.Any(s =>
                (s == SelectComponentsOption.Critical && solution.IsReleaseTypeCritical) ||
                (s == SelectComponentsOption.Recommended && releaseType.Equals(Strings.RECOMMENDED, StringComparison.CurrentCultureIgnoreCase)) ||
                (s == SelectComponentsOption.Routine && releaseType.Equals(Strings.RELEASE_TYPE_ROUTINE, StringComparison.CurrentCultureIgnoreCase)) ||
                (s == SelectComponentsOption.SSM && solution.IsSSMCompliant));
        }
    }
}
