/*
 * Declares a host class whose private nested type holds one settable integer property.
 */
namespace TestNamespace
{
    internal class NestingHost
    {
        private class NestedClass
        {
            public int MyProperty { get; set; }
        }
    }
}
