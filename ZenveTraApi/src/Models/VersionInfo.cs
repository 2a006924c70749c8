/*
 * Exposes the version of the assembly containing this class as a string, read once when the class
 * is first used.
 */
using System;
using System.Reflection;

namespace ZenveTraApi.Models
{
    public static class VersionInfo
    {

        public static string ZenveTraApiVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
    }
}
