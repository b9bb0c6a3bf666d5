/*
 * Turns source files into FileDuplicateCodeCache objects for duplicate detection. For each file,
 * every type element from the project's source model cache is normalized. Then the methods
 * declared in that file are collected as blocks, skipping any named InitializeComponent. A batch
 * is bracketed: BeginCacheUpdateOperation builds the normalizer and starts its resolver. The
 * BuildData overloads take that state, and EndCacheUpdateOperation ends the resolve. The overload
 * that takes only files does this bracket itself.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication {
    /// <summary>
    /// Carries the objects shared across one update operation, so every file in a batch uses the
    /// same normalizer and resolver.
    /// </summary>
    public class DuplicateCodeCacheDataBuilderState {
        private DuplicateCodeCacheDataBuilder _Builder;
        private SourceTreeNormalizer _Normalizer;
        private ISourceTreeResolver _Resolver;
        private IDuplicateCodeSettingsProvider _SettingsProvider;

        public DuplicateCodeCacheDataBuilderState() {
        }

        public void EndCacheUpdateOperation() {
            ISourceTreeResolver resolver = this.Resolver;
            // The resolver can be null when the normalizer supplies none, and then there is
            // nothing to end.
            if (resolver != null)
                resolver.EndResolve();
        }

        public DuplicateCodeCacheDataBuilder Builder {
            get { return _Builder; }
            set { _Builder = value; }
        }
        public SourceTreeNormalizer Normalizer {
            get { return _Normalizer; }
            set { _Normalizer = value; }
        }
        public ISourceTreeResolver Resolver {
            get { return _Resolver; }
            set { _Resolver = value; }
        }
        public IDuplicateCodeSettingsProvider SettingsProvider {
            get { return _SettingsProvider; }
            set { _SettingsProvider = value; }
        }
    }

    public class DuplicateCodeCacheDataBuilder {
        /// <summary>
        /// Returns null when the file has no project or the project's SourceModel is not a
        /// ProjectSourceModelCache. BuildData then skips the file.
        /// </summary>
        private static ProjectSourceModelCache GetSourceModelCache(SourceFile file) {
            if (file == null || file.Project == null)
                return null;
            IProjectElement project = file.Project;
            return project.SourceModel as ProjectSourceModelCache;
        }
        /// <summary>
        /// Depth-first search that stops at a method, so elements nested inside a method are not
        /// returned separately. A method named InitializeComponent is not returned, but the search
        /// continues into its children.
        /// </summary>
        private static IEnumerable<IElement> GetAllMethods(IElement node) {
            foreach (IElement current in node.AllChildren)
                if (current is IMethodElement && current.Name != "InitializeComponent") 
                    yield return current;
                else
                    foreach (IElement child in GetAllMethods(current))
                        yield return child;
        }
        /// <summary>
        /// Keeps only methods whose FirstFile is this same file object, so a type split across
        /// files adds only the methods of the file being built.
        /// </summary>
        private static IElementCollection GetCodeBlocks(IElement normalizedElement, SourceFile file) {
            if (normalizedElement == null)
                return null;
            IElementCollection result = new IElementCollection();
            IEnumerable<IElement> children = GetAllMethods(normalizedElement);
            foreach (IElement child in children) {
                if (child == null)
                    continue;
                if (child.FirstFile != file)
                    continue;
                result.Add(child);
            }
            return result;
        }
        /// <summary>
        /// Only files built with the Compile action that are not designer files are searched.
        /// </summary>
        private static bool NeedDuplicateCodeSearchInFile(SourceFile file) {
            if (file == null)
                return false;
            if (file.LoadBuildAction != SourceFileBuildAction.Compile)
                return false;
            if (SourceModelUtils.IsDesignerFile(file))
                return false;
            return true;
        }

        /// <summary>
        /// Returns null for skipped files or files without a source model cache. Otherwise it
        /// returns a cache even when no blocks were found.
        /// </summary>
        private static FileDuplicateCodeCache BuildData(IDuplicateCodeSettingsProvider settingsProvider, SourceTreeNormalizer normalizer, SourceFile file) {
            if (!NeedDuplicateCodeSearchInFile(file))
                return null;

            ProjectSourceModelCache cache = GetSourceModelCache(file);
            if (cache == null)
                return null;

            FileDuplicateCodeCache result = new FileDuplicateCodeCache(settingsProvider);
            result.File = file.GetSourceFileProxy();
            result.FileName = file.Name;

            IElementCollection normalizedBlocks = new IElementCollection();
            // Walks the type-level elements recorded for this file name.
            IEnumerable<IElement> elements = cache.GetFileEnumerator(file.Name, ElementFilters.Type);
            foreach (IElement e in elements) {
                // Each type is normalized before its methods are taken, so blocks are compared in
                // normalized form rather than as written.
                IElement normalizedElement = normalizer.Translate(e);
                IElementCollection allNodes = GetCodeBlocks(normalizedElement, file);
                if (allNodes != null)
                    normalizedBlocks.AddRange(allNodes);
            }

            result.SetNormalizedBlocks(normalizedBlocks);
            return result;
        }

        /// <summary>
        /// The caller must later pass the returned state to EndCacheUpdateOperation, so that a
        /// resolve started here gets ended.
        /// </summary>
        public static DuplicateCodeCacheDataBuilderState BeginCacheUpdateOperation(IDuplicateCodeSettingsProvider settingsProvider) {
            DuplicateCodeCacheDataBuilder builder = new DuplicateCodeCacheDataBuilder();
            BlockNormalizationRulesProvider rulesProvider = new BlockNormalizationRulesProvider();
            SourceTreeNormalizer normalizer = new SourceTreeNormalizer(rulesProvider);

            CachingNormalizationResolverProvider resolverProvider = new CachingNormalizationResolverProvider();
            // The caching resolver provider is installed before RequestResolver is called.
            normalizer.SetNormalizationResolverProvider(resolverProvider);

            ISourceTreeResolver resolver = normalizer.RequestResolver();
            if (resolver != null)
                resolver.BeginResolve();

            DuplicateCodeCacheDataBuilderState result = new DuplicateCodeCacheDataBuilderState();
            result.SettingsProvider = settingsProvider;
            result.Builder = builder;
            result.Normalizer = normalizer;
            result.Resolver = resolver;
            return result;
        }

        /// <summary>
        /// A null state is ignored, so the call is harmless after a failed begin.
        /// </summary>
        public static void EndCacheUpdateOperation(DuplicateCodeCacheDataBuilderState state) {
            if (state == null)
                return;
            state.EndCacheUpdateOperation();
        }

        public FileDuplicateCodeCache BuildData(DuplicateCodeCacheDataBuilderState state, SourceFile file) {
            if (state == null)
                return null;
            if (file == null)
                return null;
            SourceTreeNormalizer normalizer = state.Normalizer;
            return BuildData(state.SettingsProvider, normalizer, file);
        }

        /// <summary>
        /// Files that BuildData rejects are left out, so the result can be shorter than the input.
        /// Null arguments return null, not an empty list.
        /// </summary>
        public IEnumerable<FileDuplicateCodeCache> BuildData(DuplicateCodeCacheDataBuilderState state, IEnumerable<SourceFile> files) {
            if (state == null)
                return null;
            if (files == null)
                return null;

            List<FileDuplicateCodeCache> result = new List<FileDuplicateCodeCache>();
            foreach (SourceFile file in files) {
                FileDuplicateCodeCache fileData = BuildData(state, file);
                if (fileData != null)
                    result.Add(fileData);
            }
            return result;
        }

        /// <summary>
        /// Reads the settings from DuplicateCodeEngine and handles the whole begin/end bracket for
        /// one batch.
        /// </summary>
        public IEnumerable<FileDuplicateCodeCache> BuildData(IEnumerable<SourceFile> files) {
            if (files == null)
                return null;
            IDuplicateCodeSettingsProvider settingsProvider = DuplicateCodeEngine.GetSettingsProvider();
            DuplicateCodeCacheDataBuilderState state = BeginCacheUpdateOperation(settingsProvider);
            try {
                // The result is a fully built list, so returning it before the finally runs does
                // no work after EndResolve.
                return BuildData(state, files);
            }
            finally {
                // Runs even when building throws, so the resolve is always ended.
                state.EndCacheUpdateOperation();
            }
        }


    }
}
