namespace DevExpress.CodeRush.Core
{
  using System;
  using System.Collections.Generic;
  using System.ComponentModel;
  using DevExpress.CodeRush.Common;
  using DevExpress.CodeRush.Diagnostics;
  using DevExpress.CodeRush.Diagnostics.Core;
  using DevExpress.CodeRush.StructuralParser;
  using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
  using DevExpress.ZenmeRix.Constants;

  /// <summary>
  /// Provide services on the basis of collection TypeInitializersProviders.
  /// </summary>
  public sealed class TypeInitializersProviderServices : Service
  {
    /// <summary>
    /// True when the type has at least one constructor with parameters, which means the generated
    /// initializer gets a caret-marked text field for arguments. A null type gives false.
    /// </summary>
    private bool NeedTextFields(ITypeElement type)
    {
      if (type == null)
        return false;

      IElementCollection constructors = SourceModelUtils.GetConstructors(type, true);
      foreach (IElement ctor in constructors)
      {
        IWithParameters withParams = ctor as IWithParameters;
        if (withParams != null && withParams.Parameters != null && withParams.Parameters.Count > 0)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Adds the argument to whichever call-like element this is. Any other element kind is silently
    /// left unchanged.
    /// </summary>
    private void AddArgument(LanguageElement element, string argument)
    {
      ElementBuilder eb = ParserServices.LanguageService.GetActiveElementBuilder();
      Expression primitive = eb.BuildPrimitive(argument);
      ObjectCreationExpression ex = element as ObjectCreationExpression;
      if (ex != null)
      {
        ex.AddArgument(primitive);
        return;
      }

      MethodCallExpression me = element as MethodCallExpression;
      if (me != null)
      {
        me.AddArgument(primitive);
        return;
      }

      MethodCall mc = element as MethodCall;
      if (mc != null)
      {
        mc.AddArgument(primitive);
        return;
      }
    }

    /// <summary>
    /// Places the marker just before the last ';' so the caret lands inside the statement, not
    /// after its terminator. For example "new Foo()" + ";" becomes "new Foo()&lt;marker&gt;;". With
    /// no ';' the marker is appended at the end.
    /// </summary>
    private void AddFinalTarget(ref string code, bool needFinalTarget)
    {
      // The final target is used only when text fields were added, so that tabbing through the
      // fields ends at the target; otherwise the plain caret is used.
      string trg = needFinalTarget ? TextCommands.FinalTarget : TextCommands.Caret;
      int index = code.LastIndexOf(';');
      if (index < 0)
      {
        code = code + trg;
        return;
      }

      code = code.Insert(index, trg);
    }

    /// <summary>
    /// A null, dynamic, interface or abstract type cannot be instantiated directly, so null is used
    /// as its initializer.
    /// </summary>
    private bool NeedNullInitializer(ITypeElement type)
    {
      return type == null ||
        (
          type != null &&
          (type is IDynamicTypeElement || type is IInterfaceElement || type.IsAbstract)
        );
    }

    /// <summary>
    /// Keeps the list free of duplicates while preserving insertion order.
    /// </summary>
    private void AddInitializers(List<string> initializers, string initializer)
    {
      if (initializers.Contains(initializer))
        return;

      initializers.Add(initializer);
    }

    /// <summary>
    /// Unlike MergeAllInitializers, this appends without removing duplicates, so the same snippet
    /// from two providers appears twice.
    /// </summary>
    private void MergeTypeInitializers(List<string> initializers, GetTypeInitializersEventArgs args)
    {
      if (args == null || args.TypeInitializers == null)
        return;

      initializers.AddRange(args.TypeInitializers);
    }

    /// <summary>
    /// Merges one provider's results in this order: type initializers, then constructor
    /// initializers, then the default value if the list is still empty, then descendant
    /// initializers. AddInitializers skips duplicates, so the first occurrence keeps its position.
    /// </summary>
    private void MergeAllInitializers(List<string> initializers, GetTypeInitializersEventArgs args,
      TypeReferenceExpression type, string providerName)
    {
      if (args == null)
        return;

      if (args.TypeInitializers != null)
      {
        foreach (string s in args.TypeInitializers)
        {
          AddInitializers(initializers, s);
        }
      }

      // Constructor initializers are built only when the option is on and a provider name is
      // given, so every generated field carries that name in its FieldStart tag.
      if (AddConstructorsInitializers && !String.IsNullOrEmpty(providerName))
      {
        List<string> list = GetConstructorsInitializers(type, providerName);
        if (list != null)
        {
          foreach (string s in list)
          {
            AddInitializers(initializers, s);
          }
        }
      }

      // Fallback default value is added only when this provider and all earlier providers
      // contributed nothing. Descendant initializers are merged after this check, so they never
      // suppress the default.
      if (initializers.Count == 0)
      {
        AddInitializers(initializers, GetDefaultValueForInitialization(type));
      }

      if (args.DescendantInitializers != null)
      {
        foreach (string s in args.DescendantInitializers)
        {
          AddInitializers(initializers, s);
        }
      }
    }

    protected internal override string Name
    {
      get { return "TypeInitializers"; }
    }

    internal TypeInitializersProviderBase[] GetProviders()
    {
      // Returns null rather than an empty array when no extensions are registered; callers check
      // for both.
      PlugInExtension[] extensions = CodeRush.PlugInExtensions["TypeInitializers"];
      int count = 0;
      if (extensions != null)
        count = extensions.Length;

      if (count == 0)
        return null;

      TypeInitializersProviderBase[] providers = new TypeInitializersProviderBase[count];
      extensions.CopyTo(providers, 0);
      return providers;
    }

    /// <summary>
    /// Generates code with providers of the type initializers and EventArgs - <see cref="GetTypeInitializersEventArgs"/> 
    /// for the specified Type without constructors initializers and descendant initializers. 
    /// This method uses defaut language.
    /// </summary>
    /// <param name="type">Source type.</param>
    /// <returns>List of source code's fragments.</returns>
    public List<string> GetTypeInitializers(TypeReferenceExpression type)
    {
      return GetTypeInitializers(type, ParserServices.LanguageService.Active);
    }

    /// <summary>
    /// Generates code with providers of the type initializers and EventArgs - <see cref="GetTypeInitializersEventArgs"/> 
    /// for the specified Type without constructors initializers and descendant initializers.
    /// </summary>
    /// <param name="type">Source type.</param>
    /// <param name="languageID">Target language ID.</param>
    /// <returns>List of source code's fragments.</returns>
    public List<string> GetTypeInitializers(TypeReferenceExpression type, string languageID)
    {
      TypeInitializersProviderBase[] providers = GetProviders();
      // Having no registered providers is treated as an error rather than an empty result.
      if (providers == null || providers.Length == 0)
        throw new Exception("TypeInitializersProviders not found");

      List<string> initializers = new List<string>();
      // A provider that throws is logged and the rest are skipped, so the caller receives whatever
      // was gathered before the failure, possibly an empty list.
      try
      {
        foreach (TypeInitializersProviderBase item in providers)
        {
          GetTypeInitializersEventArgs args = item.OnGetTypeInitializers(type, languageID);
          MergeTypeInitializers(initializers, args);
        }
      }
      catch (Exception ex)
      {
        Log.SendException("Type initializers don't satisfied Context Provider", ex);
      }

      return initializers;
    }

    /// <summary>
    /// Generates code with providers of the type initializers, constructors initializers and EventArgs - <see cref="GetTypeInitializersEventArgs"/> 
    /// for the specified Type. This method uses defaut language.
    /// </summary>
    /// <param name="type">Source type.</param>
    /// <returns>List of source code's fragments.</returns>
    public List<string> GetAllInitializers(TypeReferenceExpression type)
    {
      return GetAllInitializers(type, null);
    }

    /// <summary>
    /// Generates code with providers of the type initializers, constructors initializers and EventArgs - <see cref="GetTypeInitializersEventArgs"/> 
    /// for the specified Type. This method uses defaut language.
    /// </summary>
    /// <param name="type">Source type.</param>
    /// <param name="providerName">Provider name for Construct tags. Every TypeInitializer from the returning list contains 
    /// in the construct tags '&#xAB;FieldStart(,,"provider name")&#xBB;' if this parameter isn't NULL.
    /// Doesn't use constructor initialize if this parameter is NULL.</param>
    /// <returns>List of source code's fragments.</returns>
    public List<string> GetAllInitializers(TypeReferenceExpression type, string providerName)
    {
      return GetAllInitializers(type, providerName, ParserServices.LanguageService.Active);
    }

    /// <summary>
    /// Generates code with providers of the type initializers, constructors initializers and EventArgs - <see cref="GetTypeInitializersEventArgs"/> 
    /// for the specified Type. </summary>
    /// <param name="type">Source type.</param>
    /// <param name="providerName">Provider name for Construct tags. Every TypeInitializer from the returning list contains 
    /// in the construct tags '&#xAB;FieldStart(,,"provider name")&#xBB;' if this parameter isn't NULL.
    /// Doesn't use constructor initialize if this parameter is NULL.</param>
    /// <param name="languageID">Target language ID.</param>
    /// <returns>List of source code's fragments.</returns>
    public List<string> GetAllInitializers(TypeReferenceExpression type, string providerName, string languageID)
    {
      TypeInitializersProviderBase[] providers = GetProviders();
      if (providers == null || providers.Length == 0)
        throw new Exception("TypeInitializersProviders not found");

      List<string> initializers = new List<string>();
      // As with GetTypeInitializers, an exception stops the loop and returns a partial list.
      try
      {
        foreach (TypeInitializersProviderBase item in providers)
        {
          GetTypeInitializersEventArgs args = item.OnGetTypeInitializers(type, languageID);
          MergeAllInitializers(initializers, args, type, providerName);
        }
      }
      catch (Exception ex)
      {
        Log.SendException("Type initializers don't satisfied Context Provider", ex);
      }

      return initializers;
    }

    /// <summary>
    /// Returns first type initializer for the specified type, if it no one, then return initialize value for the specified type.
    /// This method uses defaut language.
    /// <seealso cref="GetDefaultValueForInitialization"/>
    /// <seealso cref="GetTypeInitializers(TypeReferenceExpression)"/>
    /// </summary>
    /// <param name="type">Source Type.</param>
    /// <returns>Source code's fragment.</returns>
    public string GetDefaultValue(TypeReferenceExpression type)
    {
      return GetDefaultValue(type, ParserServices.LanguageService.Active);
    }

    /// <summary>
    /// Returns first type initializer for the specified type, if it no one, then return initialize value for the specified type.
    /// 
    /// Different Modification for returning values:
    /// <list type="bullet">
    /// <item>
    /// <term>A &lt;no provider&gt; Modification:</term>
    /// <description>null initializer for any interface or abstract member 
    /// or initialize declaration for any <b>value</b> type (Boolean, Int32, Intptr, Decimal, DateTime, etc.).</description>
    /// </item>
    /// <item>
    /// <term>Code Modification:</term>
    /// <description>null initializer for any interface or abstract member 
    /// or initialize declaration with constructor parameters for a constructed type.</description>
    /// </item>
    /// </list>
    /// </summary>
    /// <param name="type">Source Type.</param>
    /// <param name="languageID">Target language ID.</param>
    /// <returns>Source code's fragment.</returns>
    public string GetDefaultValue(TypeReferenceExpression type, string languageID)
    {
      string code = null;
      List<string> initializers = GetTypeInitializers(type, languageID);
      // Only the first provider result is used. Fall back to the generated default when providers
      // yield nothing.
      if (initializers != null && initializers.Count > 0)
      {
        code = initializers[0];
      }
      else
      {
        code = GetDefaultValueForInitialization(type, languageID);
      }

      return code;
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string GetDefaultValueForInitialization(TypeReferenceExpression type)
    {
      return GetDefaultValueForInitialization(type, ParserServices.LanguageService.Active);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string GetDefaultValueForInitialization(TypeReferenceExpression type, string languageID)
    {
      if (type == null)
        return null;

      ITypeElement typeElement = type.GetDeclaration() as ITypeElement;
      Expression init = null;
      if (NeedNullInitializer(typeElement))
      {
        init = DefaultValueGenerator.GetNullExpression();
      }
      else
      {
        init = DefaultValueGenerator.GetDefaultInitializerForType(type);
      }

      // The default generator may return null for some types; propagate null instead of generating
      // code.
      if (init == null)
        return null;

      bool needTetxFields = NeedTextFields(typeElement);
      return GenerateCode(init, needTetxFields);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string GetDefaultValueForInitialization(ITypeElement type, string typeName)
    {
      Expression init = null;
      if (NeedNullInitializer(type))
      {
        init = DefaultValueGenerator.GetNullExpression();
      }
      else
      {
        init = DefaultValueGenerator.GetDefaultInitializerForType(type, typeName);
      }

      // Unlike the overload above, init is not checked here, but GenerateCode returns null for a
      // null element.
      bool needTetxFields = NeedTextFields(type);
      return GenerateCode(init, needTetxFields);
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public string GenerateCode(LanguageElement element, bool needTextFields)
    {
      if (element == null)
        return null;

      // Adds a single empty field with the caret as an argument, so the user can type constructor
      // arguments right after insertion.
      if (needTextFields)
      {
        string s = String.Format("{0}{1}{2}", TextCommands.Caret, TextCommands.FieldStart(), TextCommands.FieldEnd());
        AddArgument(element, s);
      }

      // The final-target or caret marker is added after code generation, so it is inserted into
      // the text and not into the expression tree.
      string code = CodeRush.CodeMod.GenerateCode(element, true);
      AddFinalTarget(ref code, needTextFields);
      return code;
    }

    private List<string> GetConstructorsInitializers(TypeReferenceExpression type, string providerName)
    {
      List<string> initializers = new List<string>();
      if (type == null)
        return initializers;

      Expression init = null;
      ITypeElement typeElement = type.GetDeclaration() as ITypeElement;
      // Null-initialized types get just one null initializer and no per-constructor variants.
      if (NeedNullInitializer(typeElement))
      {
        init = DefaultValueGenerator.GetNullExpression();
        initializers.Add(CodeRush.CodeMod.GenerateCode(init, true));
        return initializers;
      }

      init = DefaultValueGenerator.GetDefaultInitializerForType(type);
      if (init == null)
        return initializers;

      IElementCollection ctors = SourceModelUtils.GetConstructors(typeElement, true);
      // No constructors gives an empty list, and the caller may then fall back to the default
      // value.
      if (ctors == null || ctors.Count == 0)
        return initializers;

      // Without a provider name the tag is plain; otherwise the name is put into the third
      // FieldStart argument.
      string startField = String.IsNullOrEmpty(providerName) ?
        "«FieldStart»" : String.Format("«FieldStart(,,\"{0}\")»", providerName);
      string endField = "«FieldEnd»";
      foreach (IMethodElement method in ctors)
      {
        // Each constructor gets its own clone so arguments from one constructor never build up on
        // the shared template.
        Expression clone = init.Clone() as Expression;
        for (int i = 0; i < method.Parameters.Count; i++)
        {
          IParameterElement param = method.Parameters[i];
          // Field text uses a name that is unique inside the constructor's scope, one field per
          // parameter in declaration order. A constructor with no parameters yields a call with no
          // arguments.
          string name = NameCollision.GetUniqueNameInsideScope(method, param.Name);
          string s = String.Format("{0}{1}{2}", startField, name, endField);
          AddArgument(clone, s);
        }

        initializers.Add(CodeRush.CodeMod.GenerateCode(clone, true));
      }

      return initializers;
    }

    private string GetCategory()
    {
      return @"Editor\Code Modification";
    }

    private string GetPageName()
    {
      return "Type Initializers";
    }

    private TypeInitializersCollection CurrentOptions
    {
      get
      {
        DecoupledStorage storage = CodeRush.Options.GetStorage(GetCategory(), GetPageName());
        // Options are read per language, so this reflects the active language at the time of each
        // call. A fresh collection is built on every property read.
        storage.LanguageID = CodeRush.Language.Active;
        return new TypeInitializersCollection(storage);
      }
    }

    /// <summary>
    /// Returns current boolean value of the 'Use Type Initializers' option.
    /// </summary>
    public bool UseTypeInitializers
    {
      get { return CurrentOptions.UseTypeInitializers; }
    }

    /// <summary>
    /// Returns current boolean value of the 'Add Constructor Initializers' option.
    /// </summary>
    public bool AddConstructorsInitializers
    {
      get { return CurrentOptions.AddConstructorsInitializers; }
    }

    /// <summary>
    /// Returns current boolean value of the 'Add Dependent Initializers' option.
    /// </summary>
    public bool AddDescendantInitializers
    {
      get { return CurrentOptions.AddDescendantInitializers; }
    }
  }
}
