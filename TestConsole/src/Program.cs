/*
 * Finds TestLibs.dll next to the running assembly or in its libs subfolder, loads it, and calls
 * the public static Main on TestLibs.MainEntry with the command-line arguments, using the result
 * as the exit code and -1 on any lookup failure.
 */
using System;
using System.IO;
using System.Reflection;

namespace TestConsole;

class Program {
    static readonly string TypeName = "TestLibs.MainEntry";
    static readonly string MethodName = "Main";

    static int Main(string[] args) {
        var location = typeof(Program).Assembly.Location;
        var root = Path.GetDirectoryName(location);
        // The root copy is tried first, and the first existing file decides the outcome: a missing
        // type or method returns without trying the libs copy.
        string[] paths = { Path.Combine(root, "TestLibs.dll"), Path.Combine(root, @"libs/TestLibs.dll") };
        foreach (var path in paths) {
            if (File.Exists(path)) {
                var asm = LoadEntryAssembly(path);
                if (asm != null) {
                    var t = asm.GetType(TypeName);
                    if (t == null) {
                        Console.WriteLine($"Failed find type {TypeName} in {asm.Location}");
                        return -1;
                    }
                    var m = t.GetMethod(MethodName, BindingFlags.Static | BindingFlags.Public);
                    if (m == null) {
                        Console.WriteLine($"Failed find method:{MethodName} on {TypeName} in {asm.Location}");
                        return -1;
                    }
                    // args is wrapped in an object array so it is passed as one string[]
                    // parameter, and the cast needs an int result.
                    return (int)(m.Invoke(null, new object[] { args })!);
                }
            }
        }
        Console.WriteLine("no libs");
        return -1;
    }
    static Assembly LoadEntryAssembly(string path) {
        return Assembly.LoadFile(path);
    }
}
