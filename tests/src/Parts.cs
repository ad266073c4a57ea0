/*
 * The constructor runs dotnet publish for each part into root, Layout copies published files into
 * a fresh random folder per call, Run returns a dotnet process's exit code and standard output,
 * and Dispose removes root.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

namespace Tests
{
    /// <summary>
    /// Publishes every part once into a temporary folder and lays them out as the README does.
    /// </summary>
    public class Parts : IDisposable
    {
        readonly string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public Parts()
        {
            // Three levels up from this source file's compile-time path, past src and tests, is
            // the folder holding each part's project.
            var repo = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetDirectoryName(SourceFile())));
            foreach (var part in new[] { "001_TestLibs", "TestConsoleWithRef", "TestLibs", "TestConsole", "TestPlugin" })
            {
                var (code, output) = Run("publish", Path.Combine(repo, part), "-o", Published(part));
                if (code != 0)
                {
                    // A failed publish fails the fixture, with the publish output as the message.
                    throw new Exception(output);
                }
            }
        }

        static string SourceFile([CallerFilePath] string path = "")
        {
            return path;
        }

        public string Published(string part)
        {
            return Path.Combine(root, "published", part);
        }

        public string Layout(params (string part, string folder)[] copies)
        {
            var dir = Path.Combine(root, Path.GetRandomFileName());
            foreach (var (part, folder) in copies)
            {
                Directory.CreateDirectory(Path.Combine(dir, folder));
                foreach (var file in Directory.GetFiles(Published(part)))
                {
                    // Only top-level files are copied, and a file name already present in the
                    // target folder makes File.Copy throw.
                    File.Copy(file, Path.Combine(dir, folder, Path.GetFileName(file)));
                }
            }
            return dir;
        }

        public static (int code, string output) Run(params string[] args)
        {
            var info = new ProcessStartInfo("dotnet", args) { RedirectStandardOutput = true };
            using var process = Process.Start(info);
            // Reading stdout to the end before waiting keeps a full pipe from blocking the child.
            var output = process.StandardOutput.ReadToEnd();
            process.WaitForExit();
            return (process.ExitCode, output);
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }
    }
}
