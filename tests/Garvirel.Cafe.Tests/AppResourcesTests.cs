/*
 * Checks that each embedded resource opens and holds content of its expected kind: documents by
 * their opening text, the simulation database by its decompressed line layout, icons by their file
 * header and theme images by the width in the PNG header. Read turns a stream into bytes, and Text
 * and PngWidth build on it, so every test reads resources the same way.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using Garvirel.Cafe.Resources;
using Xunit;

namespace Garvirel.Cafe.Tests
{
    public class AppResourcesTests
    {
        private static byte[] Read(Stream stream)
        {
            // Asserting first turns a missing resource into a test failure instead of a null
            // reference inside CopyTo; the using block then disposes the stream the caller passed
            // in.
            Assert.NotNull(stream);
            using (stream)
            using (var buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                return buffer.ToArray();
            }
        }

        private static string Text(EmbeddedResources resource)
        {
            return Encoding.ASCII.GetString(Read(AppResources.GetResourceStream(resource)));
        }

        // A PNG keeps its width as a big-endian number at bytes 16 to 19.
        private static int PngWidth(Stream stream)
        {
            byte[] png = Read(stream);
            // The first four bytes must start the PNG signature, so a resource in another format
            // fails here instead of giving a meaningless width.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png[..4]);
            return (png[16] << 24) | (png[17] << 16) | (png[18] << 8) | png[19];
        }

        [Fact]
        public void EveryEmbeddedDocumentIsReadableAsItsKind()
        {
            foreach (EmbeddedResources resource in Enum.GetValues(typeof(EmbeddedResources)))
            {
                Assert.NotEmpty(Read(AppResources.GetResourceStream(resource)));
            }
            Assert.StartsWith("{\\rtf1", Text(EmbeddedResources.NoticeRtf));
            Assert.StartsWith("{\\rtf1", Text(EmbeddedResources.WarningsRtf));
            Assert.StartsWith("{\\rtf1", Text(EmbeddedResources.AboutRtf));
            Assert.Contains("Lesser General Public License", Text(EmbeddedResources.GNU_LGPL));
            Assert.Contains("ExcelDataReader", Text(EmbeddedResources.ExcelDataReaderLicense));
            // The manual must open as a zip archive, which the ZipArchive constructor checks by
            // reading the archive's directory.
            using (var manual = new ZipArchive(AppResources.GetResourceStream(EmbeddedResources.SoftwareManual)))
            {
                Assert.Empty(manual.Entries);
            }
        }

        [Fact]
        public void SimulationDatabaseHoldsTheVersionAndEveryRequiredFile()
        {
            using (var zip = new GZipStream(AppResources.GetResourceStream(EmbeddedResources.SimulationDatabase), CompressionMode.Decompress))
            using (var reader = new StreamReader(zip))
            {
                // The decompressed database is marker lines each followed by a value line: the
                // version marker and a 15-character version whose first eight and last six
                // characters parse as integers, then a data-file marker and name for each required
                // file, and nothing after the last name.
                Assert.Equal("[:::DBVER:::]", reader.ReadLine());
                string version = reader.ReadLine();
                Assert.Equal(15, version.Length);
                Assert.True(int.TryParse(version.Substring(0, 8), out _) && int.TryParse(version.Substring(9, 6), out _));
                foreach (string file in new[] { "FC1_Improvements.csv", "FC2_Improvements.csv", "Battery_Costs.csv" })
                {
                    Assert.Equal("[:::DATAFILE:::]", reader.ReadLine());
                    Assert.Equal(file, reader.ReadLine());
                }
                Assert.Null(reader.ReadLine());
            }
        }

        [Fact]
        public void ApplicationIconsAreIconFiles()
        {
            // Bytes 0, 0, 1, 0 open an ICO file: a zero reserved field, then image type 1, both
            // little-endian 16-bit numbers.
            Assert.Equal(new byte[] { 0, 0, 1, 0 }, Read(AppResources.GetAppIconStream())[..4]);
            Assert.Equal(new byte[] { 0, 0, 1, 0 }, Read(AppResources.GetSetupIconStream())[..4]);
        }

        [Fact]
        public void EveryThemeIconExistsAtEverySize()
        {
            foreach (IconName name in Enum.GetValues(typeof(IconName)))
            {
                foreach (IconSize size in new[] { IconSize.x22, IconSize.x32, IconSize.x48, IconSize.x64 })
                {
                    // Casting an IconSize to int must give its pixel width, since each member's
                    // value is compared with the width of the image returned.
                    Assert.Equal((int)size, PngWidth(AppResources.GetThemeIconStream(IconTheme.Glaze, size, name)));
                }
            }
            Assert.Equal(22, PngWidth(AppResources.GetThemeIconStream(IconTheme.Default, IconName.None)));
        }

        [Fact]
        public void PixelSizesRoundUpToTheNextIconSize()
        {
            // A pixel size picks the smallest icon size at least that large: 30 gives 32, 33 skips
            // 32 and gives 48, 49 gives 64, and 0 falls to the smallest size, 22.
            Assert.Equal(32, PngWidth(AppResources.GetThemeIconStream(IconTheme.Glaze, 30, IconName.Apply)));
            Assert.Equal(48, PngWidth(AppResources.GetThemeIconStream(IconTheme.Glaze, 33, IconName.Apply)));
            Assert.Equal(64, PngWidth(AppResources.GetThemeIconStream(IconTheme.Glaze, 49, IconName.Apply)));
            Assert.Equal(22, PngWidth(AppResources.GetThemeIconStream(IconTheme.Glaze, 0, IconName.Apply)));
        }

        [Fact]
        public void ResourceOutsideTheEnumerationIsNull()
        {
            Assert.Null(AppResources.GetResourceStream((EmbeddedResources)99));
        }
    }
}
