/*
 * Static console helpers that write text in one of four configurable colours, with an optional
 * trailing newline. Info, Warning and Error set their colour, write, then switch the foreground
 * back to StandardColor, so later output is standard-coloured. Standard and StampedStd only set
 * the standard colour. The foreground colour is process-wide console state shared by every caller.
 */
using System;

namespace ZenveTraApi.Infrastructure
{
    /// <summary>
    /// Prints text Message in colorful way
    /// </summary>
    public static class MessagePrinter
    {
        /// <summary>
        /// default is green
        /// </summary>
        public static ConsoleColor StandardColor { get; set; } = ConsoleColor.Green;

        /// <summary>
        /// default is cyan
        /// </summary>
        public static ConsoleColor InfoColor { get; set; } = ConsoleColor.Cyan;

        /// <summary>
        /// default is yellow
        /// </summary>
        public static ConsoleColor WarningColor { get; set; } = ConsoleColor.Yellow;

        /// <summary>
        /// default is red
        /// </summary>
        public static ConsoleColor ErrorColor { get; set; } = ConsoleColor.Red;

        public static void StampedStd(string fragment, bool lineFeed = true)
        {
            {
                Console.ForegroundColor = StandardColor;
                // Prefixes the text with the local time in the current culture's default format
                // and a " | " separator.
                Console.Write($"{DateTime.Now} | {fragment}");
                // With lineFeed false, the next call continues the same line. Callers can build
                // one line over several calls and close it with an empty fragment.
                if (lineFeed) Console.WriteLine();
            }

        }

        public static void Standard(string fragment, bool lineFeed = true)
        {
            {
                Console.ForegroundColor = StandardColor;
                Console.Write($"{fragment}");
                if (lineFeed) Console.WriteLine();
            }
        }

        public static void Info(string fragment, bool lineFeed = true)
        {
            {
                Console.ForegroundColor = InfoColor;
                Console.Write($"{fragment}");
                if (lineFeed) Console.WriteLine();
                Console.ForegroundColor = StandardColor;
            }
        }

        public static void Warning(string fragment, bool lineFeed = true)
        {
            {
                Console.ForegroundColor = WarningColor;
                Console.Write($"{fragment}");
                if (lineFeed) Console.WriteLine();
                Console.ForegroundColor = StandardColor;
            }
        }

        public static void Error(string fragment, bool lineFeed = true)
        {
            {
                Console.ForegroundColor = ErrorColor;
                Console.Write($"{fragment}");
                if (lineFeed) Console.WriteLine();
                Console.ForegroundColor = StandardColor;
            }
        }
    }
}
