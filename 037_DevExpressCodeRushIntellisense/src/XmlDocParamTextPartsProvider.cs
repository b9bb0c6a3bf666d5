/*
 * Declares the method and parameter shapes used by the completion code. A method exposes its
 * underlying element, its name, its parent type name, whether it is an extension method, and its
 * parameters. A parameter exposes its name and type name, its out, ref and optional flags, whether
 * it has a default value, and that value.
 */
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Intellisense.IntelliRush;
using DevExpress.CodeRush.Intellisense.UI;

namespace DevExpress.CodeRush.Intellisense {
    public interface IMethod {
        object Element { get; }
        string Name { get; }
        string ParentTypeName { get; }
        bool IsExtensionMethod { get; }
        IEnumerable<IParameter> Parameters { get; }
    }

    public interface IParameter {
        string Name { get; }
        string TypeName { get; }
        bool IsOut { get; }
        bool IsRef { get; }
        bool IsOptional { get; }
        bool HasDefaultValue { get; }
        object DefaultValue { get; }
    }
}
