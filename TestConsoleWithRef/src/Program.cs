namespace TestConsoleWithRef
{
    class Program
    {
        static int Main(string[] args)
        {
            // Forwards the unmodified argument array and exits with the library's result.
            return TestLibs.MainEntry.Main(args);

        }
    }   
}
