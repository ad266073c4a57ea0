/*
 * Prints a fixed message to the console when DoSth is called.
 */
using System;

namespace TestLibs
{
    public class TestClassLib
    {
        public static void DoSth()
        {
            Console.WriteLine("Dosth...");
        }
    }
}
