/*
 * Describes a type by namespace, name and generic arguments, or as an array or pointer wrapping an
 * inner description, and resolves that description to type elements in the active CodeRush
 * solution. Resolution goes through FindTypeByName, which scans every project and each of its
 * assembly references and collapses duplicates with TypeComparer; referenced-assembly hits can be
 * passed through a helper that shares one static cache. A description without a namespace can be
 * completed later: CanMerge tests compatibility and Merge copies the other description's fields
 * in. Equality is structural and ignores the per-instance Id.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Decompiler;

namespace DevExpress.CodeRush.Core.CallStack {
    public class TypeInfo: IEquatable<TypeInfo> {
        /// <summary>
        /// Shared by all instances and handed to the helper in FindTypeByName on each
        /// referenced-assembly hit.
        /// </summary>
        static DecompilerCache _Cache = new DecompilerCache();
        static IEqualityComparer<ITypeElement> _TypeComparer = new TypeComparer();

        /// <summary>
        /// Built by the private constructor, so all properties are null or false, and
        /// NavigationName and ToString return null.
        /// </summary>
        public static readonly TypeInfo Empty = new TypeInfo();

        /// <summary>
        /// Unique per instance and ignored by Equals and GetHashCode, so two equal descriptions
        /// still carry different Ids.
        /// </summary>
        string _Id = Guid.NewGuid().ToString();

        public TypeInfo(string name) {
            Name = name;
        }
        /// <summary>
        /// The generic arguments are copied into a new list. A null sequence leaves
        /// GenericArguments null, which IsGeneric treats the same as an empty list.
        /// </summary>
        public TypeInfo(string @namespace, string name, IEnumerable<TypeInfo> genericArguments) {
            Namespace = @namespace;
            Name = name;
            if (genericArguments != null)
                GenericArguments = new List<TypeInfo>(genericArguments);
        }
        /// <summary>
        /// Array wrapper: IsArray holds only when arrayString is non-empty. Namespace and Name stay
        /// null, so the navigation name comes from inner.
        /// </summary>
        public TypeInfo(TypeInfo inner, string arrayString) {
            BaseType = inner;
            ArrayString = arrayString;
        }
        public TypeInfo(TypeInfo inner, bool isPointer) {
            BaseType = inner;
            IsPointer = isPointer;
        }
        private TypeInfo() {
        }
        public string Id { get { return _Id; } }
        public string Namespace { get; private set; }
        public string Name { get; private set; }
        /// <summary>
        /// Arrays and pointers take the name of the innermost named type, so an array of pointers
        /// to System.Int32 navigates to "System.Int32". A wrapper with no inner yields an empty
        /// string. Without a namespace, only Name is returned, and it may be null.
        /// </summary>
        public string NavigationName {
            get {
                if (IsPointer || IsArray) {
                    if (BaseType != null)
                        return BaseType.NavigationName;
                    return string.Empty;
                }
                if (string.IsNullOrEmpty(Namespace))
                    return Name;
                else
                    return Namespace + "." + Name;
            }
        }
        public TypeInfo BaseType { get; private set; }
        public IList<TypeInfo> GenericArguments { get; private set; }
        public bool IsGeneric { get { return GenericArguments != null && GenericArguments.Count > 0; } }
        public string ArrayString { get; private set; }
        public bool IsArray { get { return !string.IsNullOrEmpty(ArrayString); } }
        public bool IsPointer { get; private set; }
        /// <summary>
        /// Only the namespace counts, so a description with a namespace is fully defined even when
        /// its generic arguments are not, and Merge will no longer change it.
        /// </summary>
        public bool IsFullyDefined { get { return !string.IsNullOrEmpty(Namespace); } }
        public IEnumerable<ITypeElement> GetMatchingTypeElements(SearchReason reason) {
            return GetMatchingTypeElements(string.Empty, reason);
        }
        /// <summary>
        /// Returns null when there is no source service or active solution. For analysis, an array
        /// is looked up as System.Array. A type found in the given file is returned alone.
        /// Otherwise, or when fileName is empty, the whole solution is searched and referenced hits
        /// go through the helper.
        /// </summary>
        public IEnumerable<ITypeElement> GetMatchingTypeElements(string fileName, SearchReason reason) {
            if (CodeRush.Source == null || CodeRush.Source.ActiveSolution == null)
                return null;
            SolutionElement activeSolution = CodeRush.Source.ActiveSolution;
            SourceFile sourceFile = null;
            string name = reason == SearchReason.Analysis && IsArray ? "System.Array" : NavigationName;
            if (!string.IsNullOrEmpty(fileName)) {
                sourceFile = activeSolution.FindSourceFile(fileName);
                ITypeElement type = CodeRush.Source.FindType(name, sourceFile);
                if (type != null)
                    return new ITypeElement[] { type };
            }
            return FindTypeByName(activeSolution, name, true);
        }
        /// <summary>
        /// Looks up the named type without passing referenced hits through the helper. The answer
        /// is true if any match descends from System.ArgumentException. Arrays, pointers, a missing
        /// solution or a null lookup give false.
        /// </summary>
        public bool IsArgumentException() {
            if (CodeRush.Source == null || CodeRush.Source.ActiveSolution == null)
                return false;
            if (IsArray || IsPointer)
                return false;
            IEnumerable<ITypeElement> types = FindTypeByName(CodeRush.Source.ActiveSolution, NavigationName, false);
            if (types == null)
                return false;
            foreach (ITypeElement type in types) {
                if (type.DescendsFrom("System.ArgumentException")) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Returns null for a missing solution or an empty name, otherwise a set that may be empty.
        /// Each project is searched first, then each of its assembly references, so a type in an
        /// assembly shared by several projects is found repeatedly. The set, using TypeComparer,
        /// keeps one entry per full name and assembly.
        /// </summary>
        IEnumerable<ITypeElement> FindTypeByName(SolutionElement solution, string fullName, bool decompileReferencedTypes) {
            if (solution == null || string.IsNullOrEmpty(fullName))
                return null;
            HashSet<ITypeElement> result = new HashSet<ITypeElement>(_TypeComparer);
            foreach (ProjectElement project in solution.AllProjects) {
                ITypeElement element = project.FindElementByFullName(fullName, true, true, true) as ITypeElement;
                // Only referenced-assembly elements are replaced, and only when the caller asks.
                // The helper's result is kept only if it is still an ITypeElement.
                if (element != null && element.InReferencedAssembly && decompileReferencedTypes)
                    element = DecompilerHelper.DecompileElement(element, _Cache) as ITypeElement;
                if (element != null)
                    result.Add(element);
                AssemblyReferenceCollection assemblies = project.SourceModel.Assemblies;
                foreach (AssemblyReference assembly in assemblies) {
                    element = assembly.FindElementByFullName(fullName, true, true, true) as ITypeElement;
                    if (element != null && element.InReferencedAssembly && decompileReferencedTypes)
                        element = DecompilerHelper.DecompileElement(element, _Cache) as ITypeElement;
                    if (element != null)
                        result.Add(element);
                }
            }
            return result;
        }
        /// <summary>
        /// A fully defined description is never overwritten. Otherwise every field is copied from
        /// other, even when other has no namespace either, and GenericArguments is shared with
        /// other rather than copied.
        /// </summary>
        public void Merge(TypeInfo other) {
            if (other == null)
                return;
            if (IsFullyDefined)
                return;
            ArrayString = other.ArrayString;
            GenericArguments = other.GenericArguments;
            Name = other.Name;
            Namespace = other.Namespace;
            IsPointer = other.IsPointer;
            // The base type is merged in place, not replaced. A null other.BaseType leaves it
            // unchanged; a description without one takes other's, shared like the list above.
            if (BaseType != null)
                BaseType.Merge(other.BaseType);
            else
                BaseType = other.BaseType;
        }
        /// <summary>
        /// Any non-null description can merge into one without a namespace. A fully defined
        /// description needs the same shape that Equals demands, but generic arguments and base
        /// types are compared with CanMerge. So System.Collections.Generic.List&lt;T&gt;, where T
        /// lacks a namespace, accepts System.Collections.Generic.List&lt;System.Int32&gt;.
        /// </summary>
        public bool CanMerge(TypeInfo other) {
            if (other == null)
                return false;
            if (!IsFullyDefined)
                return true;
            if (Namespace == other.Namespace && Name == other.Name && IsGeneric == other.IsGeneric && ArrayString == other.ArrayString && IsPointer == other.IsPointer) {
                // The base types are compared only when both are present or both are absent; a
                // mismatch falls through to false.
                if ((BaseType == null && other.BaseType == null) || (BaseType != null && other.BaseType != null)) {
                    if (IsGeneric) {
                        if (GenericArguments.Count != other.GenericArguments.Count)
                            return false;
                        for (int i = 0; i < GenericArguments.Count; i++)
                            if (!GenericArguments[i].CanMerge(other.GenericArguments[i]))
                                return false;
                    }
                    return BaseType == null || BaseType.CanMerge(other.BaseType);
                }
            }
            return false;
        }

        #region IEquatable<TypeInfo> Members
        /// <summary>
        /// Compares namespace, name, array text and pointer flag, then the generic arguments pair
        /// by pair and the base type recursively. A null argument list and an empty one count as
        /// equal.
        /// </summary>
        public bool Equals(TypeInfo other) {
            if (other == null)
                return false;
            if (Namespace == other.Namespace && Name == other.Name && IsGeneric == other.IsGeneric && ArrayString == other.ArrayString && IsPointer == other.IsPointer) {
                if ((BaseType == null && other.BaseType == null) || (BaseType != null && other.BaseType != null)) {
                    if (IsGeneric) {
                        if (GenericArguments.Count != other.GenericArguments.Count)
                            return false;
                        for (int i = 0; i < GenericArguments.Count; i++)
                            if (!GenericArguments[i].Equals(other.GenericArguments[i]))
                                return false;
                    }
                    return BaseType == null || BaseType.Equals(other.BaseType);
                }
            }
            return false;
        }
        #endregion

        public override bool Equals(object obj) {
            return Equals(obj as TypeInfo);
        }
        public override int GetHashCode() {
            // Hashing by NavigationName agrees with Equals, since equal instances share it. Arrays
            // and pointers hash like their element type, so "Foo[]" and "Foo" collide but are told
            // apart by Equals. A type without a name or namespace hashes as an empty name.
            return (NavigationName ?? string.Empty).GetHashCode();
        }
        public override string ToString() {
            return NavigationName;
        }
        /// <summary>
        /// Treats two elements as the same when their full names match and either both assembly
        /// names match or either element lacks assembly information.
        /// </summary>
        class TypeComparer: IEqualityComparer<ITypeElement> {
            #region IEqualityComparer<ITypeElement> Members
            public bool Equals(ITypeElement x, ITypeElement y) {
                if (x == y)
                    return true;
                if (x == null || y == null)
                    return false;
                if (x.FullName != y.FullName)
                    return false;
                if (x.AssemblyModel == null || x.AssemblyModel.Assembly == null ||
                    y.AssemblyModel == null || y.AssemblyModel.Assembly == null)
                    return true;
                return x.AssemblyModel.Assembly.Name == y.AssemblyModel.Assembly.Name;
            }

            /// <summary>
            /// Hashes by FullName only, which agrees with Equals because elements it calls equal
            /// always share their full name.
            /// </summary>
            public int GetHashCode(ITypeElement obj) {
                if (obj == null)
                    return 0;
                return obj.FullName.GetHashCode();
            }
            #endregion
        }
    }
}
