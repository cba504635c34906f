/*
 * Writes colored debug messages to the console. Each method saves the current foreground color,
 * switches to its own, writes the line and then restores the saved color, so later output keeps
 * the caller's color. The Conditional attribute means calls to these methods, including evaluation
 * of their message arguments, are left out when DEBUG is not defined where the call is compiled.
 */
using System;
using System.Diagnostics;

namespace ServiceModel.Utils
{
    internal static class ConsoleWriter
    {
        [Conditional("DEBUG")]
        public static void WriteLineDefault(string message)
        {
            ConsoleColor foreColor = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.White;
            Console.WriteLine(message);
            Console.ForegroundColor = foreColor;
        }

        [Conditional("DEBUG")]
        public static void WriteLineInfo(string message)
        {
            ConsoleColor foreColor = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine(message);
            Console.ForegroundColor = foreColor;
        }

        [Conditional("DEBUG")]
        public static void WriteLineWarning(string message)
        {
            ConsoleColor foreColor = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Yellow;
            Console.WriteLine(message);
            Console.ForegroundColor = foreColor;
        }

        [Conditional("DEBUG")]
        public static void WriteLineError(string message)
        {
            ConsoleColor foreColor = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Red;
            Console.WriteLine(message);
            Console.ForegroundColor = foreColor;
        }

        [Conditional("DEBUG")]
        public static void WriteLineOrange(string message)
        {
            ConsoleColor foreColor = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.DarkYellow;
            Console.WriteLine(message);
            Console.ForegroundColor = foreColor;
        }
    }
}
