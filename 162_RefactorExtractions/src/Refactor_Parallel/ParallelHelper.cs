/*
 * Static helpers for the parallel refactorings. They decide whether the refactorings are offered,
 * from the Visual Studio version, the project's target framework and which Parallel types or
 * assembly references are present. They test whether an element refers to its enclosing method's
 * parameters, earlier sibling nodes or out parameters. They also turn a method call or expression
 * into a delegate argument: a C# lambda, a Visual Basic lambda, a method reference or an AddressOf
 * expression.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace Refactor_Parallel
{
  // Helper classs for underlined refactorings
  internal class ParallelHelper
  {
    /// <summary>
    /// The three values recognised in the "Method As Parameter" string setting.
    /// GetMethodAsParameterType maps each one to a MethodAsParameterType.
    /// </summary>
    private const string STR_UseDelegateAlways = "UseDelegateAlways";
    private const string STR_UseDelegateWhenNeeded = "UseDelegateWhenNeeded";
    private const string STR_UseMethodReferences = "UseMethodReferences";
    private const string STR_MethodAsParameter = "Method As Parameter";
    
    #region IsLocalReferenceInElement - Is the locals of this element referenced later?
    #region AddParamsMethod - Adds params of the method
    /// <summary>
    /// Adds every non-null parameter in declaration order. A method with no parameters leaves
    /// declarations unchanged.
    /// </summary>
    private static void AddParamsMethod(LanguageElementCollection declarations, Method method)
    {
      LanguageElementCollection paramCollection = method.Parameters;

      if (paramCollection == null || paramCollection.Count == 0)
        return;

      foreach (LanguageElement element in paramCollection)
      {
        if (element != null)
          declarations.Add(element);
      }
    }
    #endregion

    #region AddLocalVariableBeforeLoop - Adds local variables before loop statement
    /// <summary>
    /// Adds each direct child node of the method that comes before loop, statements as well as
    /// declarations. If loop is not a direct child, for example because it sits inside a nested
    /// block, every child node is added.
    /// </summary>
    private static void AddLocalVariableBeforeLoop(LanguageElementCollection declarations, Method method, LanguageElement loop)
    {
      NodeList nodes = method.Nodes;

      if (nodes == null || nodes.Count == 0)
        return;

      foreach (LanguageElement element in nodes)
      {
        if (element != null)
        {
          if (element == loop)
            break;
          declarations.Add(element);
        }
      }
    }
    #endregion

    #region FindReferenceInElement - Find references to elements from declarations in the element
    /// <summary>
    /// An element that has arguments, such as a method call, is searched only through its
    /// arguments; any other element through its direct child nodes. The search makes one
    /// FindAllReferences call per node and declaration pair and stops with true at the first
    /// non-empty result.
    /// </summary>
    private static bool FindReferenceInElement(LanguageElementCollection declarations, LanguageElement element)
    {
      NodeList nodes = null;

      if (element is IHasArguments)
        nodes = ((IHasArguments)element).Arguments;
      else
        nodes = element.Nodes;

      // The count comes from the chosen list, so an element with arguments but no child nodes is
      // still checked.
      int count = nodes == null ? 0 : nodes.Count;
      if (nodes == null || count == 0)
        return false;
      
      foreach (LanguageElement argElement in nodes)
      {
        foreach (IElement declElement in declarations)
        {
          IElementCollection references = declElement.FindAllReferences(argElement);
          if (references != null && references.Count > 0)
              return true;
        }
      }

      return false;
    }
    #endregion

    /// <summary>
    /// Are there local references in the element?
    /// </summary>
    /// <param name="element">Element</param>
    /// <returns>true - There are some locals references</returns>
    public static bool IsLocalReferenceInElement(LanguageElement element)
    {
      Method method = element.GetParentMethod();
      // An element outside any method has no parameters or locals to refer to, so the answer is
      // false.
      if (method == null)
        return false;

      // params
      LanguageElementCollection declarations = new LanguageElementCollection();
      AddParamsMethod(declarations, method);

      // local variables
      AddLocalVariableBeforeLoop(declarations, method, element);

      return FindReferenceInElement(declarations, element);
    }
    #endregion


    #region IsOutParameterReferenceInElement - Is the 'out' params of this element referenced later?
    // Is the 'out'  params of this element referenced later?
    /// <summary>
    /// Are the Out params of the method in the active element?
    /// </summary>
    /// <param name="element">Element</param>
    public static bool IsOutParameterReferenceInElement(LanguageElement element)
    {
      Method method = element.GetParentMethod();
      if (method == null)
        return false;

      LanguageElementCollection paramCollection = method.Parameters;

      if (paramCollection == null || paramCollection.Count == 0)
        return false;

      // Out params
      LanguageElementCollection declarations = new LanguageElementCollection();
      // Only Param objects whose direction is Output are kept. Ref and by-value parameters are
      // ignored.
      foreach (object obj in paramCollection)
      {
        Param param = obj as Param;
        if (param != null && param.Direction == ArgumentDirection.Output)
          declarations.Add(param);
      }

      // The collection is never null here. With no out parameters the answer is false without
      // searching.
      if (declarations == null || declarations.Count == 0)
        return false;
      
      return FindReferenceInElement(declarations, element);
    }
    #endregion

    #region IsInstallParallelExtensions
    // Is Parallel Extensions to .NET Framework 3.5 installed
    private static bool IsInstallParallelExtensions(LanguageElement active)
    {
      // Used only for pre-2010 Visual Studio. It requires a project targeting exactly framework
      // 3.5 that has an assembly reference whose Identity equals "System.Threading" exactly.
      if (active == null)
        return false;

			ProjectElement projectElement = active.Project as ProjectElement;
			if (projectElement == null)
				return false;

			// FW 3.5 only
			if (projectElement.TargetFramework != FrameworkVersion.v3_5)
				return false;

			// System.Threading
      NodeList references = projectElement.AssemblyReferences;
      if (references == null)
        return false;

      for (int i = 0; i < references.Count; ++i)
      {
        AssemblyReference assemblyRef = references[i] as AssemblyReference;

        if (assemblyRef != null && assemblyRef.Identity == "System.Threading")
            return true;
      }

      return false;
    }
    #endregion

    #region GetBasicDelegate - Creates a lambda expression for Visual Basic
    /// <summary>
    /// For a method call, builds a new call from cloned qualifier and arguments and wraps it in a
    /// LambdaExpression. Any other element is cloned and wrapped in a LambdaFunctionExpression.
    /// Cloning keeps the source tree untouched. A call without a qualifier gives null.
    /// </summary>
    private static Expression GetBasicDelegate(LanguageElement element)
    {
      if (element == null)
        return null;

      LanguageElement body = null;
      LambdaExpression lambdaExpr = null;

      if (element is MethodCall)
      {
        MethodCall methodCall = (MethodCall)element;
        Expression qualifier = methodCall.Qualifier;
        if (qualifier == null)
          return null;

        Expression qualifierClone = qualifier.Clone() as Expression;

        ExpressionCollection arguments = new ExpressionCollection();
        if (methodCall.Arguments != null)
        {
          foreach (Expression argument in methodCall.Arguments)
          {
            if (argument != null)
            {
              Expression argumentClone = argument.Clone() as Expression;
              if (argumentClone != null)
                arguments.Add(argumentClone);
            }
          }
        }

        ElementBuilder elementBuilder = CodeRush.Language.GetActiveElementBuilder();
        if (elementBuilder == null)
          return null;

        body = elementBuilder.BuildMethodCallExpression(qualifierClone, arguments);
        lambdaExpr = new LambdaExpression();
      }
      else
      {
        body = element.Clone() as LanguageElement;
        lambdaExpr = new LambdaFunctionExpression();
      }

      if (body == null || lambdaExpr == null)
        return null;

      lambdaExpr.AddNode(body);

      return lambdaExpr;
    }
    #endregion

	#region IsAvailableParallelRefactorings
		/// <summary>
		/// Are parallel refactorings available?
		/// </summary>
		/// <param name="active">Active element</param>
		/// <param name="isOnlyFW4">true - FW 4.0 only</param>
		/// <returns>true - Parallel refactorings are available</returns>
		public static bool IsAvailableParallelRefactorings(LanguageElement active, bool isOnlyFW4)
		{
			// Checks run in order: Visual Studio 2008 at least, then not a Razor file. Under 2010
			// or later, the project must target 4.0 or higher, import the standard library, and
			// resolve both Parallel and TaskFactory. Example: VS2010 with a 3.5 project returns
			// false even if System.Threading is referenced.
			if (active == null)
				return false;

			// Visual Studio 2008
			if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2008))
				return false;

			// Razor file
			if (SourceModelUtils.IsRazorFile(active.FileNode))
				return false;

			// Visual Studio 2010
			if (CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VS2010))
			{
				// FW 4.0
				ProjectElement projectElement = active.Project as ProjectElement;
				if (projectElement == null)
					return false;

				if (
					((int)projectElement.TargetFramework < (int)FrameworkVersion.v4_0) ||
					projectElement.NotImportStdLib
				)
					return false;

				ITypeElement stl_FW4 = CodeRush.Source.FindType("System.Threading.Tasks.Parallel");
				ITypeElement taskFactory_FW4 = CodeRush.Source.FindType("System.Threading.Tasks.TaskFactory");
				return ((stl_FW4 != null) && (taskFactory_FW4 != null));
			}
			else
			{
				// Callers needing framework 4 features get false here, because this branch can
				// only offer the 3.5 extensions.
				if (isOnlyFW4)
					return false;

				return IsInstallParallelExtensions(active);
			}
		}
	#endregion

    #region GetDelegate - Creates a delegate Action or Func
    // Creates a delegate
    public static Expression GetDelegate(LanguageElement methodCall)
    {
      // Visual Basic uses the lambda builders above. In C# a method call is cloned as a statement.
      // Any other element has its source text from the active document built into a return
      // statement. Either way it becomes the lambda body.
      if (CodeRush.Language.IsBasic)
        return GetBasicDelegate(methodCall);

      Statement returnStat = null;
      LambdaExpression lambdaExpr = new LambdaExpression();

      if (methodCall is MethodCall)
      {
        returnStat = methodCall.Clone() as Statement;
      }
      else
      {
        TextDocument doc = CodeRush.Documents.ActiveTextDocument;
        ElementBuilder elementBuilder = CodeRush.Language.GetActiveElementBuilder();

        if (elementBuilder == null || doc == null)
          return null;

        string text = doc.GetText(methodCall.Range);
        returnStat = elementBuilder.BuildReturn(text);
      }

      if (returnStat == null)
        return null;

      // Add await
      if (returnStat.FindChildByElementType(LanguageElementType.AwaitExpression) != null)
      {
        lambdaExpr.IsAsynchronous = true;
      }

      // Add return satement
      lambdaExpr.AddStatement(returnStat);

      // All done
      return lambdaExpr;
    }
    #endregion

    #region ContainsAwaitExpressions - whether element contains any await expressions
    /// <summary>
    /// True as soon as the filtered enumerator yields one non-null await expression under element.
    /// A null enumerator counts as none.
    /// </summary>
    private static bool ContainsAwaitExpressions(IElement element)
    {
      IEnumerable<IElement> elements = SourceModelUtils.GetElementEnumerator(element,
        new ElementTypeFilter(LanguageElementType.AwaitExpression));

      if (elements == null)
        return false;

      foreach (IElement e in elements)
      {
        if (e != null)
          return true;
      }

      return false;
    }
    #endregion

    #region GetMethodReference - Creates a Method Reference
    /// <summary>
    /// Returns null unless the call's qualifier is a MethodReferenceExpression. The reference keeps
    /// the cloned qualifier and drops the arguments, so obj.Run(x) becomes obj.Run and Run(x)
    /// becomes Run.
    /// </summary>
    public static Expression GetMethodReference(MethodCall methodCall)
    {
      MethodReferenceExpression methodReference = methodCall.Qualifier as MethodReferenceExpression;
      if (methodReference == null)
        return null;

      ElementBuilder elementBuilder = CodeRush.Language.GetActiveElementBuilder();
      if (elementBuilder == null)
        return null;

      Expression qualifier = methodReference.Qualifier;
      if (qualifier != null)
        qualifier = qualifier.Clone() as Expression;

      string stayName = methodReference.Name;

      if (qualifier != null)
        return elementBuilder.BuildQualifiedElementReference(qualifier, stayName);
      else
        return elementBuilder.BuildElementReference(stayName);
    }

    #endregion

    #region GetAddressOfExpression
    public static Expression GetAddressOfExpression(MethodCall methodCall)
    {
      // Wraps the reference from GetMethodReference, so obj.Run(x) gives AddressOf obj.Run.
      return new AddressOfExpression(GetMethodReference(methodCall));
    }
    #endregion

    #region GetMethodAsParameterType - Gets run-time type in options.
		public static MethodAsParameterType GetMethodAsParameterType()
		{
			// The setting is read with an empty default. Missing or unrecognised values fall
			// through to UseDelegateAlways.
			string runtimeType = CodeRush.Strings.Get(STR_MethodAsParameter, string.Empty);
			if (runtimeType == STR_UseDelegateAlways)
				return MethodAsParameterType.UseDelegateAlways;
			else if (runtimeType == STR_UseDelegateWhenNeeded)
				return MethodAsParameterType.UseDelegateWhenNeeded;
			else if (runtimeType == STR_UseMethodReferences)
				return MethodAsParameterType.UseMethodReference;

			return MethodAsParameterType.UseDelegateAlways;
		}
    #endregion

    #region IsVS2010
    public static bool IsVS2010()
    {
      // Unlike the VersionAtLeast checks in IsAvailableParallelRefactorings, this uses VersionIs.
      return CodeRush.VSSettings.VersionIs(VisualStudioVersion.VS2010);
    }
    #endregion
  }
}
