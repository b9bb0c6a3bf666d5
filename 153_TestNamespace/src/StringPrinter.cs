/*
 * Writes a given string to the console, followed by a line terminator.
 */
using System;

namespace TestNamespace
{
    internal class StringPrinter
    {
        public void ShowString(string str)
        {
            Console.WriteLine(str);
        }
    }
}
