using System;
using System.Diagnostics;
using System.IO;

namespace ZenveTraApiImporter
{
    /// <summary>
    /// Runs the external exchange tool with the export argument and returns its exit code; the
    /// caller interprets the code.
    /// </summary>
    public class DocumentsExchange
    {
        private string importApp;
        private string arguments;


        /// <summary>
        /// Null or empty values fall back to the relative tool path and "ExportDocuments".
        /// </summary>
        public DocumentsExchange(string ImportApp = null, string Arguments = null)
        {
            //Firstly use arguments, if its empty then use value settings in module

            if (string.IsNullOrEmpty(ImportApp))
                importApp = @".\ZenveTraAPIExchange\JMI-Serwer.exe";
            else
                this.importApp = ImportApp;

            if (string.IsNullOrEmpty(Arguments))
                arguments = @"ExportDocuments";
            else
                this.arguments = Arguments;
        }

        /// <summary>
        /// Run process for exporting documents from database
        /// </summary>
        public int ExportDocuments()
        {
            // WorkingDirectory is taken from the path with the ".\" prefix expanded, so a
            // relative default yields the tool's folder under the application base directory.
            try
            {   
                //Convert file path to full work path
                importApp = importApp.Replace(@".\", AppDomain.CurrentDomain.BaseDirectory);

                //Starting process for export documents
                var startInfo = new ProcessStartInfo { WorkingDirectory = Path.GetDirectoryName(importApp) };
                startInfo.FileName = importApp;
                startInfo.Arguments = arguments;
                var p = Process.Start(startInfo);
                // WaitForInputIdle throws InvalidOperationException if the tool has no graphical
                // interface, which ends the call before WaitForExit.
                p.WaitForInputIdle();
                p.WaitForExit();

                // ExitCode is read only after WaitForExit, so it is always available here.
                return p.ExitCode;
            }
            catch (Exception e)
            {
                throw e;
            }
            
        }
    }
}
