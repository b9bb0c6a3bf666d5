/*
 * Decides whether named editor contexts currently hold. ContextNode turns a list of slash- or
 * backslash-separated context paths into a tree, evaluates it by asking ContextServices about each
 * leaf path and combining siblings with and/or rules, and renders the same tree as readable text.
 * ContextServices finds the plug-in provider for a path, substitutes %name% parameters from a
 * regex match, falls back to a registered resolver, and caches results between paired BeginCheck
 * and EndCheck calls. ContextPickerData holds the selected and excluded path lists and moves them
 * to and from DecoupledStorage, reading an older indexed layout too.
 */
using DevExpress.CodeRush.Diagnostics.Core;
using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core
{
    public class ContextNode
    {
        /// <summary>
        /// Paths, joined with backslashes, whose nodes are flagged orChildren when created; filled
        /// once by the static constructor and shared by every tree.
        /// </summary>
        private static StringCollection andOrOverrides = new StringCollection();

        private string name;
        private string path;
        private ContextNode parent;
        private bool orChildren;
        private ContextNodeCollection children = new ContextNodeCollection();

        /// <summary>
        /// Reads every AndOr value of the Core ContextOverrides storage into andOrOverrides. Null
        /// keys and empty values are skipped, and any exception is logged rather than thrown, so a
        /// failed read leaves the list partial or empty instead of breaking type initialization.
        /// </summary>
        static ContextNode()
        {
            try
            {
                string root = "ContextOverrides";
                DecoupledStorage storage = CodeRush.Options.GetStorage("Core", root);
                if (storage == null)
                    return;
                using (storage)
                {
                    string[] keys = storage.GetKeys("AndOr");
                    if (keys != null)
                        for (int i = 0; i < keys.Length; i++)
                        {
                            string key = keys[i];
                            if (key != null)
                            {
                                string path = storage.ReadString("AndOr", key);
                                if (!string.IsNullOrEmpty(path))
                                    andOrOverrides.Add(path);
                            }
                        }
                }
            }
            catch (Exception e)
            {
                Log.SendException(e);
            }
        }

        /// <summary>
        /// Root node with empty name and path; each context string is merged into the tree, so
        /// paths sharing leading segments share nodes.
        /// </summary>
        public ContextNode(StringCollection contexts)
        {
            name = "";
            path = "";
            parent = null;
            for (int i = 0; i < contexts.Count; i++)
                Add(contexts[i]);
        }

        /// <summary>
        /// Links itself into the parent's children, so parent must not be null.
        /// </summary>
        protected ContextNode(string name, ContextNode parent)
        {
            this.name = name;
            this.path = "";
            this.parent = parent;
            this.parent.children.Add(this);
        }

        /// <summary>
        /// Walks existing children segment by segment; at the first missing segment it creates the
        /// rest as a chain and stores the full original string as the last node's Path. Example:
        /// with A\B present, adding A/B/C finds A and B and creates C with Path A/B/C. When every
        /// segment already exists nothing is created and no Path changes. A node that later gains
        /// children keeps its Path but is no longer evaluated as a leaf.
        /// </summary>
        private void Add(string path)
        {
            string lastPath = "";
            string[] pathSegments = path.Split('/', '\\');

            ContextNode parent = this;
            ContextNodeCollection children = this.children;

            for (int i = 0; i < pathSegments.Length; i++)
            {
                ContextNode child = children.Find(pathSegments[i]);
                if (child == null)
                {
                    ContextNode child2 = parent;
                    for (int j = i; j < pathSegments.Length; j++)
                    {
                        // lastPath is always joined with backslashes whatever separator the input
                        // used, so override entries must be written with backslashes to match.
                        AppendPath(ref lastPath, pathSegments[j]);
                        child2 = new ContextNode(pathSegments[j], child2);
                        if (andOrOverrides.Contains(lastPath))
                        {
                            child2.orChildren = true;
                        }
                    }
                    child2.Path = path;
                    return;
                }

                // Existing nodes still extend lastPath so overrides are matched against the full
                // path of each newly created node.
                AppendPath(ref lastPath, pathSegments[i]);
                parent = child;
                children = parent.children;
            }
        }

        private void AppendPath(ref String path, String folder)
        {
            if ((path == null) || (path.Length == 0))
                path = folder;
            else
                path = path + "\\" + folder;
        }

        public bool IsSatisfied()
        {
            return IsSatisfied(false);
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsSatisfied(bool logCheck)
        {
            if (HasChildren)
            {
                bool result = true;
                bool orChildrenResult = false;
                bool orChildrenPresent = false;
                foreach (ContextNode child in children)
                {
                    if (child.HasChildren && !child.orChildren)
                        result = result && child.IsSatisfied(logCheck);
                    else
                    {
                        orChildrenResult = orChildrenResult || child.IsSatisfied(logCheck);
                        orChildrenPresent = true;
                    }
                }
                if (orChildrenPresent)
                    return result && orChildrenResult;
                else
                    return result;
            }
            else
            {
                // A leaf asks ContextServices with default false, so a context with no provider
                // and no resolver answer counts as not satisfied; logging happens only here.
                bool response = CodeRush.Context.Satisfied(path, false);
                if (logCheck)
                    KeyboardServices.LogShortcutMessage("  Context match {0} {1} {2}", name, response, path);
                return response;
            }
        }

        /// <summary>
        /// Same grouping and short-circuit as the logging overload, but each leaf passes aMatch so
        /// %name% parameters in its path are filled from the regex groups.
        /// </summary>
        public bool IsSatisfied(Match aMatch)
        {
            if (HasChildren)
            {
                bool result = true;
                bool orChildrenResult = false;
                bool orChildrenPresent = false;
                foreach (ContextNode child in children)
                {
                    if (child.HasChildren && !child.orChildren)
                        result = result && child.IsSatisfied(aMatch);
                    else
                    {
                        orChildrenResult = orChildrenResult || child.IsSatisfied(aMatch);
                        orChildrenPresent = true;
                    }
                }
                if (orChildrenPresent)
                    return result && orChildrenResult;
                else
                    return result;
            }
            else
                return CodeRush.Context.Satisfied(path, false, aMatch);
        }

        public string Description
        {
            get
            {
                return GetDescription(new ContextNameDecorator(DefaultNameDecorator));
            }
        }

        public bool HasChildren { get { return children.Count > 0; } }

        public bool HasOneChild { get { return children.Count == 1; } }

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public string Path
        {
            get { return path; }
            set { path = value; }
        }

        public ContextNode Parent
        {
            get { return parent; }
            set { parent = value; }
        }

        protected string DefaultNameDecorator(string name, string path)
        {
            return name;
        }

        /// <summary>
        /// Mirrors the IsSatisfied grouping as text: a single-child and member appears bare, a
        /// multi-child one in parentheses, and or members are joined by or. Example: and list A
        /// with or list B, C gives A and (B or C); with only B in the or list, A and B. Leaves
        /// return the decorator's text for their name and path.
        /// </summary>
        public string GetDescription(ContextNameDecorator decorator)
        {
            if (HasChildren)
            {
                StringCollection andStrings = new StringCollection();
                StringCollection orStrings = new StringCollection();
                bool anyOrStrings = false;
                foreach (ContextNode child in children)
                {
                    if (child.HasOneChild && !child.orChildren)
                        andStrings.Add(child.GetDescription(decorator));
                    else if (child.HasChildren && !child.orChildren)
                        andStrings.Add("(" + child.GetDescription(decorator) + ")");
                    else
                    {
                        orStrings.Add(child.GetDescription(decorator));
                        anyOrStrings = true;
                    }
                }
                string andList = CodeRush.StrUtil.SeparateValues(andStrings, " and ");
                string orList = CodeRush.StrUtil.SeparateValues(orStrings, " or ");
                if (anyOrStrings)
                {
                    if (andStrings.Count > 0)
                    {
                        if (orStrings.Count > 1)
                            return andList + " and (" + orList + ")";
                        else
                            return andList + " and " + orList;
                    }
                    else
                        return orList;
                }
                else
                    return andList;
            }
            return decorator(name, path);
        }

        /// <summary>
        /// Appends excluded paths to the description, naming each by the text after its last
        /// backslash (a path with no backslash is used whole) passed through the decorator.
        /// Example: description A with exclusions X\P and Y\Q gives A but not (P or Q); with an
        /// empty description, Not P or Q.
        /// </summary>
        public string GetReadableContext(ContextPickerData picker, ContextNameDecorator decorator)
        {
            string result = "";
            result = GetDescription(decorator);

            if (picker.Excluded.Count > 0)
            {
                StringCollection excludedStrings = new StringCollection();
                foreach (string excludedPath in picker.Excluded)
                {
                    int position = excludedPath.LastIndexOf("\\");
                    string excludedContextPath = excludedPath;
                    string excludedContextName = excludedPath.Substring(position + 1, excludedPath.Length - position - 1);
                    excludedContextName = decorator(excludedContextName, excludedContextPath);
                    excludedStrings.Add(excludedContextName);
                }
                string excludedList = CodeRush.StrUtil.SeparateValues(excludedStrings, " or ");
                if (result == "")
                    result = "Not " + excludedList;
                else
                {
                    if (picker.Excluded.Count > 1)
                        excludedList = "(" + excludedList + ")";
                    result = result + " but not " + excludedList;
                }
            }
            return result;
        }
    }

    /// <summary>
    /// Selected and excluded context paths for a picker; the two collections are created once and
    /// never replaced, so they are never null and references from the getters stay attached to this
    /// object.
    /// </summary>
    [Serializable]
    public class ContextPickerData : ICloneable
    {
        [XmlElement]
        public StringCollection Selected
        {
            get { return _Selected; }
            // A null value is ignored; otherwise the existing collection's contents are replaced
            // by a copy of value's items.
            set
            {
                if (value == null)
                    return;
                CopyStringCollection(_Selected, value);
            }
        }

        [XmlElement]
        public StringCollection Excluded
        {
            get { return _Excluded; }
            set
            {
                if (value == null)
                    return;
                CopyStringCollection(_Excluded, value);
            }
        }

        /// <summary>
        /// True when any selected or excluded entry contains an opening parenthesis, the marker of
        /// a parameterized context.
        /// </summary>
        [XmlIgnore]
        public bool HasParams
        {
            get
            {
                for (int i = 0; i < _Selected.Count; i++)
                {
                    if (_Selected[i].IndexOf("(") > -1)
                        return true;
                }

                for (int i = 0; i < _Excluded.Count; i++)
                {
                    if (_Excluded[i].IndexOf("(") > -1)
                        return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Clears to and refills it from from through an array, leaving the two collections
        /// independent afterwards.
        /// </summary>
        private void CopyStringCollection(StringCollection to, StringCollection from)
        {
            if (to == null)
                throw new ArgumentNullException("to");

            if (from == null)
                throw new ArgumentNullException("from");

            to.Clear();
            string[] data = new string[from.Count];
            from.CopyTo(data, 0);
            to.AddRange(data);
        }

        private StringCollection _Selected = new StringCollection();
        private StringCollection _Excluded = new StringCollection();

        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// The clone gets its own collections, so changing its lists never affects this instance.
        /// </summary>
        public ContextPickerData Clone()
        {
            ContextPickerData result = new ContextPickerData();
            CopyStringCollection(result._Excluded, this._Excluded);
            CopyStringCollection(result._Selected, this._Selected);
            return result;
        }

        /// <summary>
        /// Older layout: a count key and one numbered key per entry, e.g. prefix P reads PSelCount,
        /// then PSelected0, PSelected1 and so on.
        /// </summary>
        private void OldLoad(DecoupledStorage storage, string section, string prefix)
        {
            int num = storage.ReadInt32(section, prefix + "SelCount", 0);
            for (int i = 0; i < num; i++)
                _Selected.Add(storage.ReadString(section, prefix + "Selected" + i.ToString()));
            num = storage.ReadInt32(section, prefix + "ExcCount", 0);
            for (int i = 0; i < num; i++)
                _Excluded.Add(storage.ReadString(section, prefix + "Excluded" + i.ToString()));
        }

        /// <summary>
        /// Lists are cleared first so loading replaces rather than merges. The presence of
        /// prefix+SelCount selects the older layout; otherwise both lists come from the list values
        /// prefix+Selected and prefix+Excluded.
        /// </summary>
        public void Load(DecoupledStorage storage, string section, string prefix)
        {
            _Selected.Clear();
            _Excluded.Clear();
            if (storage.ValueExists(section, prefix + "SelCount"))
            {
                OldLoad(storage, section, prefix);
                return;
            }
            _Selected.AddRange(storage.ReadStrings(section, prefix + "Selected"));
            _Excluded.AddRange(storage.ReadStrings(section, prefix + "Excluded"));
        }

        /// <summary>
        /// Writes only the list layout, so loading an older entry and saving it stores the newer
        /// form.
        /// </summary>
        public void Save(DecoupledStorage storage, string section, string prefix)
        {
            string[] data = new string[_Selected.Count];
            _Selected.CopyTo(data, 0);
            string[] data2 = new string[_Excluded.Count];
            _Excluded.CopyTo(data2, 0);
            storage.WriteStrings(section, prefix + "Selected", data);
            storage.WriteStrings(section, prefix + "Excluded", data2);
        }
    }

    public class ContextServices : Service
    {
        /// <summary>
        /// Nesting depth of BeginCheck calls; results are cached only while it is above zero.
        /// </summary>
        private int _CheckCount;
        /// <summary>
        /// Context string to ContextResult; exists only between InitializeService and
        /// FinalizeService.
        /// </summary>
        private Hashtable _CachedContexts;
        private IContextResolver _IContextResolver;

        internal ContextServices()
        {
        }

        protected internal override void InitializeService(InitializeCause cause)
        {
            _CachedContexts = new Hashtable();
        }

        protected internal override void FinalizeService(FinalizeCause cause)
        {
            _CachedContexts = null;
        }

        protected internal override string Name
        {
            get { return "Context"; }
        }

        /// <summary>
        /// Replaces each %name% in parameters with the value of that named group in match; a name
        /// the match lacks becomes empty. Example: x%id%y with group id = 42 gives x42y. A % with
        /// no closing % makes the Substring length negative and throws ArgumentOutOfRangeException.
        /// If the result holds a text-command start marker, CodeRush.Strings.Expand runs on it.
        /// </summary>
        private void CheckParamsForMatches(ref string parameters, Match match)
        {
            if (parameters == null)
                throw new ArgumentNullException("parameters");
            if (parameters == string.Empty)
                return;
            if (match == null)
                throw new ArgumentNullException("match");
            int index;
            for (index = parameters.IndexOf('%'); index > -1; index = parameters.IndexOf('%'))
            {
                int num = parameters.IndexOf('%', index + 1);
                string str1 = string.Empty;
                if (index > 0)
                    str1 = parameters.Substring(0, index);
                string str2 = "";
                if (num < parameters.Length - 1)
                    str2 = parameters.Substring(num + 1);
                string name = parameters.Substring(index + 1, num - index - 1);
                string str3 = match.Groups[name].Value;
                parameters = str1 + str3 + str2;
            }
            if (parameters.IndexOf(CodeRush.Constants.TextCommandBegin) >= 0)
                parameters = CodeRush.Strings.Expand(parameters);
        }

        /// <summary>
        /// Names of context extensions that support languageID; extensions without
        /// IMultiLanguageExtension are left out.
        /// </summary>
        public string[] GetAllContextPaths(string languageID)
        {
            PlugInExtension[] extensions = CodeRush.PlugInExtensions["Context"];
            ArrayList al = new ArrayList();
            for (int i = 0; i < extensions.Length; i++)
            {
                PlugInExtension ext = extensions[i];
                if (ext is IMultiLanguageExtension)
                    if (((IMultiLanguageExtension)ext).IsLanguageSupported(languageID))
                        al.Add(ext._Name);
            }
            string[] result = new string[al.Count];
            al.CopyTo(result);
            return result;
        }

        /// <summary>
        /// Same filter as GetAllContextPaths, returning the extension objects as providers.
        /// </summary>
        public ContextProviderBase[] GetAllContexts(string languageID)
        {
            PlugInExtension[] extensions = CodeRush.PlugInExtensions["Context"];
            ArrayList al = new ArrayList();
            for (int i = 0; i < extensions.Length; i++)
            {
                PlugInExtension ext = extensions[i];
                if (ext is IMultiLanguageExtension)
                    if (((IMultiLanguageExtension)ext).IsLanguageSupported(languageID))
                        al.Add(ext);
            }

            ContextProviderBase[] result = new ContextProviderBase[al.Count];
            al.CopyTo(result);
            return result;
        }

        public void PopulateContextPicker(IContextPicker contextPicker, string languageID)
        {
            foreach (ContextProviderBase contextProvider in GetAllContexts(languageID))
                contextPicker.Add(contextProvider);
        }

        /// <summary>
        /// First context extension found for the name, or null when there is none.
        /// </summary>
        public ContextProviderBase GetContextProvider(string context)
        {
            PlugInExtension[] extensions = CodeRush.PlugInExtensions.Find("Context", context);
            if (extensions.Length > 0)
                return (ContextProviderBase)extensions[0];
            return null;
        }

        /// <summary>
        /// When no resolver is set, the Context service is demanded and the field is read again, so
        /// a resolver registered during that demand is used; without one the context is reported as
        /// DoesNotExist.
        /// </summary>
        private ContextResult GetMissingContext(string context, string parameters)
        {
            if (_IContextResolver == null)
                CodeRush.LoaderEngine.DemandService("Context");
            if (_IContextResolver != null)
                return _IContextResolver.Resolve(context, parameters);
            return ContextResult.DoesNotExist;
        }

        public bool Satisfied(string[] contexts, bool satisfy)
        {
            return Satisfied(contexts, null, satisfy);
        }

        public bool Satisfied(StringCollection contexts, bool satisfy)
        {
            return Satisfied(contexts, null, satisfy);
        }

        public bool Satisfied(string context, bool defaultValue)
        {
            return Satisfied(context, defaultValue, null);
        }

        public ContextResult Satisfied(string context)
        {
            return Satisfied(context, null);
        }

        /// <summary>
        /// A null or empty list is true. Entries are checked in order: the first Satisfied returns
        /// shouldSatisfy, the first DoesNotExist returns false, and if neither occurs the result is
        /// the opposite of shouldSatisfy. So true asks whether any entry holds, false whether none
        /// does. Example: A not satisfied, B satisfied, shouldSatisfy false gives false.
        /// </summary>
        public bool Satisfied(string[] contexts, Match match, bool shouldSatisfy)
        {
            if (contexts == null || contexts.Length == 0)
                return true;
            for (int i = 0; i < contexts.Length; i++)
            {
                ContextResult result = Satisfied(contexts[i], match);
                if (result == ContextResult.Satisfied)
                    return shouldSatisfy;
                else if (result == ContextResult.DoesNotExist)
                    return false;
            }
            return !shouldSatisfy;
        }

        public bool Satisfied(StringCollection contexts, Match match, bool satisfy)
        {
            if (contexts == null || contexts.Count == 0)
                return true;
            string[] list = new string[contexts.Count];
            contexts.CopyTo(list, 0);
            return Satisfied(list, match, satisfy);
        }

        /// <summary>
        /// Maps DoesNotExist, and any result other than Satisfied or NotSatisfied, to defaultValue.
        /// </summary>
        public bool Satisfied(string context, bool defaultValue, Match match)
        {
            ContextResult result = Satisfied(context, match);
            if (result == ContextResult.Satisfied)
                return true;
            else if (result == ContextResult.NotSatisfied)
                return false;
            else return defaultValue;
        }

        /// <summary>
        /// Parameters are split off, %name% substitution runs when a match is given, then the
        /// cache, an empty path (Satisfied), the provider and the resolver are tried in that order.
        /// The cache key is the context string as passed in, before substitution; results from the
        /// empty path and the resolver are returned without being cached.
        /// </summary>
        public ContextResult Satisfied(string context, Match match)
        {
            string parameters;
            string pathOnly = context;
            CodeRush.StrUtil.SeparateParams(ref pathOnly, out parameters);

            if ((parameters != null) && (match != null))
                CheckParamsForMatches(ref parameters, match);

            if ((_CheckCount > 0) && _CachedContexts.ContainsKey(context))
                return (ContextResult)_CachedContexts[context];

            if (pathOnly == string.Empty)
                return ContextResult.Satisfied;

            ContextProviderBase provider = GetContextProvider(pathOnly);
            ContextResult returnResult;
            if (provider == null)
                return GetMissingContext(context, parameters);
            else
            {
                if (provider.IsContextSatisfied(parameters))
                    returnResult = ContextResult.Satisfied;
                else
                    returnResult = ContextResult.NotSatisfied;
            }
            if (_CheckCount > 0)
                _CachedContexts[context] = returnResult;

            return returnResult;
        }

        /// <summary>
        /// A non-null resolver also registers the Context service as demandable; passing null
        /// clears the resolver without registering.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public void RegisterContextResolver(IContextResolver resolver)
        {
            _IContextResolver = resolver;

            if (resolver != null)
                CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, "Context");
        }

        /// <summary>
        /// Must pair with EndCheck; only the outermost BeginCheck clears the cache, so nested
        /// checks share results.
        /// </summary>
        public void BeginCheck()
        {
            if (_CheckCount == 0)
                _CachedContexts.Clear();
            _CheckCount++;
        }

        public void ClearCache()
        {
            _CachedContexts.Clear();
        }

        /// <summary>
        /// An EndCheck without its BeginCheck drives the count below zero, which keeps caching off
        /// until later BeginCheck calls bring it back above zero.
        /// </summary>
        public void EndCheck()
        {
            _CheckCount--;
        }

        /// <summary>
        /// Every context extension regardless of language, copied into a provider array.
        /// </summary>
        public ContextProviderBase[] Providers
        {
            get
            {
                PlugInExtension[] extensions = CodeRush.PlugInExtensions["Context"];

                ContextProviderBase[] results = new ContextProviderBase[extensions.Length];
                extensions.CopyTo(results, 0);
                return results;
            }
        }
    }

    /// <summary>
    /// Base for context providers: subclasses answer IsContextSatisfied for a parameter string.
    /// </summary>
    public abstract class ContextProviderBase : ProviderBase, IContextProvider
    {
        public abstract bool IsContextSatisfied(string parameters);

        /// <summary>
        /// Reuses one args object per provider, overwriting its values on each call, so a returned
        /// instance must not be kept across calls.
        /// </summary>
        protected ContextSatisfiedEventArgs GetContextSatisfiedArgs(ParameterCollection parameters)
        {
            if (_ContextSatisfiedArgs == null)
                _ContextSatisfiedArgs = new ContextSatisfiedEventArgs();
            _ContextSatisfiedArgs.SetValues(parameters);
            return _ContextSatisfiedArgs;
        }

        /// <summary>
        /// Alias of DisplayName hidden from editors, designers and serialization; ContextPath
        /// likewise exposes ProviderName.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string DisplayPath { get { return base.DisplayName; } }

        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string ContextPath { get { return base.ProviderName; } }
        private ContextSatisfiedEventArgs _ContextSatisfiedArgs;
    }
}
