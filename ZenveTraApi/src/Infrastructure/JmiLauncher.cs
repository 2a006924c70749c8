/*
 * Runs an external executable with one command-line argument and blocks until it exits. It returns
 * the exit code, or -1 when starting or waiting threw. The two public methods differ only in the
 * default argument they pass to the shared launcher.
 */
using System;
using Microsoft.Extensions.Logging;
using System.Diagnostics;
using System.IO;

namespace ZenveTraApi.Infrastructure
{
    public class JmiLauncher
    {
        private ILogger _logger;

        public JmiLauncher(ILogger logger)
        {
            _logger = logger;
        }

        public int LaunchDocumentsExport(
            string path,
            string workingDirectory,
            string defaultCommand = "ExportDocuments")
        {
            return LaunchWithParameter(path, workingDirectory, defaultCommand);
        }
        
        public int LaunchProductImport(
            string path,
            string workingDirectory,
            string defaultCommand = "ImportProducts")
        {
            return LaunchWithParameter(path, workingDirectory, defaultCommand);
        }

        int LaunchWithParameter(string path, string workingDirectory,  string parameter)
        {
            var startInfo = new ProcessStartInfo();
            startInfo.CreateNoWindow = false;
            startInfo.UseShellExecute = true;
            startInfo.FileName = path;
            startInfo.Arguments = parameter;
            startInfo.WorkingDirectory = workingDirectory;


            try
            {


                using var exeProcess = Process.Start(startInfo);
                // WaitForExit has no timeout, so the calling thread is held for the whole run of
                // the external program.
                exeProcess.WaitForExit();
                var ret = exeProcess.ExitCode;
                return ret;
            }
            catch (Exception ex)
            {
                // The message carries the directory, executable and argument, so the failing
                // launch can be repeated by hand.
                string msg = "Error in LaunchWithParameter=" + ex.Message + $" Path={workingDirectory} ExeName={path} Parameters={parameter}";
                MessagePrinter.Error(msg);
                _logger.LogError(msg);
            }

            // Reached only after an exception has been printed and logged.
            return -1;
        }

    }
}
