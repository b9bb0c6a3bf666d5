/*
 * Wraps one assembly reference of a project and fills its identity and version fields from a
 * VSLangProj Reference, a reflection AssemblyName, an assembly file path, a
 * ZenmeRix.Projects.ReferenceInfo or another AssemblyReference. Reads from a Reference go through
 * TryGetValue, so a property that throws leaves only its own field at the default. Name lookups
 * and extension-method searches go to an AssemblyModelBase that AssemblyReferenceManager creates
 * on first use. A failed lookup is retried with an alias prefix stripped, and extension-method
 * results are cached per namespace and name in two dictionaries split by case sensitivity. Project
 * references get no model and no cache, and AssemblyReferenceProxy forwards most overridden
 * members to a wrapped AssemblyReference, with fixed defaults when it wraps none.
 */
namespace DevExpress.CodeRush.StructuralParser {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Text;
    using System.Windows.Forms;
    using System.ComponentModel;
    using VSLangProj;

    public partial class AssemblyReference : PathElement, IAssemblyReference {
        /// <summary>
        /// Used by Clone, which creates an empty instance and then fills it through CloneDataFrom.
        /// </summary>
        protected AssemblyReference() : base() { }

        /// <summary>
        /// Copies values through the source's public properties and copies the aliases string from
        /// its field; unlike CloneDataFrom, it leaves the full name, the broken flag and the source
        /// project name at their defaults.
        /// </summary>
        public AssemblyReference(AssemblyReference reference) {
            _BuildNumber = reference.BuildNumber;
            _CopyLocal = reference.CopyLocal;
            _Culture = reference.Culture;
            _Description = reference.Description;
            _Identity = reference.Identity;
            _MajorVersion = reference.MajorVersion;
            _MinorVersion = reference.MinorVersion;
            InternalName = reference.Name;
            SetFilePath(reference.FilePath);
            _PublicKeyToken = reference.PublicKeyToken;
            _RevisionNumber = reference.RevisionNumber;
            _StrongName = reference.StrongName;
            _Type = reference.Type;
            _Version = reference.Version;
            _AliasesString = reference._AliasesString;
        }

        /// <summary>
        /// A null name throws; otherwise every identity and version field comes from the
        /// AssemblyName.
        /// </summary>
        public AssemblyReference(AssemblyName assemblyName) {
            if(assemblyName == null)
                throw new ArgumentNullException("assemblyName");
            SetFieldsFromAssemblyName(assemblyName);
        }

        /// <summary>
        /// AssemblyName.GetAssemblyName reads the file's metadata. If that throws, the exception is
        /// ignored and the identity and version fields keep their defaults.
        /// </summary>
        public AssemblyReference(string assemblyPath) {
            if(assemblyPath == null)
                throw new ArgumentNullException("assemblyPath");
            try {
                AssemblyName assemblyName = AssemblyName.GetAssemblyName(assemblyPath);
                SetFieldsFromAssemblyName(assemblyName);
            }
            catch {
                // NOP
            }
            finally {
                // Runs on success and on failure, so the file path is always the given path,
                // replacing the CodeBase path that SetFieldsFromAssemblyName set.
                SetFilePath(assemblyPath);
            }
        }

        /// <summary>
        /// Any exception that escapes SetFieldsFromVsReference is ignored and keeps the fields
        /// assigned before it.
        /// </summary>
        public AssemblyReference(Reference reference) {
            try {
                SetFieldsFromVsReference(reference);
            }
            catch {
                // NOP
            }
        }

        /// <summary>
        /// Only the name, path, strong-name flag and source project are set here, so version
        /// numbers, culture and token stay at 0 or null. StrongName is true whenever the info
        /// carries a non-null strong name.
        /// </summary>
        public AssemblyReference(ZenmeRix.Projects.ReferenceInfo reference) {
            Name = reference.Name;
            SetFilePath(reference.FullPath);
            _StrongName = reference.StrongName != null;
            if(reference.ReferencedProject != null) {
                try {
                    // If reading the project's full name throws, the source project name stays
                    // unset and the instance is not a project reference.
                    SetSourceProjectFullName(reference.ReferencedProject.FullName);
                }
                catch {
                    // NOP
                }
            }
        }

        /// <summary>
        /// Returns false only for a Reference3 that reports itself unresolved. A plain Reference,
        /// or a Resolved property that throws, counts as readable.
        /// </summary>
        internal static bool CanGetReferencePath(Reference reference) {
            VSLangProj80.Reference3 reference3 = reference as VSLangProj80.Reference3;
            if(reference3 == null)
                return true;
            try {
                return reference3.Resolved;
            }
            catch {
                return true;
            }
        }

        /// <summary>
        /// A null reference changes nothing and leaves FromVS false. Each property is read on its
        /// own, so a failing read gives 0, false or null for that field only.
        /// </summary>
        void SetFieldsFromVsReference(Reference reference) {
            if(reference == null)
                return;

            _FromVS = true;
            _BuildNumber = TryGetValue(reference, r => r.BuildNumber);
            _CopyLocal = TryGetValue(reference, r => r.CopyLocal);
            _Culture = TryGetValue(reference, r => r.Culture);
            _Description = GetDescription(reference);
            _Identity = TryGetValue(reference, r => r.Identity);
            _MajorVersion = TryGetValue(reference, r => r.MajorVersion);
            _MinorVersion = TryGetValue(reference, r => r.MinorVersion);
            InternalName = TryGetValue(reference, r => r.Name);
            // For an unresolved reference the Path read is skipped, and whatever file path was set
            // before is kept.
            if(CanGetReferencePath(reference))
                SetFilePath(TryGetValue(reference, r => r.Path));
            SetPublicKeyToken(reference);
            _RevisionNumber = TryGetValue(reference, r => r.RevisionNumber);
            _StrongName = TryGetValue(reference, r => r.StrongName);
            _Type = TryGetValue(reference, r => r.Type);
            SetVersion(reference);
            SetSourceProjectFullName(reference);
            SetAliasesString(reference);
        }

        /// <summary>
        /// Copy-local is always false, the description always empty and the type always a plain
        /// assembly, since an AssemblyName carries none of these.
        /// </summary>
        void SetFieldsFromAssemblyName(AssemblyName assemblyName) {
            if(assemblyName == null)
                return;

            Version version = assemblyName.Version;
            _BuildNumber = version.Build;
            _MajorVersion = version.Major;
            _MinorVersion = version.Minor;
            _RevisionNumber = version.Revision;
            _CopyLocal = false;
            _Culture = assemblyName.CultureInfo.Name;
            _Description = string.Empty;
            _Identity = assemblyName.Name;
            InternalName = assemblyName.Name;
            SetFilePath(assemblyName.CodeBase);
            _PublicKeyToken = GetPublicKeyToken(assemblyName);
            // An assembly without a token gets an empty string from GetPublicKeyToken, so
            // StrongName is false.
            _StrongName = _PublicKeyToken != null && _PublicKeyToken.Length > 0;
            _Type = prjReferenceType.prjReferenceTypeAssembly;
            _Version = assemblyName.Version.ToString();
        }

        delegate T GetReferencePropertyValueAction<T>(Reference reference);
        /// <summary>
        /// Returns default(T) for a null reference or accessor, or when the accessor throws, for
        /// example 0 for an int property or null for a string.
        /// </summary>
        T TryGetValue<T>(Reference reference, GetReferencePropertyValueAction<T> action)
        {
            if(reference == null || action == null)
                return default(T);
            try {
                return action(reference);
            } catch {
                return default(T);
            }
        }
        string GetDescription(Reference reference) 
        { 
            return TryGetValue(reference, r => r.Description); 
        }
        /// <summary>
        /// Writes each byte as two lowercase hex digits, so bytes 0x0A and 0xFF give "0aff". No
        /// token gives an empty string rather than null.
        /// </summary>
        string GetPublicKeyToken(AssemblyName assemblyName) {
            byte[] buffer = assemblyName.GetPublicKeyToken();
            if(buffer == null || buffer.Length == 0)
                return string.Empty;
            StringBuilder result = new StringBuilder();
            for(int i = 0; i < buffer.Length; i++)
                result.Append(buffer[i].ToString("x2"));
            return result.ToString();
        }
        void SetPublicKeyToken(Reference reference)
        {
            _PublicKeyToken = TryGetValue(reference, r => r.PublicKeyToken);
        }
        void SetVersion(Reference reference)
        {
            _Version = TryGetValue(reference, r => r.Version);
        }
        /// <summary>
        /// Null when the reference has no source project, and also null when reading it throws.
        /// </summary>
        void SetSourceProjectFullName(Reference reference)
        {
            _SourceProjectFullName = TryGetValue(reference, 
                r => (r.SourceProject != null) ? r.SourceProject.FullName : null);
        }
        /// <summary>
        /// The reset comes first so that a null reference, a non-Reference3 or a throwing Aliases
        /// read all leave an empty string, which parses to an empty alias list rather than null.
        /// </summary>
        void SetAliasesString(Reference reference) {
            SetAliasesString(string.Empty);
            if(reference == null)
                return;
            try {
                VSLangProj80.Reference3 reference3 = reference as VSLangProj80.Reference3;
                if(reference3 == null)
                    return;

                string aliasesString = reference3.Aliases;
                SetAliasesString(aliasesString);
            }
            catch {
                SetAliasesString(string.Empty);
            }
        }

        bool PathsAreEqual(string first, string second) {
            if(string.IsNullOrEmpty(first) || string.IsNullOrEmpty(second))
                return false;
            if(string.Compare(first, second, true) == 0)
                return true;
            try {
                Uri firstPath = new Uri(first);
                Uri secondPath = new Uri(second);
                return firstPath == secondPath;
            }
            catch {
                return false;
            }
        }
        /// <summary>
        /// Strips the first alias prefix that matches, the alias joined with the language's type
        /// access operator. With alias "Ext" and operator ".", "Ext.System.Linq" gives
        /// "System.Linq". Null or empty input comes back unchanged, and no aliases or no match
        /// gives an empty string, which callers treat as "no retry".
        /// </summary>
        string GetNameWithoutAlias(string fullName) {
            if(string.IsNullOrEmpty(fullName))
                return fullName;
            if(Aliases == null)
                return string.Empty;
            foreach(string alias in Aliases) {
                if(string.IsNullOrEmpty(alias))
                    continue;
                string prefix = alias + ParserServices.LanguageService.TypeAccessOperator;
                if(fullName.StartsWith(prefix))
                    return fullName.Substring(prefix.Length);
            }
            return string.Empty;
        }

        /// <summary>
        /// A source that is not an AssemblyReference gets only the base data. The cached model,
        /// source project, search caches and parsed alias list are not copied, so the clone
        /// rebuilds them on demand from the copied fields.
        /// </summary>
        protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options) {
            if(source == null)
                return;
            base.CloneDataFrom(source, options);
            if(!(source is AssemblyReference))
                return;
            AssemblyReference typedSource = (AssemblyReference)source;
            _Type = typedSource._Type;
            _StrongName = typedSource._StrongName;
            _Version = typedSource._Version;
            _RevisionNumber = typedSource._RevisionNumber;
            _PublicKeyToken = typedSource._PublicKeyToken;
            _MinorVersion = typedSource._MinorVersion;
            _MajorVersion = typedSource._MajorVersion;
            _Identity = typedSource._Identity;
            _Description = typedSource._Description;
            _Culture = typedSource._Culture;
            _CopyLocal = typedSource._CopyLocal;
            _BuildNumber = typedSource._BuildNumber;
            _FullName = typedSource._FullName;
            _IsBroken = typedSource._IsBroken;
            _SourceProjectFullName = typedSource._SourceProjectFullName;
            _AliasesString = typedSource._AliasesString;
        }

        /// <summary>
        /// Once found, the project is returned without consulting the solution again. A failed
        /// lookup stores null, so the next call searches again.
        /// </summary>
        internal ProjectElement GetSourceProject(SolutionElement solution) {
            if(_SourceProject != null)
                return _SourceProject;
            if(solution == null)
                return null;
            _SourceProject = solution.GetProjectByFullName(SourceProjectFullName);
            return _SourceProject;
        }

        /// <summary>
        /// Runs only while MajorVersion is 0, that is before any version data was loaded, as after
        /// the path or ReferenceInfo constructors. It reloads from the first project reference with
        /// the same strong-name flag and a path with exactly the same text, stops there and ignores
        /// failures.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void SyncIfNeeded(VSProject vsProject) {
            if(MajorVersion > 0) return;
            try {
                foreach(Reference reference in vsProject.References) {
                    if(reference.StrongName != StrongName || reference.Path != FilePath)
                        continue;
                    try {
                        SetFieldsFromVsReference(reference);
                    }
                    catch {
                        // NOP
                    }
                    break;
                }
            }
            catch {
                // NOP
            }
        }

        // Static
        public static AssemblyReference CreateFromReference(AssemblyReference reference) {
            // Each overload maps null to null instead of throwing.
            if(reference == null)
                return null;
            return new AssemblyReference(reference);
        }
        public static AssemblyReference CreateFromReference(Reference reference) {
            if(reference == null)
                return null;
            return new AssemblyReference(reference);
        }
        public static AssemblyReference CreateFromReference(ZenmeRix.Projects.ReferenceInfo reference) {
            if(reference == null)
                return null;
            return new AssemblyReference(reference);
        }

        /// <summary>
        /// A non-empty name makes this a project reference: IsProjectReference turns true,
        /// AssemblyModel returns null and the extension-method caches are bypassed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void SetSourceProjectFullName(string fullName) {
            _SourceProjectFullName = fullName;
        }
        /// <summary>
        /// Compares against a Reference field by field. The version string, identity, type and
        /// copy-local flag are left out, and the description is read through TryGetValue. Paths go
        /// through PathsAreEqual, so two empty paths make the references unequal.
        /// </summary>
        public virtual bool IsEqual(Reference reference) {
            bool result = false;
            if(reference == null)
                return result;
            return Name == reference.Name &&
                StrongName == reference.StrongName &&
                PublicKeyToken == reference.PublicKeyToken &&
                PathsAreEqual(FilePath, reference.Path) &&
                Culture == reference.Culture &&
                Description == GetDescription(reference) &&
                MajorVersion == reference.MajorVersion &&
                MinorVersion == reference.MinorVersion &&
                RevisionNumber == reference.RevisionNumber &&
                BuildNumber == reference.BuildNumber;
        }
        /// <summary>
        /// A null alias list counts as empty, so no aliases equals an empty alias list. Order is
        /// ignored: the counts must match and each local alias must be found, case-sensitively, in
        /// the other list.
        /// </summary>
        bool AliasesIsEqual(AssemblyReference reference) {
            if(reference == null)
                return false;
            List<string> aliases = Aliases == null ? new List<string>() : new List<string>(Aliases);
            List<string> referenceAliases = reference.Aliases == null ? new List<string>() : new List<string>(reference.Aliases);
            if(aliases == null || referenceAliases == null)
                return false;
            if(aliases.Count != referenceAliases.Count)
                return false;
            for(int i = 0; i < aliases.Count; i++) {
                string item = aliases[i];
                if(!referenceAliases.Contains(item))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Unlike the Reference overload, it leaves out the description and adds the source project
        /// name and the aliases.
        /// </summary>
        public virtual bool IsEqual(AssemblyReference reference) {
            if(reference == null)
                return false;
            return Name == reference.Name &&
                StrongName == reference.StrongName &&
                PublicKeyToken == reference.PublicKeyToken &&
                PathsAreEqual(FilePath, reference.FilePath) &&
                Culture == reference.Culture &&
                MajorVersion == reference.MajorVersion &&
                MinorVersion == reference.MinorVersion &&
                RevisionNumber == reference.RevisionNumber &&
                BuildNumber == reference.BuildNumber &&
                SourceProjectFullName == reference.SourceProjectFullName &&
                AliasesIsEqual(reference);
        }

        public virtual IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive) {
            return FindElementByFullName(fullName, cache, caseSensitive, true);
        }
        /// <summary>
        /// The name is tried as given first. On a miss it is retried with an alias prefix removed.
        /// No model, as for a project reference, gives null.
        /// </summary>
        public virtual IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive, bool complete) {
            AssemblyModelBase model = AssemblyModel;
            if(model == null)
                return null;

            var result = model.FindElementByFullName(fullName, cache, caseSensitive, complete);

            if(result != null)
                return result;

            string name = GetNameWithoutAlias(fullName);
            if(string.IsNullOrEmpty(name))
                return null;
            return model.FindElementByFullName(name, cache, caseSensitive, complete);
        }
        /// <summary>
        /// Both caches are created on first use. The ordinal-ignore-case one lets
        /// "System.Linq\Where" and "system.linq\where" share an entry.
        /// </summary>
        Dictionary<string, IElementCollection> _CaseSensitiveExtensionMethodSearchResuts;
        Dictionary<string, IElementCollection> CaseSensitiveExtensionMethodSearchResuts {
            get {
                if(_CaseSensitiveExtensionMethodSearchResuts == null)
                    _CaseSensitiveExtensionMethodSearchResuts = new Dictionary<string, IElementCollection>(StringComparer.Ordinal);
                return _CaseSensitiveExtensionMethodSearchResuts;
            }
        }
        Dictionary<string, IElementCollection> _CaseInsensitiveExtensionMethodSearchResuts;
        Dictionary<string, IElementCollection> CaseInsensitiveExtensionMethodSearchResuts {
            get {
                if(_CaseInsensitiveExtensionMethodSearchResuts == null)
                    _CaseInsensitiveExtensionMethodSearchResuts = new Dictionary<string, IElementCollection>(StringComparer.OrdinalIgnoreCase);
                return _CaseInsensitiveExtensionMethodSearchResuts;
            }
        }
        /// <summary>
        /// Joins the two parts with a backslash, so "System.Linq" and "Where" give
        /// "System.Linq\Where".
        /// </summary>
        string GetKey(string namespaceName, string name) {
            return namespaceName + @"\" + name;
        }
        /// <summary>
        /// containsInCache tells a cached null (searched, nothing found) apart from "never
        /// searched". For a project reference nothing is cached, so it returns null with
        /// containsInCache false.
        /// </summary>
        IElementCollection GetExtensionMethodsFromCache(string nameSpace, string name, bool isCaseSensitive, out bool containsInCache) {
            containsInCache = false;
            if(IsProjectReference)
                return null;

            Dictionary<string, IElementCollection> cache;
            if(isCaseSensitive)
                cache = CaseSensitiveExtensionMethodSearchResuts;
            else
                cache = CaseInsensitiveExtensionMethodSearchResuts;

            IElementCollection result = null;
            if(cache.TryGetValue(GetKey(nameSpace, name), out result))
                containsInCache = true;
            return result;
        }
        /// <summary>
        /// The first entry stored for a key wins and is never overwritten, while the given results
        /// are returned either way.
        /// </summary>
        IElementCollection AddToCacheAndReturn(string nameSpace, string name, bool isCaseSensitive, IElementCollection searchResults) {
            if(IsProjectReference)
                return searchResults;

            Dictionary<string, IElementCollection> cache;
            if(isCaseSensitive)
                cache = CaseSensitiveExtensionMethodSearchResuts;
            else
                cache = CaseInsensitiveExtensionMethodSearchResuts;

            string key = GetKey(nameSpace, name);
            if(!cache.ContainsKey(key))
                cache.Add(key, searchResults);
            return searchResults;
        }
        /// <summary>
        /// Uses a new default SourceTreeResolver for the search.
        /// </summary>
        public IElementCollection FindExtensionMethods(string nameSpace, string name, bool isCaseSensitive) {
            return FindExtensionMethods(new SourceTreeResolver(), nameSpace, name, isCaseSensitive);
        }
        /// <summary>
        /// A cache hit returns the stored value, which may be null. Otherwise the namespace is
        /// searched as given, and a non-empty result is cached. An empty or null result leads to a
        /// retry with the alias stripped, and that result is cached even if empty. When no alias
        /// matches, null is cached so later calls skip both searches.
        /// </summary>
        public IElementCollection FindExtensionMethods(ISourceTreeResolver resolver, string nameSpace, string name, bool isCaseSensitive) {
            AssemblyModelBase model = AssemblyModel;
            if(model == null)
                return null;

            bool containsInCache = false;
            IElementCollection result = GetExtensionMethodsFromCache(nameSpace, name, isCaseSensitive, out containsInCache);
            if(containsInCache)
                return result;

            result = model.FindExtensionMethods(resolver, nameSpace, name, isCaseSensitive);
            if(result != null && result.Count != 0)
                return AddToCacheAndReturn(nameSpace, name, isCaseSensitive, result);

            string nameWithoutAlias = GetNameWithoutAlias(nameSpace);
            if(string.IsNullOrEmpty(nameWithoutAlias))
                return AddToCacheAndReturn(nameSpace, name, isCaseSensitive, null);
            return AddToCacheAndReturn(nameSpace, name, isCaseSensitive, model.FindExtensionMethods(resolver, nameWithoutAlias, name, isCaseSensitive));
        }

        /// <summary>
        /// Does nothing when there is no model, as for project references.
        /// </summary>
        public virtual void InvalidateAssembly() {
            AssemblyModelBase model = AssemblyModel;
            if(model == null) return;
            model.Invalidate();
        }

        /// <summary>
        /// Clearing the parsed list makes the next Aliases read parse the new string.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual void SetAliasesString(string aliasesString) {
            _AliasesString = aliasesString;
            _Aliases = null;
        }

        /// <summary>
        /// Creates a plain AssemblyReference and copies this instance's data into it through
        /// CloneDataFrom.
        /// </summary>
        public override BaseElement Clone(ElementCloneOptions options) {
            AssemblyReference newReference = new AssemblyReference();
            newReference.CloneDataFrom(this, options);
            return newReference;
        }

        //////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        // Fields
        AssemblyReferenceManager AssemblyManager { get { return AssemblyReferenceManager.Instance; } }
        /// <summary>
        /// Set only by SetFieldsFromVsReference, and only for a non-null Reference.
        /// </summary>
        bool _FromVS;
        prjReferenceType _Type;
        bool _StrongName;
        string _Version;
        int _RevisionNumber;
        string _PublicKeyToken;
        int _MinorVersion;
        int _MajorVersion;
        string _Identity;
        string _Description;
        string _Culture;
        bool _CopyLocal;
        int _BuildNumber;
        string _FullName;
        bool _IsBroken;
        /// <summary>
        /// A non-empty value marks this as a project reference and disables the assembly model and
        /// the caches.
        /// </summary>
        string _SourceProjectFullName;

        /// <summary>
        /// Created once by the AssemblyModel getter and kept afterwards.
        /// </summary>
        AssemblyModelBase _AssemblyModel;

        //////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////////
        // Properties
        internal bool FromVS { get { return _FromVS; } }
        public virtual prjReferenceType Type { get { return _Type; } }
        public virtual bool StrongName { get { return _StrongName; } }
        public virtual string Version { get { return _Version; } }
        public virtual int RevisionNumber { get { return _RevisionNumber; } }
        public virtual string PublicKeyToken { get { return _PublicKeyToken; } }
        public virtual int MinorVersion { get { return _MinorVersion; } }
        public virtual int MajorVersion { get { return _MajorVersion; } }
        public virtual string Identity { get { return _Identity; } }
        public virtual string Description { get { return _Description; } }
        public virtual string Culture { get { return _Culture; } }
        public virtual bool CopyLocal { get { return _CopyLocal; } }
        public virtual int BuildNumber { get { return _BuildNumber; } }
        public override LanguageElementType ElementType { get { return LanguageElementType.AssemblyReference; } }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool HasFullName { get { return (_FullName != null) && (_FullName.Length > 0); } }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual string FullName { get { return _FullName; } set { if(_FullName == value) return; _FullName = value; } }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool IsBroken { get { return _IsBroken; } set { _IsBroken = value; } }
        public virtual string SourceProjectFullName { get { return _SourceProjectFullName; } }
        /// <summary>
        /// The resolved project, kept until ClearSourceProject is called with that same project.
        /// </summary>
        ProjectElement _SourceProject;
        internal void ClearSourceProject(ProjectElement proj) {
            if(proj == null) return;
            if((_SourceProject != null) && (_SourceProject == proj))
                _SourceProject = null;
        }
        /// <summary>
        /// Until a project is found, each read asks ParserServices for the active solution again
        /// and searches it by SourceProjectFullName.
        /// </summary>
        public ProjectElement SourceProject { get {
            if(_SourceProject != null) return _SourceProject;
            ISourceModelService sourceModelService = ParserServices.SourceModelService;
            SolutionElement solution = sourceModelService.ActiveSolution;
            return GetSourceProject(solution);
        } }
        public virtual bool IsProjectReference { get { return ((_SourceProjectFullName != null) && (_SourceProjectFullName.Length > 0)); } }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual AssemblyModelBase AssemblyModel {get {
            // Project references never get an assembly model, so every lookup and search through
            // this instance returns null.
            if(this.IsProjectReference) return null;
            // The fast path reads the stored model without taking the lock.
            if(_AssemblyModel != null) return _AssemblyModel;
            // The lock serializes creation, and the field is checked again inside it so only one
            // model is built and stored.
            lock(this) {
                if(_AssemblyModel == null)
                    _AssemblyModel = AssemblyManager.CreateAssemblyModel(this);
                return _AssemblyModel;
            }
        } }

        string _AliasesString;
        List<string> _Aliases;
        /// <summary>
        /// Splits on commas, drops empty pieces and trims each one, so " global, Ext " gives
        /// "global" and "Ext". A whitespace-only piece, as in "a, ,b", becomes an empty entry,
        /// which GetNameWithoutAlias skips. A null string gives a null list.
        /// </summary>
        List<string> GetAliases(string aliasesString) {
            if(aliasesString == null)
                return null;
            List<string> result = new List<string>();
            StringSplitOptions options = StringSplitOptions.RemoveEmptyEntries;
            string[] aliases = aliasesString.Split(new char[] { ',' }, options);
            foreach(string alias in aliases)
                result.Add(alias.Trim());
            return result;
        }
        /// <summary>
        /// Parsed once and kept until SetAliasesString clears it.
        /// </summary>
        public virtual IEnumerable<string> Aliases { get {
            if(_Aliases != null) return _Aliases;
            lock(this) {
                _Aliases = GetAliases(_AliasesString);
                return _Aliases;
            }
        } }
    }

    /// <summary>
    /// Holds another AssemblyReference and forwards calls and property reads to it. Each member
    /// falls back to false, 0, an empty string or null when nothing is wrapped.
    /// </summary>
    internal class AssemblyReferenceProxy : AssemblyReference {
        /// <summary>
        /// Leaves the wrapped assembly null, so every forwarded member returns its fallback.
        /// </summary>
        protected AssemblyReferenceProxy() : base() { }
        public AssemblyReferenceProxy(AssemblyReference assembly) {
            _Assembly = assembly;
        }
        AssemblyReference _Assembly;
        
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override void SetSourceProjectFullName(string fullName) {
            if(_Assembly != null)
                _Assembly.SetSourceProjectFullName(fullName);
        }
        public override bool IsEqual(Reference reference) {
            if(_Assembly != null) return _Assembly.IsEqual(reference);
            return false;
        }
        public override bool IsEqual(AssemblyReference reference) {
            if(_Assembly != null) return _Assembly.IsEqual(reference);
            return false;
        }

        public override IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive) {
            if(_Assembly != null)
                return _Assembly.FindElementByFullName(fullName, cache, caseSensitive);
            return null;
        }
        public override IElement FindElementByFullName(string fullName, bool cache, bool caseSensitive, bool complete) {
            if(_Assembly != null)
                return _Assembly.FindElementByFullName(fullName, cache, caseSensitive, complete);
            return null;
        }

        public override void InvalidateAssembly() {
            if(_Assembly != null) _Assembly.InvalidateAssembly();
        }
        /// <summary>
        /// The new proxy shares the same wrapped assembly rather than a copy of it.
        /// </summary>
        public override BaseElement Clone(ElementCloneOptions options) {
            return new AssemblyReferenceProxy(Assembly);
        }
        /// <summary>
        /// Without a wrapped assembly the type falls back to a plain assembly reference.
        /// </summary>
        public override prjReferenceType Type { get { return _Assembly != null ? _Assembly.Type : prjReferenceType.prjReferenceTypeAssembly; } }
        public override bool StrongName { get { return _Assembly != null ? _Assembly.StrongName : false; } }
        public override string Version { get { return _Assembly != null ? _Assembly.Version : string.Empty; } }
        public override int RevisionNumber { get { return _Assembly != null ? _Assembly.RevisionNumber : 0; } }
        public override string PublicKeyToken { get { return _Assembly != null ? _Assembly.PublicKeyToken : string.Empty; } }
        public override int MinorVersion { get { return _Assembly != null ? _Assembly.MinorVersion : 0; } }
        public override int MajorVersion { get { return _Assembly != null ? _Assembly.MajorVersion : 0; } }
        public override string Identity { get { return _Assembly != null ? _Assembly.Identity : string.Empty; } }
        public override string Description { get { return _Assembly != null ? _Assembly.Description : string.Empty; } }
        public override string Culture { get { return _Assembly != null ? _Assembly.Culture : string.Empty; } }
        public override bool CopyLocal { get { return _Assembly != null ? _Assembly.CopyLocal : false; } }
        public override int BuildNumber { get { return _Assembly != null ? _Assembly.BuildNumber : 0; } }
        /// <summary>
        /// A constant, whether or not an assembly is wrapped.
        /// </summary>
        public override LanguageElementType ElementType { get { return LanguageElementType.AssemblyReference; } }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool HasFullName { get { return _Assembly != null ? _Assembly.HasFullName : false; } }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string FullName { get { return _Assembly != null ? _Assembly.FullName : string.Empty; } set { if(_Assembly != null) _Assembly.FullName = value; } }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override bool IsBroken { get { return _Assembly != null ? _Assembly.IsBroken : false; } set { if(_Assembly != null) _Assembly.IsBroken = value; } }
        public override string SourceProjectFullName { get { return _Assembly != null ? _Assembly.SourceProjectFullName : string.Empty; } }
        public override bool IsProjectReference { get { return _Assembly != null ? _Assembly.IsProjectReference : false; } }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override AssemblyModelBase AssemblyModel { get { return _Assembly != null ? _Assembly.AssemblyModel : null; } }
        /// <summary>
        /// FindExtensionMethods is not overridden, so the inherited version reaches the wrapped
        /// assembly's model and aliases through these overridden properties but stores results in
        /// the proxy's own caches.
        /// </summary>
        public override IEnumerable<string> Aliases { get { return _Assembly != null ? _Assembly.Aliases : null; } }
        public AssemblyReference Assembly { get { return _Assembly; } }
    }
}
