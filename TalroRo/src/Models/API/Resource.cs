/*
 * Base for API responses, holding an Href and the moment the object was created.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations;

namespace TalroRo.Models.API
{
    public abstract class Resource
    {
        public string Href { get; set; }
        public DateTime GeneratedAt { get; set; }

        public Resource()
        {
            // DateTime.Now is local time, not UTC, so the stamp depends on the time zone of the
            // machine.
            GeneratedAt = DateTime.Now;
        }
    }
}
