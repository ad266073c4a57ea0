/*
 * Main returns exit code 2 without reading args; DoSth prints one fixed console line.
 */
using System;

namespace TestLibs
{
	public class MainEntry
	{
		public static int Main(string[] args)
		{
			return 2;
		}
	}

	public class TestClassLib
	{
		public static void DoSth()
		{
			Console.WriteLine("Do this and that");
		}
	}
}
