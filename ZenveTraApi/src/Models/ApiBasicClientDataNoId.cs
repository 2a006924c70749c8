/*
 * Device fields without the serial number: a display name, an active flag, read and write
 * permissions, and a creation time.
 */
using System;

namespace ZenveTraApi.Models
{
    public class ApiBasicClientDataNoId
    {
        //"My Samsung Tablet SM-222-123-DFG"
        public String DeviceName { get; set; }

        /// <summary>
        /// If true accepted
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// If true readable /reading is permitted
        /// </summary>
        public bool CanReadDocs { get; set; }

        /// <summary>
        /// If true writable /writing is permitted
        /// </summary>
        public bool CanWriteDocs { get; set; }

        /// <summary>
        /// Stays at DateTime.MinValue unless set, since the constructor initialises only
        /// DeviceName.
        /// </summary>
        public DateTime CreatedAt { get; set; }

        public ApiBasicClientDataNoId() { DeviceName = string.Empty; }

    }
}
