/*
 * Exposes code-modification services built around the plug-in extensions registered under the
 * "CodeMod" name. The providers are looked up through CodeRush.PlugInExtensions on every access,
 * so results follow whatever is registered at that moment. The class reports whether any provider
 * is available for a smart tag, synchronously or with async availability arguments, and lists
 * providers as code providers. Most remaining methods forward straight to CodeHelper for code
 * generation, element type and declaration lookup, and copying call arguments into parameters. The
 * smart tag provider is simply held for callers to set and read.
 */
#region Using Directives

using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;

#endregion Using Directives

namespace DevExpress.CodeRush.Core
{
	public class CodeModServices : ContentServices
	{
		public const string ExtensionName = "CodeMod";
		/// <summary>
		/// Nothing in this class creates this value, so it stays null until a caller assigns it
		/// through CodeModSmartTagProvider.
		/// </summary>
		private SmartTagProviderBase _CodeModSmartTagProvider;
		#region Construction
		public CodeModServices()
			: base()
		{

		}
		#endregion
		/// <summary>
		/// Returns the same "CodeMod" key that Providers and ProvidersCount use to look up plug-in
		/// extensions.
		/// </summary>
		protected internal override string Name
		{
			get
			{
				return ExtensionName;
			}
		}
		public override bool CanShowSmartTag
		{
			get
			{
				// The loop returns true on the first element, so it only tests whether the
				// sequence is non-empty and never enumerates further; a null sequence counts as
				// empty.
				IEnumerable<ContentProvider> Providers = GetAvailableContentProviders(true);
				if (Providers == null)
					return false;
				foreach (ContentProvider ContentProvider in Providers)
				{
					return true;
				}
				return false;
			}
		}
		public bool CanShowSmartTagAsync(AsyncAvailabilityEventArgs ea)
		{
			// Same non-empty test as CanShowSmartTag, but over the full Providers sequence with
			// the async event arguments passed along.
			IEnumerable<ContentProvider> providers = GetAvailableContentProviders(Providers, true, ea);
			if (providers == null)
				return false;
			foreach (ContentProvider contentProvider in providers)
			{
				return true;
			}
			return false;
		}
		public CodeProvider[] GetAvailableCodeProviders()
		{
			List<CodeProvider> Providers = new List<CodeProvider>();
			// The foreach casts each ContentProvider to CodeProvider, so an available provider of
			// another type throws InvalidCastException here.
			foreach (CodeProvider CodeProvider in GetAvailableContentProviders(false))
			{
				Providers.Add(CodeProvider);
			}
			return Providers.ToArray();
		}
		public string GenerateCode(LanguageElement element)
		{
			return CodeHelper.GenerateCode(element);
		}
		public string GenerateCode(LanguageElement element, bool removeLineTerminator)
		{
			return CodeHelper.GenerateCode(element, removeLineTerminator);
		}
		public IEnumerable<CodeProvider> AvailableCodeProviders
		{
			get
			{
				// Lazy: the availability query runs again each time the sequence is enumerated,
				// not when the property is read.
				foreach (CodeProvider CodeProvider in GetAvailableContentProviders(false))
				{
					yield return CodeProvider;
				}
			}
		}
		public IEnumerable<CodeProvider> CodeProviders
		{
			get
			{
				// Lists every registered provider, available or not, with the same cast to
				// CodeProvider as above.
				foreach (CodeProvider CodeProvider in Providers)
				{
					yield return CodeProvider;
				}
			}
		}
		public string GetElementType(LanguageElement element)
		{
			return CodeHelper.GetElementType(element);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string GetElementType(LanguageElement element, bool lookDeeper)
		{
			return CodeHelper.GetElementType(element, lookDeeper);
		}
		public string[] GetElementTypes(LanguageElement element)
		{
			return CodeHelper.GetElementTypes(element);
		}
		public LanguageElement GetDeclaration(LanguageElement element)
		{
			return CodeHelper.GetDeclaration(element);
		}
		public bool HasDeclaration(LanguageElement element)
		{
			return CodeHelper.HasDeclaration(element);
		}
		public bool IsInsideMacro(SourceFile file, SourcePoint point)
		{
			return CodeHelper.IsInsideMacro(file, point);
		}
		public override IEnumerable<ContentProvider> Providers
		{
			get
			{
				PlugInExtension[] plugInExtensions = CodeRush.PlugInExtensions[ExtensionName];
				// No extensions registered under the key gives an empty sequence rather than null.
				if (plugInExtensions == null)
					yield break;

				for (int i = 0; i < plugInExtensions.Length; i++)
				{
					// Each extension is cast as it is yielded, so a non-ContentProvider extension
					// throws only when enumeration reaches it.
					yield return (ContentProvider)plugInExtensions[i];
				}
			}
		}
		public int ProvidersCount
		{
			get
			{
				// Counts all registered extensions without checking availability: three registered
				// gives 3, none gives 0.
				PlugInExtension[] plugInExtensions = CodeRush.PlugInExtensions[ExtensionName];
				if (plugInExtensions == null)
					return 0;
				return plugInExtensions.Length;
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddMethodParameters(Method method, LanguageElement hasArguments)
		{
			CodeHelper.AddMethodParameters(method, hasArguments);
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddMethodParameters(SourceFile targetFile, Method method, LanguageElement hasArguments)
		{
			CodeHelper.AddMethodParameters(targetFile, method, hasArguments);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddMethodParameters(SourceFile targetFile, Method method, LanguageElement hasArguments, bool useTextFields)
		{
			CodeHelper.AddMethodParameters(targetFile, method, hasArguments, useTextFields);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddMethodParameters(SourceFile targetFile, Method method, LanguageElement hasArguments, bool useTextFields, bool useLinks)
		{
			CodeHelper.AddMethodParameters(targetFile, method, hasArguments, useTextFields, useLinks);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void AddParameters(SourceFile targetFile, IHasParameters targetElement, LanguageElement hasArguments, bool useTextFields)
		{
			CodeHelper.AddParameters(targetFile, targetElement, hasArguments, useTextFields);
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public ExpressionCollection GetArgumentsCollection(LanguageElement element)
		{
			// Elements without arguments yield null, so callers must check the result before use.
			if (!(element is IHasArguments))
				return null;
			return ((IHasArguments)element).Arguments;
		}
		
		public int GetConsolidatedLinesCount()
		{
			string storageFullName = ConsolidationEngine.StorageFullName;
			// The using block disposes the storage once the value is read; 0 is passed as the
			// value to use when the count is absent.
			using (DecoupledStorage storage = CodeRush.Options.GetStorage(storageFullName))
			{
				return storage.ReadInt32("Statistics", "ConsolidatedLinesCount", 0);
			}
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public SmartTagProviderBase CodeModSmartTagProvider 
		{
			get { return _CodeModSmartTagProvider; }
			set { _CodeModSmartTagProvider = value; }
		}
	}
}
