/*
 * Wraps a list of items together with a DeviceData record and a timestamp.
 */
using System;
using System.Collections.Generic;

namespace TalroRo.Models.API
{
    public class ApiJsonContainer<T>
    {
        public DeviceData DeviceData { get; set; }
        public List<T> Items { get; set; }
        public DateTime Timestamp { get; set; }
    }
}
