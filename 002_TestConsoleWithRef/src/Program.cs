namespace TestConsoleWithRef
{
    class Program
    {
        static void Main(string[] args)
        {
            // Forwards the unmodified argument array; all real work happens in the library.
            TestLibs.MainEntry.Main(args);

        }
    }   
}
