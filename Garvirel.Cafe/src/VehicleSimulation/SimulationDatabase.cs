/*
 * Loads vehicle simulation results, keyed by TechKey128, from an embedded gzip resource, all
 * within the static constructor. ExtractSimulationData writes the bundled tables as CSV files into
 * a folder named with the application version, unless the version recorded there already matches
 * the bundle. LoadSimulationData then parses each file and MergeData stores its rows in the
 * SimulationResult for each key, in the slot given by the file's position in FileNames. IsValid
 * reports whether both stages succeeded, and GetValue and HasValue only read the dictionary.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Garvirel.Cafe.TechKeys;
using Garvirel.Cafe.Utils;

namespace Garvirel.Cafe.VehicleSimulation
{
    [Serializable]
    public static class SimulationDatabase
    {
        /* WARNING:
		 * 1. Changing the order of these files in FileNames will break the indexing.
		 * 2. FileRequired[] must have the same dimension as FileNames[] */
        private static readonly string[] FileNames = new string[]
            {
                "FC1_Improvements.csv", // 0
				"FC2_Improvements.csv", // 1
				"FE1_Simulated.csv",    // 2
                "FE2_Simulated.csv",    // 3
                "Battery_Costs.csv",    // 4
            };
        /// <summary>
        /// Files 2 and 3 may be absent from both the bundle and the parsed output; the others cause
        /// extraction or loading to fail.
        /// </summary>
        private static readonly bool[] FileRequired = new bool[]
            {
                true,  // 0
                true,  // 1
                false, // 2
                false, // 3
                true,  // 4
            };

        /// <summary>
        /// Stays false when extraction fails or a required file does not parse; in the second case,
        /// files merged before the failure remain in the dictionary.
        /// </summary>
        public static bool IsValid { get; private set; } = false;

        /// <summary>
        /// Every value is a SimulationResult created by MergeData.
        /// </summary>
        private static Dictionary<TechKey128, ISimulationResult> DB = new Dictionary<TechKey128, ISimulationResult>();

        static SimulationDatabase()
        {
            // A separate folder per application version keeps the files extracted for one version
            // apart from those of another.
            string path = ApplicationInfo.UserResourcesPath + "\\Vehicle Simulation\\v." + ApplicationInfo.ApplicationVersion;
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
            // Loading is attempted only after a successful extraction or a matching cached
            // version.
            if (ExtractSimulationData(path))
            {
                IsValid = LoadSimulationData(path);
            }
        }

        private static bool ExtractSimulationData(string path)
        {
            MemoryStream ms = null;
            GZipStream zipStream = null;
            using (Stream dataStream = Resources.AppResources.GetResourceStream(Resources.EmbeddedResources.SimulationDatabase))
            {
                try
                {
                    // The whole resource is decompressed into memory in 4096-byte chunks before
                    // any parsing.
                    ms = new MemoryStream(0x1000);
                    zipStream = new GZipStream(dataStream, CompressionMode.Decompress);
                    byte[] buffer = new byte[0x1000];
                    int bytes = 0;
                    while ((bytes = zipStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        ms.Write(buffer, 0, bytes);
                    }
                    // Rewinds so the reader below starts at the header line.
                    ms.Seek(0, SeekOrigin.Begin);
                }
                catch (Exception ex)
                {
                    // On failure the memory stream is closed and the method returns before any
                    // file on disk is touched.
                    if (ms != null) { ms.Close(); }
                    Console.WriteLine(ex.ToString());
                    return false;
                }
                finally
                {
                    if (zipStream != null) { zipStream.Close(); }
                }
            }
            
            // Holds the version line of the last completed extraction and is compared with the
            // bundle's version.
            string zipverfile = path + "\\dbver";
            string zipver = null;
            if (File.Exists(zipverfile))
            {
                using (StreamReader reader = new StreamReader(zipverfile))
                {
                    zipver = reader.ReadLine();
                }
            }

            const string startCommand = "[:::DATAFILE:::]";
            const string startHeader = "[:::DBVER:::]";

            /* File structure:
                [:::DBVER:::]                                                  <- cached vs. external version comparison indicator
                <yyyymmdd, separator, hhmmss>                                  <- dataset version (start date and time)
                [:::DATAFILE:::]                                               <- start of file 1
                FC1_Improvements.csv                                           <- data file name 1
                <table data>                                                   <- table data 1
                [:::DATAFILE:::]                                               <- start of file 2
                FC2_Improvements.csv                                           <- data file name 2
                <table data>                                                   <- table data 2
                ...                                                            <- file structure continues */

            StreamReader sr = null;
            StreamWriter sw = null;
            bool[] filesFound = new bool[FileNames.Length];
            try
            {
                sr = new StreamReader(ms);
                string line = sr.ReadLine();
                // The header must be the marker line followed by a 15-character version: 8
                // characters that pass IsInteger, any separator character, then 6 more that pass
                // it.
                if (line != startHeader || !(sr.ReadLine() is string ver && ver.Length == 15 && Interaction.IsInteger(ver.Substring(0, 8)) && Interaction.IsInteger(ver.Substring(9, 6))))
                {
                    Console.WriteLine("Database file is not properly formatted");
                    return false;
                }
                // A matching cached version skips extraction entirely. The files already on disk
                // are then trusted to be complete, because the version is written to dbver only
                // after every required file was written out.
                if (zipver == ver)
                {
                    return true;
                }
                // The writer opened here empties dbver, so a failed extraction leaves no matching
                // version behind. It is closed at the first data-file marker, so any line between
                // the version and that marker lands in dbver until the version replaces it.
                sw = new StreamWriter(zipverfile, false);
                while ((line = sr.ReadLine()) != null)
                {
                    if (line == startCommand)
                    {
                        if (sw != null) { sw.Close(); }
                        string file = sr.ReadLine();
                        // Names are matched case-insensitively, and the canonical spelling from
                        // FileNames is used for the file written to disk.
                        int findex = Array.FindIndex(FileNames, x => x.Equals(file, StringComparison.InvariantCultureIgnoreCase));
                        if (findex == -1)
                        {
                            Console.WriteLine("Invalid file entry found: '" + file + "'");
                            return false;
                        }
                        // A repeated entry fails the extraction rather than overwriting the file
                        // already written.
                        if (filesFound[findex])
                        {
                            Console.WriteLine("Duplicate file entry found: '" + file + "'");
                            return false;
                        }
                        filesFound[findex] = true;
                        file = FileNames[findex];
                        sw = new StreamWriter(path + "\\" + file);
                        continue;
                    }
                    else
                    {
                        // Lines go to whichever file the latest marker opened.
                        sw.WriteLine(line);
                    }
                }
                // Only required files are checked; missing optional ones are skipped.
                for (int i = 0; i < filesFound.Length; i++)
                {
                    if (!filesFound[i] && FileRequired[i])
                    {
                        Console.WriteLine("Required input file not found: '" + FileNames[i] + "'");
                        return false;
                    }
                }
                File.WriteAllText(zipverfile, ver + Environment.NewLine);
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
                return false;
            }
            finally
            {
                if (sw != null) { sw.Close(); }
                if (sr != null) { sr.Close(); }
            }
        }

        private static bool LoadSimulationData(string path)
        {
            DBParser parser = new DBParser();
            for (int i = 0; i < FileNames.Length; i++)
            {
                // A file that fails to parse is skipped if optional; a required one stops the load
                // with a false result.
                if (parser.Parse(path + "\\" + FileNames[i], out Dictionary<TechKey128, double[]> dict))
                {
                    MergeData(dict, i);
                }
                else if (FileRequired[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Merges one parsed table into the shared results; a key present in only some files ends
        /// up with only those slots set.
        /// </summary>
        private static void MergeData(Dictionary<TechKey128, double[]> dict, int index)
        {
            foreach (TechKey128 key in dict.Keys)
            {
                // Reuses the key's existing result so that tables from different files for the
                // same key end up together.
                SimulationResult value = DB.ContainsKey(key) ? (SimulationResult)DB[key] : new SimulationResult(key);
                value[index] = dict[key];
                DB[key] = value;
            }
        }

        public static ISimulationResult GetValue(TechKey128 key)
        {
            if (DB.TryGetValue(key, out ISimulationResult result))
            {
                return result;
            }
            // Unknown keys yield SimulationResult.Empty instead of null, so callers can read from
            // the result without checking.
            return SimulationResult.Empty;
        }

        public static bool HasValue(TechKey128 key)
        {
            return DB.ContainsKey(key);
        }
    }
}
