using System;
using System.IO;
using System.Linq;
using JMTPUtilities;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ZenveTra.Net48.Tests
{
    /// <summary>
    /// M1–M6 on device folders that the tests write, through the portable-device stand-in.
    /// </summary>
    public class JMTPUtilitiesTests : IDisposable
    {
        /// <summary>
        /// The file name whose presence marks the folder, and so the device, that the searches
        /// settle on.
        /// </summary>
        private const string Database = "JMobileInwDatabase3.5v4.db";
        private readonly string _devices = Path.Combine(Path.GetTempPath(), "devices-" + Guid.NewGuid().ToString("N"));
        private readonly JMTP_Device _device = new JMTP_Device();

        public JMTPUtilitiesTests()
        {
            Environment.SetEnvironmentVariable("PORTABLE_DEVICES", _devices);
            Write("Tablet1/Internal/Download/" + Database, "database");
            Write("Tablet1/Internal/Download/products.csv", "products");
            // The name contains both "photo" and ".jpg" but does not end in .jpg, so matching it
            // shows that the file filters test containment.
            Write("Tablet1/Internal/Download/photo.jpg.bak", "old");
            Write("Tablet1/Internal/Download/Photos/p1.jpg", "p1");
            // A database copy inside Photos, which the photo listing must leave out.
            Write("Tablet1/Internal/Download/Photos/" + Database, "copy");
            Write("Tablet1/Internal/Download/Photos/Album/p2.jpg", "p2");
            // A database outside any Download folder, which the Download search must not pick.
            Write("Tablet1/Card/Documents/" + Database, "elsewhere");
        }

        private string Write(string relative, string text)
        {
            var path = Path.Combine(_devices, relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Removes the whole device tree after each test, so the next constructor starts from the
        /// same layout.
        /// </summary>
        public void Dispose() => Directory.Delete(_devices, true);

        [Fact]
        public void SearchGoodDevice_finds_the_device_whose_folder_holds_the_database()
        {
            var found = _device.MTP_SearchGoodDevice("Download");

            Assert.Equal(1, found.my_device_with_base);
            Assert.Equal("Tablet1", found.my_device_Id);
            Assert.Equal("Internal/Download", found.my_device_folder_Id);
            Assert.Equal("Internal/Download/" + Database, found.my_base_file_Id);
            Assert.Equal(new[] { "Urządzenie: Tablet1", "Dysk: Internal", "Katalog: Download = Internal/Download",
                "Plik: " + Database + " = Internal/Download/" + Database, "1" }, _device.list_devices);
        }

        [Fact]
        public void SearchGoodDeviceAndFiles_lists_the_files_whose_names_hold_both_filters()
        {
            // Both calls add to the same list_files: the first adds every name holding .csv, and
            // the second adds names holding both photo and .jpg, so p1.jpg, which sits in the
            // Photos subfolder, is not listed.
            _device.MTP_SearchGoodDeviceAndFiles("Download", "", ".csv");
            _device.MTP_SearchGoodDeviceAndFiles("Download", "photo", ".jpg");

            Assert.Equal(new[] { "products.csv", "photo.jpg.bak" }, _device.list_files.Select(f => f.my_photo_file_name));
            Assert.Equal("Internal/Download/products.csv", _device.list_files[0].my_photo_file_Id);
        }

        [Fact]
        public void SearchGoodDeviceAndPhotos_lists_the_subfolder_but_the_database()
        {
            var found = _device.MTP_SearchGoodDeviceAndPhotos("Download", "Photos");

            Assert.Equal(new[] { "Album", "p1.jpg" }, _device.list_files.Select(f => f.my_photo_file_name));
            Assert.Equal(2, found.my_device_with_base);
            Assert.Equal("Internal/Download", found.my_device_folder_Id);
            Assert.Contains("Katalog: Album = Internal/Download/Photos/Album", _device.list_devices);
        }

        [Fact]
        public void DownloadFile_copies_the_device_file_under_the_given_name()
        {
            // The target folder sits beside the devices folder, outside the tree that Dispose
            // deletes.
            var local = Directory.CreateDirectory(Path.Combine(_devices, "..", "local-" + Guid.NewGuid().ToString("N"))).FullName;

            var result = _device.MTP_DownloadFile("Tablet1", new PortableDeviceFile("Internal/Download/products.csv", "copy.csv", true), local);

            Assert.Equal("", result);
            Assert.Equal("products", File.ReadAllText(Path.Combine(local, "copy.csv")));
            Assert.StartsWith("Błąd: MTP_DownloadFile (", _device.MTP_DownloadFile("Tablet9", new PortableDeviceFile("x", "x", true), local));
        }

        [Fact]
        public void DeleteFile_removes_the_device_file()
        {
            var result = _device.MTP_DeleteFile("Tablet1", new PortableDeviceFile("Internal/Download/" + Database, Database, true));

            Assert.Equal("", result);
            Assert.False(File.Exists(Path.Combine(_devices, "Tablet1/Internal/Download", Database)));
            // With the file gone, no Download folder holds the database, so a fresh search counts
            // 0.
            Assert.Equal(0, _device.MTP_SearchGoodDevice("Download").my_device_with_base);
        }

        [Fact]
        public void TransferContentToDevice_copies_the_file_into_the_device_folder()
        {
            var local = Write("local/upload.db", new string('x', 10000));

            // The copy and Commit are done; Marshal.ReleaseComObject at the end passes only real COM objects.
            Assert.Throws<ArgumentException>(() => _device.MTP_TransferContentToDevice("Tablet1", local, "Internal/Download"));

            Assert.Equal(new string('x', 10000), File.ReadAllText(Path.Combine(_devices, "Tablet1/Internal/Download/upload.db")));
        }

        [Fact]
        public void The_search_reaches_three_levels_and_keeps_the_ids_of_the_last_match()
        {
            // Tablet2 matches like Tablet1. Tablet3's database lies one level deeper, in
            // Internal/Deep/Download, beyond the three levels the search walks.
            Write("Tablet2/Internal/Download/" + Database, "second");
            Write("Tablet3/Internal/Deep/Download/" + Database, "too deep");

            var found = _device.MTP_SearchGoodDevice("Download");

            // The ids come from Tablet2, the later of the two matches in name order, while the
            // last list line counts all three devices and no line names Tablet3.
            Assert.Equal(2, found.my_device_with_base);
            Assert.Equal("Tablet2", found.my_device_Id);
            Assert.Equal("3", _device.list_devices.Last());
            Assert.DoesNotContain(_device.list_devices, line => line.Contains("Tablet3"));
        }

        [Fact]
        public void No_device_gives_a_zero_count_line_and_a_failing_manager_an_error_line()
        {
            // An empty devices folder leaves the manager with no devices, so the list holds only
            // the count line.
            Directory.Delete(_devices, true);
            Directory.CreateDirectory(_devices);
            Assert.Equal(0, _device.MTP_SearchGoodDevice("Download").my_device_with_base);
            Assert.Equal(new[] { "0" }, _device.list_devices);

            Environment.SetEnvironmentVariable("PORTABLE_DEVICES", Path.Combine(_devices, "missing"));
            var failed = _device.MTP_SearchGoodDevice("Download");

            Assert.Equal(1, failed.my_device_with_base);
            Assert.Null(failed.my_device_Id);
            Assert.StartsWith("Urządzenie:  Prawdopodobnie z błędem MTP ! ", _device.list_devices.Last());
        }
    }
}
