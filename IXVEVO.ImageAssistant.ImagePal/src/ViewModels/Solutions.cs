/*
 * Keeps static, process-wide lists of current and superseded SolutionSoftpaq entries and their
 * knowledge-base dependencies. These are built from the "Solutions" and "Solutions-Superseded"
 * child tables of a DataSet and the "UpdateInfo" rows under them. The lists are null until Clear
 * creates them, so Clear has to run before GetAll, Add or the list lookups. After GetAll fills the
 * lists, SoftpaqOverridesFromKB and AttachAdvisories patch release types and advisories in place.
 * Per-row results are stored in a row's "Solutions" column and read back through GetSolution,
 * which applies the AppParam category and subcategory filters.
 */
using IXVEVO.ImageAssistant.ImagePal.Common;
using static IXVEVO.ImageAssistant.ImagePal.Common.KnowledgeBase;
using IXVEVO.ImageAssistant.ImagePal.Models;
using IXVEVO.Manageability.Data.Models.SpInfoModels;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
	public class Solutions
	{
		public const string COL_SOLUTIONS = "Solutions";
		public const string COL_SOLUTIONS_SUPERSEDED = "Solutions-Superseded";
		public static readonly string XPATH_SOLUTIONS = "ImagePal/Solutions";
		public static readonly string XPATH_SOLUTIONS_SUPERSEDED = "ImagePal/Solutions-Superseded";

		/// <summary>
		/// Holds each solution once, keyed by a case-insensitive Id enforced in Add.
		/// </summary>
		public static List<SolutionSoftpaq> Items { get; private set; }
		public static List<SolutionSoftpaq> ItemsSuperseded { get; private set; }
		public static List<KBSoftpaq> Dependencies { get; private set; }
		/// <summary>
		/// Set only at the end of GetAll and not reset by Clear.
		/// </summary>
		public static bool DriverPackExists { get; private set; }

		public enum JobOperation
		{
			None = 0,
			Invalid,
			DownloadOnly,
			DownloadAndExtract,
			DownloadAndInstall,
			UpdateCVA,
			DownloadCVA
		}

		public static event DownloadedEventHandler Downloaded;
		public delegate void DownloadedEventHandler(Recommendation[] downloadedRecommendations, string downloadFolder, bool isDownloadAndExtract);

		/// <summary>
		/// Keeps the first entry seen for an Id, so adding "SP100" and then "sp100" leaves only the
		/// first. Null input is ignored.
		/// </summary>
		private static void Add(SolutionSoftpaq sol, bool isSuperseded = false)
		{
			if (sol != null)
			{
				List<SolutionSoftpaq> arr = isSuperseded ? ItemsSuperseded : Items;
				if (arr.Find(x => string.Compare(x.Info.Id, sol.Info.Id, true) == 0) == null)
				{
					arr.Add(sol);
				}
			}
		}

		/// <summary>
		/// The column's type is List&lt;SolutionSoftpaq&gt;, so each cell holds a whole list object
		/// rather than scalar data.
		/// </summary>
		public static void AddDataColumns(DataTable table)
		{
			table.Columns.AddRange(new DataColumn[] { new DataColumn(COL_SOLUTIONS, typeof(List<SolutionSoftpaq>)) });
		}
		/// <summary>
		/// Follows the row's "Solutions" child relation but reads only the first child row, then
		/// each "UpdateInfo" row under it. Returns null when no such relation or rows exist.
		/// Returns an empty list when UpdateInfo rows exist but every one is filtered out or yields
		/// no solution.
		/// </summary>
		public static List<SolutionSoftpaq> GetSolutions(DataRowView solutionsRowView)
		{
			List<SolutionSoftpaq> sols = null;

			foreach (DataRelation rel in solutionsRowView.Row.Table.ChildRelations)
			{
				if (rel.ChildTable.TableName == COL_SOLUTIONS)
				{
					DataRow[] parentRows = solutionsRowView.Row.GetChildRows(rel);
					if (parentRows.Length > 0)
					{
						foreach (DataRelation childRel in parentRows[0].Table.ChildRelations)
						{
							if (childRel.ChildTable.TableName == "UpdateInfo")
							{
								foreach (DataRow childRow in parentRows[0].GetChildRows(childRel))
								{
									if (sols == null)
									{
										sols = new List<SolutionSoftpaq>();
									}
									SolutionSoftpaq sol = SolutionSoftpaq.GetInfo(childRow);
									if (sol != null)
									{
										// filter by category 
										if (AppParam.Categories == null || AppParam.Categories.Length == 0 || sol.Info.Category.CvaCategoryToRecommendationCategory().IsAny(AppParam.Categories))
										{
											// filter by subcategory
											if (AppParam.SubCategories == null || AppParam.SubCategories.Length == 0 || 
												sol.Info.Category.CvaCategoryToRecommendationCategory() != RecommendationCategory.Drivers ||
												sol.Info.Category.MatchesCvaSubCategory(AppParam.SubCategories))
											{
												sol.SetAdvisories();
												sols.Add(sol);
											}
										}
									}
								}
							}
						}
					}
				}
			}
			return sols;
		}

		/// <summary>
		/// isCritical is computed only when Items exists, and is true if any returned solution is
		/// critical.
		/// </summary>
		public static void SetSolutions(DataRow resultRow, DataRowView solutionsRowView, out bool isCritical)
		{
			List<SolutionSoftpaq> sols = GetSolutions(solutionsRowView);
			isCritical = false;

			if (sols != null && Items != null)
			{
				foreach (SolutionSoftpaq s in sols)
				{
					Add(s);
					if (s.IsReleaseTypeCritical)
					{
						isCritical = true;
					}
				}
			}

			// The row keeps the full filtered list, including entries Add skipped as global
			// duplicates; a null list is stored as-is.
			resultRow[COL_SOLUTIONS] = sols;
		}

		public static void SetSolution(DataRow resultRow, SolutionSoftpaq sol)
		{
			if (sol != null)
			{
				resultRow[COL_SOLUTIONS] = new List<SolutionSoftpaq> { sol };
			}
			else
			{
				resultRow[COL_SOLUTIONS] = null;
			}
		}

		/// <summary>
		/// Returns only the first stored solution, or null if the column is missing, DBNull or
		/// empty. The filters mirror GetSolutions, and later list elements are never considered.
		/// </summary>
		public static SolutionSoftpaq GetSolution(DataRow resultRow)
		{
			if (resultRow.Table.Columns.Contains(COL_SOLUTIONS) && !(resultRow[COL_SOLUTIONS] is DBNull))
			{
				List<SolutionSoftpaq> sols = (List<SolutionSoftpaq>)resultRow[COL_SOLUTIONS];
				if (sols != null && sols.Count > 0)
				{
					SolutionSoftpaq sol = sols[0];

					// filter by category 
					if (AppParam.Categories != null && AppParam.Categories.Length > 0 && !sol.Info.Category.CvaCategoryToRecommendationCategory().IsAny(AppParam.Categories))
					{
						return null;
					}

					// filter by subcategory
					if (AppParam.SubCategories != null && AppParam.SubCategories.Length > 0 &&
						sol.Info.Category.CvaCategoryToRecommendationCategory() == RecommendationCategory.Drivers &&
						!sol.Info.Category.MatchesCvaSubCategory(AppParam.SubCategories))
					{
						return null;
					}

					return sol;
				}
			}
			return null;
		}

		/// <summary>
		/// Yields null unless the recommendation's DataContext is a DataRow.
		/// </summary>
		public static SolutionSoftpaq GetSolution(Recommendation r)
		{
			if (r.DataContext != null && r.DataContext as DataRow != null)
			{
				return GetSolution(r.DataContext as DataRow);
			}
			return null;
		}

		/// <summary>
		/// Matches Id case-insensitively in the chosen list. When subcategories are configured, a
		/// driver with a non-matching subcategory counts as absent. The category filter is not
		/// applied here.
		/// </summary>
		public static SolutionSoftpaq GetSolution(string spId, bool fromSuperseded = false)
		{
			List<SolutionSoftpaq> arr = fromSuperseded ? ItemsSuperseded : Items;

			// filter by subcategory
			if (AppParam.SubCategories != null && AppParam.SubCategories.Length > 0)
			{
				return arr.Find(x => string.Compare(x.Info.Id, spId, true) == 0 &&
					(x.Info.Category.CvaCategoryToRecommendationCategory() != RecommendationCategory.Drivers ||
					x.Info.Category.MatchesCvaSubCategory(AppParam.SubCategories)));
			}
			else
			{
				return arr.Find(x => string.Compare(x.Info.Id, spId, true) == 0);
			}
		}

		/// <summary>
		/// Returns the first recommendation whose solution has the given Id and a non-empty
		/// DownloadedPath.
		/// </summary>
		public static SolutionSoftpaq GetDownloadedSolution(string solId, HashSet<Recommendation> downloadedRecommendation)
		{
			foreach (Recommendation r in downloadedRecommendation)
			{
				SolutionSoftpaq sol = Solutions.GetSolution(r);
				if (string.Compare(sol.Info.Id, solId, true) == 0 && !string.IsNullOrEmpty(sol.DownloadedPath))
				{
					return sol;
				}
			}
			return null;
		}

		/// <summary>
		/// Items is searched first, so a current solution wins over a superseded one matching the
		/// same KB entry.
		/// </summary>
		public static SolutionSoftpaq FindSoftpaq(KBSoftpaq softpaq, bool includeSuperseded = false)
		{
			foreach (SolutionSoftpaq sol in Items)
			{
				if (softpaq.IsMatched(sol))
				{
					return sol;
				}
			}

			if (includeSuperseded)
			{
				foreach (SolutionSoftpaq sol in ItemsSuperseded)
				{
					if (softpaq.IsMatched(sol))
					{
						return sol;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Every matching KB entry with a non-empty ReleaseTypeOverride is applied in array order.
		/// With several matches, the last one wins.
		/// </summary>
		public static void SoftpaqOverridesFromKB()
		{
			KBSoftpaq[] kbs = Common.KnowledgeBase.Items.Softpaqs;
			foreach (SolutionSoftpaq sol in Items)
			{
				KBSoftpaq[] actual = Array.FindAll(kbs, kb => kb.IsMatched(sol));
				foreach (KBSoftpaq kb in actual)
				{
					if (!string.IsNullOrEmpty(kb.ReleaseTypeOverride))
					{
						sol.Info.ReleaseType = kb.ReleaseTypeOverride;
					}
				}
			}

			foreach (SolutionSoftpaq sol in ItemsSuperseded)
			{
				KBSoftpaq[] actual = Array.FindAll(kbs, kb => kb.IsMatched(sol));
				foreach (KBSoftpaq kb in actual)
				{
					if (!string.IsNullOrEmpty(kb.ReleaseTypeOverride))
					{
						sol.Info.ReleaseType = kb.ReleaseTypeOverride;
					}
				}
			}
		}

		/// <summary>
		/// Reads only the first row of dv.Table and the first child row per Solutions relation.
		/// Each UpdateInfo row is wrapped separately, so a failing row is logged and skipped.
		/// Because the dependency is recorded before SetContents, a failure there leaves the
		/// dependency in place without its solution.
		/// </summary>
		public static void GetAll(DataView dv, StreamReader xml)
		{
			foreach (DataRelation rel in dv.Table.ChildRelations)
			{
				bool isSuperseded = false;
				if (rel.ChildTable.TableName == COL_SOLUTIONS || rel.ChildTable.TableName == COL_SOLUTIONS_SUPERSEDED)
				{
					// Routes rows from the superseded table into ItemsSuperseded via Add.
					isSuperseded = rel.ChildTable.TableName == COL_SOLUTIONS_SUPERSEDED;

					DataRow[] parentRows = dv.Table.Rows[0].GetChildRows(rel);
					foreach (DataRelation childRel in parentRows[0].Table.ChildRelations)
					{
						if (childRel.ChildTable.TableName == "UpdateInfo")
						{
							foreach (DataRow childRow in parentRows[0].GetChildRows(childRel))
							{
								try
								{
									SolutionSoftpaq sol = SolutionSoftpaq.GetInfo(childRow);
									if (sol != null)
									{
										KBSoftpaq dep = sol.GetDependencies(childRow, xml);
										if (dep != null)
										{
											Dependencies.Add(dep);
										}
										sol.SetContents(childRow, xml);
										Add(sol, isSuperseded);
									}
								}
								catch (Exception ex)
								{
									Logger.Default.WriteLine($"Solution.GetAll threw an exception {ex.Message}");
								}
							}
						}
					}
				}
			}

			// DriverPacks returns null instead of an empty array, and null?.Length > 0 evaluates
			// to false.
			SolutionSoftpaq[] driverPacks = DriverPacks(false);
			DriverPackExists = (driverPacks?.Length > 0);
		}

		/// <summary>
		/// For a solution with Id "SP100", every document listing "sp100" among its Softpaqs.Names
		/// replaces the Advisories array. Solutions with no matching document keep their existing
		/// advisories.
		/// </summary>
		public static void AttachAdvisories(CDSPlusDoc[] docs)
		{
			foreach (List<SolutionSoftpaq> ss in new List<SolutionSoftpaq>[] { Items, ItemsSuperseded })
			{
				foreach (SolutionSoftpaq sol in ss)
				{
					if (!string.IsNullOrEmpty(sol.Info.Id))
					{
						CDSPlusDoc[] actual = Array.FindAll(docs, doc => doc.Softpaqs.Names != null && Array.Exists(doc.Softpaqs.Names, sp => string.Compare(sp, sol.Info.Id, true) == 0));
						if (actual.Length > 0)
						{
							sol.Info.Advisories = actual;
						}
					}
				}
			}
		}
		public static SolutionSoftpaq[] DriverPacks(bool superseded = false)
		{
			List<SolutionSoftpaq> arr = superseded ? ItemsSuperseded : Items;
			List<SolutionSoftpaq> dvrpcs = new List<SolutionSoftpaq>();
			foreach (SolutionSoftpaq sol in arr)
			{
				if (sol.IsDriverPack)
				{
					dvrpcs.Add(sol);
				}
			}
			// Callers get null when nothing matches, never an empty array.
			return (dvrpcs.Count > 0) ? dvrpcs.ToArray() : null;
		}

		public static void OnDownloaded(Recommendation[] downloadedRecommendations, string downloadFolder, bool isDownloadAndExtract)
		{
			// Handlers run synchronously on the caller's thread, in subscription order.
			if (Downloaded != null)
			{
				Downloaded(downloadedRecommendations, downloadFolder, isDownloadAndExtract);
			}
		}

		/// <summary>
		/// Replacing the lists discards everything collected, and nulling Downloaded drops all
		/// subscribers, so listeners must subscribe again afterwards.
		/// </summary>
		public static void Clear()
		{
			Items = new List<SolutionSoftpaq>();
			ItemsSuperseded = new List<SolutionSoftpaq>();
			Dependencies = new List<KBSoftpaq>();
			Downloaded = null;
		}
	}
}
