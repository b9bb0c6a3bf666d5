/*
 * Offers a CodeRush code provider that inserts the base type's constructors which the current
 * class does not yet declare. CheckAvailability resolves the type under the caret to its
 * project-wide symbol, requires the caret or selection to be on the type's name or its primary
 * ancestor's name, and asks SourceModelUtils for missing constructors. Apply repeats that lookup
 * and picks an insertion point after the last constructor, after the last field, or at the body
 * start. It then generates and inserts the code and declares any namespaces the code uses. When
 * the active language is Basic, both steps fall back to also considering the type that owns an
 * InitializeComponent method found in the file this type's file depends upon.
 */
namespace Code_Declare
{
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.Diagnostics;
    using DevExpress.CodeRush.Diagnostics.General;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.StructuralParser.Helpers;
    using System;
	using System.Collections.Generic;
    public partial class AddMissingConstructorsPlugIn : StandardPlugIn
    {
        public AddMissingConstructorsPlugIn()
        {
            InitializeComponent();
            // Lists the issue messages this provider is associated with as solving.
            cpAddConstructors.SolvedIssues.Add("Can implement base type constructors");
            cpAddConstructors.SolvedIssues.Add("Base type constructors are not implemented");
        }
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #region Private
		/// <summary>
		/// Type.Files and type.NameRanges are read as parallel lists, so the index of the active
		/// file picks this file's name range for a type split over several files. With a selection,
		/// it must match one name range exactly. With no selection, the caret only needs to fall
		/// inside the type name or the primary ancestor's first name.
		/// </summary>
		bool IsValidSelection(ITypeElement type, SourceFile sourceFile, TextViewSelection selection, SourcePoint caret)
        {
            if(type == null || selection == null || type.Files == null || sourceFile == null)
                return false;
            int fileIndx = type.Files.IndexOf(sourceFile.Name);
            if(fileIndx < 0)
                return false;

            SourceRange allTypeNameRange = SourceRange.Empty;
            ITypeReferenceExpression allTypeName = type.PrimaryAncestor;
            if(allTypeName != null)
                allTypeNameRange = allTypeName.FirstNameRange;

            SourceRange typeNameRange = type.NameRanges[fileIndx];
            if(selection.Exists)
            {
                SourceRange logicalSelectionRange = selection.LogicalRange;
                return typeNameRange == logicalSelectionRange || allTypeNameRange == logicalSelectionRange;
            }
            else
            {
                if(typeNameRange.Contains(caret))
                    return true;
                if(allTypeNameRange.Contains(caret))
                    return true;

                return false;
            }
        }
		bool IsAvailable( CheckContentAvailabilityEventArgs ea)
        {
            // The element is turned into the project-level symbol, so a partial type is judged
            // with all its parts.
            ITypeElement type = GetActiveTypeSymbol(ea.Element);
            if(type == null || type.IsFakeNode)
				return false;
			if(!IsValidSelection( type, ea.Element.FileNode, ea.TextView.Selection, ea.Caret))
				return false;
            IElementCollection missingConstructorsNodes = SourceModelUtils.GetMissingConstructors(type, true);
            if(missingConstructorsNodes != null && missingConstructorsNodes.Count > 0)
				return true;

            // Fallback for Basic: the missing constructors are computed over this type together
            // with the type owning the dependent-upon file's InitializeComponent.
            if(CodeRush.Language.IsBasic)
            {
                missingConstructorsNodes = SourceModelUtils.GetMissingConstructors(GetAffectedTypesForVB(type), true);
                if(missingConstructorsNodes != null && missingConstructorsNodes.Count > 0)
                    return true;
            }
            return false;
        }
        string RemoveEndingCRIfNeed(string missingConstructorsCode, SourcePoint targetPoint)
        {
            TextDocument textDoc = CodeRush.Documents.Active as TextDocument;
            if(textDoc == null)
                return missingConstructorsCode;
            if(targetPoint == SourcePoint.Empty)
                return missingConstructorsCode;
            if(textDoc.LineCount < targetPoint.Line + 1)
                return missingConstructorsCode;
            string nextLine = textDoc.GetLine(targetPoint.Line + 1);
			if(nextLine.Trim(new char[] { '\r', '\n', '\t', ' ' }) == string.Empty)
            {
                return missingConstructorsCode.TrimEnd(new char[] { '\r', '\n', '\t', ' ' });
            }
            return missingConstructorsCode;
        }
        string GetDependentUponFilePath(SourceFile file)
        {
            TextDocument doc;
            if(file == null || (doc = file.Document as TextDocument) == null)
                return null;
            EnvDTE.ProjectItem projItem = doc.GetProjectItem();
            string dependentUpon = projItem == null ? null : EnvDTEUtils.GetDependentUpon(projItem);
            // Empty values are folded into null, so callers only need a null check.
            if(String.IsNullOrEmpty(dependentUpon))
                return null;
            return dependentUpon;
        }
        IMethodElement GetInitializeComponentFromDependentUponItem(ITypeElement type)
        {
            // Only the type's first file is used to find the dependent-upon item, and the
            // dependent-upon file is read through the project's source model cache.
            SourceFile firstFile = type.FirstFile as SourceFile;
            if(firstFile == null)
                return null;
            ProjectSourceModelCache pssmc = type.Project.SourceModel as ProjectSourceModelCache;
            if(pssmc == null)
                return null;
            string dependentUponFilePath = GetDependentUponFilePath(firstFile);
            return XamlResolvingHelper.FindInitializeComponentMethod(String.IsNullOrEmpty(dependentUponFilePath) ? null : pssmc.GetFileSnapshotListWithoutCacheSync(dependentUponFilePath));
        }
        IMethodElement FindInitializeComponentMethod(ITypeElement type)
        {
            // Only the type's direct members are scanned; the first method named exactly
            // InitializeComponent wins.
            int memberCount = type.Members.Count;
            for(int i = 0; i < memberCount; i++)
            {
                IMethodElement memberMethod = type.Members[i] as IMethodElement;
                if(memberMethod != null && memberMethod.Name == "InitializeComponent")
                    return memberMethod;
            }
            return null;
        }
        IMethodElement GetInitializeComponentMethod(ITypeElement type)
        {
            if(type == null)
                return null;
            IMethodElement member = FindInitializeComponentMethod(type);
            if(member != null)
                return member;
            // The type's own InitializeComponent is preferred; for Basic, the dependent-upon file
            // is searched only when the type has none.
            if(CodeRush.Language.IsBasic)
            {
                member = GetInitializeComponentFromDependentUponItem(type);
                if(member != null)
                    return member;
            }
            return null;
        }
        LanguageElementCollection GetConstructorNodes(ITypeElement type)
        {
            // With no InitializeComponent found, null is returned instead of a statement list.
            IMethodElement initializeComponentMethod = GetInitializeComponentMethod(type);
            if(initializeComponentMethod == null)
                return null;

            // Builds a single unqualified InitializeComponent() call with an empty range, which is
            // handed to the code generator along with the constructors.
            MethodCall methodCall = new MethodCall();
            methodCall.Qualifier = new MethodReferenceExpression(initializeComponentMethod.Name, SourceRange.Empty);
            LanguageElementCollection nodes = new LanguageElementCollection();
            nodes.Add(methodCall);
            return nodes;
        }
        IElementCollection GetAffectedTypesForVB(ITypeElement type)
        {
            IMethodElement initializeComponentMethod = GetInitializeComponentFromDependentUponItem(type);
            if(initializeComponentMethod == null)
                return null;
            // The owning type of InitializeComponent is added before the type itself.
            IElementCollection affectedTypes = new IElementCollection();
            affectedTypes.Add(initializeComponentMethod.Parent);
            affectedTypes.Add(type);
            return affectedTypes;
        }
        void AddMissingConstructors(TextDocument doc, TypeDeclaration type, IElementCollection missingConstructors)
        {
            if(doc == null || type == null || missingConstructors == null)
                return;
            bool isCodeBlockStart;
            Namespace curNamespace = type.GetParentNamespace();
            string curNamespaceName = curNamespace == null ? String.Empty : curNamespace.FullName;
            List<string> usedNamespaces = new List<string>();
            // The target point is taken from the original declaration before any brace handling,
            // and RemoveEndingCRIfNeed checks the line after that original point.
            SourcePoint targetPoint = GetTargetPoint(type, out isCodeBlockStart);
            LanguageElementCollection constructorNodes = GetConstructorNodes(type);
            string missingConstructorsCode = MissingConstructorsHelper.GetConstructorsCode(missingConstructors, type, constructorNodes, isCodeBlockStart, usedNamespaces);
            missingConstructorsCode = RemoveEndingCRIfNeed(missingConstructorsCode, targetPoint);
            // A declaration with no block start gets the code wrapped in a new brace pair, placed
            // after the last ancestor in the heritage list.
            if(CodeRush.Language.IsCSharp && type.BlockStart == SourceRange.Empty)
            {//Such type doesn't have curly brackets, so we have to declare a type body block.
                targetPoint = GetLastAncestorRangeEnd(type);
                missingConstructorsCode = "\r\n{\r\n" + missingConstructorsCode + "}\r\n";
            }


            CodeRush.TextExpansions.Insert(doc, targetPoint, missingConstructorsCode, false, true);

            // A namespace is skipped when it is a proper parent of the current namespace. For
            // example, inside "A.B.C" the namespace "A.B" is skipped, but "A.B.C" itself still
            // gets a reference, because "A.B.C" does not start with "A.B.C.".
            foreach(string usedNamespace in usedNamespaces)
                if(!curNamespaceName.StartsWith(usedNamespace + "."))
                    CodeRush.Source.DeclareNamespaceReference(usedNamespace);
        }
        ITypeElement GetActiveTypeSymbol(LanguageElement element)
        {
            ITypeElement typeElement = GetActiveTypeFromSource(element);
            return FindTypeSymbol(typeElement);
        }
        ITypeElement GetActiveTypeFromSource(LanguageElement element)
        {
            // Only the element itself or its direct parent is checked, so an element nested deeper
            // than one level yields null.
            if (element == null)
                return null;
            ITypeElement typeElement = element as ITypeElement;
            if(typeElement == null)
                typeElement = element.Parent as ITypeElement;
            return typeElement;
        }
        ITypeElement FindTypeSymbol(ITypeElement typeSyntax)
        {
            if (typeSyntax == null)
                return null;
            IProjectElement project = typeSyntax.Project;
            if(project == null)
                return null;
            // The lookup is by full name, with case sensitivity following the active language.
            return project.FindElementByFullName(typeSyntax.FullName, CodeRush.Language.IsCaseSensitive) as ITypeElement;
        }
        /// <summary>
        /// Picks where a new body should start: the end of the last secondary ancestor, otherwise
        /// the end of the primary ancestor, otherwise the end of the type name. For "class C : B,
        /// I1, I2" that is the end of "I2".
        /// </summary>
        SourcePoint GetLastAncestorRangeEnd(TypeDeclaration type)
        {
            if(type == null)
                return SourcePoint.Empty;
            TypeReferenceExpression lastAncestor = null;
            TypeReferenceExpressionCollection secAncestors = type.SecondaryAncestorTypes;
            if(secAncestors != null && secAncestors.Count > 0)
            {
                lastAncestor = secAncestors[secAncestors.Count - 1];
            }
            else
            {
                lastAncestor = type.PrimaryAncestorType;
            }

            if(lastAncestor != null)
                return lastAncestor.Range.End;
            return type.NameRange.End;
        }
        /// <summary>
        /// The search order is: a type with no child nodes goes to its code block start. Otherwise
        /// the code goes after the last constructor, in AllMethods order, or after the last field.
        /// If neither exists, it goes to the code block start. isCodeBlockStart tells the generator
        /// which of these cases was used.
        /// </summary>
        SourcePoint GetTargetPoint(TypeDeclaration type, out bool isCodeBlockStart)
        {
            isCodeBlockStart = false;
            SourcePoint result = SourcePoint.Empty;
            if(type == null)
                return result;
            if(type.NodeCount == 0)
            {
                CodeRush.Language.GetCodeBlockStart(type, ref result);
                isCodeBlockStart = true;
                return result;
            }
            LanguageElement child = null;
            foreach(Method method in type.AllMethods)
                if(method.IsConstructor)
                    child = method;
            if(child != null)
                return child.Range.End;
            foreach(BaseVariable var in type.AllFields)
                child = var;
            if(child != null)
                return child.Range.End;
            CodeRush.Language.GetCodeBlockStart(type, ref result);
            isCodeBlockStart = true;
            return result;
        }
        #endregion
        #region Events
        private void cpAddConstructors_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			// Availability is recomputed on every check, with no cached result.
			ea.Available = IsAvailable(ea);
        }
        private void cpAddConstructors_Apply(object sender, ApplyContentEventArgs ea)
        {
            // The syntax element is kept for inserting text, while its resolved symbol is used to
            // find missing constructors.
            ITypeElement type = GetActiveTypeFromSource(ea.Element);
            if(type == null)
            {
                Log.SendErrorWithStackTrace("Active type is null.");
                return;
            }
            ITypeElement reducedType = FindTypeSymbol(type);
            if(reducedType == null)
            {
                Log.SendErrorWithStackTrace("Active type is null.");
                return;
            }
            // Unlike the availability check, the first lookup here passes false. The Basic
            // fallback passes true, just as IsAvailable does.
            IElementCollection missingConstructors = SourceModelUtils.GetMissingConstructors(reducedType, false);
            if(missingConstructors == null || missingConstructors.Count == 0)
            {
                if(CodeRush.Language.IsBasic)
                    missingConstructors = SourceModelUtils.GetMissingConstructors(GetAffectedTypesForVB(reducedType), true);
            }
            if(missingConstructors == null || missingConstructors.Count == 0)
            {
                Log.SendErrorWithStackTrace("Could not find missing constructors.");
                return;
            }
			// If the element cannot be converted to a TypeDeclaration, clickNode is null and
			// AddMissingConstructors returns without inserting anything.
			TypeDeclaration clickNode = type.ToLanguageElement() as TypeDeclaration;
			AddMissingConstructors(ea.TextDocument, clickNode, missingConstructors);
        }
        #endregion
    }
}
