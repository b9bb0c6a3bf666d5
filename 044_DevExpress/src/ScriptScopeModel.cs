/*
 * Keeps one shared map from file path to the JavaScript scopes (script blocks, functions, object
 * initializers) found in that file, and answers scope questions about elements against it. Scopes
 * enter through RegisterScript, which merges a new scope into an existing scope covering its range
 * or else registers it, or through SetScriptScopes; Clear and RemoveScopesForFile drop them per
 * file. Each lookup first finds the innermost scope whose range holds the element's name range. It
 * then searches declarations outward through ParentScope links, then the file's top-level scopes,
 * then every registered file. All callers share the map through Instance, whose lock covers only
 * creating the instance.
 */
using System;  using System.Collections.Generic;  using System.ComponentModel;  using System.IO;  namespace DevExpress.CodeRush.StructuralParser {
	public partial class ScriptScopeModel {
		/// <summary>
		/// Lock used by the Instance getter while it lazily creates _Instance.
		/// </summary>
		static object _InstanceLock = new object();
		/// <summary>
		/// Keys use the default string comparer, so paths differing only in case are separate
		/// entries; each list holds a file's top-level scopes, with deeper ones reached through
		/// NestedScopes.
		/// </summary>
		Dictionary<string, List<ScriptScope>> _Scopes;
		static ScriptScopeModel _Instance;
		/// <summary>
		/// Private, so the only instance is the one built by Instance.
		/// </summary>
		ScriptScopeModel() {
			_Scopes = new Dictionary<string, List<ScriptScope>>();
		}
		/// <summary>
		/// Null when nothing has been registered for the file.
		/// </summary>
		ScriptScope LocateScope(string filePath, TextRange range) {
			List<ScriptScope> scopes;
			if(!_Scopes.TryGetValue(filePath, out scopes))
				return null;
			return LocateScope(scopes, range);
		}
		/// <summary>
		/// Uses the element's first file name and first name range, so the scope is chosen by where
		/// the element's name sits.
		/// </summary>
		ScriptScope LocateScope(IElement element) {
			if(element == null || element.FirstFile == null)
				return null;
			return LocateScope(((IElement)element.FirstFile).Name, element.FirstNameRange);
		}
		/// <summary>
		/// Depth-first: the first scope in list order that holds both ends of range is entered, and
		/// its nested scopes are searched the same way, so the deepest match wins. Example: a range
		/// inside a function within a script block returns the function's scope; inside the block
		/// but in no nested scope, the block's scope. Once a containing scope is found, later
		/// siblings are never tried.
		/// </summary>
		ScriptScope LocateScope(IEnumerable<ScriptScope> scopes, TextRange range) {
			// An empty range never matches any scope.
			if(scopes == null || range.IsEmpty)
				return null;
			foreach(ScriptScope scope in scopes) {
				if(scope == null) continue;
				if(scope.Range.Contains(range.Start) && scope.Range.Contains(range.End)) {
					ScriptScope nested = LocateScope(scope.NestedScopes, range);
					if(nested != null)
						return nested;
					return scope;
				}
			}
			return null;
		}
		/// <summary>
		/// Maps a scope to the element handed back to callers as its scope: non-root scopes give
		/// their own ScopeElement, while a root script block gives its file, or null when the file
		/// extension maps to a JavaScript language.
		/// </summary>
		IElement GetScopeElement(ScriptScope scope) {
			if(scope == null)
				return null;
			IElement scopeElement = scope.ScopeElement;
			if(scopeElement == null || !IsRootScope(scope))
				return scopeElement;
			string fileExtension = Path.GetExtension(scope.FilePath);
			string languageID = ParserServices.LanguageService.GetLanguageID(fileExtension);
			if(ParserServices.LanguageService.IsJavaScriptLanguage(languageID))
				return null;
			return scopeElement.FirstFile;
		}
		/// <summary>
		/// Walks outward from scope through ParentScope and stops at the nearest scope holding a
		/// local declaration of name; local declarations of other scopes are not consulted.
		/// </summary>
		IElement TakeDeclarationFromScopeParents(ScriptScope scope, string name, out IElement scriptScope) {
			scriptScope = null;
			if(scope == null || string.IsNullOrEmpty(name))
				return null;
			IElement result = null;
			ScriptScope context = scope;
			while(context != null) {
				result = context.GetFirstLocalDeclaration(name);
				if(result != null)
					break;
				context = context.ParentScope;
			}
			// If the walk found nothing, context is null here and GetScopeElement yields null, so
			// scriptScope stays null.
			scriptScope = GetScopeElement(context);
			return result;
		}
		/// <summary>
		/// Checks only the file's top-level scopes, in list order, taking the first with a local
		/// declaration of name; nested scopes are not searched.
		/// </summary>
		IElement TakeDeclarationFromFileScopesRoot(string filePath, string name, out IElement scriptScope) {
			scriptScope = null;
			if(string.IsNullOrEmpty(filePath) || string.IsNullOrEmpty(name))
				return null;
			List<ScriptScope> scopes;
			if(!_Scopes.TryGetValue(filePath, out scopes))
				return null;
			ScriptScope context = null;
			IElement result = null;
			int num = 0;
			while(num < scopes.Count) {
				ScriptScope fileScope = scopes[num];
				if(fileScope != null) {
					IElement declaration = fileScope.GetFirstLocalDeclaration(name);
					if(declaration != null) {
						result = declaration;
						context = fileScope;
						break;
					}
				}
				num++;
			}
			scriptScope = GetScopeElement(context);
			return result;
		}
		/// <summary>
		/// Tries each registered file in dictionary enumeration order and returns the first hit, so
		/// with the same name in several files the result depends on which file is reached first.
		/// </summary>
		IElement TakeDeclarationFromModelScopesRoot(string name, out IElement scriptScope) {
			scriptScope = null;
			foreach(string filePath in _Scopes.Keys) {
				IElement ownerElement;
				IElement declaration = TakeDeclarationFromFileScopesRoot(filePath, name, out ownerElement);
				if(declaration != null) {
					scriptScope = ownerElement;
					return declaration;
				}
			}
			return null;
		}
		/// <summary>
		/// The scope's own file is searched first so that its declaration wins over one in another
		/// file.
		/// </summary>
		IElement TakeDeclarationFromScopesRoot(ScriptScope scope, string name, out IElement scriptScope) {
			scriptScope = null;
			IElement declaration = TakeDeclarationFromFileScopesRoot(scope.FilePath, name, out scriptScope);
			if(declaration != null)
				return declaration;
			return TakeDeclarationFromModelScopesRoot(name, out scriptScope);
		}
		/// <summary>
		/// A root scope is one whose element is an HTML script definition and which itself appears,
		/// compared with ==, in its file's top-level list.
		/// </summary>
		bool IsRootScope(ScriptScope scope) {
			if(scope == null || string.IsNullOrEmpty(scope.FilePath))
				return false;
			if(scope.ScopeElement == null || !(scope.ScopeElement is IHtmlScriptDefinition))
				return false;
			List<ScriptScope> scopes;
			if(!_Scopes.TryGetValue(scope.FilePath, out scopes))
				return false;
			foreach(ScriptScope fileScope in scopes) {
				if(fileScope == scope)
					return true;
			}
			return false;
		}
		/// <summary>
		/// Full lookup order: enclosing scopes from innermost outward, then the file's top-level
		/// scopes, then all files.
		/// </summary>
		IElement TakeDeclarationFromScopesTree(ScriptScope scope, string name, out IElement scriptScope) {
			IElement result = TakeDeclarationFromScopeParents(scope, name, out scriptScope);
			if(result != null)
				return result;
			return TakeDeclarationFromScopesRoot(scope, name, out scriptScope);
		}
		/// <summary>
		/// Asks the project's source model for the element at the start of the range; null when the
		/// file has no project element or source model.
		/// </summary>
		IElement LocateElement(FileSourceRange fileRange) {
			if(fileRange == null || fileRange.File == null)
				return null;
			ProjectElement project = ((LanguageElement)fileRange.File).Project as ProjectElement;
			if(project == null || project.SourceModel == null)
				return null;
			return project.SourceModel.GetElementAtPoint(fileRange.File, fileRange.Range.Start);
		}
		/// <summary>
		/// Decides whether a reference is resolved model-wide instead of through the scope tree. A
		/// plain name with no Source is not complex; any qualified reference is, except a
		/// this-qualified one, which counts only when the located scope belongs to a method.
		/// Example: a.b gives true, this.b at script level gives false.
		/// </summary>
		bool IsComplexExpression(IElement valuable, ScriptScope scriptScope) {
			IReferenceExpression reference = valuable as IReferenceExpression;
			if(reference == null || reference.Source == null)
				return false;
			if(reference.Source is IThisReferenceExpression)
				if(scriptScope != null && scriptScope.ScopeElement is IMethodElement)
					return true;
				else return false;
			return true;
		}
		/// <summary>
		/// Tells the scope's project about the file through UpdateScriptDataPriority, then adds the
		/// scope to the file's list, creating the list on first use; a scope already in the list
		/// per Contains is not added again.
		/// </summary>
		void RegisterScope(ScriptScope scope) {
			if(scope == null)
				return;
			string filePath = scope.FilePath;
			if(scope != null && scope.Project != null)
				scope.Project.UpdateScriptDataPriority(filePath);
			List<ScriptScope> scriptScopeList;
			if(!_Scopes.TryGetValue(filePath, out scriptScopeList)) {
				scriptScopeList = new List<ScriptScope>();
				_Scopes.Add(filePath, scriptScopeList);
			}
			if(!scriptScopeList.Contains(scope))
				scriptScopeList.Add(scope);
		}
		/// <summary>
		/// Same file path ignoring case and same range; a null on either side gives false, so two
		/// elements with no scope never share one.
		/// </summary>
		bool ScopesAreEqual(ScriptScope first, ScriptScope second) {
			if(first == null || second == null)
				return false;
			return String.Compare(first.FilePath, second.FilePath, true) == 0
				&& first.Range == second.Range;
		}
		/// <summary>
		/// Left side of an assignment expression or statement, otherwise null; callers pass a
		/// parent to learn whether a child is being assigned.
		/// </summary>
		IExpression GetLeftSide(IElement element) {
			if(element == null)
				return null;
			if(element is IAssignmentExpression)
				return ((IAssignmentExpression)element).LeftSide;
			if(element is IAssignmentStatement)
				return ((IAssignmentStatement)element).LeftSide;
			return null;
		}
		/// <summary>
		/// True only for the this.name form.
		/// </summary>
		bool HasThisQualifier(IExpression expr) {
			IQualifiedElementReferenceExpression qualExpr = expr as IQualifiedElementReferenceExpression;
			return qualExpr != null && qualExpr.Source is IThisReferenceExpression;
		}
		/// <summary>
		/// Unlike GetLeftSide, an assignment expression's left side is returned only when it is an
		/// element reference expression, else null; a statement's left side is returned as is.
		/// </summary>
		internal static IExpression GetAssignmentLeftSide(IElement element) {
			if(!(element is IAssignmentExpression) && !(element is IAssignmentStatement))
				return null;
			IAssignmentExpression assignmentExpr = element as IAssignmentExpression;
			if(assignmentExpr != null)
				return assignmentExpr.LeftSide as IElementReferenceExpression;
			return ((IAssignmentStatement)element).LeftSide;
		}
		/// <summary>
		/// Elements that declare a name in their enclosing scope: local variable declaration
		/// statements, fields, methods, anonymous methods, parameters, and type reference
		/// expressions whose parent is a catch or finally statement.
		/// </summary>
		internal static bool IsLocalDeclaration(IElement element){
			if(element == null) return false;
			if(element is IVariableDeclarationStatement && ((IVariableDeclarationStatement)element).IsLocal) return true;
			if(element is IFieldElement) return true;
			if(element is IMethodElement) return true;
			if(element is IAnonymousMethodExpression) return true;
			if(element is IParameterElement) return true;
			if(element is ITypeReferenceExpression && element.Parent != null && (element.Parent is ICatchStatement || element.Parent is IFinallyStatement)) return true;
			return false;
		}
		/// <summary>
		/// Matches assignments of the form this.name = value, which declare name on the context
		/// object.
		/// </summary>
		internal static bool IsContextDeclaration(IElement element){
			if(!(element is IAssignmentExpression) && !(element is IAssignmentStatement)) return false;
			IExpression leftSide = GetAssignmentLeftSide(element);
			if(leftSide == null) return false;
			return leftSide is IQualifiedElementReferenceExpression && ((IQualifiedElementReferenceExpression)leftSide).Source is IThisReferenceExpression;
		}
		/// <summary>
		/// A member initializer sitting directly inside an object initializer.
		/// </summary>
		internal static bool IsProperty(IElement element){
			return element is IMemberInitializerExpression && element.Parent != null && element.Parent is IObjectInitializerExpression;
		}
		/// <summary>
		/// Wraps the script in a new scope and either merges it into an existing scope covering its
		/// range or registers it as a new top-level scope.
		/// </summary>
		internal void RegisterScript(IHtmlScriptDefinition script) {
			if(script == null) return;
			ScriptScope newScope = new ScriptScope(script);
			if(!MergeScope(newScope))
				RegisterScope(newScope);
		}
		/// <summary>
		/// LocateScope returns the innermost existing scope holding the new range, which may be an
		/// enclosing scope rather than an identical one. Any exception from MergeData is swallowed
		/// and reported as false, which makes RegisterScript register the scope separately.
		/// </summary>
		bool MergeScope(ScriptScope newScope) {
			if(newScope == null)
				return false;
			ScriptScope currentScope = LocateScope(newScope.FilePath, newScope.Range);
			if(currentScope == null)
				return false;
			try {
				currentScope.MergeData(newScope);
			} catch {
				return false;
			}
			return true;
		}
		/// <summary>
		/// Out values are set to null first, so after a failure the ones not yet reached stay null;
		/// true only when the source model, its cache manager, the disk file and its
		/// FileReferencesCache are all found.
		/// </summary>
		bool GetProjectData(string filePath, ProjectElement project, out ProjectSourceModelCache cache, out SourceFile proxy, out FileReferencesCache filesCache) {
			cache = null; 
			proxy = null; 
			filesCache = null;
			if(project == null || string.IsNullOrEmpty(filePath))
				return false;
			cache = project.SourceModel; 
			if(cache == null || cache.CacheManager == null)
				return false;
			proxy = project.FindDiskFile(filePath);
			if(proxy == null)
				return false;
			filesCache = project.FileTables[proxy] as FileReferencesCache;
			return filesCache != null;
		}
		/// <summary>
		/// Loads the JavaScript element hash for the file through the cache manager and stores it
		/// in the file's references cache.
		/// </summary>
		internal bool LoadData(string filePath, ProjectElement project) {
			ProjectSourceModelCache cache; SourceFile proxy; FileReferencesCache filesCache;
			if(!GetProjectData(filePath, project, out cache, out proxy, out filesCache)) return false;
			IElementCollection elementsHash = cache.CacheManager.LoadJSElementsHash(proxy);
			filesCache.SetElementsHash(proxy, elementsHash);
			return true;
		}
		/// <summary>
		/// Acts only on JavaScript files whose data is not already released: removes the lite
		/// elements, then has each registered scope of the file remove its loadable data. Returns
		/// true even when the file has no scopes.
		/// </summary>
		internal bool RemoveLoadableScriptData(ProjectElement project, string filePath) {
			ProjectSourceModelCache cache; SourceFile proxy; FileReferencesCache filesCache;
			if(!GetProjectData(filePath, project, out cache, out proxy, out filesCache)) return false;
			if(!SourceModelUtils.IsJavaScriptFile(proxy)) return false;
			if(filesCache.DataIsReleased) return false;
			filesCache.RemoveLiteElements();
			List<ScriptScope> scopes = GetScriptScopeList(filePath);
			if(scopes == null) return true;
			foreach(ScriptScope scope in scopes)
				scope.RemoveLoadableData();
			return true;
		}
		/// <summary>
		/// When the file already has scopes, the new ones are appended; otherwise the caller's list
		/// object itself becomes the stored list, so later RegisterScope calls for that file add to
		/// it.
		/// </summary>
		internal void SetScriptScopes(string filePath, List<ScriptScope> scriptScopes) {
			if(string.IsNullOrEmpty(filePath) || scriptScopes == null)
				return;
			List<ScriptScope> currentScopes = null;
			if(_Scopes.TryGetValue(filePath, out currentScopes)) {
				currentScopes.AddRange(scriptScopes);
				return;
			}
			_Scopes.Add(filePath, scriptScopes);
		}
	}
	partial class ScriptScopeModel {
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void Clear() {
			// Keys are copied first because Clear(filePath) removes entries, and a Dictionary
			// cannot be changed while its Keys are being enumerated.
			List<string> files = new List<string>();
			foreach(string filePath in _Scopes.Keys)
				files.Add(filePath);
			foreach(string filePath in files)
				Clear(filePath);
		}
		/// <summary>
		/// Each scope is cleared before the file's entry is removed.
		/// </summary>
		internal void Clear(string filePath) {
			if(string.IsNullOrEmpty(filePath))
				return;
			List<ScriptScope> scopes;
			if(!_Scopes.TryGetValue(filePath, out scopes))
				return;
			foreach(ScriptScope scriptScope in scopes)
				scriptScope.Clear();
			_Scopes.Remove(filePath);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RemoveScopesForFile(string filePath) {
			if(string.IsNullOrEmpty(filePath))
				return;
			if(_Scopes.ContainsKey(filePath))
				_Scopes.Remove(filePath);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public List<ScriptScope> GetScriptScopeList(string filePath) {
			if(string.IsNullOrEmpty(filePath) || _Scopes == null)
				return null;
			List<ScriptScope> scriptScopeList = null;
			if(!_Scopes.TryGetValue(filePath, out scriptScopeList))
				return null;
			return scriptScopeList;
		}
    /// <summary>
    /// Elements that open a scope: methods, anonymous methods, object initializers, HTML script
    /// blocks and JavaScript source files.
    /// </summary>
    public static bool IsScopeElement(IElement element) {
      if (element == null)
        return false;
      return element is IMethodElement
        || element is IAnonymousMethodExpression
        || element is IObjectInitializerExpression
        || element is IHtmlScriptDefinition
        || SourceModelUtils.IsJavaScriptFile(element as SourceFile);
    }
    /// <summary>
    /// Only script blocks and JavaScript files count as global scopes.
    /// </summary>
    public static bool IsGlobalScopeElement(IElement element) {
      if (element == null)
        return false;
      return element is IHtmlScriptDefinition || SourceModelUtils.IsJavaScriptFile(element as SourceFile);
    }
    /// <summary>
    /// True only when the direct parent is a JavaScript file or a script block; deeper nesting does
    /// not count.
    /// </summary>
    public static bool InGlobalContext(IElement element) {
      if (element == null || element.Parent == null)
        return false;

      IElement parent = element.Parent;
      SourceFile sourceFile = parent as SourceFile;
      if (sourceFile != null && SourceModelUtils.IsJavaScriptFile(sourceFile))
        return true;

      IHtmlScriptDefinition scriptDefinition = parent as IHtmlScriptDefinition;
      return (scriptDefinition != null);
    }
    /// <summary>
    /// Element of the innermost scope holding the element's name range, or null.
    /// </summary>
    public IElement GetScope(IElement element) {
      ScriptScope scope = LocateScope(element);
      if (scope == null)
        return null;
      return scope.ScopeElement;
    }
    /// <summary>
    /// Looks up the valuable element's own name.
    /// </summary>
    public IElement GetNearestLocalDeclaration(IElement element, out IElement scope) {
      scope = null;
      if (element == null)
        return null;
      IElement valuable = GetValuableElement(element);
      if (valuable == null)
        return null;
      return GetNearestLocalDeclaration(valuable, valuable.Name, out scope);
    }
    /// <summary>
    /// The scope is located from the valuable element's position. Complex references skip the scope
    /// tree and search the top-level scopes of all files; others search enclosing scopes, then the
    /// file, then all files. scope receives the element from GetScopeElement.
    /// </summary>
    public IElement GetNearestLocalDeclaration(IElement element, string name, out IElement scope) {
      scope = null;
      if (element == null)
        return null;
      IElement valuable = GetValuableElement(element);
      if (valuable == null || valuable.FirstFile == null)
        return null;
      ScriptScope scriptScope = LocateScope(valuable.FirstFile.Name, valuable.FirstNameRange);
      if (scriptScope == null)
        return null;
      if (IsComplexExpression(valuable, scriptScope))
        return TakeDeclarationFromModelScopesRoot(name, out scope);
      return TakeDeclarationFromScopesTree(scriptScope, name, out scope);
    }
    /// <summary>
    /// Counts local declarations of the name in the scope holding the declaration's name, skipping
    /// statement-scoped ones. Example: declarations A, B (statement-scoped) and C leave two, so the
    /// result is true.
    /// </summary>
    public bool HasDuplicateLocalDeclaration(ILocalDeclaration local) {
      if (local == null || !IsLocalDeclaration(local) || LiteModelUtils.IsStatementScopeDeclaration(local))
        return false;
      ScriptScope scriptScope = LocateScope(local.FirstFile.Name, local.FirstNameRange);
      if (scriptScope == null)
        return false;
      IElement[] localDeclarations = scriptScope.GetLocalDeclarations(local.Name);
      if (localDeclarations == null)
        return false;
      List<IElement> actualLocals = new List<IElement>();
      foreach (IElement localDeclaration in localDeclarations) {
        if (localDeclaration == null || LiteModelUtils.IsStatementScopeDeclaration(localDeclaration))
          continue;
        actualLocals.Add(localDeclaration);
      }
      return (actualLocals != null && actualLocals.Count > 1);
    }
    /// <summary>
    /// True when the innermost scope holds more than one property declaration with this name.
    /// </summary>
    public bool HasDuplicatePropertyDeclaration(IMemberInitializerExpression property) {
      if (property == null)
        return false;
      ScriptScope scriptScope = LocateScope(property.FirstFile.Name, property.FirstNameRange);
      if (scriptScope == null)
        return false;
      IElement[] propertyDeclarations = scriptScope.GetPropertyDeclarations(property.Name);
      return propertyDeclarations != null && propertyDeclarations.Length > 1;
    }
    /// <summary>
    /// Empty for non-locals or when no scope is found; a statement-scoped declaration yields only
    /// itself; otherwise every non-statement-scoped local of the same name in the same scope.
    /// </summary>
    public ILocalDeclaration[] GetEqualLocalDeclarations(ILocalDeclaration declaration) {
      if (declaration == null || !IsLocalDeclaration(declaration))
        return new ILocalDeclaration[] { };
      if (LiteModelUtils.IsStatementScopeDeclaration(declaration))
        return new ILocalDeclaration[] { declaration };
      if (declaration.FirstFile == null)
        return new ILocalDeclaration[] { };
      ScriptScope scriptScope = LocateScope(declaration.FirstFile.Name, declaration.FirstNameRange);
      if (scriptScope == null)
        return new ILocalDeclaration[] { };
      IElement[] declarations = scriptScope.GetLocalDeclarations(declaration.Name);
      if (declarations == null || declarations.Length == 0)
        return new ILocalDeclaration[] { };
      List<ILocalDeclaration> declarationsList = new List<ILocalDeclaration>();
      foreach (IElement element in declarations) {
        ILocalDeclaration local = element as ILocalDeclaration;
        if (local == null || LiteModelUtils.IsStatementScopeDeclaration(local))
          continue;
        declarationsList.Add(local);
      }
      return declarationsList.ToArray();
    }
    /// <summary>
    /// Starts at the parent of the declaration's own scope, so same-scope declarations do not
    /// count; true when any enclosing scope has a local with this name.
    /// </summary>
    public bool HidesOuterLocalDeclaration(ILocalDeclaration declaration) {
      if (declaration == null || !IsLocalDeclaration(declaration))
        return false;
      ScriptScope scriptScope = LocateScope(declaration);
      if (scriptScope == null)
        return false;
      scriptScope = scriptScope.ParentScope;
      while (scriptScope != null) {
        IElement[] declarations = scriptScope.GetLocalDeclarations(declaration.Name);
        if (declarations != null && declarations.Length != 0)
          return true;
        scriptScope = scriptScope.ParentScope;
      }
      return false;
    }
    /// <summary>
    /// True when the innermost scope's element is an inner function.
    /// </summary>
    public bool InInnerFunction(IElement element) {
      if (element == null)
        return false;
      IElement scope = GetScope(element);
      if (scope == null)
        return false;
      return IsInnerFunction(scope);
    }
    /// <summary>
    /// A method is inner when its parent is a method or anonymous method. An anonymous method is
    /// inner unless it is an object initializer member's value or is assigned to this.name; one
    /// with no assignment parent, where GetLeftSide gives null, is inner.
    /// </summary>
    public bool IsInnerFunction(IElement element) {
      if (element == null || element.Parent == null)
        return false;
      IElement parent = element.Parent;
      if (element is IMethodElement)
        return (parent is IAnonymousMethodExpression || parent is IMethodElement);
      if (element is IAnonymousMethodExpression) {
        if (parent is IMemberInitializerExpression)
          return false;
        IExpression leftSide = GetLeftSide(parent);
        return leftSide == null || !HasThisQualifier(leftSide);
      }
      return false;
    }
    /// <summary>
    /// Only this.name references are handled; the search for this.name = ... declarations starts at
    /// the parent of the expression's own scope and returns the first found in the nearest scope.
    /// </summary>
    public IElement GetNearestContextDeclarationInOuterScope(IQualifiedElementReferenceExpression expression) {
      if (expression == null)
        return null;
      IThisReferenceExpression thisReferenceExpr = expression.Source as IThisReferenceExpression;
      if (thisReferenceExpr == null)
        return null;
      ScriptScope scriptScope = LocateScope(expression);
      if (scriptScope == null || scriptScope.ParentScope == null)
        return null;
      scriptScope = scriptScope.ParentScope;
      while(scriptScope != null) {
        IElement[] declarations = scriptScope.GetContextDeclarations(expression.Name);
        if (declarations != null && declarations.Length > 0)
          return declarations[0];
        scriptScope = scriptScope.ParentScope;
      }
      return null;
    }
    /// <summary>
    /// Equal scopes mean the same file path and range, compared by ScopesAreEqual.
    /// </summary>
    public bool HasSameScope(IElement first, IElement second) {
      if (first == null || second == null)
        return false;
      ScriptScope firstScriptScope = LocateScope(first);
      ScriptScope secondScriptScope = LocateScope(second);
      return ScopesAreEqual(firstScriptScope, secondScriptScope);
    }
    /// <summary>
    /// Takes the nearest declaration of the element, or the valuable element when none is found,
    /// and finds its lite references inside the declaration's scope element, or the whole solution
    /// when no scope is known. The declaration itself is added, then only candidate declarations
    /// are kept.
    /// </summary>
    public IElementCollection GetDeclarationCandidates(IElement element) {
      if (element == null)
        return new IElementCollection();
      IElement scope;
      IElement local = GetNearestLocalDeclaration(element, out scope);
      if (scope == null)
        scope = element.Solution;
      if (local == null)
        local = GetValuableElement(element);
      ReferenceSearcher searcher = new ReferenceSearcher();
      IElementCollection usages = searcher.FindLiteReferences(scope, local);
      if (usages == null)
        usages = new IElementCollection();
      if (!usages.Contains(local))
        usages.Add(local);
      IElementCollection result = new IElementCollection();
      foreach (IElement usage in usages) {
        if (IsDeclarationCandidate(usage))
          result.Add(usage);
      }
      return result;
    }
    /// <summary>
    /// A candidate is an object initializer member or a reference that is the left side of its
    /// parent's assignment.
    /// </summary>
    bool IsDeclarationCandidate(IElement element) {
      if (element == null)
        return false;
      if (element is IMemberInitializerExpression)
        return true;
      return element is IElementReferenceExpression && GetLeftSide(element.Parent) == element;
    }
    /// <summary>
    /// Kinds of element the scope queries can work with.
    /// </summary>
    public static bool HasSuitableElementType(IElement element) {
      return IsLocalDeclaration(element) || element is IReferenceExpression || element is IMemberInitializerExpression;
    }
    /// <summary>
    /// Requires a JavaScript element with a non-empty name.
    /// </summary>
    public static bool IsSuitableUsage(IElement element) {
      if (element == null)
        return false;
      if (!LiteModelUtils.InJavaScript(element))
        return false;
      return element != null && !string.IsNullOrEmpty(element.Name);
    }
    /// <summary>
    /// Named anonymous methods are returned unchanged; for an assignment the left side is returned
    /// when GetAssignmentLeftSide finds one, otherwise the element itself.
    /// </summary>
    public static IElement GetValuableElement(IElement element) {
      if (element == null)
        return null;
      if (element is IAnonymousMethodExpression && !string.IsNullOrEmpty(element.Name))
        return element;
      IExpression leftSide = GetAssignmentLeftSide(element);
      if (leftSide != null)
        return leftSide;
      return element;
    }
    /// <summary>
    /// Climbs parents to the first scope element and returns its counterpart from the snapshot
    /// structure, or null when no ancestor opens a scope.
    /// </summary>
    public static IElement GetParentScope(IElement element) {
      if (element == null)
        return null;
      IElement parent = element.Parent;
      while(parent != null && !IsScopeElement(parent))
        parent = parent.Parent;
      if (parent == null || !IsScopeElement(parent))
        return null;
      return LiteModelUtils.FindElementInSnapshotStructure(parent);
    }
  #region Singleton
    /// <summary>
    /// Created once under _InstanceLock; every caller shares this instance and its map.
    /// </summary>
    public static ScriptScopeModel Instance {
      get {
        lock (_InstanceLock) {
          if(_Instance == null)
            _Instance = new ScriptScopeModel();
          return _Instance;
        }
      }
    }
  #endregion
	}
}
