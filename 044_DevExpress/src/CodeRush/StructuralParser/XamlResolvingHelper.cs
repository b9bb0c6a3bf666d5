/*
 * Static helpers that find elements coming from XAML in a parsed source model and interpret
 * property initializers. Most lookups start from an element, get its file's snapshot list from the
 * project's ProjectSourceModelCache, and search it recursively through namespaces and classes,
 * mainly for the InitializeComponent method and the root class. A property initializer can be an
 * assignment expression, an assignment statement or an attribute variable initializer, and the
 * left-side and right-side helpers treat all three alike. ResolveParentXamlEntity ties these
 * together: it finds the snapshot node at the caret through GetLiteChildAt, climbs to a type or
 * identifier reference, and hands that to SourceTreeResolver.ResolveXamlEntity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.StructuralParser
{
    public static class XamlResolvingHelper
    {
        public static bool ElementIsInXamlFile(IElement element)
        {
            return ElementIsInXamlFile(element, out _);
        }
        /// <summary>
        /// True when any of the element's files is a XAML file, and the first such file is
        /// returned. A null element gives false with a null out value.
        /// </summary>
        public static bool ElementIsInXamlFile(IElement element, out ISourceFile xamlFile)
        {
            xamlFile = null;
            if (element == null)
                return false;
            ISourceFileCollection files = element.Files;
            foreach (ISourceFile file in files)
            {
                if (SourceModelUtils.IsXamlFile(file))
                {
                    xamlFile = file;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Looks only at children of top-level using declarations and returns the first node
        /// GetLiteChildAt finds at the caret.
        /// </summary>
        static IElement FindXamlElementInUsings(IElementCollection snapshot, SourcePoint caret)
        {
            foreach (IElement item in snapshot)
            {
                IUsingDeclarationStatement usingStatement = item as IUsingDeclarationStatement;
                if (usingStatement != null && usingStatement.Children != null)
                    foreach (IElement child in usingStatement.Children)
                    {
                        IElement liteChild = SourceModelUtils.GetLiteChildAt(child, caret);
                        if (liteChild != null)
                            return liteChild;
                    }
            }
            return null;
        }

        /// <summary>
        /// Searches depth-first through namespaces only, so classes nested in classes are not
        /// visited. The first class located in a XAML file wins.
        /// </summary>
        static IClassElement FindRootClass(IElementCollection snapshot)
        {
            foreach (IElement item in snapshot)
            {
                IClassElement classElement = item as IClassElement;
                if (classElement != null && ElementIsInXamlFile(classElement))
                    return classElement;
                INamespaceElement nameSpace = item as INamespaceElement;
                if (nameSpace != null)
                {
                    classElement = FindRootClass(nameSpace.Children);
                    if (classElement != null)
                        return classElement;
                }
            }
            return null;
        }

        /// <summary>
        /// Recurses into classes and namespaces and returns the first method named
        /// InitializeComponent in document order, so with several classes the earliest match is
        /// used.
        /// </summary>
        public static IMethodElement FindInitializeComponentMethod(IElementCollection snapshot)
        {
            if (snapshot == null)
                return null;
            foreach (IElement item in snapshot)
            {
                IMethodElement method = item as IMethodElement;
                if (method != null && method.Name == "InitializeComponent")
                    return method;
                IClassElement classElement = item as IClassElement;
                if (classElement != null)
                {
                    method = FindInitializeComponentMethod(classElement.Children);
                    if (method != null)
                        return method;
                }
                INamespaceElement nameSpace = item as INamespaceElement;
                if (nameSpace != null)
                {
                    method = FindInitializeComponentMethod(nameSpace.Children);
                    if (method != null)
                        return method;
                }
            }
            return null;
        }

        /// <summary>
        /// Null unless the element's scope is a SourceFile that is a XAML file and its project's
        /// source model is a ProjectSourceModelCache. The snapshot is looked up by file name.
        /// </summary>
        static IElementCollection GetFileSnapshotList(IElement element)
        {
            SourceFile scope = SourceTreeResolver.GetScope(element) as SourceFile;
            if (scope == null || !SourceModelUtils.IsXamlFile(scope))
                return null;
            ProjectSourceModelCache cache = scope.Project.SourceModel as ProjectSourceModelCache;
            if (cache == null)
                return null;
            return cache.GetFileSnapshotList(scope.Name);
        }

        static IMethodElement FindInitializeComponentMethod(IElement element)
        {
            IElementCollection snapshot = GetFileSnapshotList(element);
            if (snapshot == null)
                return null;
            return FindInitializeComponentMethod(snapshot);
        }

        /// <summary>
        /// Depth-first search for the node whose range equals range, using FirstRange or, when that
        /// is empty, FirstNameRange. Object initializers are never returned themselves. Subtrees
        /// whose range does not contain the target are pruned, except object creations, which are
        /// always descended into.
        /// </summary>
        static IElement FindXamlPropertyInitializer(IElement element, SourceRange range)
        {
            SourceRange range1 = element.FirstRange.IsEmpty ? (SourceRange)element.FirstNameRange : (SourceRange)element.FirstRange;
            if (!(element is IObjectInitializerExpression) && range1.Equals(range))
                return element;
            if (!(element is IObjectCreationExpression) && (!range1.FastContains(range)))
                return null;
            IElement result = null;
            foreach (IElement current in element.AllChildren)
            {
                if ((result = FindXamlPropertyInitializer(current, range)) != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Yields only top-level reference expressions; nested ones are not visited.
        /// </summary>
        static IEnumerable<IElement> FilterElementReferences(IElementCollection snapshot)
        {
            foreach (IElement child in snapshot)
            {
                if (child is IReferenceExpression)
                    yield return child;
            }
        }

        public static IElement GetParentXamlPropertyInitializer(IElement element)
        {
            return element.GetParent(LanguageElementType.SubExpression, new LanguageElementType[] { LanguageElementType.ObjectInitializerExpression, LanguageElementType.ObjectCreationExpression });
        }

        /// <summary>
        /// Handles the three initializer shapes; any other element or null gives null.
        /// </summary>
        public static IExpression GetXamlPropertyInitializerLeftSide(IElement propertyInitializer)
        {
            if (propertyInitializer == null)
                return null;
            IAssignmentExpression expression = propertyInitializer as IAssignmentExpression;
            if (expression != null)
                return expression.LeftSide;
            IAssignmentStatement statement = propertyInitializer as IAssignmentStatement;
            if (statement != null)
                return statement.LeftSide;
            IAttributeVariableInitializer initializerStatement = propertyInitializer as IAttributeVariableInitializer;
            if (initializerStatement != null)
                return initializerStatement.LeftSide;
            return null;
        }

        /// <summary>
        /// For an assignment statement the value is its Expression, since that shape has no
        /// RightSide.
        /// </summary>
        public static IExpression GetXamlPropertyInitializerRightSide(IElement propertyInitializer)
        {
            if (propertyInitializer == null)
                return null;
            IAssignmentExpression expression = propertyInitializer as IAssignmentExpression;
            if (expression != null)
                return expression.RightSide;
            IAssignmentStatement statement = propertyInitializer as IAssignmentStatement;
            if (statement != null)
                return statement.Expression;
            IAttributeVariableInitializer initializerStatement = propertyInitializer as IAttributeVariableInitializer;
            if (initializerStatement != null)
                return initializerStatement.RightSide;
            return null;
        }

        /// <summary>
        /// Returns false when the reference's nearest enclosing identifier reference lies inside
        /// the initializer, so a reference nested in another one never counts. Otherwise it is true
        /// when the reference is the value side or lies within it.
        /// </summary>
        public static bool IsXamlPropertyInitializerRightSide(IElement propertyInitializer, IReferenceExpression reference)
        {
            IElement parentExpression = reference.GetParent(LanguageElementType.IdentifierReference, new LanguageElementType[] { });
            if (parentExpression != null)
                if (parentExpression.IsParentedBy(propertyInitializer))
                    return false;

            IAssignmentExpression expression = propertyInitializer as IAssignmentExpression;
            if (expression != null)
                return expression.RightSide == reference || reference.IsParentedBy(expression.RightSide);
            IAssignmentStatement statement = propertyInitializer as IAssignmentStatement;
            if (statement != null)
                return statement.Expression == reference || reference.IsParentedBy(statement.Expression);
            IAttributeVariableInitializer initializerStatement = propertyInitializer as IAttributeVariableInitializer;
            if (initializerStatement != null)
                return initializerStatement.RightSide == reference || reference.IsParentedBy(initializerStatement.RightSide);
            return false;
        }

        /// <summary>
        /// Compares identity with the left side, so a reference nested inside the left side does
        /// not count.
        /// </summary>
        public static bool IsXamlPropertyInitializerLeftSide(IElement propertyInitializer, IReferenceExpression reference)
        {
            IElement expression = GetXamlPropertyInitializerLeftSide(propertyInitializer);
            return expression == reference;
        }

        /// <summary>
        /// First tries an enclosing Class in the element's own tree, and otherwise searches the
        /// file snapshot. The snapshot is returned through the out parameter and is null when the
        /// first path succeeds or no cache exists.
        /// </summary>
        public static ITypeElement GetParentXamlClassDefinition(IElement start, out IElementCollection snapshot)
        {
            snapshot = null;
            ITypeElement type = start.GetParent(LanguageElementType.Class, new LanguageElementType[] { }) as ITypeElement;
            if (type == null)
            {
                IElement scope = SourceTreeResolver.GetScope(start);
                ProjectSourceModelCache cache = (scope != null) ? scope.Project.SourceModel as ProjectSourceModelCache : null;
                snapshot = (cache != null) ? cache.GetFileSnapshotList(scope.Name) : null;
                type = GetParentXamlClassDefinition(snapshot, start);
            }
            return type;
        }

        /// <summary>
        /// Returns null at the first HTML element in document order, so classes after it are not
        /// considered. Otherwise it returns the first class, at top level or in a namespace, that
        /// contains start.
        /// </summary>
        public static ITypeElement GetParentXamlClassDefinition(IElementCollection snapshot, IElement start)
        {
            if (snapshot == null)
                return null;
            foreach (IElement element in snapshot)
            {
                IHtmlElement htmlElement = element as IHtmlElement;
                if (htmlElement != null)
                    return null;
                if (element.ElementType == LanguageElementType.Class && start.IsParentedBy(element))
                    return element as ITypeElement;
                INamespaceElement nameSpace = element as INamespaceElement;
                if (nameSpace != null)
                {
                    ITypeElement result = GetParentXamlClassDefinition(nameSpace.Children, start);
                    if (result != null)
                        return result;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the argument that is, or contains, argument and reports its zero-based index; for
        /// example, a node nested inside Args[1] gives 1. When nothing matches or an input is null,
        /// the result is false with index -1.
        /// </summary>
        public static bool IsXamlEntityArgument(IWithArguments withArguments, IElement argument, out int index)
        {
            index = -1;
            if (withArguments == null || argument == null)
                return false;
            IExpressionCollection args = withArguments.Args;
            if (args == null)
                return false;
            for (int i = 0; i < args.Count; i++)
            {
                if (args[i] == argument || argument.IsParentedBy(args[i]))
                {
                    index = i;
                    break;
                }
            }
            return index >= 0;
        }

        public static bool IsXamlEntityArgument(IWithArguments withArguments, IElement argument)
        {
            int dummy;
            return IsXamlEntityArgument(withArguments, argument, out dummy);
        }

        /// <summary>
        /// Maps an element to the node inside InitializeComponent that has the same FirstRange.
        /// Null when the file has no snapshot or no such method.
        /// </summary>
        public static IElement FindXamlPropertyInitializer(IElement element)
        {
            IMethodElement method = FindInitializeComponentMethod(element);
            if (method == null)
                return null;
            return FindXamlPropertyInitializer(method, (SourceRange)element.FirstRange);
        }

        /// <summary>
        /// A LiteElement is returned as it is. Otherwise the file snapshot is searched in order:
        /// InitializeComponent when its range contains the caret (an Interface hit is skipped),
        /// then using declarations, then the root class's secondary ancestors from a XAML file,
        /// then top-level references from a XAML file. The first non-null hit wins.
        /// </summary>
        public static IElement FindXamlElement(IElement element, SourcePoint caret)
        {
            if (element is LiteElement)
                return element;

            IElementCollection snapshot = GetFileSnapshotList(element);
            if (snapshot == null)
                return null;
            IMethodElement method = FindInitializeComponentMethod(snapshot);
            if (method != null)
            {
                TextRange nameRange = method.FirstRange;
                if (nameRange.Contains(caret))
                {
                    IElement liteElement = SourceModelUtils.GetLiteChildAt(method, caret);
                    if (liteElement != null && liteElement.ElementType != LanguageElementType.Interface)
                        return liteElement;
                }
            }
            element = FindXamlElementInUsings(snapshot, caret);
            if (element != null)
                return element;
            IClassElement type = FindRootClass(snapshot);
            if (type != null && type.Children != null)
                foreach (IElement interFace in type.SecondaryAncestors)
                {
                    if (interFace != null && SourceModelUtils.IsXamlFile(interFace.FirstFile)) {
                        IElement liteElement = SourceModelUtils.GetLiteChildAt(interFace, caret);
                        if (liteElement != null)
                                return liteElement;
                    }
                }
            foreach (IElement variable in FilterElementReferences(snapshot))
            {
                if (variable != null && SourceModelUtils.IsXamlFile(variable.FirstFile))
                {
                    IElement liteElement = SourceModelUtils.GetLiteChildAt(variable, caret);
                    if (liteElement != null)
                            return liteElement;
                }
            }
            return null;
        }

        /// <summary>
        /// Uses the element's start position as the caret.
        /// </summary>
        public static IElement FindXamlElement(IElement element)
        {
            return FindXamlElement(element, (SourcePoint)element.FirstRange.Start);
        }

        public static XamlEntityResolvigResult ResolveParentXamlEntity(SourceTreeResolver resolver, IElement activeSnapshotElement)
        {
            return ResolveParentXamlEntity(resolver, activeSnapshotElement, SourcePoint.Empty, out _);
        }

        public static XamlEntityResolvigResult ResolveParentXamlEntity(SourceTreeResolver resolver, IElement activeSnapshotElement, out IElement snapshotElement)
        {
            return ResolveParentXamlEntity(resolver, activeSnapshotElement, SourcePoint.Empty, out snapshotElement);
        }

        /// <summary>
        /// An empty caret defaults to the start of FirstRange, or of FirstNameRange when FirstRange
        /// is empty. A LiteElement input is used directly and the caret is ignored.
        /// </summary>
        public static XamlEntityResolvigResult ResolveParentXamlEntity(SourceTreeResolver resolver, IElement activeElement, SourcePoint caret, out IElement snapshotElement)
        {
            snapshotElement = null;
            if (resolver == null)
                return null;
            if (activeElement is LiteElement)
                snapshotElement = activeElement;
            else
            {
                if (caret.IsEmpty)
                    caret = (SourcePoint)(activeElement.FirstRange.IsEmpty ? activeElement.FirstNameRange.Start : activeElement.FirstRange.Start);
                IElement rootElement = XamlResolvingHelper.FindXamlElement(activeElement, caret);
                if (rootElement == null)
                    return null;
                snapshotElement = SourceModelUtils.GetLiteChildAt(rootElement, caret);
            }
            if (snapshotElement == null)
                return null;
            IElement startElement = null;
            // Resolution starts at a type reference or identifier reference: the snapshot node
            // itself when it is one, otherwise a suitable ancestor found through GetParent.
            if (snapshotElement.ElementType == LanguageElementType.TypeReferenceExpression || snapshotElement.ElementType == LanguageElementType.IdentifierReference)
                startElement = snapshotElement;
            else
                startElement = snapshotElement.GetParent(LanguageElementType.TypeReferenceExpression, new LanguageElementType[] { LanguageElementType.IdentifierReference });
            XamlEntityResolvigResult result = resolver.ResolveXamlEntity(startElement);
            return result;
        }
    }
}
