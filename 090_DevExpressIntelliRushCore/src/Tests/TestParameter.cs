/*
 * Carries a parameter's name, type name and out/ref flags as plain settable values.
 */
namespace DevExpress.IntelliRush.Core.Tests {
    class TestParameter : IParameter {
        public string Name { get; set; }
        public string TypeName { get; set; }
        public bool IsOut { get; set; }
        public bool IsRef { get; set; }
    }
}
