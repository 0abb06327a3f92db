/*
 * Reads the technologies workbook: it finds the sheets by name, checks that every required sheet
 * exists, then fills one TechInfo per technology from each class sheet, reads glider shares and
 * the main technology list, and combines them into a Technologies object stored in _techs. The
 * cost sheets share _minYear/_maxYear, so the first cost sheet that loads sets the model-year
 * range and every later sheet must match it. The cost and attribute loads must run before
 * LoadTechnologies, because it stores the TechInfo arrays in each TechnologyInfo. _techs stays
 * null when a sheet is missing or the glider shares fail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExcelDataReader;
using Garvirel.Cafe.ModelSettings;
using Garvirel.Cafe.Utils;

namespace Garvirel.Cafe.IO.InputParsers
{
	internal sealed class XlTechnologiesParser : XlParser
	{
		/// <summary>
		/// Per-technology holder: Attributes and VehCosts are indexed by technology class, and
		/// EngCosts by engine class; a slot stays null when that class's sheet has no row for the
		/// technology.
		/// </summary>
		private sealed class TechInfo
		{
			public TechnologyAttributes[] Attributes;
			public TechnologyCosts[] VehCosts;
			public TechnologyCosts[] EngCosts;

			public TechInfo()
			{
				Attributes = new TechnologyAttributes[TechnologyClasses.List.Length];
				VehCosts   = new    TechnologyCosts[TechnologyClasses.List.Length];
				EngCosts   = new    TechnologyCosts[TechnologyClasses.EngineList.Length];
			}
		}

		/// <summary>
		/// Year range of one cost table; MinYear of zero means no year column has been read yet,
		/// and MaxYear is set only from the second year column on.
		/// </summary>
		private struct CostStats
		{
			public int MinYear;
			public int MaxYear;
			public int YearCount;
		}

		/// <summary>
		/// Null until ParseInternal runs to its end.
		/// </summary>
		internal Technologies _techs;

		/// <summary>
		/// -1 until the first cost sheet sets the range; later cost sheets are checked against it.
		/// </summary>
		private int _minYear;
		private int _maxYear;

		internal XlTechnologiesParser(string path) : base(path, true)
		{
		}

		protected override void ParseInternal()
		{
			string[] sheetNames = this.SheetNames;
			// Order matters: index 0 feeds LoadGlobalParameters and index 1 feeds
			// LoadTechnologies.
			string[] techSheetNames = { "Parameters", "Technologies" };
			int[] techSheetIndexes = { -1, -1 };
			int[] techClassIndexes = new int[TechnologyClasses.List.Length];
			int[] engClassIndexes = new int[TechnologyClasses.EngineList.Length];

			// -1 marks a sheet as not found, so VerifyIndexes can report it.
			for (int i = 0; i < techClassIndexes.Length; ++i)
				techClassIndexes[i] = -1;
			for (int i = 0; i < engClassIndexes.Length; ++i)
				engClassIndexes[i] = -1;

			for (int i = 0; i < sheetNames.Length; ++i)
			{
				// One sheet may match an entry in each of the three lists; if two sheets match the
				// same name, the later sheet's index wins.
				string nameUC = sheetNames[i].Trim().ToUpper();
				for (int j = 0; j < techSheetNames.Length; ++j)
				{
					if (StringHelper.Equals(nameUC, techSheetNames[j], true, true))
					{
						techSheetIndexes[j] = i;
						break;
					}
				}

				for (int j = 0; j < TechnologyClasses.List.Length; ++j)
				{
					if (StringHelper.Equals(nameUC, TechnologyClasses.Names[j], true, true))
					{
						techClassIndexes[j] = i;
						break;
					}
				}

				for (int j = 0; j < TechnologyClasses.EngineList.Length; ++j)
				{
					if (StringHelper.Equals(nameUC, TechnologyClasses.EngineNames[j], true, true))
					{
						engClassIndexes[j] = i;
						break;
					}
				}
			}

			// Any missing sheet ends parsing here and leaves _techs null.
			if (!VerifyIndexes("Technologies workbook", techClassIndexes, TechnologyClasses.Names, 0, techClassIndexes.Length) ||
			    !VerifyIndexes("Technologies workbook", engClassIndexes, TechnologyClasses.EngineNames, 0, engClassIndexes.Length) ||
			    !VerifyIndexes("Technologies workbook", techSheetIndexes, techSheetNames, 0, techSheetIndexes.Length))
				return;


			var techInfo = Enumerable.Range(0, TechnologyIndexes.TechnologyCount)
									 .Select(_ => new TechInfo())
									 .ToArray();

			// Resetting to -1 lets the first cost sheet define the shared year range.
			_minYear = _maxYear = -1;

			for (int i = 0; i < TechnologyClasses.List.Length; ++i)
			{
				// Each vehicle technology class sheet holds both the attribute table and the cost
				// tables.
				int sheetIndex = techClassIndexes[i];
				LoadTechnologyAttributes(sheetIndex, i, techInfo);
				LoadTechnologyCosts(sheetIndex, i, techInfo, false);
			}

			for (int i = 0; i < TechnologyClasses.EngineList.Length; ++i)
			{
				int sheetIndex = engClassIndexes[i];
				LoadTechnologyCosts(sheetIndex, i, techInfo, true);
			}

			Dictionary<string, object> globalParams = LoadGlobalParameters(techSheetIndexes[0]);
			// This runs even when globalParams is null, so errors on the main sheet are still
			// logged before the early return.
			var techs = LoadTechnologies(techSheetIndexes[1], techInfo);

			if (globalParams == null)
				return;

			var vp = new Dictionary<string, object>() {
				["TechnologyList"] = techs,
				["GliderShare"]    = globalParams["GliderShare"]
			};

			_techs = new Technologies(vp);
		}

		/// <summary>
		/// Reads one class sheet with headers in row 1 and data from row 2; every header must be
		/// present, an unknown name is logged and skipped, and a repeated name overwrites the
		/// earlier row's attributes.
		/// </summary>
		private void LoadTechnologyAttributes(int wsIndex, int techClass, TechInfo[] techInfo)
		{
			ActivateWorksheet(wsIndex);

			int rows = this.Rows;
			int cols = this.Columns;

			var tableHeaders = new string[] {
				"Name", "Applicable", "Year Avail.", "Year Retired", "Secondary FS", "Electric Range",
				"Electric Power", "Delta Weight (%)", "Delta Weight (lbs)", "Consumer's Willingness to Pay"
			};

			var tableIndexes = new int[tableHeaders.Length];
				
			for (int i = 0; i < tableIndexes.Length; ++i)
				tableIndexes[i] = -1;

			// Row 1 holds the column headers; row 0 is left for the table titles that the cost
			// tables use.
			for (int col = 0; col < cols; ++col)
			{
				var cell = GetString(1, col);
				for (int j = 0; j < tableHeaders.Length; ++j)
				{
					if (StringHelper.Equals(cell, tableHeaders[j], true, true))
					{
						tableIndexes[j] = col;
						break;
					}
				}
			}

			if (!VerifyIndexes($"{SheetNames[wsIndex]} worksheet", tableIndexes, tableHeaders))
				return;


			for (int row = 2; row < rows; ++row)
			{
				var name  = GetString(row, tableIndexes[0]);
				var index = TechnologyIndexes.GetIndex(name);
				if (index == -1)
				{
					LogError($"On the {SheetNames[wsIndex]} worksheet, the technology with the name \"{name}\" is undefined.");
					continue;
				}

				bool applicable   = GetBool  (row, tableIndexes[1]);
				int  yearAvail    = GetInt32 (row, tableIndexes[2], 0);
				int  yearRetired  = GetInt32 (row, tableIndexes[3], 0);
				double secondFS   = GetDouble(row, tableIndexes[4], 0.0);
				double elecRange  = GetDouble(row, tableIndexes[5], 0.0);
				double elecPower  = GetDouble(row, tableIndexes[6], 0.0);
				double weightPct  = GetDouble(row, tableIndexes[7], 0.0);
				double weightLbs  = GetDouble(row, tableIndexes[8], 0.0);
				double consumerWT = GetDouble(row, tableIndexes[9], 0.0);

				var attr = new TechnologyAttributes(new Dictionary<string, object>() {
					["Applicable"]       = applicable,
					["YearAvailable"]    = yearAvail,
					["YearRetired"]      = yearRetired,
					["SecondaryFS"]      = secondFS,
					["ElectricRange"]    = elecRange,
					["ElectricPower"]    = elecPower,
					["DeltaWeightPCT"]   = weightPct,
					["DeltaWeightLBS"]   = weightLbs,
					["ConsumerWTP"]      = consumerWT
				});

				techInfo[index].Attributes[techClass] = attr;
			}
		}

		/// <summary>
		/// Cost tables sit side by side: row 0 holds the table title, and row 1 holds year headers
		/// with the table's prefix, such as C-2020, C-2021. tblIndexes keeps the first column of
		/// each table.
		/// </summary>
		private void LoadTechnologyCosts(int wsIndex, int techClass, TechInfo[] techInfo, bool isEngClass)
		{
			ActivateWorksheet(wsIndex);

			int rows = this.Rows;
			int cols = this.Columns;

			var tableHeaders = new string[] { "Name" };
			var tableIndexes = new int  [] { -1 };

			var tables = new[] { "Cost Table",
							     "Maintenance and Repair Cost Table",
							     "Battery Cost Learning Rates Table" };

			int[] tblIndexes = { -1, -1, -1 };

			var req = new[] { false, false, isEngClass };

			CostStats cStats = new CostStats();
			CostStats mrStats = new CostStats();
			CostStats batStats = new CostStats();

			string wsName = SheetNames[wsIndex];
			// At each column all three detectors get a chance; a detector that claims a table
			// moves col to the table's last year column.
			for (int col = 0; col < cols; ++col)
			{
				updateStats(0, "C-", ref col, ref cStats);
				updateStats(1, "M/R-", ref col, ref mrStats);
				updateStats(2, "BCL-", ref col, ref batStats);

				var curColHeader = GetString(1, col);
				for(int i = 0; i < tableHeaders.Length; ++i)
				{
					if (StringHelper.Equals(curColHeader, tableHeaders[i], true, true))
					{
						tableIndexes[i] = col;
						break;
					}
				}
			}

			if (!VerifyIndexes($"{wsName} worksheet", tblIndexes, tables, req))
				return;

			if (!VerifyIndexes($"{wsName} worksheet", tableIndexes, tableHeaders))
				return;

			// The cost and M/R tables must cover the same years, and for vehicle classes the
			// battery table must too.
			if ((cStats.MinYear != mrStats.MinYear) ||
			    !isEngClass && (cStats.MinYear != batStats.MinYear))
				LogError($"On the {wsName} worksheet, the minimum model year does not match between varying cost tables.");
			
			if ((cStats.MaxYear != mrStats.MaxYear) ||
			    !isEngClass && (cStats.MaxYear != batStats.MaxYear))
				LogError($"On the {wsName} worksheet, the maximum model year does not match between varying cost tables.");

			if (HasErrors) return;

			// The first sheet that reaches this point fixes the range that all later cost sheets
			// must share.
			if (_minYear == -1)
			{
				_minYear = cStats.MinYear;
				_maxYear = cStats.MaxYear;
			}
			else if ((_minYear != cStats.MinYear) || (_maxYear != cStats.MaxYear))
			{
				LogError($"On the {wsName} worksheet, the range of covered model years does not match previous worksheet(s).");
				return;
			}

			
			for (int row = 2; row < rows; ++row)
			{
				var name  = GetString(row, tableIndexes[0]);
				var index = TechnologyIndexes.GetIndex(name);
				if (index == -1)
				{
					LogError($"On the {SheetNames[wsIndex]} worksheet, the technology with the name \"{name}\" is undefined.");
					continue;
				}

				// All three arrays use the cost table's YearCount, which depends on the range
				// checks above; for engine classes the battery array stays all zeros.
				var costTable   = new double[cStats.YearCount];
				var mrCostTable = new double[cStats.YearCount];
				var batLrTable  = new double[cStats.YearCount];

				// Year i sits at an offset from the table's first column, e.g. a start of 5 with
				// YearCount 3 reads columns 5, 6 and 7.
				for (int i = 0; i < cStats.YearCount; ++i)
					costTable[i] = GetDouble(row, tblIndexes[0] + i, 0.0);

                for (int i = 0; i < cStats.YearCount; ++i)
                    mrCostTable[i] = GetDouble(row, tblIndexes[1] + i, 0.0);

				if (!isEngClass)
				{
					for (int i = 0; i < cStats.YearCount; ++i)
						batLrTable[i] = GetDouble(row, tblIndexes[2] + i, 0.0);
				}

				var cost = new TechnologyCosts(new Dictionary<string, object>() {
					["MinMY"] = cStats.MinYear,
					["MaxMY"] = cStats.MaxYear,
					["CostTable"] = costTable,
					["MaintRepairCostTable"] = mrCostTable,
					["BatteryLearningRateTable"] = batLrTable
				});

				if (isEngClass)
					techInfo[index].EngCosts[techClass] = cost;
				else
					techInfo[index].VehCosts[techClass] = cost;
			}

			// Updates the indexes of the minimum and maximum covered model years.
			void updateStats(int tableIndex, string prefix, ref int col, ref CostStats stats)
			{
				string werrMsg = $"On the '{wsName}' worksheet: ";

				var cell = GetString(1, col);
				// A table is claimed only once, and only where the row-1 header has the prefix and
				// the row-0 title names that table.
				if ((tblIndexes[tableIndex] != -1) ||
				    !StringHelper.StartsWith(cell, prefix, true, false) ||
					!StringHelper.Equals(GetString(0, col), tables[tableIndex], true, false))
					return;

				tblIndexes[tableIndex] = col;
				// Example: C-2020, C-2021, C-2022 gives MinYear 2020, YearCount 3 and MaxYear
				// 2022; each year must equal MinYear + YearCount, so 2021 = 2020 + 1.
				while (StringHelper.StartsWith(cell, prefix, true, true))
				{
					int year;
					var yearStr = cell.Substring(prefix.Length);

					if (!int.TryParse(yearStr, out year) || !ModelYear.IsValid(year))
					{
						LogError($"{werrMsg}'{cell}' value in {tables[tableIndex]} could not be parsed as a valid model year.");
						return;
					}

					// Zero stands for "unset", so the first valid year becomes the minimum.
					if (stats.MinYear == 0)
						stats.MinYear = year;
					else
					{
						if (year != stats.MinYear + stats.YearCount)
						{
							LogError($"{werrMsg}model years in {tables[tableIndex]} are not contiguous.");
							return;
						}
						stats.MaxYear = year;
					}

					++stats.YearCount;
					// The scan stops at the sheet's last column even when the next header still
					// has the prefix.
					if (++col == cols)
						break;
					cell = GetString(1, col);
				}

				// Stepping back one column lets the caller's ++col land on the first column after
				// the year run, so that column is not skipped.
				--col;
			}
		}

		/// <summary>
		/// Reads glider shares: the headers are in row 3 with Tech Class in column 0, and class
		/// names run from row 4 until the first blank name; every class must be listed, and any
		/// failure returns null.
		/// </summary>
		private Dictionary<string, object> LoadGlobalParameters(int wsIndex)
		{
			ActivateWorksheet(wsIndex);

			int rows = this.Rows;
			int cols = this.Columns;

			var tableHeaders = new string[] { "Tech Class", "Glider Share" };
			var tableIndexes = new int  [] {    -1,              -1 };

			for (int col = 0; col < cols; ++col)
			{
				var cell = GetString(3, col);
				for (int j = 0; j < tableHeaders.Length; ++j)
				{
					if (StringHelper.Equals(cell, tableHeaders[j], true, true))
					{
						tableIndexes[j] = col;
						break;
					}
				}
			}

			if (!VerifyIndexes($"{SheetNames[wsIndex]} worksheet", tableIndexes, tableHeaders))
				return null;

			if (tableIndexes[0] != 0)
			{
				LogError($"On the {SheetNames[wsIndex]} worksheet, the \"{tableHeaders[0]}\" column must be left-most.");
				return null;
			}


			var rowIndexes = new int[TechnologyClasses.List.Length];
			for (int i = 0; i < rowIndexes.Length; ++i)
				rowIndexes[i] = -1;

			// A blank class name ends the table, so rows below it are ignored.
			for (int row = 4; row < rows; ++row)
			{
				var name = GetString(row, 0);

				if (name.Length == 0)
					break;

				for (int i = 0; i < TechnologyClasses.Names.Length; ++i)
				{
					if (StringHelper.Equals(name, TechnologyClasses.Names[i], true, true))
					{
						rowIndexes[i] = row;
						break;
					}
				}
			}

			if (!VerifyIndexes($"{SheetNames[wsIndex]} worksheet", rowIndexes, TechnologyClasses.Names))
				return null;
			

			// Shares are stored in TechnologyClasses order, whatever the order of the rows on the
			// sheet.
			double[] gliderShare = new double[TechnologyClasses.List.Length];

			for (int i = 0; i < TechnologyClasses.List.Length; ++i)
				gliderShare[i] = GetDouble(rowIndexes[i], tableIndexes[1], 0.0);


			return new Dictionary<string, object>() {
				["GliderShare"] = Array.AsReadOnly(gliderShare)
			};
		}

		/// <summary>
		/// Builds the technology list indexed by technology index, with headers in row 1; a
		/// repeated name overwrites the earlier entry, and a technology with no row is logged and
		/// left null.
		/// </summary>
		private IReadOnlyList<TechnologyInfo> LoadTechnologies(int wsIndex, TechInfo[] techInfo)
		{
			ActivateWorksheet(wsIndex);

			int rows = this.Rows;
			int cols = this.Columns;

			var techs = new TechnologyInfo[TechnologyIndexes.TechnologyCount];
			
			var tableHeaders = new string[] { "Name", "Innovative", "Phase-in Cap", "Phase-in Start Year",
											  "ZEV Credits (2025 and Earlier)", "ZEV Credits (2026 and Later)",
											  "HDPUV ZEV Credits" };
			var tableIndexes = Enumerable.Repeat(-1, tableHeaders.Length).ToArray();

			for (int col = 0; col < cols; ++col)
			{
				var cell = GetString(1, col);
				for (int j = 0; j < tableHeaders.Length; ++j)
				{
					if (StringHelper.Equals(cell, tableHeaders[j], true, true))
					{
						tableIndexes[j] = col;
						break;
					}
				}
			}

			// When headers are missing, an array of nulls is returned.
			if (!VerifyIndexes($"{SheetNames[wsIndex]} worksheet", tableIndexes, tableHeaders))
				return techs;

			for (int row = 2; row < rows; ++row)
			{
				var name  = GetString(row, tableIndexes[0]);
				var index = TechnologyIndexes.GetIndex(name);
				if (index == -1)
				{
					LogError($"On the main Technologies worksheet, the technology with name \"{name}\" is undefined.");
					continue;
				}

				bool   innov       = GetBool  (row, tableIndexes[1]);
				double phaseinCap  = GetDouble(row, tableIndexes[2], 0.0);
				int    phaseinYear = GetInt32 (row, tableIndexes[3], 0);
				double creditsMY25 = GetDouble(row, tableIndexes[4], 0.0);
				double creditsMY26 = GetDouble(row, tableIndexes[5], 0.0);
				double creditsHDPUV = GetDouble(row, tableIndexes[6], 0.0);

				var t = new Dictionary<string, object>() {
					["Name"]                    = name,
					["IsInnovative"]            = innov,
					["PhaseInCap"]              = phaseinCap,
					["PhaseInStartYear"]        = phaseinYear,
					["ZevCreditsMY2025"]        = creditsMY25,
					["ZevCreditsMY2026"]        = creditsMY26,
					["ZevCreditsHDPUV"]         = creditsHDPUV,
					["Attributes"]              = techInfo[index].Attributes,
					["VehicleCosts"]            = techInfo[index].VehCosts,
					["EngineCosts"]             = techInfo[index].EngCosts
				};

				techs[index] = new TechnologyInfo(t);
			}


			// Every known technology must have a row on the main sheet.
			for (int i = 0; i < techs.Length; ++i)
			{
				if (techs[i] == null)
				{
					var tName = TechnologyIndexes.GetName(i);
					LogError($"On the main Technologies worksheet, missing technology definition for \"{tName}\".");
				}
			}

			return Array.AsReadOnly(techs);
		}
	}
}
