/*
 * Lists kinds of code, such as variables, new instances, fields, methods, properties, constants,
 * casts and classes, most with a static counterpart; None comes first, so it is the default value
 * 0.
 */
using DevExpress.CodeRush.StructuralParser;

namespace FeatureAdvisor
{
    public enum TypeShotcutPrefix
    {
        None,
        Variable,
        VariableStatic,
        NewInstance,
        NewInstanceStatic,
        ReadOnlyField,
        ReadOnlyFieldStatic,
        Method,
        MethodStatic,
        Property,
        IndexerProperty,
        PropertyStatic,
        ReadOnlyProperty,
        ReadOnlyPropertyStatic,
        WriteOnlyProperty,
        WriteOnlyPropertyStatic,
        AutoImplementedProperty,
        AutoImplementedPropertyStatic,
        TypeReference,
        Constant,
        TypeCast,
        Class
    }
}
