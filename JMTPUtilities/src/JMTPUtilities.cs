/*
 * Finds MTP devices through the Windows Portable Devices COM API and walks each device's object
 * tree a fixed number of levels down from the DEVICE root. It also copies files between the device
 * and the local disk. The search methods open each device in turn and read object names through
 * WrapObject. They record the matching device, folder and file ids in a result object and append
 * text lines to list_devices, and the file searches also add entries to list_files. Download,
 * delete and upload take those ids, each opening the device into the shared mtp_device field and
 * closing it again, and report failure as returned text rather than an exception. button1_Click
 * must run before button4_Click, which chains download, delete and upload, while the Properties
 * namespace holds a lazily created resource manager and a synchronized settings instance.
 */
using PortableDeviceApiLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace JMTPUtilities
{
    /// <summary>
    /// Holds the state the search and transfer methods share: result lists that grow across calls
    /// and a device handle that each method replaces when it opens a device.
    /// </summary>
    public class JMTP_Device
    {
        /// <summary>
        /// Each match in a search adds four text lines here: device id, storage id, folder and
        /// file. A failure adds a catch-block error line, and a completed walk ends with the device
        /// count. Nothing in this class clears it, so repeated searches append to earlier results.
        /// </summary>
        public List<string> list_devices = new List<string>();
        private List<string> list_partitions = new List<string>();
        private List<string> list_folders = new List<string>();
        /// <summary>
        /// The two file searches add one entry here per matching file; like list_devices it is not
        /// cleared here, so a second search adds to the first.
        /// </summary>
        public List<MTP_MyGoodDeviceAndPhotos.MyPhotos> list_files = new List<MTP_MyGoodDeviceAndPhotos.MyPhotos>();
        /// <summary>
        /// Static, so all instances share one manager; each search creates a new one and overwrites
        /// it.
        /// </summary>
        private static PortableDeviceManager mtp; 
        /// <summary>
        /// Handle of the device opened by the method now running; each search, download, delete and
        /// upload assigns a fresh PortableDevice here before Open and calls Close on it when done.
        /// </summary>
        PortableDevice mtp_device;
        IPortableDeviceValues clientInfo;
         
        /// <summary>
        /// Set to "DEVICE", the root object id the enumeration starts from, before each device's
        /// walk.
        /// </summary>
        string parent;
        /// <summary>
        /// Result of the last button1_Click search, read by button4_Click; until button1_Click runs
        /// it is null and button4_Click does nothing.
        /// </summary>
        MTP_MyGoodDevice myGoodDevice;
        /// <summary>
        /// Stage text put in front of the error message in button4_Click. It is set only before the
        /// delete and the upload, so a download failure shows whatever text an earlier click left,
        /// which is empty on the first click.
        /// </summary>
        string step = "";
        /// <summary>
        /// Searches every connected device for a second-level folder named Download that holds the
        /// database file. The search result replaces the object created just before, and it is
        /// never null because the search always returns its own new object.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            if (myGoodDevice == null)
                myGoodDevice = new MTP_MyGoodDevice();

            myGoodDevice = MTP_SearchGoodDevice("Download");

        }

        private void button1_Click_1(object sender, EventArgs e)
        {
        }

        private void button2_Click(object sender, EventArgs e)
        {
           

        }

        private void button3_Click(object sender, EventArgs e)
        {
            // Shows the part of the literal after the first '=' sign, that is 100.
            System.Windows.Forms.MessageBox.Show("Dupa=100".Split('=')[1]);
        }

        /// <summary>
        /// Downloads the database next to the executable, then deletes the device copy, then
        /// uploads the local copy into the same device folder. Each step runs only after the one
        /// before it succeeded, so a failed download or delete leaves the device file in place.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            // Null only before button1_Click has run; a search that matched nothing still returns
            // a non-null object, whose ids stay null.
            if (myGoodDevice != null)
            {


                try
                {
                    // The id comes from the search, while the name is given here and becomes the
                    // local file name the download writes.
                    PortableDeviceFile selectedFile = new PortableDeviceFile(myGoodDevice.my_base_file_Id, "JMobileInwDatabase3.5v4.db", true);
                    // Failure is reported through the returned text, not an exception, so the text
                    // of each step is thrown to the message below.
                    string result = MTP_DownloadFile(myGoodDevice.my_device_Id, selectedFile, AppDomain.CurrentDomain.BaseDirectory);
                    if (result != "") throw new Exception(result);

                    // Builds the path the download wrote to; the delete and upload run only if
                    // that file exists, so a missing local copy skips both without any message.
                    string s_src = AppDomain.CurrentDomain.BaseDirectory + "JMobileInwDatabase3.5v4.db";
                    if (File.Exists(s_src))
                    {

                        step = "Usuwanie pliku z terminala - start.";
                        // A new wrapper with the same id and name as the one just downloaded.
                        selectedFile = new PortableDeviceFile(myGoodDevice.my_base_file_Id, "JMobileInwDatabase3.5v4.db", true);
                        result = MTP_DeleteFile(myGoodDevice.my_device_Id, selectedFile);
                        if (result != "") throw new Exception(result);
                        
                        step = "Kopiowanie pliku na terminal.";
                        // Uploads into my_device_folder_Id, the folder the search found the file
                        // in, so the new object takes the deleted one's place under the same name.
                        // Exceptions this call throws before its own try block reach the catch
                        // below instead of coming back as text.
                        result = MTP_TransferContentToDevice(myGoodDevice.my_device_Id, s_src, myGoodDevice.my_device_folder_Id);
                        if (result != "") throw new Exception(result);
                        
                     }
             
                }
                catch (Exception ex)
                {
                    // Shows the stage text and the exception text; for the three transfer calls
                    // that text is the returned "Błąd: ..." string.
                    System.Windows.Forms.MessageBox.Show("Błąd: " + step + "\r\n" + ex.Message);
                }


            }
        }
        /// <summary>
        /// Turns a device object id into a folder or file wrapper. Objects whose content type
        /// equals the folder or the functional-object type become folders. Everything else becomes a
        /// file. On any COM failure it never throws: it returns a PortableDeviceFile with IsFile true,
        /// the exception text in ErrorMsg, and whatever name had been read so far, which may be
        /// empty.
        /// </summary>
        private static PortableDeviceObject WrapObject(IPortableDeviceProperties properties, string objectId)
        {
            string name = string.Empty;
            bool isFile = true;
            try
            {
                // Get the the properties         
                IPortableDeviceKeyCollection properiesToRead = null;
                // Reads every property the object supports in one GetValues call and then picks
                // the name and type out of that bag, so a key the object lacks makes Get*Value
                // throw into the catch.
                properties.GetSupportedProperties(objectId, out properiesToRead);
                IPortableDeviceValues objectProperties = null;
                properties.GetValues(objectId, properiesToRead, out objectProperties);


                // Get name
                PortableDeviceApiLib._tagpropertykey tagNaam;
                tagNaam = new PortableDeviceApiLib._tagpropertykey();
                // Name key: pid 4 of this group, the same key GetRequiredPropertiesForContentType
                // writes as PKEY_WPD_OBJECT_NAME.
                tagNaam.fmtid = new System.Guid(0xEF6B490D, 0x5CD8, 0x437A, 0xAF, 0xFC, 0xDA, 0x8B, 0x60, 0xEE, 0x4A, 0x3C);
                tagNaam.pid = 4;
                objectProperties.GetStringValue(ref tagNaam, out name);
                // Get Type
                Guid contentype;
                tagNaam = new PortableDeviceApiLib._tagpropertykey();
                tagNaam.fmtid = new System.Guid(0xEF6B490D, 0x5CD8, 0x437A, 0xAF, 0xFC, 0xDA, 0x8B, 0x60, 0xEE, 0x4A, 0x3C);
                // Same group, pid 7, read as a GUID and compared with the two content types below.
                tagNaam.pid = 7;
                objectProperties.GetGuidValue(ref tagNaam, out contentype);

                var folderContentType = new Guid(0x27E2E392, 0xA111, 0x48E0, 0xAB, 0x0C, 0xE1, 0x77, 0x05, 0xA0, 0x5F, 0x85);
                // Guid	WPD_CONTENT_TYPE_FUNCTIONAL_OBJECT = 99ED0160-17FF-4c44-9D98-1D7A6F941921 
                var functionalObjectContentType = new Guid(0x99ED0160, 0x17FF, 0x4c44, 0x9D, 0x98, 0x1D, 0x7A, 0x6F, 0x94, 0x19, 0x21);
                // For example, an object of the folder content type becomes a PortableDeviceFolder
                // with IsFile false and its pid 4 name; any other content type falls to the else
                // branch.
                if (contentype == folderContentType || contentype == functionalObjectContentType)
                {
                    isFile = false;
                    return new PortableDeviceFolder(objectId, name, isFile);
                }
                else
                {
                    // Only pid changes here; fmtid still holds the group set above. Pid 12 is the
                    // key the upload writes as PKEY_WPD_OBJECT_ORIGINAL_FILE_NAME, so files are
                    // named by their original file name, while folders keep the pid 4 name. If
                    // this read throws, the catch returns a file whose Name is still the pid 4
                    // value read above.
                    tagNaam.pid = 12;
                    objectProperties.GetStringValue(ref tagNaam, out name);
                    return new PortableDeviceFile(objectId, name, isFile);
                }
            }
            catch (Exception ex)
            {
                return new PortableDeviceFile(objectId, name, isFile, ex.Message);
            }
        }
        /// <summary>
        /// Walks every device three levels below its root: storages, their direct children, and
        /// those children's children. A match is a second-level object named par_folder_name that
        /// holds a child named JMobileInwDatabase3.5v4.db. Each match increments
        /// my_device_with_base and overwrites the three ids, so with two matches the returned
        /// object holds the last one found while the count is 2.
        /// </summary>
        public MTP_MyGoodDevice MTP_SearchGoodDevice(string par_folder_name)
        {
            MTP_MyGoodDevice myGoodDevice = new MTP_MyGoodDevice();
            try
            {
             
                string my_device_id = "";
                uint cDevices = 0;
           
                // A new manager on each call, and RefreshDeviceList before GetDevices, so the
                // search sees devices plugged in since the last one.
                mtp = new PortableDeviceManager();

                mtp.RefreshDeviceList();
                // The first call passes a null array to learn the count, and the second fills an
                // array of that size. For example, two devices give cDevices 2, and the loop below
                // reads deviceIds[0] and deviceIds[1] as i runs 1 and 2.
                mtp.GetDevices(null, ref cDevices);

                string[] deviceIds = new string[cDevices];
                mtp.GetDevices(deviceIds, ref cDevices);

                // With no devices cDevices is 0, so the walk is skipped and only "0" is added to
                // list_devices.
                if (cDevices > 0)
                {
                    for (uint i = 1; i <= cDevices; i++)
                    {
                        mtp_device = new PortableDevice();
                        // A local, empty client info bag passed to Open; inside this block it
                        // hides the clientInfo field of the same name.
                        IPortableDeviceValues clientInfo = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValues();
                        mtp_device.Open(deviceIds[i - 1], clientInfo);
                        my_device_id = deviceIds[i - 1];
                        IPortableDeviceContent content;
                        mtp_device.Content(out content);
 
                        // Enumeration begins at the root object id, and its direct children are
                        // the storages written as the "Dysk: " lines.
                        parent = "DEVICE";

                        IEnumPortableDeviceObjectIDs objectIds;
                        content.EnumObjects(0, parent, null, out objectIds);
                        uint fetched = 0;
                        do
                        {
                            string objectID;
                            // Next asks for one id at a time and sets fetched to 0 once the
                            // enumerator is exhausted, which ends the do-while.
                            objectIds.Next(1, out objectID, ref fetched);
                            if (fetched > 0)
                            {
                                IEnumPortableDeviceObjectIDs objectIds2;
                                // Second level: the children of each storage, which are the
                                // objects compared with par_folder_name.
                                content.EnumObjects(0, objectID, null, out objectIds2);
                                uint fetched2 = 0;
                                do
                                {
                                    string objectID2;
                                    string temp_str = "";
                                    objectIds2.Next(1, out objectID2, ref fetched2);
                                    if (fetched2 > 0)
                                    {
                                        IPortableDeviceProperties properties;
                                        // Properties are fetched once per second-level object and
                                        // reused for all of its children.
                                        content.Properties(out properties);
                                        PortableDeviceObject info = WrapObject(properties, objectID2);
                                        // Only children of objects whose properties were all read
                                        // are searched; an object whose WrapObject failed has its
                                        // whole subtree skipped.
                                        if (string.IsNullOrEmpty(info.ErrorMsg))
                                        {
                                            IEnumPortableDeviceObjectIDs objectIds3;
                                            // The database file is looked for only among the
                                            // direct children of the second-level object, not
                                            // deeper.
                                            content.EnumObjects(0, objectID2, null, out objectIds3);
                                            uint fetched3 = 0;
                                            do
                                            {
                                                string objectID3;
                                                objectIds3.Next(1, out objectID3, ref fetched3);
                                                if (fetched3 > 0)
                                                {
                                                    PortableDeviceObject info3 = WrapObject(properties, objectID3);
                                                    // The folder name is tested for each child rather
                                                    // than before enumerating, so every readable
                                                    // second-level object has its children wrapped even
                                                    // when its name does not match.
                                                    if ( (info.Name == par_folder_name) && (info3.Name == "JMobileInwDatabase3.5v4.db"))
                                                    {
                                                        myGoodDevice.my_device_with_base++;
                                                        myGoodDevice.my_device_Id = my_device_id;
                                                        myGoodDevice.my_base_file_Id = objectID3;
                                                        myGoodDevice.my_device_folder_Id = objectID2;
                                                        list_devices.Add("Urządzenie: " + my_device_id);
                                                        list_devices.Add("Dysk: " + objectID);
                                                        // The label is "Plik: " for a file and "Katalog: "
                                                        // for a folder, followed by the name and the object
                                                        // id.
                                                        if (info.IsFile == true)
                                                            temp_str = "Plik: ";
                                                        else
                                                            temp_str = "Katalog: ";

                                                        list_devices.Add(temp_str + info.Name + " = " + objectID2);
                                                        if (info3.IsFile == true)
                                                            temp_str = "Plik: ";
                                                        else
                                                            temp_str = "Katalog: ";
                                                        list_devices.Add(temp_str + info3.Name + " = " + objectID3);
                                                     }

                                                }
                                            } while (fetched3 > 0);
                                        }
                                    }
                                } while (fetched2 > 0);
                            }
                        } while (fetched > 0);
                        // Closes the device after its walk; an exception anywhere in the walk goes
                        // straight to the catch, so the remaining devices are not searched.
                        mtp_device.Close();
                    }
                }
                // The device count is the last line added on success, and it is added even when
                // nothing matched.
                list_devices.Add(cDevices.ToString());
            }
            catch (Exception ex)
            {
                // A failure also increments the counter, so a value above zero does not by itself
                // prove a match; the error line in list_devices tells the two apart.
                myGoodDevice.my_device_with_base++;
                list_devices.Add("Urządzenie:  Prawdopodobnie z błędem MTP ! " + ex.Message );
            }

            return myGoodDevice;
        }
        /// <summary>
        /// Runs the same three-level walk as MTP_SearchGoodDevice, but the file test is two
        /// substring checks. The child's name must contain both par_filename_filter and
        /// par_fileextension_filter, anywhere in it and case-sensitively. For example, with "IMG"
        /// and ".jpg", "IMG_01.jpg" matches while "img_01.JPG" does not, and an empty filter
        /// matches every name. Each match also adds a MyPhotos entry to list_files.
        /// </summary>
        public MTP_MyGoodDeviceAndPhotos MTP_SearchGoodDeviceAndFiles(string par_folder_name, string par_filename_filter, string par_fileextension_filter)
        {
            MTP_MyGoodDeviceAndPhotos myGoodDevice = new MTP_MyGoodDeviceAndPhotos();
            try
            {

                string my_device_id = "";
                uint cDevices = 0;

                mtp = new PortableDeviceManager();

                mtp.RefreshDeviceList();
                mtp.GetDevices(null, ref cDevices);

                string[] deviceIds = new string[cDevices];
                mtp.GetDevices(deviceIds, ref cDevices);

                if (cDevices > 0)
                {
                    for (uint i = 1; i <= cDevices; i++)
                    {
                        mtp_device = new PortableDevice();
                        IPortableDeviceValues clientInfo = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValues();
                        mtp_device.Open(deviceIds[i - 1], clientInfo);
                        my_device_id = deviceIds[i - 1];
                        IPortableDeviceContent content;
                        mtp_device.Content(out content);

                        parent = "DEVICE";

                        IEnumPortableDeviceObjectIDs objectIds;
                        content.EnumObjects(0, parent, null, out objectIds);
                        uint fetched = 0;
                        do
                        {
                            string objectID;
                            objectIds.Next(1, out objectID, ref fetched);
                            if (fetched > 0)
                            {
                                IEnumPortableDeviceObjectIDs objectIds2;
                                content.EnumObjects(0, objectID, null, out objectIds2);
                                uint fetched2 = 0;
                                do
                                {
                                    string objectID2;
                                    string temp_str = "";
                                    objectIds2.Next(1, out objectID2, ref fetched2);
                                    if (fetched2 > 0)
                                    {
                                        IPortableDeviceProperties properties;
                                        content.Properties(out properties);
                                        // Unlike MTP_SearchGoodDevice there is no ErrorMsg check
                                        // here, so children of an object whose properties failed
                                        // are still enumerated, and only the name comparison
                                        // filters them.
                                        PortableDeviceObject info = WrapObject(properties, objectID2);
                                            IEnumPortableDeviceObjectIDs objectIds3;
                                            content.EnumObjects(0, objectID2, null, out objectIds3);
                                            uint fetched3 = 0;
                                            do
                                            {
                                                string objectID3;
                                                objectIds3.Next(1, out objectID3, ref fetched3);
                                                if (fetched3 > 0)
                                            {
                                                PortableDeviceObject info3 = WrapObject(properties, objectID3);
                                                if (info.Name == par_folder_name && 
                                                    info3.Name.Contains(par_filename_filter) && 
                                                    info3.Name.Contains(par_fileextension_filter))
                                                {
                                                    myGoodDevice.my_device_with_base++;
                                                    myGoodDevice.my_device_Id = my_device_id;
                                                    myGoodDevice.my_base_file_Id = objectID3;
                                                    myGoodDevice.my_device_folder_Id = objectID2;
                                                    list_devices.Add("Urządzenie: " + my_device_id);
                                                    list_devices.Add("Dysk: " + objectID);
                                                    if (info.IsFile == true)
                                                        temp_str = "Plik: ";
                                                    else
                                                        temp_str = "Katalog: ";

                                                    list_devices.Add(temp_str + info.Name + " = " + objectID2);
                                                    if (info3.IsFile == true)
                                                        temp_str = "Plik: ";
                                                    else
                                                        temp_str = "Katalog: ";
                                                    list_devices.Add(temp_str + info3.Name + " = " + objectID3);

                                                        // list_files gets the child's id and name; the
                                                        // returned object's ids hold only the last match, so
                                                        // list_files is where all matches can be read.
                                                        list_files.Add(new MTP_MyGoodDeviceAndPhotos.MyPhotos { my_photo_file_Id = objectID3, my_photo_file_name = info3.Name });


                                                }

                                            }
                                            } while (fetched3 > 0);
                                    }
                                } while (fetched2 > 0);
                            }
                        } while (fetched > 0);
                        mtp_device.Close();
                    }
                }
                list_devices.Add(cDevices.ToString());
            }
            catch (Exception)
            {
                myGoodDevice.my_device_with_base++;
                // Unlike MTP_SearchGoodDevice, this catch does not add the exception text to the
                // line.
                list_devices.Add("Urządzenie:  Prawdopodobnie z błędem MTP ! ");
            }

            return myGoodDevice;
        }
        /// <summary>
        /// Walks one level deeper than the other searches: a second-level object named
        /// par_folder_name, then a child of it named par_subfolder_name, then every child of that
        /// subfolder except JMobileInwDatabase3.5v4.db. Each such item adds to the counter, the
        /// text lines and list_files. my_device_folder_Id is set to the par_folder_name object, not
        /// the subfolder, while my_base_file_Id is the last item found.
        /// </summary>
        public MTP_MyGoodDeviceAndPhotos MTP_SearchGoodDeviceAndPhotos( string par_folder_name, string par_subfolder_name)
        {
            MTP_MyGoodDeviceAndPhotos myGoodDevice = new MTP_MyGoodDeviceAndPhotos();
            try
            {

                string my_device_id = "";
                uint cDevices = 0;

                mtp = new PortableDeviceManager();

                mtp.RefreshDeviceList();
                mtp.GetDevices(null, ref cDevices);

                string[] deviceIds = new string[cDevices];
                mtp.GetDevices(deviceIds, ref cDevices);

                if (cDevices > 0)
                {
                    for (uint i = 1; i <= cDevices; i++)
                    {
                        mtp_device = new PortableDevice();
                        IPortableDeviceValues clientInfo = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValues();
                        mtp_device.Open(deviceIds[i - 1], clientInfo);
                        my_device_id = deviceIds[i - 1];
                        IPortableDeviceContent content;
                        mtp_device.Content(out content);

                        parent = "DEVICE";

                        IEnumPortableDeviceObjectIDs objectIds;
                        content.EnumObjects(0, parent, null, out objectIds);
                        uint fetched = 0;
                        do
                        {
                            string objectID;
                            objectIds.Next(1, out objectID, ref fetched);
                            if (fetched > 0)
                            {
                                IEnumPortableDeviceObjectIDs objectIds2;
                                content.EnumObjects(0, objectID, null, out objectIds2);
                                uint fetched2 = 0;
                                do
                                {
                                    string objectID2;
                                    string temp_str = "";
                                    objectIds2.Next(1, out objectID2, ref fetched2);
                                    if (fetched2 > 0)
                                    {
                                        IPortableDeviceProperties properties;
                                        content.Properties(out properties);
                                        PortableDeviceObject info = WrapObject(properties, objectID2);
                                        if (info.Name == par_folder_name)
                                        {
                                            IEnumPortableDeviceObjectIDs objectIds3;
                                            content.EnumObjects(0, objectID2, null, out objectIds3);
                                            uint fetched3 = 0;
                                            do
                                            {
                                                string objectID3;
                                                objectIds3.Next(1, out objectID3, ref fetched3);
                                                if (fetched3 > 0)
                                            {
                                                PortableDeviceObject info3 = WrapObject(properties, objectID3);
                                                    // Only this subfolder's children are enumerated; the
                                                    // folder's other children are wrapped but not
                                                    // descended into.
                                                    if (info3.Name == par_subfolder_name)
                                                    { 
                                                        IEnumPortableDeviceObjectIDs objectIds4;
                                                        content.EnumObjects(0, objectID3, null, out objectIds4);
                                                        uint fetched4 = 0;
                                                        do
                                                        {
                                                            string objectID4;
                                                            objectIds4.Next(1, out objectID4, ref fetched4);
                                                            if (fetched4 > 0)
                                                            {
                                                                PortableDeviceObject info4 = WrapObject(properties, objectID4);
                                                                
                                                                // Every item is kept except the database file, which
                                                                // is excluded by exact name; any other name passes,
                                                                // folders included.
                                                                if ( (info3.Name == par_subfolder_name) && (info4.Name != "JMobileInwDatabase3.5v4.db") )
                                                                {
                                                                        myGoodDevice.my_device_with_base++;
                                                                        myGoodDevice.my_device_Id = my_device_id;
                                                                        myGoodDevice.my_base_file_Id = objectID4;
                                                                        myGoodDevice.my_device_folder_Id = objectID2;
                                                                        list_devices.Add("Urządzenie: " + my_device_id);
                                                                        list_devices.Add("Dysk: " + objectID);
                                                                        if (info.IsFile == true)
                                                                            temp_str = "Plik: ";
                                                                        else
                                                                            temp_str = "Katalog: ";

                                                                        list_devices.Add(temp_str + info.Name + " = " + objectID2);
                                                                        // The text lines name the top folder (info) and the
                                                                        // item (info4); the subfolder itself appears in no
                                                                        // line.
                                                                        if (info4.IsFile == true)
                                                                            temp_str = "Plik: ";
                                                                        else
                                                                            temp_str = "Katalog: ";
                                                                        list_devices.Add(temp_str + info4.Name + " = " + objectID4);

                                                                        list_files.Add(new MTP_MyGoodDeviceAndPhotos.MyPhotos { my_photo_file_Id = objectID4, my_photo_file_name = info4.Name });
                                                                    }

                                                                }
                                                            } while (fetched4 > 0);
                                                    }
                                                }
                                            } while (fetched3 > 0);
                                        }
                                    }
                                } while (fetched2 > 0);
                            }
                        } while (fetched > 0);
                        mtp_device.Close();
                    }
                }
                list_devices.Add(cDevices.ToString());
            }
            catch (Exception)
            {
                myGoodDevice.my_device_with_base++;
                list_devices.Add("Urządzenie:  Prawdopodobnie z błędem MTP ! ");
            }

            return myGoodDevice;
        }

    /// <summary>
    /// Copies one object's default resource to saveToPath under file.Name, which is the name the
    /// caller gave rather than one read from the device. Returns empty text on success, or "Błąd:
    /// MTP_DownloadFile (...)" with the exception message on any failure.
    /// </summary>
    public string MTP_DownloadFile(string deviceId, PortableDeviceFile file, string saveToPath)
        {
            string result = "";
            try
            {
                mtp_device = new PortableDevice();
                IPortableDeviceValues clientInfo = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValues();
                mtp_device.Open(deviceId, clientInfo);
                IPortableDeviceContent content;
                mtp_device.Content(out content);
                IPortableDeviceResources resources;
                // Transfer gives the resources interface through which the object's data stream is
                // opened.
                content.Transfer(out resources);
                IStream wpdStream;
                uint optimalTransferSize = 0;
                PortableDeviceApiLib._tagpropertykey PKEY_WPD_RESOURCE_DEFAULT;
                PKEY_WPD_RESOURCE_DEFAULT = new PortableDeviceApiLib._tagpropertykey();
                PKEY_WPD_RESOURCE_DEFAULT.fmtid = new System.Guid(0xE81E79BE, 0x34F0, 0x41BF, 0xB5, 0x3F, 0xF1, 0xA0, 0x6A, 0xE8, 0x78, 0x42);
                // The key for the object's default data resource; GetStream opens it with mode 0,
                // which in the COM storage flags means read access.
                PKEY_WPD_RESOURCE_DEFAULT.pid = 0;
                resources.GetStream(file.Id, ref PKEY_WPD_RESOURCE_DEFAULT, 0, ref optimalTransferSize, out wpdStream);
                // Casts the interop IStream to the framework's ComTypes.IStream to use its Read
                // signature.
                System.Runtime.InteropServices.ComTypes.IStream sourceStream = wpdStream as System.Runtime.InteropServices.ComTypes.IStream;
                string fileName = file.Name;
                // FileMode.Create replaces an existing file of the same name.
                System.IO.FileStream targetStream = new System.IO.FileStream(Path.Combine(saveToPath, fileName), FileMode.Create, FileAccess.Write);
                unsafe
                {
                    int bytesRead;
                    do
                    {
                        // Reads 1024 bytes at a time, with the count written through a pointer to
                        // bytesRead, which is why the unsafe block is needed. For example, a
                        // 2500-byte object reads 1024, 1024 and 452 bytes, then 0, and the final
                        // pass writes zero bytes and ends the loop.
                        var buffer = new byte[1024];
                        sourceStream.Read(buffer, 1024, new System.IntPtr(&bytesRead));
                        targetStream.Write(buffer, 0, bytesRead);

                    } while (bytesRead > 0);
                }
                targetStream.Close();
                mtp_device.Close();
            }
            catch (Exception ex)
            {
                result = "Błąd: MTP_DownloadFile (" + ex.Message + ")";
            }
            return result;
        }
        /// <summary>
        /// Converts a string to a PROPVARIANT by storing it in a fresh values bag and reading it
        /// back. The same key is used to write and to read, so only the stored string reaches
        /// propvarValue.
        /// </summary>
        static void StringToPropVariant(string value, out PortableDeviceApiLib.tag_inner_PROPVARIANT propvarValue)
        {
            var propertyValues = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValues();
            PortableDeviceApiLib._tagpropertykey PKEY_GenericFile_FormatCode;
            PKEY_GenericFile_FormatCode = new PortableDeviceApiLib._tagpropertykey();
            PKEY_GenericFile_FormatCode.fmtid = new System.Guid(0xEF6B490D, 0x5CD8, 0x437A, 0xAF, 0xFC, 0xDA, 0x8B, 0x60, 0xEE, 0x4A, 0x3C);
            PKEY_GenericFile_FormatCode.pid = 2;
            propertyValues.SetStringValue(ref PKEY_GenericFile_FormatCode, value);
            propertyValues.GetValue(ref PKEY_GenericFile_FormatCode, out propvarValue);
        }
        /// <summary>
        /// Deletes one object by id and returns empty text, or "Błąd: MTP_DeleteFile (...)" on
        /// failure. StringToPropVariant turns the id into a PROPVARIANT, which goes into a one-item
        /// collection, the form Delete takes.
        /// </summary>
        public string MTP_DeleteFile(string deviceId, PortableDeviceFile file)
        {
            string result = "";
            try
            {
                mtp_device = new PortableDevice();
                IPortableDeviceValues clientInfo = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValues();
                mtp_device.Open(deviceId, clientInfo);
                IPortableDeviceContent content;
                mtp_device.Content(out content);
                PortableDeviceApiLib.tag_inner_PROPVARIANT propvartCommadParameterValue;
                propvartCommadParameterValue = new PortableDeviceApiLib.tag_inner_PROPVARIANT();
                StringToPropVariant(file.Id, out propvartCommadParameterValue);

                var objectIdsCollection = new PortableDeviceTypesLib.PortableDevicePropVariantCollection() as IPortableDevicePropVariantCollection;
                objectIdsCollection.Add(ref propvartCommadParameterValue);

                if (objectIdsCollection != null)
                {
                    // The one-item collection is passed both as the ids to delete and as the
                    // results argument.
                    content.Delete(1, objectIdsCollection, ref objectIdsCollection);
                }
                mtp_device.Close();
            }
            catch (Exception ex)
            {
                result = "Błąd: MTP_DeleteFile (" + ex.Message + ")";
            }
            return result;

        }

        /// <summary>
        /// Builds the property bag CreateObjectWithPropertiesAndData needs for an upload: parent
        /// id, size, original file name and object name. fileName is a local path, and both name
        /// keys get only its last part. For example, a path ending in \JMobileInwDatabase3.5v4.db
        /// gives JMobileInwDatabase3.5v4.db for both.
        /// </summary>
        private IPortableDeviceValues GetRequiredPropertiesForContentType(string fileName, string parentObjectId)
        {
            var values = new PortableDeviceTypesLib.PortableDeviceValues() as IPortableDeviceValues;
            // Property: WPD_OBJECT_PARENT_ID
            // Set this to the object identifier of the folder we want to transfer content to.
            // This can be the WPD_DEVICE_OBJECT_ID if we want to transfer to the "root" of the device
            PortableDeviceApiLib._tagpropertykey PKEY_WPD_OBJECT_PARENT_ID;
            PKEY_WPD_OBJECT_PARENT_ID = new PortableDeviceApiLib._tagpropertykey();
            PKEY_WPD_OBJECT_PARENT_ID.fmtid = new System.Guid(0xEF6B490D, 0x5CD8, 0x437A, 0xAF, 0xFC, 0xDA, 0x8B, 0x60, 0xEE, 0x4A, 0x3C);
            PKEY_WPD_OBJECT_PARENT_ID.pid = 3;
            values.SetStringValue(ref PKEY_WPD_OBJECT_PARENT_ID, parentObjectId);

            // Describe the properties of the file we're going to transfer.
            // Not all properties are required, but doing so may enable us to transfer to
            // more devices.  Some devices require that data size is specified up front,
            // at transfer time, whereas others don't
            FileInfo fileInfo = new FileInfo(fileName);

            PortableDeviceApiLib._tagpropertykey PKEY_WPD_OBJECT_SIZE;
            PKEY_WPD_OBJECT_SIZE = new PortableDeviceApiLib._tagpropertykey();
            PKEY_WPD_OBJECT_SIZE.fmtid = new System.Guid(0xEF6B490D, 0x5CD8, 0x437A, 0xAF, 0xFC, 0xDA, 0x8B, 0x60, 0xEE, 0x4A, 0x3C);
            PKEY_WPD_OBJECT_SIZE.pid = 11;
            // FileInfo.Length throws FileNotFoundException if the path does not exist;
            // MTP_TransferContentToDevice calls this outside its try, so that exception reaches
            // its own caller.
            values.SetUnsignedLargeIntegerValue(ref PKEY_WPD_OBJECT_SIZE, (ulong)fileInfo.Length);

            //EF6B490D - 5CD8 - 437A - AFFC - DA8B 60EE4A3C, 12 
            PortableDeviceApiLib._tagpropertykey PKEY_WPD_OBJECT_ORIGINAL_FILE_NAME;
            PKEY_WPD_OBJECT_ORIGINAL_FILE_NAME = new PortableDeviceApiLib._tagpropertykey();
            PKEY_WPD_OBJECT_ORIGINAL_FILE_NAME.fmtid = new System.Guid(0xEF6B490D, 0x5CD8, 0x437A, 0xAF, 0xFC, 0xDA, 0x8B, 0x60, 0xEE, 0x4A, 0x3C);
            PKEY_WPD_OBJECT_ORIGINAL_FILE_NAME.pid = 12;
            // WrapObject reads this pid 12 value back as the name of every non-folder object, so
            // the uploaded file is found again under this name.
            values.SetStringValue(ref PKEY_WPD_OBJECT_ORIGINAL_FILE_NAME, Path.GetFileName(fileName));

            //EF6B490D - 5CD8 - 437A - AFFC - DA8B 60EE4A3C, 4 
            PortableDeviceApiLib._tagpropertykey PKEY_WPD_OBJECT_NAME;
            PKEY_WPD_OBJECT_NAME= new PortableDeviceApiLib._tagpropertykey();
            PKEY_WPD_OBJECT_NAME.fmtid = new System.Guid(0xEF6B490D, 0x5CD8, 0x437A, 0xAF, 0xFC, 0xDA, 0x8B, 0x60, 0xEE, 0x4A, 0x3C);
            PKEY_WPD_OBJECT_NAME.pid = 4;
            values.SetStringValue(ref PKEY_WPD_OBJECT_NAME, Path.GetFileName(fileName));


            return values;
        }
        /// <summary>
        /// Uploads a local file as a new object under parentObjectId and returns empty text, or
        /// "Błąd: MTP_TransferContentToDevice (...)" on failure. Opening the device, building the
        /// properties and creating the object all happen before the try. Failures there throw to
        /// the caller instead of returning text, and the finally block does not run for them.
        /// </summary>
        public string MTP_TransferContentToDevice(string deviceId, string fileName, string parentObjectId)
        {
            string result = "";
            mtp_device = new PortableDevice();
            IPortableDeviceValues clientInfo = (IPortableDeviceValues)new PortableDeviceTypesLib.PortableDeviceValues();
            mtp_device.Open(deviceId, clientInfo);
            IPortableDeviceContent content;
            mtp_device.Content(out content);

            // Get required properties for the object to transfer
            IPortableDeviceValues values = GetRequiredPropertiesForContentType(fileName, parentObjectId);
            IStream tempStream;
            uint optimalTransferSizeBytes = 0;
            string cookie = null;
            // The device creates the object and returns a stream for its data, plus its preferred
            // chunk size in optimalTransferSizeBytes; the object is completed only by the Commit
            // below.
            content.CreateObjectWithPropertiesAndData(values, out tempStream, ref optimalTransferSizeBytes, ref cookie);
            System.Runtime.InteropServices.ComTypes.IStream targetStream = tempStream as System.Runtime.InteropServices.ComTypes.IStream;

            // Write the data to the device
            try
            {
                // Now the copy the source stream into the device's stream
                // Using the optimal transfer buffer size to do the transfer
                using (FileStream sourceStream = new System.IO.FileStream(fileName, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                {
                    // The buffer is sized from the value the device reported above. If that value
                    // were 0, the first Read would return 0 and no data would be written before
                    // Commit.
                    var buffer = new byte[optimalTransferSizeBytes];
                    int readBytes;
                    do
                    {
                        // For example, an optimal size of 262144 and a 600000-byte file give reads
                        // of 262144, 262144 and 75712 bytes, then 0, which ends the loop.
                        readBytes = sourceStream.Read(buffer, 0, (int)optimalTransferSizeBytes);
                        IntPtr pcbWritten = IntPtr.Zero;
                        if (readBytes > 0)
                        {
                            // A zero pcbWritten pointer asks Write not to report the count
                            // written.
                            targetStream.Write(buffer, readBytes, pcbWritten);
                        }
                    } while (readBytes > 0);
                }
                // Commit(0) finishes the object on the device once all data is written; it is
                // skipped when the copy throws.
                targetStream.Commit(0);
            }
            catch (Exception ex)
            {
                result = "Błąd: MTP_TransferContentToDevice (" + ex.Message + ")";
            }
            finally
            {
                // Runs after a successful or a caught copy: it releases the COM stream and closes
                // the device.
                Marshal.ReleaseComObject(tempStream);
                mtp_device.Close();
            }
            return result;
        }

    }
    /// <summary>
    /// Result of MTP_SearchGoodDevice: a counter and the ids of the last match. A new instance has
    /// a count of 0 and null ids.
    /// </summary>
    public class MTP_MyGoodDevice
    {
        private int _my_device_with_base;
        /// <summary>
        /// Counts matches, plus one when the search failed with an exception.
        /// </summary>
        public int my_device_with_base
        {
            get
            {
                return _my_device_with_base;
            }
            set
            {
                _my_device_with_base = value;
            }
        }
        /// <summary>
        /// The device id to pass to the download, delete and upload methods.
        /// </summary>
        public string my_device_Id { get; set; }

        /// <summary>
        /// Id of the folder that holds the matched file; button4_Click uploads the replacement into
        /// it.
        /// </summary>
        public string my_device_folder_Id { get; set; }
        /// <summary>
        /// Object id of the matched file on the device.
        /// </summary>
        public string my_base_file_Id { get; set; }
        public string my_base_file_name { get; set; }
    }
    /// <summary>
    /// Same result shape as MTP_MyGoodDevice, returned by the two file searches; the per-file list
    /// they build is JMTP_Device.list_files, which holds MyPhotos items.
    /// </summary>
    public class MTP_MyGoodDeviceAndPhotos
    {

        /// <summary>
        /// One matched file: its object id and its name as WrapObject read it.
        /// </summary>
        public class MyPhotos
        {
            public string my_photo_file_Id { get; set; }
            public string my_photo_file_name { get; set; }
        }

        private int _my_device_with_base;
        public List<MyPhotos> my_photos;


        /// <summary>
        /// Incremented once per matched file and once on failure, as in MTP_MyGoodDevice.
        /// </summary>
        public int my_device_with_base
        {
            get
            {
                return _my_device_with_base;
            }
            set
            {
                _my_device_with_base = value;
            }
        }
        public string my_device_Id { get; set; }

        /// <summary>
        /// For the photo search this is the top folder, not the subfolder that holds the files.
        /// </summary>
        public string my_device_folder_Id { get; set; }
        public string my_base_file_Id { get; set; }
        public string my_base_file_name { get; set; }

    }

    /// <summary>
    /// Common base of the wrappers WrapObject returns; the values are fixed at construction because
    /// the setters are private.
    /// </summary>
    public abstract class PortableDeviceObject
    {
        protected PortableDeviceObject(string id, string name, bool isfile, string errorMsg="")
        {
            Id = id;
            Name = name;
            // IsFile is stored apart from the subclass. WrapObject keeps the two in step, but a
            // caller that builds a PortableDeviceFile passes its own value, as button4_Click does
            // with true.
            IsFile = isfile;
            // Empty by default; WrapObject puts the exception text here on failure, and
            // MTP_SearchGoodDevice treats a non-empty value as an unreadable object.
            ErrorMsg = errorMsg;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public bool IsFile { get; private set; }
        public string ErrorMsg { get; private set; }
    }
    public class PortableDeviceFile : PortableDeviceObject
    {
        /// <summary>
        /// Adds nothing to the base; WrapObject uses it for non-folder objects and for every object
        /// whose read failed.
        /// </summary>
        public PortableDeviceFile(string id, string name, bool isfile, string errorMsg = "")
            : base(id, name, isfile, errorMsg)
        {

        }
    }

    public class PortableDeviceFolder : PortableDeviceObject
    {
        public PortableDeviceFolder(string id, string name, bool isfile, string errorMsg = "") : base(id, name, isfile, errorMsg)
        {
            // Files starts as an empty list, so it is not null after construction.
            Files = new List<PortableDeviceObject>();
        }

        public IList<PortableDeviceObject> Files { get; set; }
    }
}

namespace JMTPUtilities.Properties {
    using System.Diagnostics;
    using System.Reflection;
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // This class was auto-generated by the StronglyTypedResourceBuilder
    // class via a tool like ResGen or Visual Studio.
    // To add or remove a member, edit your .ResX file then rerun ResGen
    // with the /str option, or rebuild your VS project.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        /// <summary>
        /// Created on the first use of ResourceManager and cached for later calls.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // First access builds the manager for the embedded resource named
                // JMTPUtilities.Properties.Resources in this assembly; later accesses return the
                // same instance.
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("JMTPUtilities.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                // Held for resource lookups through this class; because the field is static,
                // setting it changes the culture for every caller.
                resourceCulture = value;
            }
        }
    }
}

namespace JMTPUtilities.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "15.8.0" +
        ".0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the single instance, so Default always returns the same object, with
        /// access going through the wrapper's locking.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
    }
}
