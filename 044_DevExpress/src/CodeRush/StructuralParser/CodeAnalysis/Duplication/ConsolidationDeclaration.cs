/*
 * Builds the declaration that duplicate code blocks are consolidated into and collects what the
 * target location needs for it: using directives, aliases, assembly references and project
 * references. The declaration is either a lone Method or a Class that wraps it, and most members
 * reach the method through GetMethodDeclaration, which handles both shapes. Parameters are added
 * to the method either directly or by turning a differing expression into a plain or Func-typed
 * parameter. Any signature change sets a shared flag that makes CanUseExistingDeclaration false.
 * Position must be set before TypeName, because the TypeName setter reads Position to decide how
 * the name is stored. GetCallingSideFullQualifier then builds the qualified method reference that
 * each calling side uses to reach the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Specialized;
using System.Xml.Serialization;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication
{
  // Holds declaration from which blocks are extracted
  public class ConsolidationDeclaration
  {
    /// <summary>
    /// Maps an alias name to the alias text taken from the source file's alias list.
    /// AddRequiredAliases fills it, and the AliasList property creates it on first use.
    /// </summary>
    private Dictionary<string, string> _AliasList;
    /// <summary>
    /// Namespaces that need a using directive at the target. Duplicates and the project's root
    /// namespace are never added.
    /// </summary>
    private List<string> _UsingsList;
    /// <summary>
    /// Assembly file paths and project names that the target project must reference. Both lists are
    /// filled by AddResolvedReferences and checked for duplicates before each add.
    /// </summary>
    private List<string> _AssemblyReferences;
    private List<string> _ProjectReferences;

    private SourcePoint _InsertionPoint;
    private string _FileName;
    /// <summary>
    /// The element being built: the Method itself, or after PromoteToClass a Class containing it.
    /// </summary>
    private LanguageElement _Declaration;
    /// <summary>
    /// A declaration already present in the code that calling sides may call instead of the new
    /// one. It is usable only while the new method's signature is unchanged.
    /// </summary>
    private LanguageElement _ExistingDeclaration;
    private ConsolidatedDeclarationType _Type;
    private ConsolidatedDeclarationPosition _Position;
    private string _TypeName;
    private string _MethodName;
    private string _ProjectName;
    private string _NamespaceName;
    private string _AncestorName;
    private bool _WrapNamespace;    // True if result method should be wrapped into a namespace
    private bool _CanCreateNewBaseClass;
    private bool _IsExpression;  // If the extract is an expression - we need to return the value 
    private bool _HasYieldStatements; // code contained yield statements, therefore any method we create will be IEnumerable, etc.
    /// <summary>
    /// Set by AddParameter and ConsolidateParameterDirections. Once it is true,
    /// CanUseExistingDeclaration returns false, because the existing declaration no longer has the
    /// same parameters.
    /// </summary>
    private bool _DeclarationMethodSignatureChanged;

    public string AncestorUsing;
    public string AncestorAssemblyPath;
    public bool IsAncestorInsideAssembly;
    /// <summary>
    /// Both type parameter collections are created on first read by their properties, so readers
    /// never get null.
    /// </summary>
    private TypeParameterCollection _TypeDeclarationTypeParameters;
    private TypeParameterCollection _MethodDeclarationTypeParameters;

    public ConsolidationDeclaration()
    {
    }

    /// <summary>
    /// Assigns through the properties. None of these three setters has side effects, so the order
    /// does not matter here.
    /// </summary>
    public ConsolidationDeclaration(SourcePoint insertionPoint, string fileName, LanguageElement declaration)
    {
      this.InsertionPoint = insertionPoint;
      this.FileName = fileName;
      this.Declaration = declaration;
    }

    public Method GetMethodDeclaration()
    {
      return this.GetMethodDeclaration(this.Declaration);
    }

    /// <summary>
    /// Returns the element itself when it is a Method; otherwise it returns the Method child that
    /// FindChildByElementType finds, for example the method inside a class made by PromoteToClass.
    /// Returns null for null input or when no method is found.
    /// </summary>
    public Method GetMethodDeclaration(LanguageElement declaration)
    {
      if (declaration == null)
        return null;
      Method result;

      result = declaration as Method;
      if (result != null)
        return result;

      result = declaration.FindChildByElementType(LanguageElementType.Method) as Method;
      if (result != null)
        return result;

      return null;
    }

    public Class GetClassDeclaration()
    {
      return GetClassDeclaration(this.Declaration);
    }

    /// <summary>
    /// Same lookup as GetMethodDeclaration but for a Class: the element itself, or its Class child,
    /// or null.
    /// </summary>
    public Class GetClassDeclaration(LanguageElement declaration)
    {
      if (declaration == null)
        return null;
      Class result;

      result = declaration as Class;
      if (result != null)
        return result;

      result = declaration.FindChildByElementType(LanguageElementType.Class) as Class;
      if (result != null)
        return result;

      return null;
    }

    /// <summary>
    /// Adds a parameter with default (by-value) direction.
    /// </summary>
    public Param AddParameter(IElement expType, string name)
    {
      return this.AddParameter(expType, name, ArgumentDirection.Default);
    }

    /// <summary>
    /// Adds a parameter of type expType to the consolidated method and returns it. The name is made
    /// unique within the method's scope by NameCollision, so the returned Param's Name can differ
    /// from the name asked for. Returns null, adding nothing, when there is no type, no method, or
    /// no type name can be produced.
    /// </summary>
    public Param AddParameter(IElement expType, string name, ArgumentDirection direction)
    {
      if (expType == null)
        return null;

      Method method = this.GetMethodDeclaration();
      if (method == null)
        return null;

      // Stays empty when the declaration has no parent namespace. It is compared with nsToImport
      // below to decide whether the helper's full type reference must be kept.
      string declarationNamespace = string.Empty;
      if (this.Declaration != null)
      {
        Namespace parentNamespace = this.Declaration.GetParentNamespace();
        if (parentNamespace != null)
          declarationNamespace = parentNamespace.FullName;
      }

      string nsToImport;
      TypeReferenceExpression typeExpression = null; // If new paramether is qualified with other namespace
      string typeName = Helper.StripNamespaceInsideNewFile(expType, out nsToImport, out typeExpression);
      if (String.IsNullOrEmpty(typeName))
        return null;

      // When the type's namespace had to be stripped from its name, that namespace is recorded as
      // a using, unless it is already listed or is the project's root namespace.
      if (!string.IsNullOrEmpty(nsToImport) && !this.UsingsList.Contains(nsToImport) && !IsRootNamespace(method, nsToImport))
        this.UsingsList.Add(nsToImport);

      Param param = new Param(typeName, NameCollision.GetUniqueNameInsideScope(method, name));
      // When the type lives in the declaration's own namespace, the simplified name is enough and
      // the default type reference stays.
      if ((typeExpression != null) && (string.Compare(declarationNamespace, nsToImport) != 0))
        param.SetMemberTypeReference(typeExpression); // we must override the default created one here since it will use the type name that's simplified
      param.Direction = direction;
      method.AddParameter(param);
      // The signature is now different from any existing declaration, which disables
      // CanUseExistingDeclaration.
      this._DeclarationMethodSignatureChanged = true;

      return param;
    }

    /// <summary>
    /// Copies ref and out modifiers from one calling side's arguments onto the method's parameters,
    /// matched by position. Nothing changes when there is no method, the calling side has no
    /// reference, or the parameter and argument counts differ. Each argument that is an
    /// ArgumentDirectionExpression causes its parameter to be replaced by a clone, even when its
    /// direction is Default, and marks the signature changed.
    /// </summary>
    public void ConsolidateParameterDirections(ConsolidationCallingSide genericCallingSide)
    {
      Method method = this.GetMethodDeclaration();
      if (method == null)
        return;

      LanguageElement originalCallingSide = genericCallingSide.Reference;
      if (originalCallingSide == null)
        return;

      MethodReferenceExpression originalReferenceExpression = Helper.GetReferenceExpression(originalCallingSide);
      if (originalReferenceExpression == null)
        return;

      ExpressionCollection originalArguments = Helper.GetArguments(originalReferenceExpression);
      // With differing counts, argument i would not correspond to parameter i, so no directions
      // are copied at all.
      if (method.ParameterCount != originalArguments.Count)
        return;

      for (int i = 0; i < method.ParameterCount; i++)
      {
        Param param = method.Parameters[i] as Param;
        if (param == null)
          continue;

        ArgumentDirectionExpression argumentDirectionExpression = originalArguments[i] as ArgumentDirectionExpression;
        if (argumentDirectionExpression == null)
          continue;

        Param newParam = param.Clone() as Param; // Need to clone parameter so that direction can be changed

        ArgumentDirection originalDirection = argumentDirectionExpression.Direction;
        switch (originalDirection)
        {
          case ArgumentDirection.Default:
            break;
          case ArgumentDirection.InputOutputReference:
            newParam.Direction = ArgumentDirection.InputOutputReference;
            break;
          case ArgumentDirection.OutputReference:
            newParam.Direction = ArgumentDirection.OutputReference;
            break;
          default:
            break;
        }

        // Removing and then inserting at the same index keeps the parameter order; for example the
        // clone of the second of three parameters goes back at index 1.
        method.RemoveParameter(param);
        method.InsertParameter(i, newParam);
        this._DeclarationMethodSignatureChanged = true;
      }
    }

    /// <summary>
    /// Turns an expression that differs between duplicates into a parameter and returns the
    /// expression that now stands in its place, or null when that is not possible. It returns null
    /// when exp or block is null, when a reference parameter would wrap a property, when reference
    /// direction meets the lambda path, or when the parameter cannot be added.
    /// </summary>
    public Expression PromoteExpressionToParameter(CodeDifferences codeDifferences, Expression exp, IElement expType, DuplicateCodeBlock block, IElementCollection inputParameters, bool wrapReferencesIntoLambda)
    {
      if (exp == null || block == null)
        return null;

      ISourceTreeResolver source = ParserServices.SourceTreeResolver;

      // Get expToReplace declaration from original tree since there can be references to local variables or other code modified
      // general exp2replace in tree is a clone of the original one - thus has no parents 
      LanguageElement expToReplace = DuplicateCodeBlock.GetOriginalElement(this.GetMethodDeclaration(), exp) as LanguageElement;

      // This decides whether a plain parameter needs ref direction, and it also rules out the
      // lambda path further down.
      bool needUseRefDirection = Helper.NeedUseRefDirection(exp);

      // A plain parameter is used when there are no input parameters, or when lambda wrapping is
      // not requested and no ref is needed. Otherwise the expression becomes a call to a Func parameter
      // that takes the inputs as its arguments.
      if (inputParameters.Count == 0 || (!wrapReferencesIntoLambda && !needUseRefDirection))
      {
        IElement elementReference = source.GetDeclaration(exp);
        IFieldElement field = elementReference as IFieldElement;
        bool isClassField = field != null && !field.IsLocal; // e.g. field from declaration class 

        string paramName = this.GetNewParameterName(exp);

        if (needUseRefDirection && (elementReference is IPropertyElement))
          return null; // DirectionExpression can't wrap Property

        // A ref parameter is used so that writes to the promoted expression inside the method
        // reach the caller's variable.
        ArgumentDirection direction = needUseRefDirection ? ArgumentDirection.InputOutputReference : ArgumentDirection.Default;
        Param param = this.AddParameter(expType, paramName, direction);
        if (param == null)
          return null;

        // Refers to the parameter by its final, possibly uniquified, name so that the body matches
        // the declaration.
        Expression result = new ElementReferenceExpression(param.Name);

        // The original element in the method tree is replaced, not the clone passed in as exp.
        this.ReplaceElement(expToReplace, result);
        return result;
      }
      else
      {
        // A value computed by a Func call cannot be passed by reference, so this case is given up.
        if (needUseRefDirection)
          return null;

        MethodCallExpression wrapExpression = this.WrapArgumentIntoLambdaExpression(codeDifferences, exp, expType, block, inputParameters);
        if (wrapExpression == null)
          return null;

        ReplaceElement(expToReplace, wrapExpression);
        return wrapExpression;
      }
    }

    /// <summary>
    /// Adds a Func parameter and returns a call to it. The Func arity is the input count plus one:
    /// with inputs a and b it resolves System.Func`3, with type arguments typeof(a), typeof(b) and
    /// then expType. Each input type becomes an introduced type parameter when one matches, and
    /// otherwise a type reference simplified at the start of the block in the original file. The
    /// result is the call func(a, b) using the block's original variable names.
    /// </summary>
    private MethodCallExpression WrapArgumentIntoLambdaExpression(CodeDifferences codeDifferences, Expression exp, IElement expType, DuplicateCodeBlock block, IElementCollection inputParameters)
    {
      ISourceTreeResolver source = ParserServices.SourceTreeResolver;
      SourceFile origin = block.OriginalParent.FirstFile as SourceFile;
      int parameterCount = inputParameters.Count;

      // The backtick form is the metadata name of a generic type with that many type parameters.
      ITypeElement func = source.ResolveType(exp, string.Format("System.Func`{0}", parameterCount + 1)) as ITypeElement;
      // Returns null when no Func of the needed arity resolves, for example with more inputs than
      // the available Func overloads take.
      if (func == null)
        return null;

      // Get type arguments for generic function - real types or type parameters
      TypeReferenceExpressionCollection typeReferences = new TypeReferenceExpressionCollection();
      IElementCollection inputTypes = Helper.GetTypes(inputParameters, source);
      foreach (IElement input in inputTypes)
      {
        string typeParameterName;
        bool typeParameterHasBeenIntroduced = TypeParameterHasBeenIntroduced(codeDifferences, input as ITypeElement, out typeParameterName);
        if (typeParameterHasBeenIntroduced)
        {
          // Simply use type parameter
          typeReferences.Add(new TypeReferenceExpression(typeParameterName));
          continue;
        }

        TypeReferenceExpression input2 = Helper.GetSimplifiedTypeReference(origin, block.OriginalRange.Start, SourceModelUtils.CreateTypeReferenceExpression(input));
        typeReferences.Add(input2);
      }
      // The return type goes last, matching the order of Func's type parameters.
      typeReferences.Add(Helper.GetSimplifiedTypeReference(origin, block.OriginalRange.Start, SourceModelUtils.CreateTypeReferenceExpression(expType)));
      // Builds the constructed generic Func from the open type and the collected type arguments.
      func = GenericElementActivator.ActivateMemberIfNeeded(source, func, null, typeReferences, new Hashtable()) as ITypeElement;
      TypeReferenceExpression funcReference = Helper.GetSimplifiedTypeReference(origin, block.OriginalRange.Start, func);

      Param newParameter = this.AddParameter(funcReference, "func");
      MethodReferenceExpression methodReference = new MethodReferenceExpression(newParameter.Name);

      MethodCallExpression result = new MethodCallExpression(methodReference);
      // Arguments follow the order of inputParameters, which is the same order as the type
      // arguments above.
      foreach (IElement inputElement in inputParameters)
        result.AddArgument(new ElementReferenceExpression(block.GetOriginalVariableName(inputElement.Name)));

      return result;
    }

    /// <summary>
    /// Finds the first introduced type parameter whose PrimaryAncestor the input type Is, and
    /// returns its name. Returns false for a null type, which also covers inputs that are not
    /// ITypeElement.
    /// </summary>
    private bool TypeParameterHasBeenIntroduced(CodeDifferences codeDifferences, ITypeElement inputParameterType, out string typeParameterName)
    {
      typeParameterName = null;
      if (inputParameterType == null)
        return false;

      foreach (CodeDifferences.IntroducedTypeParameter typeParameter in codeDifferences.IntroducedTypeParameters)
      {
        if (inputParameterType.Is(typeParameter.PrimaryAncestor))
        {
          typeParameterName = typeParameter.Name;
          return true;
        }
      }
      return false;
    }

    /// <summary>
    /// Suggests a parameter name. It tries, in order: the callee's parameter name at this argument
    /// position, the text of a string literal, "param" for any other literal, and the expression's
    /// own Name. The candidate is then rejected if it is a built-in type or a keyword. Otherwise
    /// characters are filtered and the first letter is lowercased; for example "Count" becomes
    /// "count". Every failing step falls back to "param".
    /// </summary>
    private string GetNewParameterName(Expression exp)
    {
      if (exp == null)
        return "param";

      string result = string.Empty;

      // Get suggested param name from name method call arguments
      result = this.GetNameFromMethodCallArgument(exp);
      if (!String.IsNullOrEmpty(result))
        return result;

      PrimitiveExpression primitiveExp = exp as PrimitiveExpression;
      if (primitiveExp != null)
      {
        if (primitiveExp.PrimitiveValue != null && primitiveExp.PrimitiveType == PrimitiveType.String)
          result = primitiveExp.PrimitiveValue.ToString();
        else
          result = "param";
      }
      else
        result = exp.Name;

      if (string.IsNullOrEmpty(result))
        return "param";

      // Built-in types are checked by their System name; for example "String" becomes
      // "System.String", which is built-in, so "param" is used.
      if (ParserServices.LanguageService.IsBuiltInType("System." + result) ||
        ParserServices.LanguageService.IsKeyword(result))
        return "param";

      string result2 = string.Empty;
      // Only a letter is kept at index 0; later characters must pass IsTrailingIdentifierChar. A
      // leading non-letter is dropped and the next character is not retried as a first character,
      // so "3rd" gives "rd".
      for (int i = 0; i < result.Length; i++)
      {
        char ch = result[i];
        if (i == 0)
        {
          if (char.IsLetter(ch))
            result2 = result2 + ch;
        }
        else if (ParserServices.LanguageService.IsTrailingIdentifierChar(ch))
          result2 = result2 + ch;
      }

      if (string.IsNullOrEmpty(result2))
        return "param";

      // result2[0] is always a letter at this point, because index 0 only ever keeps letters.
      if (!char.IsLower(result2[0])) // Make first letter lowercase
      {
        char ch = char.ToLower(result2[0]);
        if (result2.Length == 1)
          result2 = ch.ToString();
        else
          result2 = ch.ToString() + result2.Substring(1);
      }

      return result2;
    }

    /// <summary>
    /// Returns the name of the callee parameter that exp is passed to. It finds the nearest
    /// enclosing call or object creation, locates exp among its arguments and resolves the callee.
    /// Returns null when exp is not itself one of the arguments, the callee does not resolve to a
    /// method, or the index falls outside its parameters.
    /// </summary>
    private string GetNameFromMethodCallArgument(Expression exp)
    {
      if (exp == null)
        return null;

      LanguageElement parentCallExpression = exp.GetParent(LanguageElementType.BaseCallExpression, LanguageElementType.ObjectCreationExpression);
      IWithArguments withArguments = parentCallExpression as IWithArguments;
      if (withArguments == null)
        return null;

      int indexOfExp = withArguments.Args.IndexOf(exp);
      if (indexOfExp < 0)
        return null;

      IMethodElement declaration = parentCallExpression.GetDeclaration(false) as IMethodElement;
      if (declaration == null)
        return null;

      // An extension method declares its this-parameter first, which the call syntax does not pass
      // as an argument, so argument 0 of s.Foo(x) maps to parameter 1.
      int paramIndx = declaration.IsExtensionMethod() ? indexOfExp + 1 : indexOfExp;
      if (paramIndx < 0 || paramIndx >= declaration.Parameters.Count)
        return null;

      IParameterElement parameter = declaration.Parameters[paramIndx];
      if (parameter == null)
        return null;

      return parameter.Name;
    }

    /// <summary>
    /// Does nothing when Declaration holds no method; otherwise it swaps the element in whatever
    /// tree originalElement belongs to.
    /// </summary>
    internal void ReplaceElement(LanguageElement originalElement, LanguageElement newElement)
    {
      if (this.GetMethodDeclaration() == null)
        return;

      LanguageElement.ReplaceChildElement(originalElement, newElement);
    }

    /// <summary>
    /// Records usings for the type declarations and extension methods the scope resolution found,
    /// and aliases for references that the source file resolves through its alias list.
    /// </summary>
    internal void AddResolvedUsings(ISourceFile sourceFile, ScopeResolveResult resolveResult)
    {
      if (resolveResult == null)
        return;

      IElement[] declarations = resolveResult.Declarations;
      if (declarations == null)
        return;

      AddRequiredUsings(declarations);
      AddRequiredAliases(sourceFile, resolveResult.References);
    }

    /// <summary>
    /// For each dependent member, adds the using for its own type and for each of its parameter
    /// types, so the consolidated code can name them.
    /// </summary>
    internal void AddDependencyUsings(IElementCollection dependentMembers)
    {
      foreach (IElement dependentMember in dependentMembers)
      {
        IHasType hasType = dependentMember as IHasType;
        if (hasType != null)
          AddUsingFromTypeReference(hasType.Type);

        IWithParameters member = dependentMember as IWithParameters;
        if (member != null)
        {
          foreach (IParameterElement parameter in member.Parameters)
            AddUsingFromTypeReference(parameter.Type);
        }
      }
    }

    /// <summary>
    /// Resolves the type reference to its declaration and records that declaration's namespace;
    /// unresolvable references are skipped.
    /// </summary>
    private void AddUsingFromTypeReference(ITypeReferenceExpression typeReferenceExpression)
    {
      if (typeReferenceExpression == null)
        return;

      IElement element = ParserServices.SourceTreeResolver.ResolveExpression(typeReferenceExpression);
      if (element == null)
        return;

      AddRequiredUsing(element);
    }

    /// <summary>
    /// Records an alias only when three conditions hold: the referenced name appears in the source
    /// file's alias list, it is not already recorded, and an alias-resolving lookup confirms that
    /// the reference goes through an alias declaration. The first entry for a name wins.
    /// </summary>
    private void AddRequiredAliases(ISourceFile sourceFile, ResolvedReferenceCollection resolvedReferences)
    {
      if (sourceFile == null || resolvedReferences == null)
        return;

      NameValueCollection sourceFileAliasList = sourceFile.AliasList;
      if (sourceFileAliasList == null || sourceFileAliasList.Count == 0)
        return;

      SourceTreeResolverOptions options = new SourceTreeResolverOptions();
      options.ResolveAliases = true;
      // A separate resolver with ResolveAliases set is used so that GetDeclaration returns the
      // alias declaration instead of the aliased type.
      SourceTreeResolver resolver = new SourceTreeResolver(options);

      foreach (ResolvedReference resolvedReference in resolvedReferences)
      {
        if (resolvedReference.Reference == null)
          continue;

        string elementName = resolvedReference.Reference.Name;
        string aliasUsing = sourceFileAliasList[elementName];
        if (String.IsNullOrEmpty(aliasUsing))
          continue;

        if (AliasList.ContainsKey(elementName))
          continue;

        IAliasDeclaration alias = resolver.GetDeclaration(resolvedReference.Reference) as IAliasDeclaration;
        if (alias == null)
          continue;

        AliasList.Add(elementName, aliasUsing);
      }
    }

    /// <summary>
    /// Types always get their namespace imported. Methods do only when they are extension methods,
    /// because calling those requires their namespace to be imported, while other methods are
    /// reached through their type.
    /// </summary>
    private void AddRequiredUsings(IElement[] declarations)
    {
      foreach (IElement element in declarations)
      {
        ITypeElement typeElement = element as ITypeElement;
        if (typeElement != null)
        {
          AddRequiredUsing(typeElement);
          continue;
        }

        IMethodElement methodElement = element as IMethodElement;
        if (methodElement != null && methodElement.IsExtensionMethod())
          AddRequiredUsing(methodElement);
      }
    }

    /// <summary>
    /// True only when the project supports a root namespace and that namespace equals namespaceName
    /// exactly. Such namespaces are reachable without a using, so none is added.
    /// </summary>
    private bool IsRootNamespace(IElement element, string namespaceName)
    {
      if (element == null)
        return false;

      IProjectElement project = element.Project;
      if (project == null || !project.SupportsRootNamespace)
        return false;

      return project.RootNamespace == namespaceName;
    }

    /// <summary>
    /// Adds the element's parent namespace as a using; elements with no parent namespace add
    /// nothing.
    /// </summary>
    private void AddRequiredUsing(IElement element)
    {
      if (element == null)
        return;

      INamespaceElement elementNamespace = element.ParentNamespace;
      if (elementNamespace == null)
        return;

      string elementNamespaceName = elementNamespace.FullName;
      if (!this.UsingsList.Contains(elementNamespaceName) && !IsRootNamespace(element, elementNamespaceName))
        this.UsingsList.Add(elementNamespaceName);
    }

    /// <summary>
    /// Wraps resultDeclaration in a new public class named TypeName and replaces both the ref
    /// argument and Declaration with that class. The member is first made public, but
    /// SetMethodPropertiesAccordingPosition then runs and for BaseClass or NewAncestorClass makes
    /// the method protected.
    /// </summary>
    public void PromoteToClass(ref AccessSpecifiedElement resultDeclaration)
    {
      Class classDeclaration = new Class(this.TypeName);
      classDeclaration.Visibility = MemberVisibility.Public;

      resultDeclaration.Visibility = MemberVisibility.Public;

      SetMethodPropertiesAccordingPosition(this.Position);

      // The method stays reachable afterwards because GetMethodDeclaration finds it as the class's
      // child.
      classDeclaration.AddNode(resultDeclaration);
      resultDeclaration = classDeclaration;
      this.Declaration = resultDeclaration;
    }

    /// <summary>
    /// Reverses PromoteToClass: Declaration becomes the method alone, after its visibility and
    /// static modifier are reset for the current Position. Does nothing when there is no
    /// declaration or no method in it.
    /// </summary>
    private void DepromoteToMethod()
    {
      if (this.Declaration == null)
        return;

      Method method = this.GetMethodDeclaration();
      if (method == null)
        return;

      SetMethodPropertiesAccordingPosition(this.Position);

      this.Declaration = method;
    }

    public void SetMethodPropertiesAccordingPosition(ConsolidatedDeclarationPosition pos)
    {
      Method methodDeclaration = this.GetMethodDeclaration();
      SetMethodPropertiesAccordingPosition(pos, methodDeclaration);
    }

    /// <summary>
    /// For ExistingClass and NewHelperClass the method becomes public static. For BaseClass and
    /// NewAncestorClass it becomes protected, and static only when HasStaticCallingSide is true.
    /// Any other position leaves the method unchanged.
    /// </summary>
    private void SetMethodPropertiesAccordingPosition(ConsolidatedDeclarationPosition pos, Method methodDeclaration)
    {
      if (methodDeclaration == null)
        return;

      switch (pos)
      {
        case ConsolidatedDeclarationPosition.ExistingClass:
        case ConsolidatedDeclarationPosition.NewHelperClass:
          methodDeclaration.Visibility = MemberVisibility.Public;
          MakeMethodStatic();
          break;
        case ConsolidatedDeclarationPosition.BaseClass:
        case ConsolidatedDeclarationPosition.NewAncestorClass:
          methodDeclaration.Visibility = MemberVisibility.Protected;
          this.SetMethodStaticProperty(this.HasStaticCallingSide);
          break;
        default:
          return;
      }
    }

    private void MakeMethodNonStatic()
    {
      this.SetMethodStaticProperty(false);
    }

    private void SetMethodStaticProperty(bool isStatic)
    {
      Method method = this.GetMethodDeclaration();
      if (method == null)
        return;

      method.IsStatic = isStatic;
    }

    public void MakeMethodStatic()
    {
      this.SetMethodStaticProperty(true);
    }

    public void MakeMethodPublic()
    {
      Method method = this.GetMethodDeclaration();
      if (method == null)
        return;

      method.Visibility = MemberVisibility.Public;
    }

    /// <summary>
    /// True only when both types exist and TypeComparer considers the existing declaration's parent
    /// type equal to the calling side's type; false on any missing input.
    /// </summary>
    private bool CheckExistingDeclarationType(ITypeElement existingDeclarationParentType, ConsolidationCallingSide callingSide)
    {
      if (existingDeclarationParentType == null || callingSide == null || callingSide.ParentType == null)
        return false;

      if (TypeComparer.TypesAreEqual(ParserServices.SourceTreeResolver, existingDeclarationParentType, callingSide.ParentType))
        return true;

      return false;
    }

    /// <summary>
    /// Calls may be prefixed with an object creation only when the calling side is in another type,
    /// the existing method is an instance method, and its parent class exists and is not generic.
    /// </summary>
    private bool CanWrapCallingSideWithObjectCreation(Method existingDeclaration, bool callingSideInSameTypeAsExistingDeclaration)
    {
      if (callingSideInSameTypeAsExistingDeclaration ||
        existingDeclaration == null ||
        existingDeclaration.IsStatic)
        return false;

      TypeDeclaration existingTypeDeclaration = existingDeclaration.GetParentClass();
      if (existingTypeDeclaration == null || existingTypeDeclaration.IsGeneric)
        return false;

      return true;
    }

    /// <summary>
    /// Prefixes the call with new Q(), where Q is the generated source text of referenceExpr; for
    /// example Helper.Run becomes new Helper().Run. An existing qualifier is replaced in the tree;
    /// otherwise the creation is attached as a new child and set as the qualifier. Does nothing if
    /// the text is empty.
    /// </summary>
    private void WrapCallingSideWithObjectCreationExpression(MethodReferenceExpression methodReference, Expression referenceExpr)
    {
      if (methodReference == null || referenceExpr == null)
        return;

      string newTypeName = ParserServices.LanguageService.GenerateElement(referenceExpr);
      if (string.IsNullOrEmpty(newTypeName))
        return;

      TypeReferenceExpression newTypeReferenceExpression = new TypeReferenceExpression(newTypeName);

      ObjectCreationExpression objectCreationExp = new ObjectCreationExpression(newTypeReferenceExpression);

      if (methodReference.Qualifier == null)
      {
        methodReference.AddNode(objectCreationExp);
        methodReference.Qualifier = objectCreationExp;
      }
      else
        LanguageElement.ReplaceChildElement(methodReference.Qualifier, objectCreationExp);
    }

    /// <summary>
    /// Uses no target file or point, so the ExistingClass case always produces a fully qualified
    /// name.
    /// </summary>
    public MethodReferenceExpression GetCallingSideFullQualifier(string sourceNamespaceName, string resultDeclarationName)
    {
      return this.GetCallingSideFullQualifier(null, SourcePoint.Empty, sourceNamespaceName, resultDeclarationName, string.Empty);
    }

    public MethodReferenceExpression GetCallingSideFullQualifier(SourceFile targetFile, SourcePoint targetPoint, string sourceNamespaceName, string resultDeclarationName, string rootNamespaceName)
    {
      return this.GetCallingSideFullQualifier(targetFile, targetPoint, sourceNamespaceName, resultDeclarationName, rootNamespaceName, false);
    }

    public MethodReferenceExpression GetCallingSideFullQualifier(SourceFile targetFile, SourcePoint targetPoint, string sourceNamespaceName, string resultDeclarationName, string rootNamespaceName, bool useExistingDeclaration)
    {
      return this.GetCallingSideFullQualifier(targetFile, targetPoint, sourceNamespaceName, resultDeclarationName, rootNamespaceName, useExistingDeclaration, null);
    }

    /// <summary>
    /// Builds the method reference that calling sides use to reach the consolidated or existing
    /// member. With useExistingDeclaration, the namespace, class and method names come from
    /// ExistingDeclaration, and the class name is left empty when the calling side is in that same
    /// type. Otherwise the names come from NamespaceName and TypeName. Only Class declarations
    /// outside NewAncestorClass, and the ExistingClass position, get a qualifier; all other cases
    /// produce an unqualified name.
    /// </summary>
    public MethodReferenceExpression GetCallingSideFullQualifier(SourceFile targetFile, SourcePoint targetPoint, string sourceNamespaceName, string resultDeclarationName, string rootNamespaceName, bool useExistingDeclaration, ConsolidationCallingSide callingSide)
    {
      string className;
      Expression qualifier = null;
      string namespaceFullName = string.Empty;
      bool wrapCallingSideWithObjectCreation = false;

      if (useExistingDeclaration)
      {
        Namespace namespaceDeclaration = this.ExistingDeclaration.GetParentNamespace();
        // This uses the full name of the existing namespace, and falls back to
        // the root namespace when there is none.
        namespaceFullName = (namespaceDeclaration != null) ? namespaceDeclaration.FullName : rootNamespaceName;

        ITypeElement existingDeclarationParentType = this.ExistingDeclaration.GetParentTypeDeclaration() as ITypeElement; // It might be generic type declaration
        bool existingDeclarationTypesMatch = this.CheckExistingDeclarationType(existingDeclarationParentType, callingSide);

        className = (existingDeclarationParentType == null || existingDeclarationTypesMatch) ?
          string.Empty : existingDeclarationParentType.Name;

        resultDeclarationName = this.ExistingDeclaration.Name;
        wrapCallingSideWithObjectCreation = CanWrapCallingSideWithObjectCreation(this.ExistingDeclaration as Method, existingDeclarationTypesMatch);
      }
      else
      {
        namespaceFullName = this.NamespaceName;
        className = Helper.CleanUpNameFromFields(this.TypeName);
      }

      if (this.Type == ConsolidatedDeclarationType.Class && this.Position != ConsolidatedDeclarationPosition.NewAncestorClass)
      {
        ElementReferenceExpression namespaceReference = null;
        if (this.WrapNamespace)
        {
          // Prefixes the root namespace; for example root "App" and namespace "Utils" give
          // "App.Utils". The emptiness test reads NamespaceName, not the value taken from the
          // existing declaration.
          if (!string.IsNullOrEmpty(rootNamespaceName))
          {
            if (string.IsNullOrEmpty(this.NamespaceName))
              namespaceFullName = rootNamespaceName;
            else
              namespaceFullName = rootNamespaceName + ParserServices.LanguageService.TypeAccessOperator + namespaceFullName;
          }

          if (!string.IsNullOrEmpty(namespaceFullName))
          {
            // The source namespace is removed because it resolves implicitly there; with source
            // "App", "App.Utils" becomes "Utils", and "App" itself becomes empty, so no namespace
            // reference is made.
            if (namespaceFullName.StartsWith(sourceNamespaceName + "."))
              namespaceFullName = namespaceFullName.Remove(0, sourceNamespaceName.Length + 1);
            else if (namespaceFullName == sourceNamespaceName)
              namespaceFullName = string.Empty;

            if (!string.IsNullOrEmpty(namespaceFullName))
              namespaceReference = new ElementReferenceExpression(namespaceFullName);
          }
        }

        // With an empty class name no qualifier is produced, even when a namespace reference was
        // built.
        if (!string.IsNullOrEmpty(className))
        {
          qualifier = new ElementReferenceExpression(className);
          if (namespaceReference != null)
            qualifier = new QualifiedElementReference(namespaceReference, qualifier.Name, SourceRange.Empty);
        }
      }
      else if (this.Position == ConsolidatedDeclarationPosition.ExistingClass)
      {
        // Class to-be-replaced may or may not be in a namespace, so we need to test if a using statement
        // must be added for the class name, or if the namespace will be resolved simply because we're
        // at the physical source file location of the class, or it's in the source file where the "consolidated" class
        // resides.
        qualifier = new ElementReferenceExpression(className);

        if (this.Position != ConsolidatedDeclarationPosition.NewAncestorClass && !string.IsNullOrEmpty(namespaceFullName))
        {
          string qualifiedClassName = namespaceFullName + ParserServices.LanguageService.TypeAccessOperator + className;
          // StripNamespace shortens the name as far as it still resolves at the target point. The
          // shortened form is used only when a target file and point were given; otherwise the
          // namespace-qualified form is built.
          string strippedClassName = ParserServices.SourceModelService.StripNamespace(targetFile, targetPoint, qualifiedClassName);

          if (targetFile != null && !targetPoint.IsEmpty && !string.IsNullOrEmpty(strippedClassName))
            qualifier = new ElementReferenceExpression(strippedClassName);
          else
          {
            ElementReferenceExpression fullNamespace = new ElementReferenceExpression(namespaceFullName);
            qualifier = new QualifiedElementReference(fullNamespace, qualifier.Name, SourceRange.Empty);
          }
        }
      }
      else
        qualifier = null;

      MethodReferenceExpression result = (qualifier != null) ?
        new MethodReferenceExpression(qualifier, resultDeclarationName) :
        new MethodReferenceExpression(resultDeclarationName);

      // This flag can only be set on the existing-declaration path, so new declarations are never
      // wrapped.
      if (wrapCallingSideWithObjectCreation)
        WrapCallingSideWithObjectCreationExpression(result, qualifier);

      return result;
    }

    /// <summary>
    /// Read by SetMethodPropertiesAccordingPosition to decide whether a base-class method is
    /// static.
    /// </summary>
    public bool HasStaticCallingSide { get; set; }
    public MemberVisibility AncestorVisibility { get; set; }

    public TypeParameterCollection TypeDeclarationTypeParameters
    {
      get
      {
        if (_TypeDeclarationTypeParameters == null)
          _TypeDeclarationTypeParameters = new TypeParameterCollection();
        return _TypeDeclarationTypeParameters;
      }
    }

    public TypeParameterCollection MethodDeclarationTypeParameters
    {
      get
      {
        if (_MethodDeclarationTypeParameters == null)
          _MethodDeclarationTypeParameters = new TypeParameterCollection();
        return _MethodDeclarationTypeParameters;
      }
    }

    #region Properties
    public SourcePoint InsertionPoint
    {
      get { return _InsertionPoint; }
      set { _InsertionPoint = value; }
    }
    public string FileName
    {
      get { return _FileName; }
      set { _FileName = value; }
    }
    public LanguageElement Declaration
    {
      get { return _Declaration; }
      set { _Declaration = value; }
    }
    public LanguageElement ExistingDeclaration
    {
      get { return _ExistingDeclaration; }
      set { _ExistingDeclaration = value; }
    }
    /// <summary>
    /// True only while an existing declaration is set and no parameter change has been made to the
    /// new method.
    /// </summary>
    public bool CanUseExistingDeclaration
    {
      get { return (_ExistingDeclaration != null && !_DeclarationMethodSignatureChanged); }
    }
    /// <summary>
    /// Assigning the default value first collapses Declaration back to the bare method, whatever
    /// the current value; the Class wrapper is then no longer held by Declaration.
    /// </summary>
    public ConsolidatedDeclarationType Type
    {
      get { return _Type; }
      set
      {
        if (value == default(ConsolidatedDeclarationType))
          DepromoteToMethod();

        _Type = value;
      }
    }
    /// <summary>
    /// Only ExistingClass acts at once, by making the method public; other values take effect when
    /// SetMethodPropertiesAccordingPosition or PromoteToClass runs.
    /// </summary>
    public ConsolidatedDeclarationPosition Position
    {
      get { return _Position; }
      set
      {
        _Position = value;
        if (_Position == ConsolidatedDeclarationPosition.ExistingClass)
          this.MakeMethodPublic();
      }
    }
    /// <summary>
    /// For ExistingClass the name is stored as given, because it must match the class that already
    /// exists; otherwise it goes through Helper.MultiLink. Either way, the class in Declaration is
    /// renamed to the stored value.
    /// </summary>
    public string TypeName
    {
      get { return _TypeName; }
      set
      {
        if (Position == ConsolidatedDeclarationPosition.ExistingClass)
          _TypeName = value;
        else
          _TypeName = Helper.MultiLink(value);

        SetClassDeclarationName();
      }
    }

    private void SetClassDeclarationName()
    {
      if (this.Declaration != null)
      {
        Class classDeclaration = this.Declaration as Class;
        if (classDeclaration == null)
          classDeclaration = this.Declaration.FindChildByElementType(LanguageElementType.Class) as Class;

        if (classDeclaration != null)
          classDeclaration.Name = _TypeName;
      }
    }

    /// <summary>
    /// Removes the MultiLink form from TypeName and joins it to NamespaceName with the language's
    /// type access operator; for example "App.Utils" and "Helper" give "App.Utils.Helper" in C#. An
    /// empty namespace gives the type name alone.
    /// </summary>
    public string TypeFullName
    {
      get
      {
        string namespaceName = this.NamespaceName;
        string typeName = Helper.RemoveMultiLink(this.TypeName);
        return string.IsNullOrEmpty(namespaceName) ? typeName : string.Format("{0}{1}{2}", namespaceName, ParserServices.LanguageService.TypeAccessOperator, typeName);
      }
    }
    public string ProjectName
    {
      get { return _ProjectName; }
      set { _ProjectName = value; }
    }
    /// <summary>
    /// The getter returns the stored text once set, otherwise the method's current name, or empty
    /// when there is no method. The setter stores the MultiLink result between "«Caret»" and
    /// "«BlockAnchor»" and renames the method to that same text, so the getter returns the
    /// marked-up form.
    /// </summary>
    public string MethodName
    {
      get
      {
        if (!string.IsNullOrEmpty(_MethodName))
          return _MethodName;

        Method methodDeclaration = this.GetMethodDeclaration();
        if (methodDeclaration == null)
          return String.Empty;
        return methodDeclaration.Name;
      }
      set
      {
        _MethodName = "«Caret»" + Helper.MultiLink(value) + "«BlockAnchor»";
        Method methodDeclaration = this.GetMethodDeclaration();
        if (methodDeclaration != null)
          methodDeclaration.Name = _MethodName;
      }
    }
    public string NamespaceName
    {
      get { return _NamespaceName; }
      set { _NamespaceName = value; }
    }
    public string AncestorName
    {
      get { return _AncestorName; }
      set { _AncestorName = value; }
    }
    public bool WrapNamespace
    {
      get { return _WrapNamespace; }
      set { _WrapNamespace = value; }
    }

    public bool CanCreateNewBaseClass
    {
      get { return _CanCreateNewBaseClass; }
      set { _CanCreateNewBaseClass = value; }
    }
    public bool IsExpression
    {
      get { return _IsExpression; }
      set { _IsExpression = value; }
    }

    public bool HasYieldStatements
    {
      get { return _HasYieldStatements; }
      set { _HasYieldStatements = value; }
    }

    /// <summary>
    /// Created on first read, so callers may add to the returned list directly.
    /// </summary>
    public List<string> UsingsList
    {
      get
      {
        if (_UsingsList == null)
        {
          _UsingsList = new List<string>();
        }
        return _UsingsList;
      }
    }
    public Dictionary<string, string> AliasList
    {
      get
      {
        if (_AliasList == null)
        {
          _AliasList = new Dictionary<string, string>();
        }
        return _AliasList;
      }
    }

    public List<string> AssemblyReferences
    {
      get
      {
        if (_AssemblyReferences == null)
        {
          _AssemblyReferences = new List<string>();
        }
        return _AssemblyReferences;
      }
    }
    public List<string> ProjectReferences
    {
      get
      {
        if (_ProjectReferences == null)
        {
          _ProjectReferences = new List<string>();
        }
        return _ProjectReferences;
      }
    }

    /// <summary>
    /// Returns the method's own parameter collection when there is one, and otherwise a new empty
    /// collection, so changes to it are lost in that case.
    /// </summary>
    public LanguageElementCollection MethodParameters
    {
      get
      {
        Method methodDeclaration = GetMethodDeclaration();
        if (methodDeclaration != null)
          return methodDeclaration.Parameters;

        return new LanguageElementCollection();
      }
    }
    #endregion

    /// <summary>
    /// Records references for the types found by scope resolution and for the types of member
    /// dependencies. Dependencies that are not members, or that have no type that resolves, are
    /// skipped. Nothing at all is recorded when project or resolveResult is null, even if
    /// blockDependencies is given.
    /// </summary>
    public void AddResolvedReferences(IProjectElement project, ScopeResolveResult resolveResult, IElementCollection blockDependencies)
    {
      if (project == null || resolveResult == null)
        return;

      IElement[] declarations = resolveResult.Declarations;
      if (declarations != null)
      {
        foreach (IElement element in declarations)
        {
          ITypeElement typeDeclaration = element as ITypeElement;
          if (typeDeclaration != null)
            this.AddRequiredAssemblyOrProjectReferenceForType(project, typeDeclaration);
        }
      }

      if (blockDependencies != null)
      {
        foreach (IElement declaration in blockDependencies)
        {
          IMemberElement member = declaration as IMemberElement;
          if (member != null)
          {
            IHasType hasType = declaration as IHasType;
            if (hasType != null && hasType.Type != null)
            {
              ITypeElement typeDeclaration = hasType.Type.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;

              if (typeDeclaration != null)
                this.AddRequiredAssemblyOrProjectReferenceForType(project, typeDeclaration);
            }
          }
        }
      }
    }

    /// <summary>
    /// A type with an assembly model gets an assembly reference and no project reference; only
    /// source types in a project get a project reference.
    /// </summary>
    private void AddRequiredAssemblyOrProjectReferenceForType(IProjectElement project, ITypeElement typeDeclaration)
    {
      if (typeDeclaration == null)
        return;

      if (typeDeclaration.AssemblyModel != null)
      {
        this.AddRequiredAssemblyReference(project, typeDeclaration);
        return;
      }

      if (typeDeclaration.Project != null)
        AddRequiredProjectReference(typeDeclaration);
    }

    /// <summary>
    /// Adds the type's project and the project of each resolvable base type, since deriving from or
    /// using the type also needs its base types. Names are checked before each add so each project
    /// is listed once.
    /// </summary>
    private void AddRequiredProjectReference(ITypeElement typeDeclaration)
    {
      if (typeDeclaration == null)
        return;

      if (typeDeclaration.Project == null)
        return;

      string projectName = typeDeclaration.Project.Name;
      if (!this.ProjectReferences.Contains(projectName))
        this.ProjectReferences.Add(projectName);

      ITypeElement[] baseTypes = ParserServices.SourceTreeResolver.ResolveAllBaseTypes(typeDeclaration);
      if (baseTypes == null)
        return;

      foreach (ITypeElement baseType in baseTypes)
      {
        IProjectElement baseTypeProject = baseType.Project;
        if (baseTypeProject == null)
          continue;

        projectName = baseTypeProject.Name;
        if (!this.ProjectReferences.Contains(projectName))
          this.ProjectReferences.Add(projectName);
      }
    }

    /// <summary>
    /// Records the file path of the project's reference whose name matches the type's assembly;
    /// nothing is added when no path is found.
    /// </summary>
    private void AddRequiredAssemblyReference(IProjectElement project, ITypeElement typeDeclaration)
    {
      IAssemblyReference assembly = typeDeclaration.AssemblyModel.Assembly;
      if (assembly == null)
        return;

      string assemblyFilePath = GetAssemblyFilePath(project, assembly.Name);
      if (string.IsNullOrEmpty(assemblyFilePath))
        return;

      if (!this.AssemblyReferences.Contains(assemblyFilePath))
        this.AssemblyReferences.Add(assemblyFilePath);
    }

    /// <summary>
    /// Returns the path of the first reference with exactly this name, or empty when the project is
    /// not a ProjectElement or none matches.
    /// </summary>
    private string GetAssemblyFilePath(IProjectElement project, string assemblyName)
    {
      if (project == null || assemblyName == null)
        return string.Empty;

      ProjectElement projectElement = project as ProjectElement;
      if (projectElement == null)
        return string.Empty;

      foreach (AssemblyReference reference in projectElement.AssemblyReferences)
      {
        if (reference.Name == assemblyName)
          return reference.FilePath;
      }

      return string.Empty;
    }

    /// <summary>
    /// Adds an out bool parameter named shouldReturn (made unique) so the caller can tell whether
    /// the extracted code hit a return. The method sets it to false at the start and to true just
    /// before each return statement in the body. When flow break analysis reports something and the
    /// method is not void, a return of the type's default value is appended.
    /// </summary>
    internal Param AddShouldReturnParameter()
    {
      Method method = this.GetMethodDeclaration();
      if (method == null)
        return null;

      string expTypeName = ParserServices.LanguageService.GetSimpleTypeName("System.Boolean");
      string paramName = NameCollision.GetUniqueNameInsideScope(method, "shouldReturn");

      Param param = new Param(expTypeName, paramName);
      param.Direction = ArgumentDirection.OutputReference;
      method.AddParameter(param);

      TypeReferenceExpression methodTypeReference = method.MemberTypeReference;

      Assignment shouldReturnFalseAssignment = GetShouldReturnAssignment(param.Name, false);
      Assignment shouldReturnTrueAssignment = GetShouldReturnAssignment(param.Name, true);

      // Inserting at index 0 makes the false assignment run before any code, so the out parameter
      // is assigned on every path.
      method.InsertNode(0, shouldReturnFalseAssignment);

      // The true flag makes the search reach returns nested in inner blocks too.
      ElementEnumerable returnStatements = new ElementEnumerable(method, LanguageElementType.Return, true);
      foreach (LanguageElement element in returnStatements)
      {
        Return returnStatement = element as Return;
        if (returnStatement == null)
          continue;

        LanguageElement parent = returnStatement.Parent;
        int index = parent.Nodes.IndexOf(returnStatement);
        if (index < 0)
          continue;

        // A fresh clone is used for each return, since one element can have only one parent;
        // inserting at the return's index places it directly before that return.
        parent.InsertNode(index, shouldReturnTrueAssignment.Clone() as LanguageElement);
      }

      FlowBreakAnalysisResult analysisResult = FlowBreakAnalysis.Detect(method.Nodes);
      // When Detect yields the default result, no return is appended.
      if (analysisResult == default(FlowBreakAnalysisResult))
        return param;

      if (Helper.IsVoidMethod(method))
        return param;

      // The default value is inserted as raw snippet text generated for the method's return type.
      string defaultValue = DefaultValueGenerator.GenerateDefaultValueForType(method.MemberTypeReference);
      Return defaultReturn = new Return(new SnippetExpression(defaultValue));
      method.AddNode(defaultReturn);

      return param;
    }

    private Assignment GetShouldReturnAssignment(string shouldReturnParamName, bool assignmentExpression)
    {
      Assignment result = new Assignment();
      result.LeftSide = new ElementReferenceExpression(shouldReturnParamName);
      result.Expression = GetPrimitiveExpression(assignmentExpression);

      return result;
    }

    /// <summary>
    /// The text comes from bool.ToString, so it is "True" or "False", and PrimitiveValue carries
    /// the matching bool.
    /// </summary>
    private PrimitiveExpression GetPrimitiveExpression(bool primitiveValue)
    {
      PrimitiveExpression booleanFalse = new PrimitiveExpression(primitiveValue.ToString());
      booleanFalse.PrimitiveValue = primitiveValue;

      return booleanFalse;
    }
  }
}
