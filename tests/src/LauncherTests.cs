/*
 * End-to-end tests that run the published TestConsole launcher as a separate dotnet process and
 * check its exit code and standard output. Each test has the shared Parts fixture copy chosen
 * published parts into chosen subfolders of a fresh folder, then runs the launcher there.
 */
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using Xunit;

namespace Tests
{
    /// <summary>
    /// xUnit builds one Parts for the whole class and disposes it afterwards, so publishing happens
    /// once.
    /// </summary>
    public class LauncherTests : IClassFixture<Parts>
    {
        readonly Parts parts;

        public LauncherTests(Parts parts)
        {
            this.parts = parts;
        }

        [Fact]
        public void TestConsoleRunsMainEntryFromLibs()
        {
            var dir = parts.Layout(("TestConsole", ""), ("TestLibs", "libs"));
            var (code, output) = Parts.Run(Path.Combine(dir, "TestConsole.dll"));
            Assert.Contains("MainEntry...", output);
            Assert.Equal(0, code);
        }

        [Fact]
        public void TestConsoleLoadsPluginThatSharesLoadedTestLibs()
        {
            var dir = parts.Layout(("TestConsole", ""), ("TestLibs", "libs"), ("TestPlugin", "plugins"));
            var (code, output) = Parts.Run(Path.Combine(dir, "TestConsole.dll"), "one", "two");
            // Exact match: the plugin's type name precedes Dosth..., nothing else is printed, and
            // lines end in \n.
            Assert.Equal("MainEntry...\nTestPlugin.Plugin\nDosth...\n", output);
            Assert.Equal(0, code);
        }

        [Fact]
        public void TestConsoleSkipsPluginClassesItCannotCreate()
        {
            var dir = parts.Layout(("TestConsole", ""), ("TestLibs", "libs"), ("TestPlugin", "plugins"));
            Directory.CreateDirectory(Path.Combine(dir, "other"));
            // A second assembly, also named TestPlugin and saved under other, holds two public
            // types that cannot be created directly: an open generic, and one whose only
            // constructor takes an int.
            var plugin = new PersistedAssemblyBuilder(new AssemblyName("TestPlugin"), typeof(object).Assembly);
            var module = plugin.DefineDynamicModule("TestPlugin");
            var generic = module.DefineType("Generic", TypeAttributes.Public);
            generic.DefineGenericParameters("T");
            generic.DefineDefaultConstructor(MethodAttributes.Public);
            generic.CreateType();
            var withArgument = module.DefineType("WithArgument", TypeAttributes.Public);
            withArgument.DefineConstructor(MethodAttributes.Public, CallingConventions.Standard, new[] { typeof(int) }).GetILGenerator().Emit(OpCodes.Ret);
            withArgument.CreateType();
            plugin.Save(Path.Combine(dir, "other", "TestPlugin.dll"));
            var (code, output) = Parts.Run(Path.Combine(dir, "TestConsole.dll"));
            // Both names must appear in this order, and Dosth... must still appear.
            Assert.Contains("Generic\nWithArgument\n", output);
            Assert.Contains("Dosth...", output);
            Assert.Equal(0, code);
        }

        [Fact]
        public void TestConsoleWithoutTestLibsSaysNoLibs()
        {
            var dir = parts.Layout(("TestConsole", ""));
            var (code, output) = Parts.Run(Path.Combine(dir, "TestConsole.dll"));
            Assert.Contains("no libs", output);
            // Missing TestLibs must produce this message and exit code 255.
            Assert.Equal(255, code);
        }

        [Fact]
        public void TestLibsBesideLauncherWinsOverLibs()
        {
            // The 001_TestLibs copy beside the launcher should take precedence over TestLibs in
            // libs, so MainEntry... never prints and the exit code is 2.
            var dir = parts.Layout(("TestConsole", ""), ("001_TestLibs", ""), ("TestLibs", "libs"));
            var (code, output) = Parts.Run(Path.Combine(dir, "TestConsole.dll"));
            Assert.DoesNotContain("MainEntry...", output);
            Assert.Equal(2, code);
        }

        [Fact]
        public void TestConsoleWithoutMainEntryTypeFails()
        {
            var dir = parts.Layout(("TestConsole", ""));
            // TestLibs.dll here is a copy of TestConsole.dll, so the file exists but lacks
            // TestLibs.MainEntry.
            File.Copy(Path.Combine(dir, "TestConsole.dll"), Path.Combine(dir, "TestLibs.dll"));
            var (code, output) = Parts.Run(Path.Combine(dir, "TestConsole.dll"));
            Assert.Contains("Failed find type TestLibs.MainEntry in", output);
            Assert.Equal(255, code);
        }

        [Fact]
        public void TestConsoleWithRefRunsMainEntry()
        {
            // Runs straight from the published folder, without Layout.
            var (code, output) = Parts.Run(Path.Combine(parts.Published("TestConsoleWithRef"), "TestConsoleWithRef.dll"), "one", "two");
            Assert.Contains("MainEntry...", output);
            Assert.Equal(0, code);
        }
    }
}
