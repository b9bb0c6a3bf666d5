using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;

namespace CR_QuickNav
{
    /// <summary>
    /// One entry of the navigation list: what the filters, the sorting, the hint and the recent
    /// items need of an element, read once when the list loads (the element itself may be
    /// reparsed later). A partial type gets one wrapper per file, so the path and name range are
    /// those of the file at the given index.
    /// </summary>
    public class ElementWrapper : ElementWrapperPainter, IInvariantCaseLettersElement
    {
        public ElementWrapper(UpperCaseLettersCache cache, IElement element, bool isLocal, int fileIndex, bool isJsClassInitializer, bool isJsMemberInitializer, string activeJsClassName)
            : base(cache, GetElementName(element))
        {
            IsJsClassAssignment = isJsClassInitializer;
            IsJsMemberAssignment = isJsMemberInitializer;
            if (isJsClassInitializer)
                ElementType = LanguageElementType.ClassAssignment;
            else if (isJsMemberInitializer)
                ElementType = LanguageElementType.Method;
            else
                ElementType = element.ElementType;

            IBaseVariable variable = element as IBaseVariable;
            IsLocal = isLocal || (variable != null && variable.IsLocal);
            IMethodElement method = element as IMethodElement;
            IsConstructorOrDestructor = method != null && (method.IsConstructor || method.IsDestructor);
            // Namespaces and files carry no modifier: they are reachable from anywhere.
            IMemberElement member = element as IMemberElement;
            Visibility = member != null ? member.Visibility : MemberVisibility.Public;

            ISourceFile file = element as ISourceFile;
            if (file == null && element.Files != null && fileIndex < element.Files.Count)
                file = element.Files[fileIndex];
            Path = file != null ? file.FilePath : null;
            Range = (element.NameRanges != null && fileIndex < element.NameRanges.Count) ? element.NameRanges[fileIndex] : TextRange.Empty;

            ITypeElement parentType = element.ParentType;
            ParentType = isJsMemberInitializer ? activeJsClassName : (parentType != null ? parentType.Name : null);
            ParentTypeFullName = isJsMemberInitializer ? activeJsClassName : (parentType != null ? parentType.FullName : null);
            ParentMethod = element.ParentMethod != null ? element.ParentMethod.Name : null;
            ParentNamespace = element.ParentNamespace != null ? element.ParentNamespace.Name : null;
            IProjectElement project = element.Project ?? (file != null ? file.Project : null);
            ProjectName = project != null ? project.Name : null;
            ISolutionElement solution = element.Solution ?? (project != null ? project.Solution : null);
            SolutionName = solution != null ? solution.Name : null;
        }

        #region Static helpers

        /// <summary>The left side of an assignment statement or expression, else null.</summary>
        public static IElement GetAssignmentLeftSide(IElement element)
        {
            if (element is IAssignmentStatement)
                return ((IAssignmentStatement)element).LeftSide;
            if (element is IAssignmentExpression)
                return ((IAssignmentExpression)element).LeftSide;
            return null;
        }

        /// <summary>The assigned value of an assignment statement or expression, else null.</summary>
        public static IElement GetAssignmentRightSide(IElement element)
        {
            if (element is IAssignmentStatement)
                return ((IAssignmentStatement)element).Expression;
            if (element is IAssignmentExpression)
                return ((IAssignmentExpression)element).RightSide;
            return null;
        }

        /// <summary>
        /// The name shown for an element: an assignment ("this.x = function") is named after what
        /// it assigns, a file after its file name.
        /// </summary>
        public static string GetElementName(IElement element)
        {
            if (element == null)
                return null;
            IElement leftSide = GetAssignmentLeftSide(element);
            if (leftSide != null)
                return leftSide.Name;
            ISourceFile file = element as ISourceFile;
            if (file != null && !String.IsNullOrEmpty(file.FilePath))
                return System.IO.Path.GetFileName(file.FilePath);
            return element.Name;
        }

        #endregion

        /// <summary>
        /// The same entry: same kind, name, file (ignoring case) and name range, though wrapped
        /// from another parse.
        /// </summary>
        public bool IsEqual(ElementWrapper wrapper)
        {
            if (wrapper == null)
                return false;
            return ElementType == wrapper.ElementType && Name == wrapper.Name
                && String.Compare(Path, wrapper.Path, true) == 0 && Range == wrapper.Range;
        }

        /// <summary>Paints the entry in the given text colour, highlighting what the filter matched.</summary>
        public void Draw(Graphics gr, Rectangle bounds, Color foreColor, string filterMask, bool drawQualifier, bool isFocused, bool isFiltered)
        {
            NodeTextColor = foreColor;
            Draw(gr, bounds, filterMask, drawQualifier, isFocused, isFiltered);
        }

        #region Properties

        public LanguageElementType ElementType { get; private set; }
        public MemberVisibility Visibility { get; private set; }
        public bool IsLocal { get; private set; }
        public bool IsConstructorOrDestructor { get; private set; }
        public bool IsJsClassAssignment { get; private set; }
        public bool IsJsMemberAssignment { get; private set; }

        public string Path { get; private set; }
        /// <summary>The element's name range in its file.</summary>
        public TextRange Range { get; private set; }
        public string ParentType { get; private set; }
        public string ParentTypeFullName { get; private set; }
        public string ParentMethod { get; private set; }
        public string ParentNamespace { get; private set; }
        public string ProjectName { get; private set; }
        public string SolutionName { get; private set; }

        public bool InActiveFile { get; set; }
        public bool InActiveType { get; set; }
        public bool InActiveNamespace { get; set; }
        public bool InActiveProject { get; set; }
        public bool InActiveSolution { get; set; }

        // What the last name filter found, for ranking and drawing.
        public bool HasEqualName { get; set; }
        public bool NameStartsWithSameText { get; set; }
        public bool HasNameMatch { get; set; }
        public bool HasEqualUpperCase { get; set; }
        public bool HasEqualFirstLetterInUpperCase { get; set; }
        public new bool HasUpperCaseMatch { get; set; }

        public DateTime UsageDate { get; set; }

        #endregion
    }

    /// <summary>The wrappers of one file.</summary>
    public class FileElements
    {
        readonly List<ElementWrapper> _Elements = new List<ElementWrapper>();

        public IEnumerable<ElementWrapper> Elements { get { return _Elements; } }

        public void Add(ElementWrapper wrapper)
        {
            _Elements.Add(wrapper);
        }
    }
}
