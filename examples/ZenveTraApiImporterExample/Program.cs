using System;
using System.IO;
using ZenveTraApiImporter;

namespace ZenveTraApiImporterExample
{
    /// <summary>
    /// Runs the exchange tool given as the argument with ImportProducts and ExportDocuments.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            var tool = Path.GetFullPath(args[0]);
            Console.WriteLine($"ImportProducts exit code: {new ProductsExchange(tool).ImportProducts()}");
            Console.WriteLine($"ExportDocuments exit code: {new DocumentsExchange(tool).ExportDocuments()}");
        }
    }
}
