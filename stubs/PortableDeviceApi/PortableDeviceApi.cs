// Stand-in for the Windows Portable Devices COM API, a device interface that can't be had on this
// machine. It holds only the types and members that JMTPUtilities calls. Its devices are the
// subfolders of the folder that the environment variable PORTABLE_DEVICES names; the storages,
// folders and files beneath a device folder are that device's objects, each known by its path
// relative to the device folder, under the root object "DEVICE".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using ComTypes = System.Runtime.InteropServices.ComTypes;

namespace PortableDeviceApiLib
{
    public struct _tagpropertykey
    {
        public Guid fmtid;
        public uint pid;
    }

    public struct tag_inner_PROPVARIANT
    {
        internal string Value;
    }

    public interface IPortableDeviceValues
    {
        void GetStringValue(ref _tagpropertykey key, out string pValue);
        void GetGuidValue(ref _tagpropertykey key, out Guid pValue);
        void GetValue(ref _tagpropertykey key, out tag_inner_PROPVARIANT pValue);
        void SetStringValue(ref _tagpropertykey key, string Value);
        void SetUnsignedLargeIntegerValue(ref _tagpropertykey key, ulong Value);
    }

    public interface IPortableDeviceKeyCollection { }

    public interface IPortableDevicePropVariantCollection
    {
        void Add(ref tag_inner_PROPVARIANT pValue);
    }

    public interface IEnumPortableDeviceObjectIDs
    {
        void Next(uint cObjects, out string pObjIDs, ref uint pcFetched);
    }

    public interface IPortableDeviceProperties
    {
        void GetSupportedProperties(string pszObjectID, out IPortableDeviceKeyCollection ppKeys);
        void GetValues(string pszObjectID, IPortableDeviceKeyCollection pKeys, out IPortableDeviceValues ppValues);
    }

    public interface IStream { }

    public interface IPortableDeviceResources
    {
        void GetStream(string pszObjectID, ref _tagpropertykey key, uint dwMode, ref uint pdwOptimalBufferSize, out IStream ppStream);
    }

    public interface IPortableDeviceContent
    {
        void EnumObjects(uint dwFlags, string pszParentObjectID, IPortableDeviceValues pFilter, out IEnumPortableDeviceObjectIDs ppEnum);
        void Properties(out IPortableDeviceProperties ppProperties);
        void Transfer(out IPortableDeviceResources ppResources);
        void Delete(uint dwOptions, IPortableDevicePropVariantCollection pObjectIDs, ref IPortableDevicePropVariantCollection ppResults);
        void CreateObjectWithPropertiesAndData(IPortableDeviceValues pValues, out IStream ppData, ref uint pdwOptimalWriteBufferSize, ref string ppszCookie);
    }

    public class PortableDeviceManager
    {
        private string[] _devices = new string[0];

        public void RefreshDeviceList()
        {
            _devices = Directory.GetDirectories(Environment.GetEnvironmentVariable("PORTABLE_DEVICES"))
                .Select(Path.GetFileName).OrderBy(name => name).ToArray();
        }

        /// <summary>
        /// With a null array only the count is returned; otherwise the array is filled.
        /// </summary>
        public void GetDevices(string[] pPnPDeviceIDs, ref uint pcPnPDeviceIDs)
        {
            if (pPnPDeviceIDs != null)
                Array.Copy(_devices, pPnPDeviceIDs, Math.Min(pPnPDeviceIDs.Length, _devices.Length));
            pcPnPDeviceIDs = (uint)_devices.Length;
        }
    }

    public class PortableDevice : IPortableDeviceContent, IPortableDeviceProperties, IPortableDeviceResources
    {
        internal static readonly _tagpropertykey ObjectName = Key(4);
        internal static readonly _tagpropertykey ContentType = Key(7);
        internal static readonly _tagpropertykey OriginalFileName = Key(12);
        internal static readonly _tagpropertykey ParentId = Key(3);
        internal static readonly Guid FolderType = new Guid("27E2E392-A111-48E0-AB0C-E17705A05F85");
        internal static readonly Guid GenericFileType = new Guid("0085E0A6-8D34-45D7-BC5C-447E59C73D48");
        private const string Root = "DEVICE";
        private string _folder;

        private static _tagpropertykey Key(uint pid) =>
            new _tagpropertykey { fmtid = new Guid("EF6B490D-5CD8-437A-AFFC-DA8B60EE4A3C"), pid = pid };

        public void Open(string pszPnPDeviceID, IPortableDeviceValues pClientInfo)
        {
            _folder = Path.Combine(Environment.GetEnvironmentVariable("PORTABLE_DEVICES"), pszPnPDeviceID);
            if (!Directory.Exists(_folder))
                throw new COMException("No device " + pszPnPDeviceID);
        }

        public void Close() => _folder = null;

        public void Content(out IPortableDeviceContent ppContent) => ppContent = this;

        private string PathOf(string objectId) => objectId == Root ? _folder : Path.Combine(_folder, objectId);

        public void EnumObjects(uint dwFlags, string pszParentObjectID, IPortableDeviceValues pFilter, out IEnumPortableDeviceObjectIDs ppEnum)
        {
            var parent = PathOf(pszParentObjectID);
            var children = Directory.Exists(parent) ? Directory.GetFileSystemEntries(parent).OrderBy(path => path) : Enumerable.Empty<string>();
            ppEnum = new ObjectIds(children.Select(path => path.Substring(_folder.Length + 1)));
        }

        public void Properties(out IPortableDeviceProperties ppProperties) => ppProperties = this;

        /// <summary>
        /// ppKeys is always null in this stub, unlike WPD, which gives the collection of property
        /// keys the object supports.
        /// </summary>
        public void GetSupportedProperties(string pszObjectID, out IPortableDeviceKeyCollection ppKeys) => ppKeys = null;

        /// <summary>
        /// pKeys is ignored here: the values always hold the name and content type, plus the
        /// original file name for a file, whereas WPD returns the values of the keys asked for.
        /// </summary>
        public void GetValues(string pszObjectID, IPortableDeviceKeyCollection pKeys, out IPortableDeviceValues ppValues)
        {
            var path = PathOf(pszObjectID);
            var values = new PortableDeviceTypesLib.PortableDeviceValues();
            values.Values[ObjectName] = Path.GetFileName(path);
            if (Directory.Exists(path))
                values.Values[ContentType] = FolderType;
            else if (File.Exists(path))
            {
                values.Values[ContentType] = GenericFileType;
                values.Values[OriginalFileName] = Path.GetFileName(path);
            }
            else
                throw new COMException("No object " + pszObjectID);
            ppValues = values;
        }

        public void Transfer(out IPortableDeviceResources ppResources) => ppResources = this;

        /// <summary>
        /// The key and dwMode are ignored and the file is always opened for reading, whereas WPD
        /// opens the resource in the access mode that dwMode gives.
        /// </summary>
        public void GetStream(string pszObjectID, ref _tagpropertykey key, uint dwMode, ref uint pdwOptimalBufferSize, out IStream ppStream)
        {
            pdwOptimalBufferSize = 4096;
            ppStream = new DeviceStream(File.OpenRead(PathOf(pszObjectID)));
        }

        public void Delete(uint dwOptions, IPortableDevicePropVariantCollection pObjectIDs, ref IPortableDevicePropVariantCollection ppResults)
        {
            foreach (var objectId in ((PortableDeviceTypesLib.PortableDevicePropVariantCollection)pObjectIDs).Items)
            {
                var path = PathOf(objectId.Value);
                if (Directory.Exists(path))
                    Directory.Delete(path, dwOptions == 1);
                else
                    File.Delete(path);
            }
        }

        public void CreateObjectWithPropertiesAndData(IPortableDeviceValues pValues, out IStream ppData, ref uint pdwOptimalWriteBufferSize, ref string ppszCookie)
        {
            var key = ParentId;
            pValues.GetStringValue(ref key, out string parent);
            key = OriginalFileName;
            pValues.GetStringValue(ref key, out string name);
            pdwOptimalWriteBufferSize = 4096;
            ppData = new DeviceStream(File.Create(Path.Combine(PathOf(parent), name)));
        }
    }

    internal class ObjectIds : IEnumPortableDeviceObjectIDs
    {
        private readonly Queue<string> _ids;

        public ObjectIds(IEnumerable<string> ids) => _ids = new Queue<string>(ids);

        public void Next(uint cObjects, out string pObjIDs, ref uint pcFetched)
        {
            pObjIDs = _ids.Count > 0 ? _ids.Dequeue() : null;
            pcFetched = pObjIDs == null ? 0u : 1u;
        }
    }

    /// <summary>
    /// A device object's data: read to its end, or written and then committed.
    /// </summary>
    internal class DeviceStream : IStream, ComTypes.IStream
    {
        private readonly Stream _stream;

        public DeviceStream(Stream stream) => _stream = stream;

        public void Read(byte[] pv, int cb, IntPtr pcbRead)
        {
            int read = _stream.Read(pv, 0, cb);
            // Reaching the end disposes the underlying file, which a COM IStream does not do on a
            // read.
            if (read == 0) _stream.Dispose();
            if (pcbRead != IntPtr.Zero) Marshal.WriteInt32(pcbRead, read);
        }

        public void Write(byte[] pv, int cb, IntPtr pcbWritten)
        {
            _stream.Write(pv, 0, cb);
            if (pcbWritten != IntPtr.Zero) Marshal.WriteInt32(pcbWritten, cb);
        }

        /// <summary>
        /// Commit closes the file in this stub, whereas IStream.Commit leaves the stream open for
        /// further use.
        /// </summary>
        public void Commit(int grfCommitFlags) => _stream.Dispose();

        public void Clone(out ComTypes.IStream ppstm) => throw new NotSupportedException();
        public void CopyTo(ComTypes.IStream pstm, long cb, IntPtr pcbRead, IntPtr pcbWritten) => throw new NotSupportedException();
        public void LockRegion(long libOffset, long cb, int dwLockType) => throw new NotSupportedException();
        public void Revert() => throw new NotSupportedException();
        public void Seek(long dlibMove, int dwOrigin, IntPtr plibNewPosition) => throw new NotSupportedException();
        public void SetSize(long libNewSize) => throw new NotSupportedException();
        public void Stat(out ComTypes.STATSTG pstatstg, int grfStatFlag) => throw new NotSupportedException();
        public void UnlockRegion(long libOffset, long cb, int dwLockType) => throw new NotSupportedException();
    }
}

namespace PortableDeviceTypesLib
{
    using PortableDeviceApiLib;

    public class PortableDeviceValues : IPortableDeviceValues
    {
        internal readonly Dictionary<_tagpropertykey, object> Values = new Dictionary<_tagpropertykey, object>();

        public void GetStringValue(ref _tagpropertykey key, out string pValue) => pValue = (string)Values[key];
        public void GetGuidValue(ref _tagpropertykey key, out Guid pValue) => pValue = (Guid)Values[key];
        public void GetValue(ref _tagpropertykey key, out tag_inner_PROPVARIANT pValue) => pValue = new tag_inner_PROPVARIANT { Value = (string)Values[key] };
        public void SetStringValue(ref _tagpropertykey key, string Value) => Values[key] = Value;
        public void SetUnsignedLargeIntegerValue(ref _tagpropertykey key, ulong Value) => Values[key] = Value;
    }

    public class PortableDevicePropVariantCollection : IPortableDevicePropVariantCollection
    {
        internal readonly List<tag_inner_PROPVARIANT> Items = new List<tag_inner_PROPVARIANT>();

        public void Add(ref tag_inner_PROPVARIANT pValue) => Items.Add(pValue);
    }
}
