/*
 * Writes a plain-text readme for one driver pack run to the given path, built from the analysis
 * results and a failed-copy count supplied by the caller. WriteFile opens a single writer and
 * hands it through header, warnings, status lists, directory list and footer in that fixed order,
 * so the sections appear in the file in call order. The status lists split results by Status:
 * every result is selected, Ok and extract-failure results are downloaded, Ok results are
 * candidates and all others are rejected. Only Ok results reach the directory list, which reads
 * Cva directly rather than through the null-conditional operator used in the other lists.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXVEVO.Manageability.Core.DriverPack
{
    /// <summary>
    /// Writes the plain-text readme with the same figures as the contents CSV, plus a warnings
    /// block.
    /// </summary>
    public class DriverPackReadmeTxt
    {
        private string _path;
        private readonly ILogger _logger;

        /// <summary>
        /// A null logger is replaced with NullLogger, so _logger is never null after construction.
        /// </summary>
        public DriverPackReadmeTxt(string path, ILogger logger = null)
        {
            _path = path;
            _logger = logger == null ? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance : logger;
        }

        /// <summary>
        /// numFailedCopy is not computed here; it is printed twice, once in the warnings block and
        /// once after the directory list.
        /// </summary>
        public void WriteFile(string driverPackName, string targetOsCode, string softPaqExtractedPath, string dataFilePath, List<AnalyzeResult> resultList, int numFailedCopy)
        {
            

            // ASCII encoding: any non-ASCII character in titles or paths is written as a question
            // mark.
            using (var writer = new StreamWriter(_path, false, System.Text.Encoding.ASCII)) {
                writer.AutoFlush = true;
                WriteHeader(writer, driverPackName, targetOsCode, softPaqExtractedPath, dataFilePath);
                // Warnings come right after the header so failure counts appear before the
                // detailed lists.
                WriteWarnings(writer, resultList, numFailedCopy);
                WriteStatus(writer, resultList);
                WritePathList(writer, resultList, numFailedCopy);
                WriteFooter(writer);
                writer.Close();
            }
        }

        private void WriteStatus(StreamWriter writer, List<AnalyzeResult> resultList)
        {
            // Selected takes the whole list, so its count equals resultList.Count, and candidates
            // plus rejected add up to it.
            WriteSelected(writer, resultList.ToArray(), Constants.SoftPaqSelectedLabel);
            var downloaded = resultList.Where(x => x.Status == AnalyzeStatus.Ok || x.Status == AnalyzeStatus.SoftPaqExtractFailure).ToArray();
            // Downloaded uses the readme's own label constant, while the selected, candidate and
            // rejected labels are shared with the CSV.
            WriteDownloaded(writer, downloaded, Constants.ReadmeSoftPaqDownloadedLabel );
            var validCandidates = resultList.Where(x => x.Status == AnalyzeStatus.Ok).ToArray();
            WriteCandidateOrRejected(writer, validCandidates, Constants.SoftPaqCandidatesLabel );
            var rejected = resultList.Where(x => x.Status != AnalyzeStatus.Ok).ToArray();
            WriteCandidateOrRejected(writer, rejected, Constants.SoftPaqRejectedLabel);
        }

        private void WriteHeader(StreamWriter writer, string driverPackName, string targetOsCode, string softPaqExtractedPath, string dataFilePath)
        {
            var now = DateTime.Now;


            writer.WriteLine(Constants.ReadmeTitle);
            writer.WriteLine("");
            writer.WriteLine($"{Constants.DriverPackNameLabel}: " + driverPackName);
            writer.WriteLine($"{Constants.DateCreatedLabel}: " + now.ToLongDateString());
            writer.WriteLine($"{Constants.TimeCreatedLabel}: " + now.ToLongTimeString());
            writer.WriteLine($"{Constants.AuthorLabel}: {Constants.Author}");
            writer.WriteLine($"{Constants.OsBitnessLabel}: [" + targetOsCode + "]");
            writer.WriteLine($"{Constants.InputDirLabel}: " + softPaqExtractedPath);
            writer.WriteLine($"{Constants.OutputDirLabel}: " + dataFilePath);
            writer.WriteLine("");
        }

        private void WriteWarnings(StreamWriter writer, List<AnalyzeResult> resultList, int numFailedCopy)
        {
            // The same banner line opens and closes the block, so the three counts sit between two
            // identical lines.
            writer.WriteLine("*****WARNINGS * ****");
            // Rejected is the total minus Ok results, matching the rejected list below.
            writer.WriteLine($"# SoftPaqs rejected: {resultList.Count - resultList.Count(x => x.Status == AnalyzeStatus.Ok)}");
            // Only missing-package results count as download failures; other non-Ok statuses are
            // counted only as rejected.
            writer.WriteLine($"# Download failed: {resultList.Count(x => x.Status == AnalyzeStatus.SoftPaqExePathNotExist)}");
            // The count is supplied by the caller and not derived from the results.
            writer.WriteLine($"# Failed directories: {numFailedCopy}");

            
            
            writer.WriteLine("*****WARNINGS * ****");
            writer.WriteLine();
        }

        private void WriteSelected(StreamWriter writer, AnalyzeResult[] results, string label)
        {
            writer.WriteLine($"{label}: {results.Length}");
            foreach (var result in results)
            {
                // Unlike the CSV, the id is written whole with its package prefix, inside brackets
                // and indented two spaces.
                writer.WriteLine($"  [{result.GetId()}]");
            }
            writer.WriteLine("");
            
        }
        
        private void WriteDownloaded(StreamWriter writer, AnalyzeResult[] results, string label)
        {
            writer.WriteLine($"{label}: {results.Length}");
            foreach (var result in results)
            {
                var name = (string)result.Cva?.SoftwareTitle;
                // Commas in the title become spaces, the same rule the CSV uses, so titles read
                // alike in both files; the category is left unchanged here.
                name = name?.Replace(',', ' ');
                // A result with no Cva still gets a line, with empty brackets for name, version
                // and category; a blank line follows each entry.
                writer.WriteLine($"[{result.GetId()}] [{name}] [{result.Cva?.General.VendorVersion}] [{result.Cva?.General.Category}]");
                writer.WriteLine("");
            }
            writer.WriteLine("");

        }

        private void WriteCandidateOrRejected(StreamWriter writer, AnalyzeResult[] results, string label)
        {
            // No space follows the colon here, unlike the selected and downloaded headings.
            writer.WriteLine($"{label}:{results.Length}");
            
            foreach (var result in results)
            {
                var name = (string)result.Cva?.SoftwareTitle;
                name = name?.Replace(',', ' ');
                // StatusDescription is appended so each rejected entry carries its reason
                // alongside the package details.
                writer.WriteLine($"[{result.GetId()}] [{name}]  [{result.Cva?.General.VendorVersion}] [{result.Cva?.General.Category}] [{result.StatusDescription}]");
                writer.WriteLine("");
            }
            writer.WriteLine("");

        }

        private void WritePathList(StreamWriter writer, List<AnalyzeResult> resultList, int numFailedCopy)
        {
            writer.WriteLine();
            writer.WriteLine();
            writer.WriteLine($"{Constants.ReadmeDriverPathSectionDivider}");
            var successPathResults = resultList.Where(x => x.Status == AnalyzeStatus.Ok).ToArray();
            // This count is of Ok packages, not of directory rows, unlike the CSV, which counts
            // directories.
            writer.WriteLine($"{Constants.DriverPathLabel}:{successPathResults.Count()}");
            // One line is written per directory, so the heading count and the line count can
            // differ: two Ok results with 3 and 0 directories give a heading of 2 and three lines.
            foreach (var result in successPathResults)
            {
                
               
                foreach (var path in result.InfPaths)
                {
                    var name = (string)result.Cva?.SoftwareTitle;
                    name = name?.Replace(',', ' ');
                    writer.WriteLine($"[Success] - [{result.GetId()}] - [{name}]  - [{result.Cva.General.VendorVersion}] - [{result.Cva.General.Category}] - [{result.StatusDescription}] - [{path}]");
                }
            }
            writer.WriteLine("");
            // This repeats the caller's failed-copy count from the warnings block beneath the
            // successful directories.
            writer.WriteLine($"{Constants.ReadmeFailToCopyPathLabel}:{numFailedCopy}");
            writer.WriteLine("");
        }

        /// <summary>
        /// Write the footer separate from generating the rest of the document.
        /// </summary>
        /// <param name="writer"></param>
        private void WriteFooter(StreamWriter writer)
        {
            writer.WriteLine("");
            // The version shown is that of the executing assembly, the same value the manifest
            // records.
            writer.WriteLine($"Generated by {Constants.Author} Version {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version}");
            writer.WriteLine(Constants.CopyrightLabel);
        }
    }
}
