using System;
using System.Diagnostics;
using System.IO;

namespace ZenveTraApiImporter
{
    /// <summary>
    /// Runs the external exchange tool with the import argument, which loads product data into the
    /// database, and returns its exit code.
    /// </summary>
    public class ProductsExchange
    {
    private string importApp;
    private string arguments;


        /// <summary>
        /// Null or empty values fall back to the relative tool path and "ImportProducts".
        /// </summary>
        public ProductsExchange(string ImportApp = null, string Arguments = null)
        {
            //Firstly use arguments, if its empty then use value settings in module
    
            if (string.IsNullOrEmpty(ImportApp))
                importApp = @".\ZenveTraAPIExchange\JMI-Serwer.exe";
            else
                this.importApp = ImportApp;

            if (string.IsNullOrEmpty(Arguments))
                arguments = @"ImportProducts";
            else
                this.arguments = Arguments;
    }

        /// <summary>
        /// Run process for importing products and inject data to database tables
        /// </summary>
        public int ImportProducts()
        {
            // WorkingDirectory is taken from the path with the ".\" prefix expanded, so a
            // relative default yields the tool's folder under the application base directory.
            try
            {   
                //Convert file path to full work path
                importApp = importApp.Replace(@".\", AppDomain.CurrentDomain.BaseDirectory);

                //Synchronous starting process for import products
                var startInfo = new ProcessStartInfo { WorkingDirectory = Path.GetDirectoryName(importApp) };
                startInfo.FileName = importApp;
                startInfo.Arguments = arguments;
                var p = Process.Start(startInfo);
                // WaitForInputIdle needs a process with a message loop; a console-only tool makes
                // it throw InvalidOperationException.
                p.WaitForInputIdle();
                p.WaitForExit();

                // The call blocks until the tool exits, so the caller gets the final exit code.
                return p.ExitCode;
            }
            catch (Exception e)
            {
                throw e;
            }            
        }
    }
}
