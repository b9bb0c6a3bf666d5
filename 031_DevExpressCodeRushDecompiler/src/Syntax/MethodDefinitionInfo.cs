/*
 * Wraps one method row of assembly metadata and exposes what a declaration builder needs: name,
 * signature, body, parameters, attribute lists, modifiers, accessibility, operator and constructor
 * checks, and a documentation ID. Most derived values are computed on first read and kept in
 * private fields through the `x ?? (x = ...)` pattern. Because this is a struct, those cached
 * values and the Exclude* edits live only in the instance being used, and a copy taken earlier
 * does not see them. Explicit interface implementations are recognised from the private and
 * virtual flags, and this drives name trimming, accessibility and the interface lookup.
 */
namespace DevExpress.CodeRush.Decompiler.Syntax {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Reflection.Metadata;
    using Microsoft.CodeAnalysis;
    using Microsoft.CodeAnalysis.Editing;
    using DevExpress.CodeRush.Metadata;
    using DevExpress.CodeRush.Metadata.Attributes;
    using DevExpress.CodeRush.Metadata.DisplayText;
    using DevExpress.CodeRush.Metadata.MethodBody;
    using DevExpress.CodeRush.Metadata.Signatures;

    public struct MethodDefinitionInfo {
        readonly MethodDefinition definition;
        readonly MethodDefinitionHandle handle;
        readonly MethodAttributes attributes;
        readonly IAssemblyItem assembly;
        readonly TypeDefinitionInfo declaringType;
        string name;
        IMethodSignature signature;
        MethodBodyBlock bodyBlock;
        IEnumerable<IAttributeInfo> customAttributes;
        IEnumerable<IAttributeInfo> returnCustomAttributes;
        IEnumerable<IAttributeInfo> paramCustomAttributes;
        /// <summary>
        /// Nullable so that a computed false can be told apart from a value not computed yet.
        /// </summary>
        bool? isConstructor;
        bool? isOperator;
        IEnumerable<Parameter> parameters;

        /// <summary>
        /// Only the attribute flags are read up front; every other lazy field starts null so its
        /// property computes it on first access.
        /// </summary>
        public MethodDefinitionInfo(MethodDefinition definition, MethodDefinitionHandle handle, IAssemblyItem assembly, TypeDefinitionInfo declaringType) {
            this.definition = definition;
            this.handle = handle;
            this.attributes = this.definition.Attributes;
            this.assembly = assembly;
            this.declaringType = declaringType;
            this.name = null;
            this.signature = null;
            this.bodyBlock = null;
            this.isConstructor = null;
            this.isOperator = null;
            this.parameters = null;
            this.customAttributes = null;
            this.returnCustomAttributes = null;
            this.paramCustomAttributes = null;
        }
        /// <summary>
        /// In ECMA-335 metadata a parameter row with sequence number 0 describes the return value,
        /// not an argument, so it is skipped; the rest keep the order in which the metadata lists
        /// them.
        /// </summary>
        IEnumerable<Parameter> GetParameters() {
            var parameters = new List<Parameter>();
            foreach(var handle in definition.GetParameters()) {
                var parameter = assembly.Reader.GetParameter(handle);
                if(parameter.SequenceNumber == 0)
                    continue;
                parameters.Add(parameter);
            }
            return parameters;
        }
        MethodBodyBlock GetBodyBlock() {
            var peReader = assembly.PEReader;
            return InstructionParser.GetMethodBodyBlock(definition, peReader);
        }
        /// <summary>
        /// For an explicit implementation the metadata name carries the interface prefix, for
        /// example "System.IDisposable.Dispose"; everything up to the last dot is cut, leaving
        /// "Dispose". Other names are returned unchanged.
        /// </summary>
        string GetName() {
            var name = assembly.Reader.GetString(definition.Name);
            if(IsExplicitImplementer) {
                var index = name.LastIndexOf('.');
                if(index >= 0)
                    name = name.Substring(index + 1);
            }
            return name;
        }
        /// <summary>
        /// Returns the handle of the base interface whose display text equals the metadata name
        /// before its last dot. It returns null when the method is not an explicit implementer,
        /// when the name has no dot, or when no interface matches. Interfaces whose display text
        /// cannot be built are skipped rather than ending the search. The comparison is ordinal, so
        /// a match needs Build to spell the interface exactly as the name prefix does.
        /// </summary>
        public EntityHandle? GetInterfaceImplementedMember() {
            if(!IsExplicitImplementer)
                return null;
            var signature = assembly.Reader.GetString(definition.Name);
            var index = signature.LastIndexOf('.');
            if(index < 0)
                return null;
            var name = signature.Substring(0, index);
            var displayBuilder = new DisplayTextBuilder(Assembly);
            foreach(var handle in declaringType.BaseInterfaces) {
                string displayName;
                try {
                    displayName = displayBuilder.Build(handle,
                        DisplayTextOptions.FullName
                        |
                        DisplayTextOptions.MethodArgumentsWithParametersNames
                        |
                        DisplayTextOptions.ReferenceTypeKeyword,
                        Definition);
                }
                catch {
                    continue;
                }
                if(string.CompareOrdinal(name, displayName) == 0)
                    return handle;
            }
            return null;
        }
        /// <summary>
        /// Interface members get no modifiers at all. Static is left unset for members of a module
        /// type when supportsModule is true; in every other case it follows the metadata flag.
        /// </summary>
        public DeclarationModifiers GetDeclarationModifiers(bool supportsModule) {
            var result = new DeclarationModifiers();
            if(declaringType.IsInterface)
                return result;
            result = result
                .WithIsAbstract(Definition.IsAbstract())
                .WithIsVirtual(Definition.IsVirtual())
                .WithIsStatic(!(supportsModule && declaringType.IsModule) && Definition.IsStatic())
                .WithIsOverride(Definition.IsOverride());
            return result;
        }
        public MethodDefinition Definition => definition;
        public MethodDefinitionHandle Handle => handle;
        public IAssemblyItem Assembly => assembly;
        public TypeDefinitionInfo DeclaringType => declaringType;
        public string Name => name ?? (name = GetName());
        public IMethodSignature Signature => signature ?? (signature = SignatureParser.GetMethodSignature(assembly, definition));
        public ITypeSignature ReturnType => Signature.ReturnType;
        /// <summary>
        /// A null body block is not stored, so for a method without a body each read calls the
        /// parser again.
        /// </summary>
        public MethodBodyBlock BodyBlock => bodyBlock ?? (bodyBlock = GetBodyBlock());
        public IEnumerable<Parameter> Parameters => parameters ?? (parameters = GetParameters());
        public IEnumerable<IAttributeInfo> CustomAttributes => customAttributes ?? (customAttributes = definition.GetCustomAttributes(assembly));
        public IEnumerable<IAttributeInfo> ReturnCustomAttributes => returnCustomAttributes ?? (returnCustomAttributes = definition.GetReturnCustomAttributes(assembly));
        public IEnumerable<IAttributeInfo> ParamCustomAttributes => paramCustomAttributes ?? (paramCustomAttributes = definition.GetParamCustomAttributes(assembly));
        public bool HasBody => Definition.HasBody();
        /// <summary>
        /// Explicit implementations and interface members report NotApplicable; all other methods
        /// take their accessibility from the metadata flags.
        /// </summary>
        public Accessibility Accessibility => IsExplicitImplementer || declaringType.IsInterface ? Accessibility.NotApplicable : Definition.GetAccessibility();
        public bool IsStatic => definition.IsStatic();
        /// <summary>
        /// The combination of private and virtual is taken as the marker of an explicit interface
        /// implementation.
        /// </summary>
        public bool IsExplicitImplementer => Definition.IsPrivate() && Definition.Attributes.HasFlag(MethodAttributes.Virtual);
        /// <summary>
        /// Needs both the runtime special-name flag and a constructor name; the bool result is
        /// cached through the nullable field.
        /// </summary>
        public bool IsConstructor => isConstructor ?? (isConstructor = Definition.Attributes.HasFlag(MethodAttributes.RTSpecialName) && MetadataExt.IsConstructorName(Name)).Value;
        /// <summary>
        /// An operator is a special-name method whose name starts with "op_"; the check uses the
        /// flags captured in the constructor.
        /// </summary>
        public bool IsOperator => isOperator ?? (isOperator = attributes.HasFlag(MethodAttributes.SpecialName) && Name.StartsWith("op_")).Value;
        public bool IsPInvokeImpl => definition.Attributes.HasFlag(MethodAttributes.PinvokeImpl);
        /// <summary>
        /// Any nonzero implementation flag counts here.
        /// </summary>
        public bool IsExternMethodImpl => definition.ImplAttributes != 0;
        /// <summary>
        /// Reading BodyBlock may parse the body. A method counts as extern only when it also has no
        /// body block, so a P/Invoke-flagged method that has IL is not extern.
        /// </summary>
        public bool IsExtern => (IsPInvokeImpl || IsExternMethodImpl) && BodyBlock == null;
        public bool IsImplicitOperator => definition.IsImplicitOperator(Name);
        public bool IsExplicitOperator => definition.IsExplicitOperator(Name);
        public BinaryOperatorKind BinaryOperatorKind => definition.GetBinaryOperatorKind(Name);
        public UnaryOperatorKind UnaryOperatorKind => definition.GetUnaryOperatorKind(Name);
        public void ExcludeAttribute(string attributeFullName) {
            bool contains;
            ExcludeAttribute(attributeFullName, out contains);
        }
        /// <summary>
        /// Replaces the cached list with the result of Except for this name, which also sets
        /// contains. Later reads of CustomAttributes on this same struct instance return that
        /// result.
        /// </summary>
        public void ExcludeAttribute(string attributeFullName, out bool contains) {
            customAttributes = CustomAttributes.Except(attributeFullName, out contains);
        }
        public void ExcludeReturnAttribute(string attributeFullName) {
            bool contains;
            ExcludeReturnAttribute(attributeFullName, out contains);
        }
        /// <summary>
        /// Same as ExcludeAttribute, but applied to the return-value attribute list.
        /// </summary>
        public void ExcludeReturnAttribute(string attributeFullName, out bool contains) {
            returnCustomAttributes = ReturnCustomAttributes.Except(attributeFullName, out contains);
        }
        public void ExcludeParamAttribute(string attributeFullName) {
            bool contains;
            ExcludeParamAttribute(attributeFullName, out contains);
        }
        /// <summary>
        /// Same as ExcludeAttribute, but applied to the parameter attribute list.
        /// </summary>
        public void ExcludeParamAttribute(string attributeFullName, out bool contains) {
            paramCustomAttributes = ParamCustomAttributes.Except(attributeFullName, out contains);
        }
        /// <summary>
        /// The richer display options with parameter names and type keywords are used only when
        /// there are parameters; otherwise just FullName is requested. The text is then rewritten
        /// into documentation-ID form: spaces are removed, angle brackets become braces, '!'
        /// becomes a backtick, and ".." becomes ".#". For example, a display of "N.C..ctor" comes
        /// out as "M:N.C.#ctor".
        /// </summary>
        public string GetDocumentationId() {
            var displayName = Parameters.Any() ?
                MetadataExt.GetDisplayName(definition, assembly, DisplayTextOptions.FullName | DisplayTextOptions.MethodArgumentsWithParametersNames | DisplayTextOptions.ReferenceTypeKeyword) :
                MetadataExt.GetDisplayName(definition, assembly, DisplayTextOptions.FullName);
            displayName = displayName.Replace(" ", string.Empty);
            displayName = displayName.Replace('<', '{');
            displayName = displayName.Replace('>', '}');
            displayName = displayName.Replace('!', '`');
            displayName = displayName.Replace("..", ".#");
            return string.Format("M:{0}", displayName);
        }
        public SyntaxAnnotation NavLinkAnnotation => Annotations.NavLinkAnnotation(Assembly, Definition);
        public SyntaxAnnotation DeclarationAnnotation => Annotations.DeclarationAnnotation(Assembly, Definition);
    }
}
