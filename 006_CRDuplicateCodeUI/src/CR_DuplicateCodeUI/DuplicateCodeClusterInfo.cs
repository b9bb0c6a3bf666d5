/*
 * Summarizes one cluster of duplicate code blocks for display and decides whether the cluster can
 * be consolidated. The constructor runs CalculateInfo at once, which collects the distinct
 * projects and files, counts the distinct enclosing types and builds the summary text. Variable
 * highlighting is computed lazily by GetVariableHighlightings and reused by
 * GetVariableHighlightingRelativeToBlock. CalculateConsolidationAvailability runs the
 * consolidation provider on the cluster's first duplicate, applies the parameter limits from the
 * options, and writes the outcome back onto the cluster.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CR_DuplicateCodeUI.Consolidation;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;

namespace CR_DuplicateCodeUI {
    /// <summary>
    /// Represents a grouped set of duplicate code items.
    /// </summary>
    public class DuplicateCodeClusterInfo {

        /// <summary>
        /// Represents the name of the category that contains duplicate code related options.
        /// </summary>
        private const string STR_ConsolidationOptionsCategoryName = "Editor\\Code Analysis";
        /// <summary>
        /// Represents the name of the options page that contains duplicate code related options.
        /// </summary>
        private const string STR_ConsolidationOptionsPageName = "Code Consolidation";

        /// <summary>
        /// Kind of the enclosing types: set from the first duplicate that has a parent type, and
        /// changed to Mixed once a different kind appears.
        /// </summary>
        private TypeInfo _TypeInfo;
        /// <summary>
        /// Number of distinct enclosing types, counted by full name in CalculateTypesCount.
        /// </summary>
        private int _TypeCount;
        private int _LineCountComplexity;
        /// <summary>
        /// Only ever read or written through the MaxComplexity property, never computed in this
        /// class.
        /// </summary>
        private int _MaxComplexity;
        private DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.DuplicateCodeCluster _Cluster;
        private List<string> _Projects;
        private List<string> _Files;
        /// <summary>
        /// Summary text built once in CalculateInfoString, after the project and type counts are
        /// known.
        /// </summary>
        private string _InfoString;
        /// <summary>
        /// Dotted enclosing type names recorded per duplicate item by AddClassName, without
        /// repeats; stays null until the first name is added.
        /// </summary>
        private Dictionary<DuplicateCodeItem, List<string>> _ClassNames;
        /// <summary>
        /// Cached highlighting result: null until GetVariableHighlightings first calls
        /// CalculateHighlighting.
        /// </summary>
        private DuplicateCodeBlockHighlighting _Highlighting;

        public DuplicateCodeClusterInfo(DuplicateCodeCluster cluster) {
            this._Cluster = cluster;
            this.CalculateInfo();
        }
        /// <summary>
        /// Returns singular or plural wording by _TypeCount; a count of 0 also gets the plural
        /// form.
        /// </summary>
        private string GetTypeString() {
            switch (this._TypeInfo) {
                case TypeInfo.Classes:
                    return this._TypeCount == 1 ? "class" : "classes";
                case TypeInfo.Modules:
                    return this._TypeCount == 1 ? "module" : "modules";
                case TypeInfo.Structs:
                    return this._TypeCount == 1 ? "struct" : "structs";
                case TypeInfo.Mixed:
                    return this._TypeCount == 1 ? "type" : "types";
                default:
                    return "types";
            }
        }
        /// <summary>
        /// Chooses one of three wordings. One type gives "3 duplicate blocks in 1 class"; several
        /// types in one project give "4 duplicate blocks in 2 classes"; several projects give "5
        /// duplicate blocks in 3 types (spanning 2 projects)". In the last format, placeholder {3}
        /// is the type word and {2} is the project count.
        /// </summary>
        private void CalculateInfoString() {
            string typeString = this.GetTypeString();
            if(this._TypeCount == 1)
                this._InfoString = string.Format("{0} duplicate blocks in 1 {1}", this.DuplicatesCount, typeString);
            else if(this.ProjectCount == 1)
                this._InfoString = string.Format("{0} duplicate blocks in {1} {2}", this.DuplicatesCount, this._TypeCount, typeString);
            else
                this._InfoString = string.Format("{0} duplicate blocks in {1} {3} (spanning {2} projects)", this.DuplicatesCount, this._TypeCount, this.ProjectCount, typeString);
        }
        /// <summary>
        /// Projects and files are kept in first-seen order, and the hash sets stop repeats. This
        /// must run before CalculateInfoString, because that method reads ProjectCount, and
        /// _TypeCount is set by CalculateTypesCount.
        /// </summary>
        private void CalculateInfo() {
            DictionaryBasedHashSet<string> projectSet = new DictionaryBasedHashSet<string>();
            List<string> projects = new List<string>();
            DictionaryBasedHashSet<string> fileSet = new DictionaryBasedHashSet<string>();
            List<string> files = new List<string>();
            foreach(DuplicateCodeItem item in this._Cluster.Duplicates) {
                if(!projectSet.Contains(item.ProjectPath)) {
                    projectSet.Add(item.ProjectPath);
                    projects.Add(item.ProjectPath);
                }
                if(!fileSet.Contains(item.FilePath)) {
                    fileSet.Add(item.FilePath);
                    files.Add(item.FilePath);
                }
            }
            this._LineCountComplexity = this._Cluster.LineCountComplexity;
            this._Projects = projects;
            this._Files = files;
            this.CalculateTypesCount();
            this.CalculateInfoString();
        }
        /// <summary>
        /// Computes highlightings for the whole cluster in one pass; the result is kept in
        /// _Highlighting.
        /// </summary>
        private void CalculateHighlighting() {
            HighlightingEngine engine = new HighlightingEngine();
            this._Highlighting = engine.CalculateHighlightings(this._Cluster);
        }
        private static SourceFile GetSourceFile(string filePath) {
            return DuplicateCodeService.GetSourceFile(filePath);
        }
        /// <summary>
        /// Adds the element's nodes to the collection, leaving out nodes of the given skip types.
        /// </summary>
        private void AddNodesOfElement(LanguageElementCollection resultCollection, LanguageElement element, params LanguageElementType[] skipTypes) {
            resultCollection.AddNodesOfElement(element, skipTypes);
        }
        /// <summary>
        /// Gathers the language elements under parentCollection into resultCollection. It fails
        /// with NextSiblingCompletesPrevious when the last element is followed by a sibling that
        /// completes it. A single Case element contributes its inner nodes instead of itself. An
        /// element that is not a language element but is a statement makes the method recurse into
        /// its children and return that result straight away, ignoring any remaining elements. A
        /// null parentCollection returns false with reason None.
        /// </summary>
        private bool CollectNodes(IEnumerable<IElement> parentCollection, LanguageElementCollection resultCollection, out ConsolidationUnavailableReason unavailableReason) {
            unavailableReason = ConsolidationUnavailableReason.None;
            if(parentCollection == null) return false;
            if(resultCollection == null)
                resultCollection = new LanguageElementCollection();
            List<IElement> elements = new List<IElement>(parentCollection);
            for(int i = 0; i < elements.Count; i++) {
                IElement element = elements[i];
                LanguageElement languageElement = element.ToLanguageElement();
                if(languageElement != null) {
                    LanguageElement nextElement = languageElement.NextSibling;
                    // The position check applies only to the last element, so a completing sibling
                    // after an inner element does not stop the walk.
                    if(nextElement != null && nextElement.CompletesPrevious && i == elements.Count - 1) {
                        unavailableReason = ConsolidationUnavailableReason.NextSiblingCompletesPrevious;
                        return false;
                    }
                    if(elements.Count == 1 && languageElement is Case) {
                        AddNodesOfElement(resultCollection, languageElement, new LanguageElementType[] { LanguageElementType.Case });
                        return true;
                    }
                    resultCollection.Add(languageElement);
                } else if(element is IStatement)
                    return this.CollectNodes(element.Children, resultCollection, out unavailableReason);
            }
            return true;
        }
        /// <summary>
        /// The normalizer gets a caching resolver provider so that name resolution results can be
        /// reused while normalizing.
        /// </summary>
        private SourceTreeNormalizer CreateNormalizer() {
            SourceTreeNormalizer normalizer = new SourceTreeNormalizer();
            CachingNormalizationResolverProvider cachingProvider = new CachingNormalizationResolverProvider();
            normalizer.SetNormalizationResolverProvider(cachingProvider);
            return normalizer;
        }
        /// <summary>
        /// Rules are scoped to the given block range; a null normalizer is ignored.
        /// </summary>
        private void SetRules(SourceTreeNormalizer normalizer, SourceRange range) {
            if(normalizer == null) return;
            BlockNormalizationRulesProvider rulesProvider = new BlockNormalizationRulesProvider();
            rulesProvider.BlockRange = range;
            normalizer.SetRules(rulesProvider.Get());
        }
        /// <summary>
        /// Builds the full dotted name of the type around block by walking outward through nesting
        /// types; Outer containing Inner gives "Outer.Inner". The name is stored under item. It
        /// returns early when there is no parent, no parent type or no name, and it skips names
        /// already recorded for that item.
        /// </summary>
        private void AddClassName(DuplicateCodeItem item, DuplicateCodeItem block) {
            if(item == null || block == null) return;
            IElement parent = DuplicateCodeBlock.CalculateOriginalParent(block.CachedNearestNode);
            if(parent == null) return;
            ITypeElement parentType = parent.ParentType;
            if(parentType == null) return;
            string fullName = parentType.Name;
            if(string.IsNullOrEmpty(fullName)) return;
            parentType = ((IElement)parentType).Parent as ITypeElement;
            while(parentType != null) {
                fullName = parentType.Name + "." + fullName;
                parentType = ((IElement)parentType).Parent as ITypeElement;
            }
            if(this._ClassNames == null) {
                this._ClassNames = new Dictionary<DuplicateCodeItem, List<string>>();
                List<string> list = new List<string>();
                list.Add(fullName);
                this._ClassNames.Add(item, list);
            } else {
                List<string> list = null;
                if(this._ClassNames.ContainsKey(item))
                    list = this._ClassNames[item];
                else list = new List<string>();
                if(list == null || list.Contains(fullName))
                    return;
                list.Add(fullName);
                this._ClassNames[item] = list;
            }
        }
        /// <summary>
        /// Class, Struct and Module map to their own kinds; any other element type counts as Mixed.
        /// </summary>
        TypeInfo GetTypeInfo(LanguageElementType elementType) {
            switch(elementType) {
                case LanguageElementType.Class:
                    return TypeInfo.Classes;
                case LanguageElementType.Struct:
                    return TypeInfo.Structs;
                case LanguageElementType.Module:
                    return TypeInfo.Modules;
                default:
                    return TypeInfo.Mixed;
            }
        }
        /// <summary>
        /// Skips null items and items with no original parent or parent type, so those do not
        /// count. Distinctness is by FullName: two duplicates in the same class give _TypeCount 1.
        /// </summary>
        private void CalculateTypesCount() {
            bool first = true;
            Dictionary<string, ITypeElement> types = new Dictionary<string, ITypeElement>();
            foreach(DuplicateCodeItem item in this._Cluster.Duplicates) {
                if(item == null) continue;
                IElement element = DuplicateCodeBlock.CalculateOriginalParent(item.CachedNearestNode);
                if(element == null) continue;
                ITypeElement parentType = element.ParentType;
                if(parentType == null) continue;
                TypeInfo typeInfo = GetTypeInfo(parentType.ElementType);
                if(first) {
                    this._TypeInfo = typeInfo;
                    first = false;
                }
                else if(this._TypeInfo != TypeInfo.Mixed) {
                    if(typeInfo != this._TypeInfo)
                        this._TypeInfo = TypeInfo.Mixed;
                }
                string name = parentType.FullName;
                if(!types.ContainsKey(name)) {
                    types.Add(name, parentType);
                }
            }
            this._TypeCount = types.Count;
        }
        /// <summary>
        /// Uses the element's first range, falling back to its name range when that is empty; a
        /// null element gives SourceRange.Empty.
        /// </summary>
        private SourceRange GetRangeOrNameRange(IElement element) {
            if(element == null)
                return SourceRange.Empty;
            SourceRange range = (SourceRange)element.FirstRange;
            if(range.IsEmpty) 
                range = (SourceRange)element.FirstNameRange;
            return range;
        }

        /// <summary>
        /// True as soon as any highlighting range lies inside the block range; an empty sequence
        /// gives false.
        /// </summary>
        private bool CanAddHighlighting(SourceRange blockRange, IEnumerable<SourceRange> highlightingRanges) {
            foreach(SourceRange range in highlightingRanges)
                if(blockRange.FastContains(range)) return true;
            return false;
        }

        /// <summary>
        /// Returns the name range of the local's declaration followed by the name range of each
        /// reference found inside parent. Each range is shifted by offset's line and column so that
        /// it lines up with where the block is shown.
        /// </summary>
        private IEnumerable<SourceRange> GetHighlightingRanges(IElement parent, IElement local, SourcePoint offset) {
            IElementCollection references = local.FindAllReferences(parent);
            List<SourceRange> ranges = new List<SourceRange>();
            SourceRange range = (SourceRange) local.FirstNameRange;
            ranges.Add(range.OffsetRange(offset.Line, offset.Offset));
            foreach(IElement r in references) {
                SourceRange range2 = (SourceRange)r.FirstNameRange;
                ranges.Add(range2.OffsetRange(offset.Line, offset.Offset));
            }
            return ranges;
        }

        private bool NeedToDrawHighlightingRect(DuplicateCodeItem item, HighlightingInfo highlighting, List<DuplicateCodeItem> items) {
            return false;
        }

        /// <summary>
        /// Returns null when no class names were recorded for the item.
        /// </summary>
        internal IEnumerable<string> GetClassName(DuplicateCodeItem item) {
            if(this._ClassNames == null || !this._ClassNames.ContainsKey(item))
                return null;
            return this._ClassNames[item];
        }
        /// <summary>
        /// The first call computes and caches the highlightings. Each returned info has offset
        /// applied through SetOffset before it is added. An item with no highlightings gives an
        /// empty list.
        /// </summary>
        public IEnumerable<HighlightingInfo> GetVariableHighlightings(SourcePoint offset, DuplicateCodeItem item) {
            if(this._Highlighting == null) {
                this.CalculateHighlighting();
            }
            List<HighlightingInfo> result = new List<HighlightingInfo>();
            var highlights = this._Highlighting.GetHighlightingInfosForCodeItem(item);
            if(highlights == null) return result;
            foreach(HighlightingInfo highlighting in highlights) {
                highlighting.SetOffset(offset);
                result.Add(highlighting);
            }
            return result;
        }
        public void CalcCanDrawHighlightingRectFlag() {
        }
        /// <summary>
        /// Unwraps the duplicate items from the two tree list node tags and passes them to the
        /// private overload.
        /// </summary>
        public HighlightingInfo GetVariableHighlightingRelativeToBlock(DuplicateCodeItemTreeListNodeTag activeTag, DuplicateCodeItemTreeListNodeTag itemTag, HighlightingInfo selectedHighlighting, SourceRange range) {
            return GetVariableHighlightingRelativeToBlock(activeTag.DuplicateCodeItem, itemTag.DuplicateCodeItem, selectedHighlighting, range);
        }
        /// <summary>
        /// Returns null until GetVariableHighlightings has filled _Highlighting, and also when
        /// either item is null; otherwise it returns only the first matching info.
        /// </summary>
        HighlightingInfo GetVariableHighlightingRelativeToBlock(DuplicateCodeItem firstItem, DuplicateCodeItem secondItem, HighlightingInfo selectedHighlighting, SourceRange range) {
            if(this._Highlighting == null) return null;
            if(firstItem == null || secondItem == null) return null;
            IEnumerable<HighlightingInfo> result = this._Highlighting.GetHighlightingInfoRelativeToBlock(firstItem, secondItem, selectedHighlighting, range);
            if(result == null) return null;
            List<HighlightingInfo> infos = NormalizationUtils.ConvertToList<HighlightingInfo>(result);
            if(infos.Count > 0)
                return infos[0];
            else return null;
        }
        /// <summary>
        /// Returns null when there is no cluster or it has no duplicates. Only the first duplicate
        /// is checked, using its first node and a code issue built for it. An available result is
        /// then turned off if an enabled limit is exceeded; for example, a limit of 3 introduced
        /// parameters rejects a result that introduces 4.
        /// </summary>
        public Refactor_Consolidation.ConsolidateCodeAvailabilityCheckResult CalculateConsolidationAvailability() {
            if(this.Cluster == null)
                return null;
            if(this.Cluster.DuplicatesCount == 0)
                return null;
            Refactor_Consolidation.ConsolidationOptions options = Refactor_Consolidation.ConsolidateCodePlugIn.Instance.Options;
            Refactor_Consolidation.DefaultConsolidateCodeProviderOptions providerOptions = new Refactor_Consolidation.DefaultConsolidateCodeProviderOptions(options);
            DuplicateCodeItem item = this.Cluster.GetDuplicateItem(0);
            IElement element = item.FirstNode;
            CodeIssue issue = DuplicateCodeEnginePlugIn.Instance.CreateDuplicateCodeIssue(this.Cluster, item);

            Refactor_Consolidation.ConsolidateCodeProvider provider = new Refactor_Consolidation.ConsolidateCodeProvider();
            Refactor_Consolidation.ConsolidateCodeAvailabilityCheckResult result = provider.CheckAvailability(issue, element, providerOptions);
            if(result.Available) {
                if(options.EngineOptions.LimitMaximumNumberOfIntroducedParameters && result.ConsolidationResult.SourceResult.NumberOfIntroducedParameters > options.EngineOptions.MaximumNumberOfIntroducedParameters)
                    result.Available = false;
                if(options.EngineOptions.LimitMaximumNumberOfIntroducedTypeParameters && result.ConsolidationResult.SourceResult.NumberOfIntroducedTypeParameters > options.EngineOptions.MaximumNumberOfIntroducedTypeParameters)
                    result.Available = false;
            }
            // The outcome is also stored on the cluster, which is what HasConsolidationsAvailable
            // reads.
            this.Cluster.HasConsolidationsAvailable = result.Available;
            return result;
        }
        /// <summary>
        /// When the calculation returns null, the cluster's existing flag is left unchanged.
        /// </summary>
        public void CheckConsolidationAvailability() {
            Refactor_Consolidation.ConsolidateCodeAvailabilityCheckResult result = this.CalculateConsolidationAvailability();
            if(result != null) {
                this.Cluster.HasConsolidationsAvailable = result.Available;
            }
        }
        public DuplicateCodeCluster Cluster { get { return this._Cluster; } }
        public int DuplicatesCount { get { return this._Cluster.DuplicatesCount; } }
        public IEnumerable<DuplicateCodeItem> Duplicates { get { return _Cluster.Duplicates; } }
        public int LineCountComplexity { get { return this._LineCountComplexity; } }
        public IEnumerable<string> Projects { get { return this._Projects; } }
        public int ProjectCount { get { return this._Projects.Count; } }
        public int FileCount { get { return this._Files.Count; } }
        public string InfoString { get { return this._InfoString; } }
        public int MaxComplexity {
            get { return this._MaxComplexity; }
            set { this._MaxComplexity = value; }
        }
        /// <summary>
        /// False when there is no cluster.
        /// </summary>
        public bool HasConsolidationsAvailable { get { return this.Cluster != null && this.Cluster.HasConsolidationsAvailable; } }
    }
}
