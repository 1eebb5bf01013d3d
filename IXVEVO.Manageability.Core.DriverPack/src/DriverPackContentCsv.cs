using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IXVEVO.Manageability.Core.DriverPack
{
    /// <summary>
    /// Write the results to a CSV that shows the successes, failures,
    /// per Driver Pack
    /// </summary>
    public class DriverPackContentCsv

    {
        private string _path;
        private readonly ILogger _logger;

        /// <summary>
        /// Constructs the class with the target path to the CSV file
        /// </summary>
        /// <param name="path"></param>
        /// <param name="logger"></param>
        public DriverPackContentCsv(string path, ILogger logger = null)
        {
            _path = path;
            _logger = logger == null ? Microsoft.Extensions.Logging.Abstractions.NullLogger.Instance : logger;
        }

        /// <summary>
        /// Write the file
        /// </summary>
        /// <param name="driverPackName"></param>
        /// <param name="targetOsCode"></param>
        /// <param name="softPaqExtractedPath"></param>
        /// <param name="dataFilePath"></param>
        /// <param name="resultList"></param>
        public void WriteFile(string driverPackName, string targetOsCode, string softPaqExtractedPath, string dataFilePath, List<AnalyzeResult> resultList)
        {


            // The file is created or overwritten in the stream writer's default UTF-8 encoding;
            // sections are written in the order header, status, directory list, footer.
            using (var writer = new StreamWriter(_path)) {
                writer.AutoFlush = true;
                WriteHeader(writer, driverPackName, targetOsCode, softPaqExtractedPath, dataFilePath);
                WriteStatus(writer, resultList);
                WritePathList(writer, resultList);
                WriteFooter(writer);
                writer.Close();
            }

        }

        /// <summary>
        /// Write out the status section
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="resultList"></param>
        private void WriteStatus(StreamWriter writer, List<AnalyzeResult> resultList) {
            // Every result is listed as selected whatever its status, so this count always equals
            // the list length.
            WriteSelected(writer, resultList.ToArray(), Constants.SoftPaqSelectedLabel);
            // Downloaded counts results that reached extraction: Ok, plus extraction failures,
            // which still had a package to unpack.
            var downloaded = resultList.Where(x => x.Status == AnalyzeStatus.Ok || x.Status == AnalyzeStatus.SoftPaqExtractFailure).ToArray();
            WriteSelected(writer, downloaded, Constants.SoftPaqDownloadedLabel);
            var validCandidates = resultList.Where(x => x.Status == AnalyzeStatus.Ok).ToArray();
            WriteSoftPaqStatus(writer, validCandidates, Constants.SoftPaqCandidatesLabel);
            // Rejected is every non-Ok status, so candidates plus rejected always equals the
            // selected count.
            var rejected = resultList.Where(x => x.Status != AnalyzeStatus.Ok).ToArray();
            WriteSoftPaqStatus(writer, rejected, Constants.SoftPaqRejectedLabel);
        }

        /// <summary>
        /// Write section of SoftPaqs that were selected or downloaded
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="results"></param>
        /// <param name="label"></param>
        private void WriteSelected(StreamWriter writer, AnalyzeResult[] results, string label)
        {
            // Each section opens with its label and count in the first two columns; data rows
            // start two empty columns in so they sit under the count.
            writer.WriteLine($"{label}:,{results.Length}");
            writer.WriteLine(",,Status,SoftPaq #");
            foreach (var result in results)
            {
                // The package prefix is removed so only the number shows; Replace removes every
                // occurrence of the prefix, not just a leading one.
                writer.WriteLine(",,Selected," + result.GetId().Replace(Constants.SoftPaqPrefix, ""));
            }
            writer.WriteLine("");
        }
        
        /// <summary>
        /// Write section that outlines SoftPaq categories
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="results"></param>
        /// <param name="label"></param>
        private void WriteSoftPaqStatus(StreamWriter writer, AnalyzeResult[] results, string label)
        {

            writer.WriteLine($"{label}:,{results.Length}");
            writer.WriteLine(",,Status,SoftPaq #,Name,Version,Type");
            foreach (var result in results)
            {
                var name = (string)result.Cva?.SoftwareTitle;
                // Commas in the title become spaces rather than being quoted, so the title cannot
                // add columns. A result with no Cva leaves name, version and category empty.
                name = name?.Replace(',', ' ');
                // The category has commas replaced, the version is quoted only if it holds a
                // comma.
                writer.WriteLine($",,Selected,{result.GetId().Replace(Constants.SoftPaqPrefix, "")},{name},{EscapeForCsv(result.Cva?.General.VendorVersion ?? "")},{result.Cva?.General.Category.Replace(',',' ')}");
            }
            writer.WriteLine("");

        }

        /// <summary>
        /// Print each target in the Driver Pack
        /// </summary>
        /// <param name="writer"></param>
        /// <param name="resultList"></param>
        private void WritePathList(StreamWriter writer, List<AnalyzeResult> resultList)
        {
            // Only Ok results contribute directories; each directory gets its own row, so one
            // package can appear several times.
            var successPathResults = resultList.Where(x => x.Status == AnalyzeStatus.Ok);
            int countDriverPath = 0;
            // Rows are buffered because the section header carries the total row count, known only
            // after the loop.
            var sbPaths = new System.Text.StringBuilder();

            foreach (var result in successPathResults)
            {                
                foreach (var path in result.InfPaths)
                {
                    var name = (string)result.Cva?.SoftwareTitle;
                    name = name?.Replace(',', ' ');
                    sbPaths.AppendLine($",,Success,{result.GetId().Replace(Constants.SoftPaqPrefix, "")},{name},{EscapeForCsv(result.Cva.General.VendorVersion)},{path}");
                    countDriverPath++;
                }
            }
            writer.WriteLine($"{Constants.DriverPathLabel}:,{countDriverPath}");
            writer.WriteLine(",,Status,SoftPaq #,Name,Version,Directory Path");
            writer.Write(sbPaths.ToString());
            writer.WriteLine("");
        }

        private void WriteHeader(StreamWriter writer, string driverPackName, string targetOsCode, string softPaqExtractedPath, string dataFilePath)
        {
            var now = DateTime.Now;
            writer.WriteLine(Constants.CsvTitle);
            writer.WriteLine("");
            writer.WriteLine($"{Constants.DriverPackNameLabel}:," + EscapeForCsv(driverPackName));
            writer.WriteLine($"{Constants.DateCreatedLabel}:," + EscapeForCsv(now.ToLongDateString()));
            writer.WriteLine($"{Constants.TimeCreatedLabel}:," + EscapeForCsv(now.ToLongTimeString()));
            writer.WriteLine($"{Constants.AuthorLabel}:,{Constants.Author}");
            // Unlike the other header fields, the OS code sits in the label cell in brackets, not
            // in a second column.
            writer.WriteLine($"{Constants.OsBitnessLabel}: [" + targetOsCode + "]");
            writer.WriteLine($"{Constants.InputDirLabel}:," + EscapeForCsv(softPaqExtractedPath));
            writer.WriteLine($"{Constants.OutputDirLabel}:," + EscapeForCsv(dataFilePath));
            writer.WriteLine("");
        }

        /// <summary>
        /// Write the footer separate from generating the rest of the document.
        /// </summary>
        /// <param name="writer"></param>
        private void WriteFooter(StreamWriter writer)
        {
            writer.WriteLine("");
            writer.WriteLine($"Generated by {Constants.Author} Version {System.Reflection.Assembly.GetExecutingAssembly().GetName().Version}");
            writer.WriteLine(EscapeForCsv("Copyright 2020 IXVEVO Development Company, L.P."));
        }
       
        /// <summary>
        /// Utility to handle formatting when adding CSV data
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private string EscapeForCsv(string value)
        {
            // A value with a comma is wrapped in double quotes; embedded quotes are not doubled. A
            // null value throws here.
            return value.Contains(",") ? '"' + value + '"' : value;
        }
    }
}
