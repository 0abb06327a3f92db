using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.IO.Compression;

using Garvirel.Cafe.ModelSettings;
using Garvirel.Cafe.MarketData.Design;

namespace Garvirel.Cafe.Model
{
    /// <summary>
    /// Writes state (inputs & outputs)
    /// </summary>
    [Serializable]
    public static class SessionWriter
    {
        /// <summary>
        /// Gets or sets whether to use the legacy session format by default.
        /// </summary>
        public static bool UseLegacySessionFormatByDefault { get; set; }

        /// <summary>
        /// Writes the Industry and ModelingSettings file to a binary version of file.
        /// </summary>
        /// <param name="path">File path</param>
        /// <returns>true if successfully wrote file</returns>
        /// <param name="sessionData">The session data containing a model, data and settings to write.</param>
        public static bool WriteSessionData(SessionData sessionData, string path)
        {
            // V2 / legacy compatibility
            if (UseLegacySessionFormatByDefault)
            {
                // The legacy array has no slots for notes and keywords. They are set on a
                // CreateNew() instance, and that instance is written instead of the model held in
                // sessionData.
                IComplianceModel complianceModelLegacy = sessionData.ComplianceModel;

                if (complianceModelLegacy != null)
                {
                    complianceModelLegacy = complianceModelLegacy.CreateNew();
                    complianceModelLegacy.UserNotes = sessionData.UserNotes;
                    complianceModelLegacy.UserKeywords = sessionData.UserKeywords;
                }

                // The element order must match what SessionReader.ReadSessionData expects for the
                // GZip format.
                object[] sessionDataArray = new object[]
                {
                    complianceModelLegacy,
                    sessionData.Data,
                    sessionData.Settings,
                    sessionData.RefreshInterval
                };

                return WriteLegacy(sessionDataArray, path);
            }

            return WriteV2(sessionData, path);
        }

        /// <summary>
        /// Writes the Industry and ModelingSettings file to a binary version of file.
        /// </summary>
        /// <param name="path">File path</param>
        /// <returns>true if successfully wrote file</returns>
        /// <param name="sessionData">The session data containing a model, data and settings to write.</param>
        public static bool WriteV2(SessionData sessionData, string path)
        {
            return WriteZip(sessionData, path);
        }

        /// <summary>
        /// Writes the Industry and ModelingSettings file to a binary version of file.
        /// </summary>
        /// <param name="path">File path</param>
        /// <returns>true if successfully wrote file</returns>
        /// <param name="sessionData">An array containing a model, data, settings object to write.</param>
        public static bool WriteLegacy(object[] sessionData, string path)
        {
            return WriteGZip(sessionData, path);
        }
        #region Implementation
        private static bool WriteZip(object sessionData, string path)
        {
            // An existing read-only file could not be opened for writing, so the flag is cleared
            // first. The finally block sets it again even if the write fails.
            ClearReadOnlyFlag(path);

            MemoryStream dataStream = null;
            ZipArchive zipArchive = null;

            try
            {
                dataStream = SerializeSessionData(sessionData);
                // FileMode.Create truncates an existing file. The file stream is owned by the
                // archive and is closed when the archive is disposed.
                zipArchive = new ZipArchive(CreateFileStream(path), ZipArchiveMode.Create);

                var entry = zipArchive.CreateEntry("SessionData", CompressionLevel.Optimal);

                var entryTime = DateTime.Now;

                // Archive entry time stamps must lie between 1980 and 2107
                if (entryTime.Year < 1980 || entryTime.Year > 2107)
                {
                    // The LastWriteTime setter throws for dates outside that range, which would
                    // fail the whole save.
                    entryTime = new DateTime(1980, 1, 1, 0, 0, 0);
                }

                entry.LastWriteTime = entryTime;

                using (var zs = entry.Open())
                {
                    // SerializeSessionData returns the stream rewound to its start, so the full
                    // payload is copied.
                    dataStream.CopyTo(zs);
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                if (dataStream != null)
                {
                    dataStream.Close();
                }

                // The archive must be disposed before SetReadOnlyFlag, so that its contents are
                // flushed and the file handle is released.
                zipArchive?.Dispose();

                // File.SetAttributes replaces the whole attribute set, so ReadOnly becomes the
                // file's only attribute. This also runs after a failed write and applies to
                // whatever file is left.
                SetReadOnlyFlag(path);
            }

            return false;
        }

        private static bool WriteGZip(object sessionData, string path)
        {
            ClearReadOnlyFlag(path);

            MemoryStream dataStream = null;
            GZipStream gZipStream = null;

            try
            {
                dataStream = SerializeSessionData(sessionData);
                gZipStream = new GZipStream(CreateFileStream(path), CompressionMode.Compress);

                byte[] buffer = new byte[4096];
                int write = 0;

                while (true)
                {
                    // Writing before reading lets a zero-byte read end the loop. The first pass
                    // writes nothing.
                    gZipStream.Write(buffer, 0, write);
                    write = dataStream.Read(buffer, 0, buffer.Length);

                    if (write <= 0)
                    {
                        break;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }
            finally
            {
                if (dataStream != null)
                {
                    dataStream.Close();
                }

                if (gZipStream != null)
                {
                    // Closing the GZip stream writes the compressed trailer and closes the file
                    // stream it wraps.
                    gZipStream.Close();
                }

                SetReadOnlyFlag(path);
            }

            return false;
        }

        private static MemoryStream SerializeSessionData(object sessionData)
        {
            // assume exceptions passed up stack to calling methods
            BinaryFormatter serializingObject = new BinaryFormatter();
            MemoryStream dataStream = new MemoryStream();
            serializingObject.Serialize(dataStream, sessionData);
            // Rewound so callers read the payload from the beginning.
            dataStream.Seek(0, SeekOrigin.Begin);

            return dataStream;
        }

        private static FileStream CreateFileStream(string path)
        {
            // FileShare.None keeps other processes from opening the file until the save finishes.
            return File.Open(path, FileMode.Create, FileAccess.Write, FileShare.None);
        }

        private static void ClearReadOnlyFlag(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }

            FileInfo outputFile = new FileInfo(path);

            if (outputFile.IsReadOnly)
            {
                outputFile.IsReadOnly = false;
            }
        }

        private static void SetReadOnlyFlag(string path)
        {
            if (File.Exists(path))
            {
                File.SetAttributes(path, FileAttributes.ReadOnly);
            }
        }
        #endregion
    }
}
