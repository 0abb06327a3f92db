using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.IO.Compression;

using Garvirel.Cafe.ModelSettings;
using Garvirel.Cafe.MarketData.Design;
using Garvirel.Cafe.Generic;

namespace Garvirel.Cafe.Model
{
    /// <summary>
    /// Reads SessionData that was written out to a file.
    /// </summary>
    [Serializable]
    public static class SessionReader
    {
        #region Constants
        /// <summary>
        /// Codes returned by CheckFileFormat. -1 stands for a missing, unreadable or unrecognised
        /// file.
        /// </summary>
        private const int GZipFileFormat  = 0;
        private const int ZipFileFormat   = 1;
        #endregion

        #region Static Fields
        /// <summary>
        /// CheckFileFormat compares the first two bytes against the GZip header and all four
        /// against the zip header.
        /// </summary>
        private static readonly byte[] ZipHeaderBytes = { 0x50, 0x4B, 0x03, 0x04 };
        private static readonly byte[] GZipHeaderBytes = { 0x1F, 0x8B };
        #endregion

        #region Methods        
        /// <summary>
        /// Reads in the binary representation of Industry and ModelingSettings from a file.
        /// </summary>
        /// <param name="path">File name</param>
        /// <returns>the session data, or null if it could not be read</returns>
        public static SessionData ReadSessionData(string path)
        {
            // The format is detected from the file contents, not its extension. An unrecognised
            // format falls through to return null.
            int fileFormat = CheckFileFormat(path);

            switch (fileFormat)
            {
                // Legacy
                case GZipFileFormat:
                {
                    object[] sessionDataArray = ReadLegacy(path);

                    if (sessionDataArray == null)
                    {
                        return null;
                    }

                    // The legacy array must be {model, industry, settings, refresh interval} in
                    // this order. A shorter array or a wrong element type throws here, since this
                    // block catches nothing.
                    SessionData sessionData = new SessionData()
                    {
                        ComplianceModel = (IComplianceModel)sessionDataArray[0],
                        Data = (IIndustry)sessionDataArray[1],
                        Settings = (ModelingSettings)sessionDataArray[2],
                        RefreshInterval = sessionDataArray[3]
                    };

                    // V2 ComplianceModel
                    if (sessionData.ComplianceModel != null)
                    {
                        // The legacy layout has no slots for notes and keywords, so they are taken
                        // from the model.
                        sessionData.UserNotes = sessionData.ComplianceModel.UserNotes;
                        sessionData.UserKeywords = sessionData.ComplianceModel.UserKeywords;
                    }

                    return sessionData;
                }

                // Version 2+
                case ZipFileFormat:
                {
                    return ReadV2(path);
                }
            }

            return null;
        }

        /// <summary>
        /// Reads in the binary representation of Industry and ModelingSettings from a file.
        /// </summary>
        /// <param name="path">File name</param>
        /// <returns>the session data, or null if it could not be read</returns>
        public static SessionData ReadV2(string path)
        {
            MemoryStream dataStream = null;
            FileStream fileStream = null;
            ZipArchive zipArchive = null;

            try
            {
                dataStream = new MemoryStream();
                fileStream = OpenFileStream(path);
                zipArchive = new ZipArchive(fileStream, ZipArchiveMode.Read);

                // Only the first archive entry is read. WriteZip writes a single entry named
                // "SessionData".
                using (var zs = zipArchive.Entries[0].Open())
                {
                    zs.CopyTo(dataStream);
                }

                // Any failure is written to the console and yields null. This includes a type
                // rejected by SessionDataBinder or a payload that is not a SessionData.
                return (SessionData)DeserializeSessionData(dataStream);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString()); 
                return null;
            }
            finally
            {
                if (dataStream != null)
                {
                    dataStream.Close();
                }

                // The archive is disposed before the file stream it reads from.
                zipArchive?.Dispose();
                fileStream?.Dispose();
            }
        }

        /// <summary>
        /// Reads in the binary representation of Industry and ModelingSettings from a file.
        /// </summary>
        /// <param name="path">File name</param>
        /// <returns>an array of objects {IComplianceModel, Industry, ModelingSettings, RefreshInterval}</returns>
        public static object[] ReadLegacy(string path)
        {
            MemoryStream dataStream = null;
            GZipStream gZipStream = null;

            try
            {
                dataStream = new MemoryStream();
                // The file stream is owned by gZipStream and is closed along with it.
                gZipStream = new GZipStream(OpenFileStream(path), CompressionMode.Decompress);

                byte[] buffer = new byte[4096];
                int read = 0;

                while (true)
                {
                    // Writing before reading lets a zero-byte read end the loop at once. The first
                    // pass writes nothing.
                    dataStream.Write(buffer, 0, read);
                    read = gZipStream.Read(buffer, 0, buffer.Length);

                    if (read <= 0)
                    {
                        break;
                    }
                }

                // Convert the stream back into the object type and return
                // it to the caller
                return (object[])DeserializeSessionData(dataStream);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString()); 
                return null;
            }
            finally
            {
                if (dataStream != null)
                {
                    dataStream.Close();
                }

                if (gZipStream != null)
                {
                    gZipStream.Close();
                }

            }
        }
        #endregion
        
        #region Implementation
        /// <summary>
        /// Reads only the first four bytes. A shorter file leaves zeros in the rest of the buffer,
        /// so it can still match GZip but never zip.
        /// </summary>
        private static int CheckFileFormat(string path)
        {
            if (!File.Exists(path))
            {
                return -1;
            }

            try
            {
                using (var stream = OpenFileStream(path))
                {
                    byte[] bytes = new byte[4];

                    stream.Read(bytes, 0, bytes.Length);

                    if (bytes.Take(2).SequenceEqual(GZipHeaderBytes))
                    {
                        return GZipFileFormat;
                    }

                    if (bytes.SequenceEqual(ZipHeaderBytes))
                    {
                        return ZipFileFormat;
                    }
                }
            }
            catch { }

            // Read errors are swallowed, so the caller sees the same -1 as for an unknown format.
            return -1;
        }

        private static object DeserializeSessionData(MemoryStream dataStream)
        {
            // assume exceptions passed up stack to calling methods
            BinaryFormatter serializingObject = new BinaryFormatter();
            // Every type named in the stream goes through SessionDataBinder before any instance is
            // made.
            serializingObject.Binder = new SessionDataBinder();
            // The stream has just been filled and its position is at the end, so it is rewound
            // before deserializing.
            dataStream.Seek(0, SeekOrigin.Begin);
            return serializingObject.Deserialize(dataStream);
        }

        private static FileStream OpenFileStream(string path)
        {
            // FileShare.Read lets other readers open the file during the load, but not writers.
            return File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read);
        }

        /// <summary>
        /// Lets the formatter create only the types that session data is made of: the model's own
        /// types, plain system values and the generic collections, and arrays of these. Any other
        /// type named in a file stops the read, so no foreign object is built on load.
        /// </summary>
        private sealed class SessionDataBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsSessionDataType(type))
                {
                    throw new SerializationException("The session file holds a type that session data may not contain: " + typeName);
                }
                return type;
            }

            private static bool IsSessionDataType(Type type)
            {
                // An array is allowed when its element type is. This is checked recursively, which
                // covers jagged arrays.
                if (type.IsArray)
                {
                    return IsSessionDataType(type.GetElementType());
                }
                // Every generic argument must itself be allowed. A List of a disallowed type is
                // rejected even though List lives in System.Collections.Generic.
                if (type.IsGenericType && !type.GetGenericArguments().All(IsSessionDataType))
                {
                    return false;
                }
                // Assembly names are matched by ordinal prefix, so any assembly whose name starts
                // with "Garvirel.Cafe" passes. StringComparer subclasses are allowed because
                // dictionaries serialize their comparer.
                return type.Assembly.GetName().Name.StartsWith("Garvirel.Cafe", StringComparison.Ordinal)
                    || type.IsPrimitive || type.IsEnum || type == typeof(object) || type == typeof(string)
                    || type == typeof(decimal) || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid)
                    || type.Namespace == "System.Collections.Generic"
                    || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
                    || typeof(StringComparer).IsAssignableFrom(type);
            }
        }
        #endregion
    }
}
