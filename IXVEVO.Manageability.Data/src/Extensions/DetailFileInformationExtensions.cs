/*
 * Turns two kinds of source into BIOS and file detail entries on a DetailFileInformation: text
 * lines of the form "name=fields", and the parsed detail section of a CvaEntity. Both overloads
 * create a missing BiosDetails or FileDetails list before adding to it and never clear entries
 * already there, so repeated calls accumulate.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using IXVEVO.Manageability.Core.Cva;
using IXVEVO.Manageability.Data.Models.ReferenceImageModels;

namespace IXVEVO.Manageability.Data.Extensions;

/// <summary>
/// DetailFileInformation extensions
/// </summary>
public static class DetailFileInformationExtensions
{
  /// <summary>
  /// Add new details from string list.
  /// </summary>
  /// <param name="detailFileInformation">The detail file information.</param>
  /// <param name="details">The details.</param>
  /// <param name="version">Default version if exists.</param>
  public static void AddDetailFileInformation(this DetailFileInformation detailFileInformation, string[] details, string version)
  {
    foreach (string detail in details)
    {
      string[] data = detail.Split("=");
      // A line without "=" has one part and is skipped; only the first two parts are read, so
      // anything after a second "=" is ignored.
      if (data.Length < 2)
      {
        continue;
      }

      // "ROM," anywhere in the line, in the name or the fields, picks the BIOS branch, compared
      // case-insensitively.
      if (detail.Contains("ROM,", StringComparison.OrdinalIgnoreCase))
      {
        string[] biosInfo = data[1].Split(",");
        string biosFamily = biosInfo[1];
        // Only numeric fields count as date parts, and the entry is kept only with at least four
        // of them and a name that contains a dot; otherwise the line adds nothing.
        string[] biosDates = biosInfo.Where(info => info.IsNumeric()).ToArray();
        if (biosDates.Length >= 4 && data[0].Split(".").Length >= 2)
        {
          // The fourth part is appended to the third without a separator, e.g. parts
          // "10","15","20","24" give "10/15/2024".
          string biosDate = $"{biosDates[0]}/{biosDates[1]}/{biosDates[2]}{biosDates[3]}";
          BiosDetail biosDetail = new() { BinFile = data[0], BiosDate = biosDate, BiosFamily = biosFamily, BiosVersion = version };
          detailFileInformation.BiosDetails ??= new List<BiosDetail>();
          detailFileInformation.BiosDetails.Add(biosDetail);
        }
      }
      else
      {
        string[] fileDirectory = data[1].Split(",");
        string os = fileDirectory.Find(q => q.StartsWith("W", StringComparison.OrdinalIgnoreCase));
        // Hex fields become decimal parts joined by dots, e.g. "0x0A,0x02" gives "10.2".
        string fileVersion = fileDirectory.Where(info => info.StartsWith("0x", StringComparison.OrdinalIgnoreCase)).Select(info => Convert.ToInt32(info, 16)).StringJoin(".");
        // Directory is always the first field after "=", even when that same field is also the OS
        // or a hex version.
        FileDetail fileDetail = new() { FileName = data[0], Directory = fileDirectory[0], Os = os, Version = fileVersion };
        detailFileInformation.FileDetails ??= new List<FileDetail>();
        detailFileInformation.FileDetails.Add(fileDetail);
      }
    }
  }

  /// <summary>
  /// Add new details from string list.
  /// </summary>
  /// <param name="detailFileInformation">The detail file information.</param>
  /// <param name="cvaEntity">The CVA entity.</param>
  /// <exception cref="ArgumentNullException">cvaEntity - cvaEntity cannot be null.</exception>
  public static void AddDetailFileInformation(this DetailFileInformation detailFileInformation, CvaEntity cvaEntity)
  {
    // A null entity and an entity without a detail section raise the same exception, both naming
    // cvaEntity.
    if (cvaEntity?.DetailFileInformation == null)
    {
      throw new ArgumentNullException(nameof(cvaEntity));
    }

    if (cvaEntity.DetailFileInformation.Bios != null)
    {
      detailFileInformation.BiosDetails ??= new List<BiosDetail>();
      foreach (var biosInformation in cvaEntity.DetailFileInformation.Bios)
      {
        // The invariant "d" pattern gives MM/dd/yyyy whatever the current culture, and every BIOS
        // entry gets the entity's one VendorVersion.
        detailFileInformation.BiosDetails.Add(new BiosDetail
        {
          BinFile = biosInformation.BinFile,
          BiosDate = biosInformation.Date.ToString("d", DateTimeFormatInfo.InvariantInfo),
          BiosFamily = biosInformation.BiosFamily,
          BiosVersion = cvaEntity.General.VendorVersion,
        });
      }
    }

    if (cvaEntity.DetailFileInformation.File != null)
    {
      detailFileInformation.FileDetails ??= new List<FileDetail>();
      foreach (var relativePathInformation in cvaEntity.DetailFileInformation.File)
      {
        detailFileInformation.FileDetails.Add(new FileDetail
        {
          FileName = relativePathInformation.FileName,
          Directory = relativePathInformation.RelativePath,
          Os = relativePathInformation.OsData,
          Version = relativePathInformation.FileVersion,
        });
      }
    }
  }
}
