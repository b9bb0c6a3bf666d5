/*
 * Decides whether an object-initializer conversion is offered for a local variable declaration or
 * a simple assignment. `IsAvailable` is the entry point and runs a fixed chain of checks: the
 * element kind, the Visual Studio and framework version, the statement's own right side and its
 * position, and then whether the statements right after it set members of the same object.
 * `HasFollowedInitializers` walks those following siblings, asking `IsValidAssignmentInitializer`
 * about each one and `IsValidWithStatementInitializer` about the first one that fails.
 * `GetActiveVarReferences` supplies the references that stop the walk when an assigned value reads
 * the variable itself.
 */
namespace FensaRia {
	using System;
	using System.Collections;
	using DevExpress.CodeRush.Common;
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.ZenmeRix.Common;
	using VisualStudioVersion = DevExpress.ZenmeRix.Common.VisualStudioVersion;
	using DevExpress.ZenmeRix.Parser;



	public class ConvertToInitializerHelper : ContentAvailabilityHelperBase {
	    public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
	        // Only declarations such as `var p = ...;` and assignments such as `p = ...;` are
	        // candidates.
	        if((element as IVariableDeclarationStatement) == null)
	            if((element as IAssignmentStatement) == null)
	                return false;
	        if(ParserServices.VSSettingsService.VersionLessThan(VisualStudioVersion.VS2008))
	            return false;
	        IProjectElement project = element.Project;
	        // Web site projects are accepted only when they target framework 4.0 or later; a null
	        // project skips this rule.
	        if(project != null && project.IsWebSite && project.TargetFramework < FrameworkVersion.Framework4_0)
	            return false;
	        if(IsUsingStatementInitializer(element))
	            return false;
	        // Set by `IsValidVariableExpression` to true when the statement already has a right
	        // side. It then changes how `IsValidAssignmentPosition` and
	        // `IsValidAssignmentInitializer` treat a bare `p = new T()` that follows.
	        bool hasInitialization;
	        if(!IsValidVariableExpression(resolveResult, element, out hasInitialization))
	            return false;
	        if(!IsValidAssignmentPosition(resolveResult, element, hasInitialization))
	            return false;
	        return HasFollowedInitializers(resolveResult, element, hasInitialization);
	    }
	    /// <summary>
	    /// True only when the element is one of the resource initializers of its parent `using`
	    /// statement. In that case `IsAvailable` refuses the conversion.
	    /// </summary>
	    bool IsUsingStatementInitializer(IElement variable) {
	        if(variable == null)
	            return false;
	        IUsingStatement usingStatement = variable.Parent as IUsingStatement;
	        if(usingStatement == null)
	            return false;
	        IElementCollection collection = usingStatement.Initializers;
	        if(collection == null)
	            return false;
	        if(collection.Contains(variable))
	            return true;
	        return false;
	    }
	    /// <summary>
	    /// Declarations always pass this check. An assignment is rejected if its left side is a
	    /// method call, resolves to an `IDisposable` type, or sits in a different block from its
	    /// variable's declaration.
	    /// </summary>
	    bool IsValidAssignmentPosition(ScopeResolveResult resolveResult, IElement element, bool hasInitialization) {
	        IAssignmentStatement assignmentStatement = element as IAssignmentStatement;
	        if(assignmentStatement == null)
	            return true;
	        IExpression expression = assignmentStatement.LeftSide;
	        if(expression is IMethodCallExpression)
	            return false;
	        ITypeElement leftSideType = ParserServices.SourceTreeResolver.ResolveExpression(expression) as ITypeElement;
	        if(leftSideType != null && leftSideType.Is("System.IDisposable"))
	            return false;
	        IVariableDeclarationStatement variable = GetElementDeclaration(resolveResult, expression) as IVariableDeclarationStatement;
	        if(variable == null)
	            return true;
	        // With `Person p;` immediately followed by `p = new Person();`, the assignment is
	        // rejected here. The declaration itself covers that pair, because
	        // `IsValidAssignmentInitializer` treats the assignment as its initialization.
	        if(!hasInitialization) {
	            IAssignmentStatement nextAssignment = variable.NextSibling as IAssignmentStatement;
	            if(assignmentStatement == nextAssignment)
	                return false;
	        }
	        if(variable.Parent != assignmentStatement.Parent)
	            return false;
	        return true;
	    }
	    /// <summary>
	    /// Tests one following statement. It returns true for a plain `=` assignment to a member of
	    /// the active object, such as `p.Name = "a";` after `var p = new Person();`. The two out
	    /// flags tell the caller whether the statement was the object's own creation and whether
	    /// the walk must give up entirely.
	    /// </summary>
	    bool IsValidAssignmentInitializer(IElementCollection varReferences, IElement nextCodeSibling, IElement activeVar, bool hasInitialization, out bool isInitialization, out bool canNotUseInitializer) {
	        isInitialization = false;
	        canNotUseInitializer = false;
	        if(nextCodeSibling == null || activeVar == null)
	            return false;
	        IAssignmentStatement assignmentStatement = nextCodeSibling as IAssignmentStatement;
	        if(assignmentStatement == null)
	            return false;
	        if(assignmentStatement.AssignmentOperator != AssignmentOperatorType.Assign)
	            return false;
	        IExpression expression = assignmentStatement.LeftSide;
	        if(expression is IIndexerExpression)
	            return false;
	        if(expression is IMethodCallExpression)
	            return false;
	        IWithSource leftSideWithSource = expression as IWithSource;
	        if(leftSideWithSource == null)
	            return false;
	        // For a declaration this is its own name; for an assignment it is the left side's
	        // name. It is empty for anything else.
	        string propertyName = GetActiveElementName(activeVar);
	        IExpression source = leftSideWithSource.Source;
	        // For `p.Name` the declaration of `p` is checked; with no source the left side's own
	        // declaration is used. An unresolved declaration is not rejected here.
	        IElement sourceDeclaration = source == null ? expression.GetDeclaration(false) : source.GetDeclaration(false);
	        if(sourceDeclaration != null && sourceDeclaration.Name != propertyName)
	            return false;
	        // An assigned value that reads the variable, as in `p.Next = p;`, cannot move into an
	        // initializer, where the variable is not yet assigned. Setting the flag makes
	        // `HasFollowedInitializers` return false even if earlier assignments were collected.
	        if(CodeHelper.ExpressionHasActiveReferences(varReferences, assignmentStatement.Expression)) {
	            canNotUseInitializer = true;
	            return false;
	        }
	        // Inside a VB `With` block, the statement is rejected in two cases. One is a member
	        // access whose parent has the left side's name anywhere in the block. The other is a
	        // value that reads through the enclosing `With` expression.
	        IWithStatement parentWith = activeVar.GetParent(LanguageElementType.WithStatement) as IWithStatement;
	        if(parentWith != null) {
	            if(HasMemberAccessWithTheSameName(parentWith.CodeChildren, expression.Name, null) || HasMemberAccessReferencesToParentWithExpression(parentWith, assignmentStatement.Expression))
	                return false;
	        }
	        // Accepts exactly one level of access on the variable. `p.Name = ...` passes, while
	        // `p.Address.City = ...` already failed the name check above because its source is
	        // `Address`.
	        if(leftSideWithSource.Source != null && leftSideWithSource.Source.Name == propertyName && (leftSideWithSource.Source as IWithSource).Source == null)
	            return true;
	        // Handles `Person p;` followed by `p = new Person();`. That statement is the object's
	        // creation, not a member setter, so it is reported as an initialization and is not
	        // counted.
	        if(!hasInitialization && leftSideWithSource.Source == null && expression.Name == propertyName && assignmentStatement.Expression is IObjectCreationExpression) {
	            isInitialization = true;
	            return true;
	        }
	        return false;
	    }
	    /// <summary>
	    /// Recursively searches `expression` and all its children for a member access whose
	    /// effective `With` expression, as given by `GetSourceExpr`, is the same node as
	    /// `with.Expression`.
	    /// </summary>
	    bool HasMemberAccessReferencesToParentWithExpression(IWithStatement with, IElement expression) {
	        if(with == null || expression == null)
	            return false;
	        IElement sourceExpr = GetSourceExpr(expression as IMemberAccessExpression);
	        if(sourceExpr != null && with.Expression == sourceExpr)
	            return true;
	        foreach(IElement child in expression.Children)
	            if(HasMemberAccessReferencesToParentWithExpression(with, child))
	                return true;
	        return false;
	    }
	    /// <summary>
	    /// Returns the expression of the `With` block that a member access such as `.Foo` reads
	    /// from. It returns null when the access has no `With` parent.
	    /// </summary>
	    IElement GetSourceExpr(IMemberAccessExpression expression) {
	        if(expression == null)
	            return null;
	        IElement parentWith = expression.ParentWith;
	        if(parentWith == null)
	            return null;
	        if(!(parentWith is IWithStatement))
	            return null;
	        IWithStatement withStatement = (IWithStatement)parentWith;
	        IExpression withExpr = withStatement.Expression;
	        if(withExpr == null)
	            return null;
	        // A member access inside the `With` header itself, as in `With .Inner`, refers to the
	        // enclosing `With`, so that outer block's expression is returned instead.
	        if(expression.IsParentedBy(withExpr))
	            withStatement = withStatement.GetParent(LanguageElementType.WithStatement) as IWithStatement;
	        if(withStatement == null)
	            return null;
	        return withStatement.Expression;
	    }
	    static string GetActiveElementName(IElement element) {
	        if(element is IVariableDeclarationStatement)
	            return element.Name;
	        IAssignmentStatement assignmentStatement = element as IAssignmentStatement;
	        if(assignmentStatement != null && assignmentStatement.LeftSide != null)
	            return assignmentStatement.LeftSide.Name;
	        return string.Empty;
	    }
	    /// <summary>
	    /// Depth-first search over elements, their children and their code children. It looks for a
	    /// member access whose parent is named `propertyName`. `elementHash` is shared across the
	    /// recursion so each node is visited at most once even when it appears in both child lists.
	    /// </summary>
	    bool HasMemberAccessWithTheSameName(IElementCollection elements, string propertyName, Hashtable elementHash) {
	        if(elements == null)
	            return false;
	        if(elementHash == null)
	            elementHash = new Hashtable();
	        for(int i = 0; i < elements.Count; i++) {
	            IElement element = elements[i];
	            if(element == null)
	                continue;
	            if(elementHash.Contains(element))
	                continue;
	            elementHash.Add(element, element);
	            if(element is IMemberAccessExpression) {
	                IElement parent = element.Parent;
	                if(parent != null && parent.Name == propertyName)
	                    return true;
	            }
	            else {
	                if(HasMemberAccessWithTheSameName(element.Children, propertyName, elementHash))
	                    return true;
	                if(HasMemberAccessWithTheSameName(element.CodeChildren, propertyName, elementHash))
	                    return true;
	            }
	        }
	        return false;
	    }
	    /// <summary>
	    /// A VB `With p` block directly after the statement qualifies when its expression has the
	    /// active element's name. Every non-comment statement in the block must be a member
	    /// assignment (`.Name = ...`) or a method call. At least one assignment is needed, so a
	    /// block of only calls returns false.
	    /// </summary>
	    bool IsValidWithStatementInitializer(IElement nextCodeSibling, IElement activeElement) {
	        if(nextCodeSibling == null || activeElement == null)
	            return false;
	        IWithStatement withStatement = nextCodeSibling as IWithStatement;
	        if(withStatement == null)
	            return false;
	        IExpression expression = withStatement.Expression;
	        if(expression == null)
	            return false;
	        string name = GetActiveElementName(activeElement);
	        if(expression.Name != name)
	            return false;
	        int initializerCount = 0;
	        IElementCollection statements = withStatement.CodeChildren;
	        for(int i = 0; i < statements.Count; i++) {
	            IElement statement = statements[i];
	            if(statement == null || statement is Comment)
	                continue;
	            if(statement is IAssignmentStatement) {
	                IExpression assignmentLeftSide = (statement as IAssignmentStatement).LeftSide;
	                if(assignmentLeftSide != null) {
	                    if(assignmentLeftSide is IMemberAccessExpression || (assignmentLeftSide is IWithSource && (assignmentLeftSide as IWithSource).Source is IMemberAccessExpression)) {
	                        initializerCount++;
	                        continue;
	                    }
	                }
	            }
	            if(statement is IMethodCallStatement)
	                continue;
	            return false;
	        }
	        return initializerCount > 0;
	    }
	    /// <summary>
	    /// Returns true when there is no existing initializer. The initializer is taken from
	    /// `ObjectInitializer` or, failing that, from the first argument that is one. With `new
	    /// List&lt;int&gt; { 1, 2 }` a collection-style entry that is not a member initializer
	    /// makes it false.
	    /// </summary>
	    bool IsValidObjectInitializer(IObjectCreationExpression objectCreationExp) {
	        IObjectInitializerExpression objectInitializer = objectCreationExp != null ? objectCreationExp.ObjectInitializer : null;
	        if(objectInitializer == null && objectCreationExp.Arguments != null) {
	            foreach(IExpression arg in objectCreationExp.Arguments) {
	                if(arg is IObjectInitializerExpression) {
	                    objectInitializer = (IObjectInitializerExpression)arg;
	                    break;
	                }
	            }
	        }
	        if(objectInitializer == null || objectInitializer.Initializers == null)
	            return true;
	        foreach(object initializer in objectInitializer.Initializers)
	            if(!(initializer is IMemberInitializerExpression))
	                return false;
	        return true;
	    }
	    /// <summary>
	    /// A statement with no right side passes with `hasInitialization` false. Otherwise the
	    /// right side must be a `new` expression with an acceptable existing initializer, and its
	    /// type must not implement `IDynamicMetaObjectProvider`.
	    /// </summary>
	    bool IsValidVariableExpression(ScopeResolveResult resolveResult, IElement variable, out bool hasInitialization) {
	        hasInitialization = false;
	        if(variable == null)
	            return false;
	        IExpression variableExpression = null;
	        IAssignmentStatement assignementStatement = variable as IAssignmentStatement;
	        if(assignementStatement != null)
	            variableExpression = assignementStatement.Expression;
	        IVariableDeclarationStatement declarationStatement = variable as IVariableDeclarationStatement;
	        if(declarationStatement != null)
	            variableExpression = declarationStatement.Expression;
	        if(variableExpression == null)
	            return true;
	        hasInitialization = true;
	        IObjectCreationExpression objectCreationExp = variableExpression as IObjectCreationExpression;
	        if(objectCreationExp == null)
	            return false;
	        if(!IsValidObjectInitializer(objectCreationExp))
	            return false;
	        ITypeReferenceExpression objectType = objectCreationExp.ObjectType;
	        if(objectType != null) {
	            ITypeElement resolvedType = ParserServices.SourceTreeResolver.ResolveExpression(objectType) as ITypeElement;
	            if(resolvedType != null && resolvedType.Is("System.Dynamic.IDynamicMetaObjectProvider"))
	                return false;
	        }
	        return true;
	    }
	    /// <summary>
	    /// Gives the declaration's initializer or the assignment's right side, and null for any
	    /// other element.
	    /// </summary>
	    static IExpression GetElementExpression(IElement element) {
	        IVariableDeclarationStatement variable = element as IVariableDeclarationStatement;
	        if(variable != null)
	            return variable.Expression;
	        IAssignmentStatement assignment = element as IAssignmentStatement;
	        if(assignment != null)
	            return assignment.Expression;
	        return null;
	    }
	    /// <summary>
	    /// Walks the siblings after the statement, collecting member assignments. It succeeds if at
	    /// least one was collected before the first statement that is neither an initialization nor
	    /// a member assignment, or if that statement is a qualifying `With` block. A following
	    /// statement that reads the variable in its assigned value cancels everything.
	    /// </summary>
	    bool HasFollowedInitializers(ScopeResolveResult resolveResult, IElement variable, bool hasInitialization) {
	        if(variable == null)
	            return false;
	        IElement next = variable.NextSibling;
	        int sp = 0;
	        // Leading comments are skipped, at most 100 of them. Comments between later
	        // assignments are not skipped and end the walk.
	        while(next is Comment && sp < 100) {
	            next = next.NextSibling;
	            sp++;
	        }
	        // A variable declared as the resource of a `using` statement has no following sibling
	        // in the body. The first statement of the `using` body is examined instead.
	        if(variable is LanguageElement && variable.Parent is UsingStatement && ((LanguageElement)variable).IsDetailNode && ((LanguageElement)variable.Parent).NodeCount > 0)
	            next = ((LanguageElement)variable.Parent).Nodes[0] as LanguageElement;
	        IElementCollection activeVariableReferences = GetActiveVarReferences(resolveResult, variable);
	        IElementCollection memberAccessReferences = new IElementCollection();
	        while(next != null) {
	            bool isInitialization;
	            bool canNotUseInitializer;
	            // The `p = new Person();` initialization is stepped over without being counted. So
	            // `Person p; p = new Person();` alone yields false, while adding `p.Name = "a";`
	            // yields true.
	            if(IsValidAssignmentInitializer(activeVariableReferences, next, variable, hasInitialization, out isInitialization, out canNotUseInitializer)) {
	                if(!isInitialization)
	                    memberAccessReferences.Add(next);
	                next = next.NextSibling;
	                continue;
	            }
	            if(IsValidWithStatementInitializer(next, variable))
	                return true;
	            return !canNotUseInitializer && memberAccessReferences.Count > 0;
	        }
	        return memberAccessReferences.Count > 0;
	    }
	    /// <summary>
	    /// Finds every reference to the variable or field the statement sets. It returns an empty
	    /// collection when the assignment target has a source such as `a.b`, or the target is
	    /// neither a variable nor a field. References come from the resolve result's mapping when
	    /// one is given, otherwise from a search of the declaring member or type.
	    /// </summary>
	    IElementCollection GetActiveVarReferences(ScopeResolveResult resolveResult, IElement element) {
	        if(element == null)
	            return IElementCollection.Empty;
	        IElement declaration = element as IBaseVariable;
	        if(declaration == null) {
	            IAssignmentStatement assignmentStatement = element as IAssignmentStatement;
	            if(assignmentStatement != null) {
	                IExpression expression = assignmentStatement.LeftSide;
	                if(expression == null)
	                    return IElementCollection.Empty;
	                if(expression is IWithSource && (expression as IWithSource).Source != null)
	                    return IElementCollection.Empty;
	                declaration = assignmentStatement.LeftSide.GetDeclaration(false);
	            }
	        }
	        if(declaration == null || !(declaration is IBaseVariable) && declaration.ElementType != LanguageElementType.Field)
	            return IElementCollection.Empty;
	        IElementCollection activeVariableReferences = null;
	        if(resolveResult != null) {
	            DeclarationReferencesMapping mapping = resolveResult.GetDeclarationReferencesMapping();
	            if(mapping != null)
	                activeVariableReferences = mapping[declaration];
	        }
	        else {
	            IElement scope = declaration.ParentMember;
	            if(scope == null)
	                scope = declaration.ParentType;
	            activeVariableReferences = declaration.FindAllReferences(scope);
	        }
	        if(activeVariableReferences == null)
	            return IElementCollection.Empty;
	        IAssignmentStatement assignment = element as IAssignmentStatement;
	        // For an assignment, leading references that start before the left-side name are
	        // removed, stopping at the first one that does not. Earlier uses of the variable
	        // therefore do not count against the assignments that follow.
	        if(assignment != null) {
	            SourcePoint leftNameSP = (SourcePoint)assignment.LeftSide.FirstNameRange.Start;
	            for(int i = 0; i < activeVariableReferences.Count;) {
	                if(activeVariableReferences[i].FirstNameRange.Start < leftNameSP)
	                    activeVariableReferences.RemoveAt(i);
	                else
	                    break;
	            }
	        }
	        return activeVariableReferences;
	    }
	}
	}
