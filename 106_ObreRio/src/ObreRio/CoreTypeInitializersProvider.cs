/*
 * Answers CodeRush type-initializer requests through one TypeInitializersProvider. For a requested
 * type, it fetches the language's TypeInitializersCollection from the cached
 * _TypeInitializersLanguages. It then adds the initializers configured for that type and, when
 * enabled, one default initializer for each descendant type. Descendant names are built by copying
 * the requested type's generic arguments onto the descendant's reference and simplifying it where
 * the requested type appears. The cache is cleared when the OptTypeInitializers page changes or
 * the plug-in finalizes.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
namespace ObreRio
{
    public class CoreTypeInitializersProvider : StandardPlugIn
	{
    // ZenmeRix-generated code...
    #region InitializePlugIn
    public override void InitializePlugIn()
    {
      base.InitializePlugIn();
    }
    #endregion
    #region FinalizePlugIn
    public override void FinalizePlugIn()
    {
      _TypeInitializersLanguages = null;
      base.FinalizePlugIn();
    }
    #endregion
    #region InitializeComponent
    #region Component Designer generated code
    private IContainer components = null;
    private TypeInitializersProvider tiProvider;

    /// <summary>
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      components = new Container();
      tiProvider = new TypeInitializersProvider(components);
      ((ISupportInitialize)(tiProvider)).BeginInit();
      ((ISupportInitialize)(this)).BeginInit();
      // 
      // tiProvider
      // 
      tiProvider.Description = "";
      tiProvider.ProviderName = "TypeInitializers";
      tiProvider.Register = true;
      tiProvider.GetTypeInitializers += new GetTypeInitializersEventHandler(tiProvider_GetTypeInitializers);
      //
      // CoreTypeInitializersProvider
      //
      OptionsChanged += new OptionsChangedEventHandler(CoreListProviders_OptionsChanged);
      ((ISupportInitialize)(tiProvider)).EndInit();
      ((ISupportInitialize)(this)).EndInit();
    }
    #endregion
    #endregion
		
		private TypeInitializersLanguages _TypeInitializersLanguages;
		
		public CoreTypeInitializersProvider()
		{
			InitializeComponent();
		}
		
		/// <summary>
		/// Does nothing when the collection is missing or UseTypeInitializers is off; otherwise it
		/// copies each configured initializer string for ea.Type.
		/// </summary>
		private void AddTypeInitializers(
			GetTypeInitializersEventArgs ea, TypeInitializersCollection collection)
		{
			if(collection == null || (!collection.UseTypeInitializers))
				return;
			
			TypeInitializers initializers = collection.GetTypeInitializers(ea.Type);
			if(initializers == null)
				return;
			
			foreach(string i in initializers.Initializers)
				ea.TypeInitializers.Add(i);
		}
		
    /// <summary>
    /// Resolves ea.Type to its declaration and walks all its descendants. A descendant is skipped
    /// when no name can be generated for it or when its default value comes back empty.
    /// </summary>
    private void AddDescendantInitializers(
			GetTypeInitializersEventArgs ea, TypeInitializersCollection collection)
		{
			if(collection == null || (!collection.AddDescendantInitializers))
				return;
			
			var type = ea.Type.GetDeclaration() as ITypeElement;
			if(type == null)
				return;
			
			var descendants = type.GetAllDescendants();
			if(descendants == null)
				return;
			
			for(int i = 0; i < descendants.Length; i++)
			{
        var descType = descendants[i];
        string name = GenerateDescendantName(ea.Type, type, descType);
        if(descType == null || string.IsNullOrEmpty(name))
          continue;
        
        string value = CodeRush.TypeInitializers.GetDefaultValueForInitialization(descType, name);
        if(!string.IsNullOrEmpty(value))
          ea.AddDescendantInitializer(value);
			}
    }
    
    /// <summary>
    /// Returns source text for the descendant as it would be written where realType appears, or
    /// null when the type arguments cannot be matched.
    /// </summary>
    private string GenerateDescendantName(
      TypeReferenceExpression realType,
      ITypeElement type,
      ITypeElement descendant)
    {
      if(realType == null || descendant == null)
        return null;
        
      var descType = SourceModelUtils.CreateTypeReference(descendant);
      if(!CorrectTypeArguments(realType, type, descType, descendant))
        return null;
      
      // Gives the new reference the requested type's parent, placing it at the same point in the
      // tree; SimplifyTypeReference reads that context through descType.FileNode.
      descType.SetParent(realType.Parent);
      descType =
        SourceModelUtils.SimplifyTypeReference(descType.FileNode, descType);
      
      return ParserServices.GenerateElement(descType);
    }
    
    /// <summary>
    /// Non-generic descendants pass unchanged. Otherwise the argument counts must match, and the
    /// descendant's arguments are replaced by position with clones of the requested type's
    /// arguments. For example, a request for Base&lt;int, string&gt; with a two-parameter
    /// descendant Derived&lt;T, U&gt; yields Derived&lt;int, string&gt;, while a one-parameter
    /// descendant is rejected.
    /// </summary>
    private bool CorrectTypeArguments(
      TypeReferenceExpression realType,
      ITypeElement realTypeDeclaration,
      TypeReferenceExpression descType,
      ITypeElement descDeclaration)
    {
      if(descType == null || descType.TypeArguments == null)
        return false;
      if(realType == null || realType.TypeArguments == null)
        return false;
        
      if(descType.TypeArguments.Count == 0)
        return true;
      if(descType.TypeArguments.Count != realType.TypeArguments.Count)
        return false;
      
      descType.TypeArguments.Clear();
      foreach(TypeReferenceExpression typeArg in realType.TypeArguments)
      {
        var typeArgClone = typeArg.Clone() as TypeReferenceExpression;
        descType.AddTypeArgument(typeArgClone);
      }
      
      return true;
    }
    
    /// <summary>
    /// Creates the cache if needed and calls Ensure on it for the language.
    /// </summary>
    private void LoadTypeInitializers(string languageID)
		{
			if(_TypeInitializersLanguages == null)
				_TypeInitializersLanguages = new TypeInitializersLanguages();
			using(DecoupledStorage storage = OptTypeInitializers.Storage)
			{
				_TypeInitializersLanguages.Ensure(languageID);
			}
		}

    private TypeInitializersCollection GetTypeInitializers(string languageID)
    {
      TypeInitializersCollection collection = null;
      
      // This reloads when the cache is missing or the language has no entry. The lookup is
      // repeated after loading.
      if(_TypeInitializersLanguages == null)
        LoadTypeInitializers(languageID);
      
      collection = _TypeInitializersLanguages[languageID];
      if(collection == null)
      {
        LoadTypeInitializers(languageID);
        collection = _TypeInitializersLanguages[languageID];
      }
      
      return collection;
    }
    
    /// <summary>
    /// Dropping the cache sends the next request through LoadTypeInitializers again.
    /// </summary>
    private void CoreListProviders_OptionsChanged(OptionsChangedEventArgs ea)
		{
			if(ea.OptionsPages.Contains(typeof(OptTypeInitializers)))
				_TypeInitializersLanguages = null;
		}
    
    /// <summary>
    /// Requests with no type, or with no collection for the language, add nothing; configured
    /// initializers are added before descendant ones.
    /// </summary>
    private void tiProvider_GetTypeInitializers(GetTypeInitializersEventArgs ea)
    {
      if(ea.Type == null)
        return;
        
      var collection = GetTypeInitializers(ea.LanguageID);
      if(collection == null)
        return;
        
      AddTypeInitializers(ea, collection);
      AddDescendantInitializers(ea, collection);
    }
	}
}
