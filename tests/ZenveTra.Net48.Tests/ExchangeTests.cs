using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;
using ZenveTraApiImporter;

namespace ZenveTra.Net48.Tests
{
    /// <summary>
    /// I2 and I3: the exchange tool run with its command in its own folder, under Mono.
    /// </summary>
    public class ExchangeTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test has its own folder and the
        /// copied tool and its log never mix between tests.
        /// </summary>
        private readonly string _folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "exchange-" + Guid.NewGuid().ToString("N"))).FullName;

        private string Tool(string source)
        {
            var tool = Path.Combine(_folder, "JMI-Serwer.exe");
            File.Copy(source, tool);
            // Marks the copy executable so that it can be started as a program from the folder.
            Process.Start("chmod", "+x " + tool).WaitForExit();
            return tool;
        }

        private string StandIn()
        {
            var repo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(repo.FullName, "ZenveTra.slnx"))) repo = repo.Parent;
            return Tool(Path.Combine(repo.FullName, "stubs", "JMI-Serwer.exe"));
        }

        private string LastLogLine() => File.ReadAllLines(Path.Combine(_folder, "JMI-Serwer.log")).Last();

        [Fact]
        public void ImportProducts_runs_the_tool_with_its_command_in_its_folder()
        {
            Assert.Equal(0, new ProductsExchange(StandIn()).ImportProducts());

            // The log line ends with the command and then the working folder, which must be the
            // temp folder the tool was copied into.
            Assert.EndsWith(" ImportProducts " + _folder, LastLogLine());
        }

        [Fact]
        public void ExportDocuments_runs_the_tool_with_its_command_in_its_folder()
        {
            Assert.Equal(0, new DocumentsExchange(StandIn()).ExportDocuments());

            Assert.EndsWith(" ExportDocuments " + _folder, LastLogLine());
        }

        [Fact]
        public void The_tools_exit_code_comes_back()
        {
            var failing = Path.Combine(_folder, "failing.sh");
            File.WriteAllText(failing, "#!/bin/sh\nsleep 1\nexit 3\n");

            Assert.Equal(3, new ProductsExchange(Tool(failing)).ImportProducts());
            // Tool(failing) has already copied the script to JMI-Serwer.exe, so this
            // DocumentsExchange, given its command explicitly, runs the same script and must also
            // give back 3.
            Assert.Equal(3, new DocumentsExchange(Path.Combine(_folder, "JMI-Serwer.exe"), "ExportDocuments").ExportDocuments());
        }

        [Fact]
        public void A_missing_tool_comes_back_as_the_exception()
        {
            var missing = Path.Combine(_folder, "JMI-Serwer.exe");

            // Nothing was copied to this path, so the start itself fails with Win32Exception
            // rather than giving an exit code.
            Assert.Throws<Win32Exception>(() => new ProductsExchange(missing).ImportProducts());
            Assert.Throws<Win32Exception>(() => new DocumentsExchange(missing).ExportDocuments());
        }
    }
}
