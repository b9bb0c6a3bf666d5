/*
 * Turns metadata records (types, exported types, methods, fields, properties and events) into an
 * Accessibility value and then into an IconKind for the tree view, and adds a few helpers around
 * that work. Type and field accessibility is read from the visibility bits of their attributes,
 * while properties and events borrow the accessibility of one accessor method. Other helpers open
 * a file dialog for .dll and .exe files, sort tree rows by display name, and match a metadata name
 * against an assembly full name. The rest filter attributes by full name, detect backing fields
 * and compiler-generated getters by their instruction patterns, and collect syntax nodes from
 * instructions through a shared OptimizeContext.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Reflection;
using System.Reflection.Metadata;
using Microsoft.CodeAnalysis;
using DevExpress.CodeAnalysis;
using System.Collections.Generic;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Resolving;
using DevExpress.CodeRush.Metadata.Attributes;
using DevExpress.CodeRush.Decompiler.Syntax;
using DevExpress.CodeRush.Metadata.Analyze;
using DevExpress.CodeRush.Metadata.MethodBody;
using DevExpress.CodeRush.Decompiler.Optimize;
using DevExpress.CodeRush.Platform.Collections;
using DevExpress.CodeRush.Decompiler.DataModel;
using DevExpress.CodeRush.Wpf.TreeView;

namespace DevExpress.CodeRush.Decompiler {
    /// <summary>
    /// All members are static; the private icon helpers are reached only through the public
    /// GetIconKind overloads, so a new type kind needs both a helper and a case in the dispatcher
    /// below.
    /// </summary>
    public static class Extensions {
        /// <summary>
        /// The five type-kind helpers below follow one pattern: Protected and ProtectedOrInternal
        /// share the protected icon, and any other value, such as ProtectedAndInternal or
        /// NotApplicable, falls back to the public icon.
        /// </summary>
        static IconKind GetClassIconKind(Accessibility accessibility) {
            switch (accessibility) {
                case Accessibility.Public:
                    return IconKind.ClassPublic;
                case Accessibility.Internal:
                    return IconKind.ClassInternal;
                case Accessibility.Protected:
                case Accessibility.ProtectedOrInternal:
                    return IconKind.ClassProtected;
                case Accessibility.Private:
                    return IconKind.ClassPrivate;
                default:
                    return IconKind.ClassPublic;
            }
        }

        static IconKind GetDelegateIconKind(Accessibility accessibility) {
            switch (accessibility) {
                case Accessibility.Public:
                    return IconKind.DelegatePublic;
                case Accessibility.Internal:
                    return IconKind.DelegateInternal;
                case Accessibility.Protected:
                case Accessibility.ProtectedOrInternal:
                    return IconKind.DelegateProtected;
                case Accessibility.Private:
                    return IconKind.DelegatePrivate;
                default:
                    return IconKind.DelegatePublic;
            }
        }

        static IconKind GetEnumIconKind(Accessibility accessibility) {
            switch (accessibility) {
                case Accessibility.Public:
                    return IconKind.EnumPublic;
                case Accessibility.Internal:
                    return IconKind.EnumInternal;
                case Accessibility.Protected:
                case Accessibility.ProtectedOrInternal:
                    return IconKind.EnumProtected;
                case Accessibility.Private:
                    return IconKind.EnumPrivate;
                default:
                    return IconKind.EnumPublic;
            }
        }

        static IconKind GetInterfaceIconKind(Accessibility accessibility) {
            switch (accessibility) {
                case Accessibility.Public:
                    return IconKind.InterfacePublic;
                case Accessibility.Internal:
                    return IconKind.InterfaceInternal;
                case Accessibility.Protected:
                case Accessibility.ProtectedOrInternal:
                    return IconKind.InterfaceProtected;
                case Accessibility.Private:
                    return IconKind.InterfacePrivate;
                default:
                    return IconKind.InterfacePublic;
            }
        }

        static IconKind GetStructIconKind(Accessibility accessibility) {
            switch (accessibility) {
                case Accessibility.Public:
                    return IconKind.StructurePublic;
                case Accessibility.Internal:
                    return IconKind.StructureInternal;
                case Accessibility.Protected:
                case Accessibility.ProtectedOrInternal:
                    return IconKind.StructureProtected;
                case Accessibility.Private:
                    return IconKind.StructurePrivate;
                default:
                    return IconKind.StructurePublic;
            }
        }

        static IconKind GetModuleIconKind(Accessibility accessibility) {
            switch (accessibility) {
                case Accessibility.Public:
                    return IconKind.ModulePublic;
                case Accessibility.Internal:
                    return IconKind.ModuleInternal;
                case Accessibility.Protected:
                case Accessibility.ProtectedOrInternal:
                    return IconKind.ModuleProtected;
                case Accessibility.Private:
                    return IconKind.ModulePrivate;
                default:
                    return IconKind.ModulePublic;
            }
        }

        /// <summary>
        /// Picks the helper by kind and then by accessibility; an unknown kind is drawn as a class,
        /// e.g. (Enum, Private) gives EnumPrivate and any unlisted kind with Internal gives
        /// ClassInternal.
        /// </summary>
        static IconKind GetIconKind(TypeDefinitionKind kind, Accessibility accessibility) {
            switch (kind) {
                case TypeDefinitionKind.Class:
                    return GetClassIconKind(accessibility);
                case TypeDefinitionKind.Delegate:
                    return GetDelegateIconKind(accessibility);
                case TypeDefinitionKind.Enum:
                    return GetEnumIconKind(accessibility);
                case TypeDefinitionKind.Interface:
                    return GetInterfaceIconKind(accessibility);
                case TypeDefinitionKind.Struct:
                    return GetStructIconKind(accessibility);
                case TypeDefinitionKind.Module:
                    return GetModuleIconKind(accessibility);
                default:
                    return GetClassIconKind(accessibility);
            }
        }

        public static Accessibility GetAccessibility(this FieldDefinition fieldDefinition) {
            return GetAccessibility(fieldDefinition.Attributes);
        }

        /// <summary>
        /// Masks with MemberAccessMask so that other method flags (static, virtual and so on) don't
        /// affect the match; FamANDAssem and PrivateScope have no case and yield NotApplicable.
        /// </summary>
        public static Accessibility GetAccessibility(this MethodDefinition methodDefinition) {
            switch (methodDefinition.Attributes & MethodAttributes.MemberAccessMask) {
                case MethodAttributes.Private:
                    return Accessibility.Private;
                case MethodAttributes.Family:
                    return Accessibility.Protected;
                case MethodAttributes.Assembly:
                    return Accessibility.Internal;
                case MethodAttributes.FamORAssem:
                    return Accessibility.ProtectedOrInternal;
                case MethodAttributes.Public:
                    return Accessibility.Public;
                default:
                    return Accessibility.NotApplicable;
            }
        }

        /// <summary>
        /// Uses the getter when there is one and otherwise the setter, so a property whose getter
        /// is public and setter private reports Public.
        /// </summary>
        public static Accessibility GetAccessibility(this PropertyDefinition propertyDefinition, MetadataReader reader) {
            var accessors = propertyDefinition.GetAccessors();
            return GetAccessibility(accessors.Getter.IsNil ? reader.GetMethodDefinition(accessors.Setter) : reader.GetMethodDefinition(accessors.Getter));
        }

        /// <summary>
        /// Looks at the adder first, then the remover, and the raiser only when both are nil.
        /// </summary>
        public static Accessibility GetAccessibility(this EventDefinition eventDefinition, MetadataReader reader) {
            var accessors = eventDefinition.GetAccessors();
            return GetAccessibility(!accessors.Adder.IsNil ? reader.GetMethodDefinition(accessors.Adder) :
                !accessors.Remover.IsNil ? reader.GetMethodDefinition(accessors.Remover) : reader.GetMethodDefinition(accessors.Raiser));
        }

        public static Accessibility GetAccessibility(this TypeDefinition typeDefinition) {
            return GetAccessibility(typeDefinition.Attributes);
        }

        public static Accessibility GetAccessibility(this ExportedType type) {
            return GetAccessibility(type.Attributes);
        }

        /// <summary>
        /// Top-level types use the Public and NotPublic values and nested types use the Nested
        /// values, so both families map here; NestedFamANDAssem has no case and yields
        /// NotApplicable.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Accessibility GetAccessibility(this TypeAttributes attributes) {
            switch (attributes & TypeAttributes.VisibilityMask) {
                case TypeAttributes.NestedPrivate:
                    return Accessibility.Private;
                case TypeAttributes.NestedFamily:
                    return Accessibility.Protected;
                case TypeAttributes.NestedAssembly:
                    return Accessibility.Internal;
                // NestedFamORAssem has the same bit value as VisibilityMask, so this case is the
                // protected-or-internal nested type.
                case TypeAttributes.VisibilityMask:
                    return Accessibility.ProtectedOrInternal;
                case TypeAttributes.NestedPublic:
                    return Accessibility.Public;
                case TypeAttributes.Public:
                    return Accessibility.Public;
                case TypeAttributes.NotPublic:
                    return Accessibility.Internal;
                default:
                    return Accessibility.NotApplicable;
            }
        }

        /// <summary>
        /// Masks with FieldAccessMask so that static, literal and other field flags are ignored;
        /// FamANDAssem and PrivateScope yield NotApplicable.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static Accessibility GetAccessibility(this FieldAttributes attributes) {
            switch (attributes & FieldAttributes.FieldAccessMask) {
                case FieldAttributes.Private:
                    return Accessibility.Private;
                case FieldAttributes.Family:
                    return Accessibility.Protected;
                case FieldAttributes.Assembly:
                    return Accessibility.Internal;
                case FieldAttributes.FamORAssem:
                    return Accessibility.ProtectedOrInternal;
                case FieldAttributes.Public:
                    return Accessibility.Public;
                default:
                    return Accessibility.NotApplicable;
            }
        }

        /// <summary>
        /// Mapping for method icons; NotApplicable and ProtectedAndInternal fall back to the public
        /// method icon.
        /// </summary>
        public static IconKind GetIconKind(this MethodDefinition methodDefinition) {
            switch (GetAccessibility(methodDefinition)) {
                case Accessibility.Public:
                    return IconKind.MethodPublic;
                case Accessibility.Internal:
                    return IconKind.MethodInternal;
                case Accessibility.Protected:
                case Accessibility.ProtectedOrInternal:
                    return IconKind.MethodProtected;
                case Accessibility.Private:
                    return IconKind.MethodPrivate;
                default:
                    return IconKind.MethodPublic;
            }
        }

        /// <summary>
        /// The kind comes from the assembly while the accessibility comes only from the
        /// definition's attributes.
        /// </summary>
        public static IconKind GetIconKind(this TypeDefinition typeDefinition, IAssemblyItem assembly) {
            var accessibility = GetAccessibility(typeDefinition);
            var kind = typeDefinition.Kind(assembly);
            return GetIconKind(kind, accessibility);
        }

        public static IconKind GetIconKind(this ExportedType type, IAssemblyItem assembly) {
            var accessibility = GetAccessibility(type);
            var kind = type.Kind(assembly);
            return GetIconKind(kind, accessibility);
        }

        public static IconKind GetIconKind(this PropertyDefinition propertyDefinition, MetadataReader reader) {
            switch (GetAccessibility(propertyDefinition, reader)) {
                case Accessibility.Public:
                    return IconKind.PropertyPublic;
                case Accessibility.Internal:
                    return IconKind.PropertyInternal;
                case Accessibility.Protected:
                case Accessibility.ProtectedOrInternal:
                    return IconKind.PropertyProtected;
                case Accessibility.Private:
                    return IconKind.PropertyPrivate;
                default:
                    return IconKind.PropertyPublic;
            }
        }

        /// <summary>
        /// An enum member gets EnumItem whatever its access flags are; only other fields go on to
        /// the variable icons.
        /// </summary>
        public static IconKind GetIconKind(this FieldDefinition fieldDefinition, IAssemblyItem assembly) {
            if (fieldDefinition.IsEnumMember(assembly))
                return IconKind.EnumItem;

            switch (GetAccessibility(fieldDefinition)) {
                case Accessibility.Public:
                    return IconKind.VariablePublic;
                case Accessibility.Internal:
                    return IconKind.VariableInternal;
                case Accessibility.Protected:
                case Accessibility.ProtectedOrInternal:
                    return IconKind.VariableProtected;
                case Accessibility.Private:
                    return IconKind.VariablePrivate;
                default:
                    return IconKind.VariablePublic;
            }
        }

        public static IconKind GetIconKind(this EventDefinition eventDefinition, MetadataReader reader) {
            switch (GetAccessibility(eventDefinition, reader)) {
                case Accessibility.Public:
                    return IconKind.EventPublic;
                case Accessibility.Internal:
                    return IconKind.EventInternal;
                case Accessibility.Protected:
                case Accessibility.ProtectedOrInternal:
                    return IconKind.EventProtected;
                case Accessibility.Private:
                    return IconKind.EventPrivate;
                default:
                    return IconKind.EventPublic;
            }
        }

        /// <summary>
        /// With additionalFilter "*.dll" the result is "*.dll|*.dll|" followed by the fixed filter,
        /// so the extra entry uses the same text as label and pattern and is listed first; a null
        /// value adds nothing.
        /// </summary>
        public static string GetFilter(string additionalFilter) {
            var initial = "Executable Files(*.dll; *.exe)|*.dll; *.exe|All files(*.*) | *.*";
            return (additionalFilter == null ? string.Empty : string.Format("{0}|{1}|", additionalFilter, additionalFilter)) + initial;
        }

        /// <summary>
        /// files stays null unless the user confirms the dialog.
        /// </summary>
        public static bool OpenAssemblyDialog(out IEnumerable<string> files, string initialDir = null, string additionalFilter = null, bool multiselect = true) {
            files = null;
            var fileDialog = new Microsoft.Win32.OpenFileDialog();
            fileDialog.Multiselect = multiselect;
            fileDialog.Filter = GetFilter(additionalFilter);
            if (!string.IsNullOrEmpty(initialDir))
                fileDialog.InitialDirectory = initialDir;
            var result = fileDialog.ShowDialog();
            // ShowDialog returns a nullable bool, and both null and false count as cancel.
            if (!result.HasValue || !result.Value)
                return false;
            files = fileDialog.FileNames;
            return true;
        }

        /// <summary>
        /// Lazy filter over the given paths.
        /// </summary>
        public static IEnumerable<string> Libraries(this IEnumerable<string> paths) {
            foreach (var path in paths) {
                var extension = Path.GetExtension(path);
                // Path.GetExtension keeps the dot and the case, so this ordinal test passes ".dll"
                // and ".exe" but not ".DLL".
                if (extension == ".dll" || extension == ".exe")
                    yield return path;
            }
        }

        /// <summary>
        /// Rows are added one by one to a collection ordered by MetadataNameComparer, which
        /// compares DisplayName values.
        /// </summary>
        public static IEnumerable<IMetadataTreeListRow> Sort(this IEnumerable<IMetadataTreeListRow> rows) {
            var result = new Platform.Collections.SortedCollection<IMetadataTreeListRow>(new MetadataNameComparer());
            foreach (var row in rows) {
                result.SafeAdd(row);
            }
            return result;
        }

        /// <summary>
        /// Returns true when metadataFullName begins with the assembly's full name and a dot, and
        /// then name holds the name that matched; on every false result name is null.
        /// </summary>
        public static bool StartsWithAssemblyFullName(this string metadataFullName, IAssemblyItem initialAssembly, out string name) {
            if (string.IsNullOrEmpty(metadataFullName) || initialAssembly == null || initialAssembly.Resolver == null) {
                name = null;
                return false;
            }
            name = initialAssembly.FullName;
            var resolver = initialAssembly.Resolver;
            // The trailing dot means a prefix that is only part of a longer assembly name does not
            // match.
            var assemblyDeclaration = string.Format("{0}.", name);

            if (metadataFullName.StartsWith(assemblyDeclaration)) {
                return true;
            }

            // Fallback when the full-name prefix fails but the simple name still matches, in which
            // case the full name in the input may differ, for instance in the token.
            if (metadataFullName.StartsWith(initialAssembly.Name)) {
                var resolveInfo = resolver.CreateAssemblyInfo(initialAssembly);
                // Token of the initial assembly as a string; it is compared with the parsed token
                // as a prefix below.
                var token = resolveInfo.PublicKeyOrToken.GetPublicKeyToken().AsString();
                string nm, cn, cltr, tko;
                metadataFullName.ParseAssemblyFullName(out nm, out cn, out cltr, out tko);
                // Without a parsed token there is no way to match, so the method gives up.
                if (string.IsNullOrEmpty(tko)) {
                    name = null;
                    return false;
                }
                // The assembly is rebuilt from the parsed nm, cn and cltr with the initial
                // assembly's token, and its DisplayName then serves as the prefix for the last
                // test.
                if (nm == resolveInfo.Name && tko.StartsWith(token)) {
                    var resolved = resolver.CreateAssemblyInfo(nm, cn, cltr, token);
                    name = resolved.DisplayName;
                    assemblyDeclaration = string.Format("{0}.", name);
                    return metadataFullName.StartsWith(assemblyDeclaration);
                }
            }
            name = null;
            return false;
        }

        /// <summary>
        /// Reads the custom attributes through the assembly and passes on its reader for the name
        /// lookup.
        /// </summary>
        public static bool IsBackingField(this FieldDefinition definition, IAssemblyItem assembly) {
            return IsBackingField(definition, definition.GetCustomAttributes(assembly), assembly.Reader);
        }

        /// <summary>
        /// A backing field needs the Private flag test, a name that ends with "__BackingField" or
        /// starts with an underscore, and CompilerGeneratedAttribute; all three must hold.
        /// </summary>
        public static bool IsBackingField(this FieldDefinition definition, IEnumerable<IAttributeInfo> attributes, MetadataReader reader) {
            if (!definition.Attributes.HasFlag(FieldAttributes.Private))
                return false;
            var name = reader.GetString(definition.Name);
            // E.g. "<Name>k__BackingField" passes the name test and so does "_count", but "count"
            // fails.
            if (!name.EndsWith("__BackingField") && !name.StartsWith("_"))
                return false;
            return HasCompilerGenerated(attributes);
        }

        public static bool HasCompilerGenerated(this IEnumerable<IAttributeInfo> attributes) {
            return Find(attributes, "System.Runtime.CompilerServices.CompilerGeneratedAttribute") != null;
        }

        /// <summary>
        /// Linear search by exact full name; a null sequence or no match gives null, and null items
        /// are skipped.
        /// </summary>
        public static IAttributeInfo Find(this IEnumerable<IAttributeInfo> attributes, string fullName) {
            if (attributes == null)
                return null;
            foreach (var attribute in attributes)
                if (attribute != null && attribute.FullName == fullName)
                    return attribute;
            return null;
        }

        /// <summary>
        /// Passing null as fieldName means the getter may read any backing field.
        /// </summary>
        public static bool IsAutoImplementedPropertyGetter(this MethodDefinitionInfo methodDefinition) {
            return IsAutoImplementedPropertyGetter(methodDefinition, null);
        }
        /// <summary>
        /// Gets the field that a field-load instruction names, whether it is defined in this
        /// assembly or referenced from another; any other handle kind, or a member reference that
        /// is not a field, gives null.
        /// </summary>
        public static FieldDefinitionInfo GetFieldDefinitionInfoFromArgument(this Instruction instruction, IAssemblyItem assembly) {
            // The argument is cast straight to Handle, so the caller must pass an instruction that
            // has a metadata handle as its argument.
            var handle = (Handle)instruction.Argument;
            switch (handle.Kind) {
                case HandleKind.FieldDefinition: {
                        var definition = assembly.Reader.GetFieldDefinition((FieldDefinitionHandle)handle);
                        return new FieldDefinitionInfo(definition, assembly);
                    }
                // Method member references share this handle kind, which is why the reference kind
                // is checked before a field info is built.
                case HandleKind.MemberReference: {
                        var memberReference = assembly.Reader.GetMemberReference((MemberReferenceHandle)handle);
                        if (memberReference.GetKind() != MemberReferenceKind.Field)
                            return null;
                        return new FieldDefinitionInfo(memberReference, assembly);
                    }
            }
            return null;
        }
        /// <summary>
        /// A reference is paired with Assembly and a definition with DeclaringAssembly, so the
        /// signature is resolved against the assembly that holds the record.
        /// </summary>
        public static TypeSignatureInfo ToSignatureInfo(this TypeDefinitionInfo info) {
            if (info.IsReference)
                return new TypeSignatureInfo(info.Reference, info.Assembly);
            return new TypeSignatureInfo(info.Definition, info.DeclaringAssembly);
        }
        /// <summary>
        /// Matches a static getter body of exactly "ldsfld field; ret".
        /// </summary>
        static bool InstructionsReturnStaticField(List<Instruction> instructions, string fieldName, IAssemblyItem assembly) {
            if (instructions.Count != 2)
                return false;
            var first = instructions[0];
            if (first.TypeCode != InstructionTypeCode.Ldsfld)
                return false;
            var second = instructions[1];
            if (second.TypeCode != InstructionTypeCode.Ret)
                return false;
            return CheckFieldFromArgument(first, fieldName, assembly);
        }
        /// <summary>
        /// A non-empty fieldName must match ordinally and case-sensitively; in either case the
        /// loaded field must also be a backing field.
        /// </summary>
        static bool CheckFieldFromArgument(Instruction instruction, string fieldName, IAssemblyItem assembly) {
            var info = instruction.GetFieldDefinitionInfoFromArgument(assembly);
            // The name is checked first because only the backing-field test remains once it
            // passes.
            if (!string.IsNullOrEmpty(fieldName) && string.CompareOrdinal(info.Name, fieldName) != 0)
                return false;
            return info.IsBackingField();
        }
        /// <summary>
        /// Matches an instance getter body of exactly "ldarg.0; ldfld field; ret", which loads the
        /// field from this.
        /// </summary>
        static bool InstructionsReturnField(List<Instruction> instructions, string fieldName, IAssemblyItem assembly) {
            if (instructions.Count != 3)
                return false;
            var first = instructions[0];
            if (first.TypeCode != InstructionTypeCode.Ldarg_0)
                return false;
            var second = instructions[1];
            if (second.TypeCode != InstructionTypeCode.Ldfld)
                return false;
            var third = instructions[2];
            if (third.TypeCode != InstructionTypeCode.Ret)
                return false;
            return CheckFieldFromArgument(second, fieldName, assembly);
        }
        /// <summary>
        /// Requires a body, CompilerGeneratedAttribute on the method, and one of the two exact
        /// instruction patterns; anything longer or different returns false.
        /// </summary>
        public static bool IsAutoImplementedPropertyGetter(this MethodDefinitionInfo methodDefinition, string fieldName) {
            if (!methodDefinition.HasBody)
                return false;
            if (Find(methodDefinition.CustomAttributes, "System.Runtime.CompilerServices.CompilerGeneratedAttribute") == null)
                return false;
            // Instructions for which IsEmptyBr is true are dropped before counting, so they don't
            // break the exact-length patterns.
            var instructions = new List<Instruction>(InstructionParser.Parse(methodDefinition.BodyBlock).Where(i => !i.IsEmptyBr()));
            var assembly = methodDefinition.Assembly;
            // A static getter can only read a static field, so the static pattern is chosen by the
            // method's own flag.
            if (methodDefinition.IsStatic)
                return InstructionsReturnStaticField(instructions, fieldName, assembly);
            else
                return InstructionsReturnField(instructions, fieldName, assembly);
        }
        /// <summary>
        /// Same filter with the contains flag thrown away.
        /// </summary>
        public static IEnumerable<IAttributeInfo> Except(this IEnumerable<IAttributeInfo> attributes, List<string> fullNames) {
            bool contains;
            return attributes.Except(fullNames, out contains);
        }
        public static IEnumerable<IAttributeInfo> Except(this IEnumerable<IAttributeInfo> attributes, string fullName, out bool contains) {
            return attributes.Except(new List<string>() { fullName }, out contains);
        }
        /// <summary>
        /// Eager split: the result is a new list in the original order without any attribute whose
        /// full name is listed, and contains is true if at least one was dropped.
        /// </summary>
        public static IEnumerable<IAttributeInfo> Except(this IEnumerable<IAttributeInfo> attributes, List<string> fullNames, out bool contains) {
            var result = new List<IAttributeInfo>();
            contains = false;
            foreach (var attribute in attributes) {
                if (fullNames.Contains(attribute.FullName))
                    contains = true;
                else
                    result.Add(attribute);
            }
            return result;
        }
        /// <summary>
        /// Each instruction goes through context.ProcessInstruction in order; instructions that
        /// yield no node are skipped.
        /// </summary>
        internal static IEnumerable<Microsoft.CodeAnalysis.SyntaxNode> BuildSyntaxNodes(this IEnumerable<Instruction> instructions, OptimizeContext context) {
            var result = new List<Microsoft.CodeAnalysis.SyntaxNode>();
            foreach (var instruction in instructions) {
                var node = context.ProcessInstruction(instruction);
                if (node == null)
                    continue;
                // A node the context puts in AdditionalNode goes before the current node and is
                // then cleared; if ProcessInstruction returns null it is not cleared, so it is
                // emitted before the next non-null node.
                if (context.AdditionalNode != null) {
                    result.Add(context.AdditionalNode);
                    context.AdditionalNode = null;
                }
                result.Add(node);
            }
            return result;
        }
        /// <summary>
        /// Any exception while enumerating gives an empty list, and items read before the failure
        /// are dropped.
        /// </summary>
        public static IEnumerable<T> ToListSafe<T>(this IEnumerable<T> list) {
            try {
                return list.ToList();
            } catch {
                return new List<T>();
            }
        }
    }
}
