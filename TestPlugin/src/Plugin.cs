/*
 * A plugin type whose parameterless constructor calls TestClassLib.DoSth in TestLibs.
 */
namespace TestPlugin
{
    public class Plugin
    {
        public Plugin()
        {
            TestLibs.TestClassLib.DoSth();
        }
    }
}
