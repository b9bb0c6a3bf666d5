/*
 * Holds the state of one decompose-parameter operation: the target method and parameter, its call
 * sites and its declarations, and from them it builds the replacement parameters for each
 * declaration. Declarations must be set before Parameters is first read, because the lazy build
 * walks them in two passes. The first pass collects distinct name and type pairs from every
 * Expression entry across all declarations. The second gives each declaration its own copy, with
 * names made unique against that declaration's locals.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;

using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.ChangeManager;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Text;

namespace DevExpress.CodeAnalysis.CrossLanguage.Refactorings.DecomposeParameter {
    class Context {
        /// <summary>
        /// Backing cache for Parameters; it stays null until the first read, and later changes to
        /// Declarations are not reflected after that.
        /// </summary>
        Dictionary<IMethodSymbol, SortedDictionary<string, Parameter>> parameters;
        public int ParameterIndex { get; set; }
        public IMethodSymbol MethodSymbol { get; set; }
        public IParameterSymbol ParameterSymbol { get; set; }
        public IEnumerable<Invocation> Invocations { get; set; }
        public IEnumerable<Declaration> Declarations { get; set; }

        public Dictionary<IMethodSymbol, SortedDictionary<string, Parameter>> Parameters
        {
            get {
                if(parameters == null)
                    parameters = GetAllParameters();
                return parameters;
            }
        }
        private Dictionary<IMethodSymbol, SortedDictionary<string, Parameter>> GetAllParameters() {
            var dictionary = new Dictionary<IMethodSymbol, SortedDictionary<string, Parameter>>();
            // Deduplicates by name plus type name, so the same member read in several declarations
            // yields a single candidate parameter.
            var parameters = new HashSet<Parameter>(new ParameterComparer());
            foreach(var declaration in Declarations) {
                foreach(var expression in declaration.Entries.OfType<Expression>()) {
                    var name = expression.Symbol.MetadataName.ToCamelCase();
                    var type = expression.Symbol.GetSymbolType();
                    var typeName = type.ToString();
                    // A value-type member read through conditional access yields a nullable value,
                    // so a type name like int becomes int? while reference types are left
                    // unchanged.
                    if(!type.IsReferenceType && expression.IsConditional)
                        typeName += "?";
                    parameters.Add(new Parameter { Name = name, Type = type, TypeName = typeName, Expression = expression });
                }
            }
            foreach(var declaration in Declarations) {
                var helper = DecomposeParameterHelper.ForKnownLanguage(declaration.Syntax.Language);
                var span = helper.GetMethodDeclarationSpan(declaration.Syntax);
                var methodBodySpanStart = helper.GetMethodBodySpanStart(declaration.Syntax);
                var @new = new SortedDictionary<string, Parameter>();
                foreach(var p in parameters) {
                    // Keyed by the original name, so if two candidates share a name but differ in
                    // type name, only the first one enumerated from the set is kept.
                    if(!@new.ContainsKey(p.Name)) {
                        // The stored Name can differ from the key when it would clash with a local
                        // inside this declaration's method span.
                        var uniqueName = declaration.Semantic.GetUniqueLocalName(span, methodBodySpanStart, p.Name);
                        @new.Add(p.Name, new Parameter { Name = uniqueName, Type = p.Type, TypeName = p.TypeName, Expression = p.Expression });
                    }
                }
                // Add throws if two declarations carry the same method symbol.
                dictionary.Add(declaration.Symbol, @new);
            }
            return dictionary;
        }
        public bool IsRecursiveInvocation(IMethodSymbol symbol) {
            // Constructors are never treated as recursive calls, even when their symbol is among
            // the declarations.
            if(symbol.MethodKind == MethodKind.Constructor || symbol.MethodKind == MethodKind.StaticConstructor)
                return false;
            return Declarations.Select(x => x.Symbol).Contains(symbol);
        }
        class ParameterComparer : IEqualityComparer<Parameter> {
            public bool Equals(Parameter x, Parameter y) {
                // Ordinal-free, culture-invariant comparison of both Name and TypeName;
                // GetHashCode below throws if either is null.
                return StringComparer.InvariantCulture.Equals(x.Name, y.Name) && StringComparer.InvariantCulture.Equals(x.TypeName, y.TypeName);
            }
            public int GetHashCode(Parameter obj) {
                return StringComparer.InvariantCulture.GetHashCode(obj.Name) ^ StringComparer.InvariantCulture.GetHashCode(obj.TypeName);
            }
        }
    }
}
