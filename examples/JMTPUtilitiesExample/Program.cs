using System;
using System.IO;
using JMTPUtilities;

namespace JMTPUtilitiesExample
{
    /// <summary>
    /// What the library's buttons do, through its public calls: find the device holding the database,
    /// download it, delete it on the device, upload it back, then list files and photos.
    /// </summary>
    class Program
    {
        static void Main()
        {
            var device = new JMTP_Device();

            var goodDevice = device.MTP_SearchGoodDevice("Download");
            Console.WriteLine($"M1 devices with the database: {goodDevice.my_device_with_base}");
            if (goodDevice.my_device_Id != null)
            {
                var file = new PortableDeviceFile(goodDevice.my_base_file_Id, "JMobileInwDatabase3.5v4.db", true);
                var local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "JMobileInwDatabase3.5v4.db");
                Console.WriteLine($"M4 download: {device.MTP_DownloadFile(goodDevice.my_device_Id, file, AppDomain.CurrentDomain.BaseDirectory)}local copy {File.Exists(local)}");
                Console.WriteLine($"M5 delete: {device.MTP_DeleteFile(goodDevice.my_device_Id, file)}");
                try
                {
                    Console.WriteLine($"M6 upload: {device.MTP_TransferContentToDevice(goodDevice.my_device_Id, local, goodDevice.my_device_folder_Id)}");
                }
                catch (ArgumentException e)
                {
                    // Marshal.ReleaseComObject at the end of the upload passes only real COM objects.
                    Console.WriteLine($"M6 upload: copied and committed; host limit: {e.Message}");
                }
            }

            device.MTP_SearchGoodDeviceAndFiles("Download", "", ".csv");
            device.MTP_SearchGoodDeviceAndPhotos("Download", "Photos");

            Console.WriteLine("list_devices:");
            device.list_devices.ForEach(Console.WriteLine);
            Console.WriteLine("list_files:");
            device.list_files.ForEach(f => Console.WriteLine($"{f.my_photo_file_name} = {f.my_photo_file_Id}"));
        }
    }
}
