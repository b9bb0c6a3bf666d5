/*
 * Decides whether a parsed class declaration is an XPO persistent class, and registers the plug-in
 * with CodeRush as the XPO engine while it is loaded. IsPersistent first walks the class's
 * base-type chain looking for one of three XPO base classes, resolving each base through a shared
 * resolver that also searches referenced assemblies. Failing that, it looks for a Persistent
 * attribute, and a NonPersistent attribute overrides either positive result. The XPO base types
 * are looked up once and cached on the instance.
 */
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using Attribute = DevExpress.CodeRush.StructuralParser.Attribute;

using DevExpress.ZenmeRix.XPO;

namespace DX_XPOSupport {
	public class XPOSupportPlugIn : StandardPlugIn, IXPOServices {
		#region Code Provided To Initialize PlugIn
		private System.ComponentModel.Container components = null;

		public XPOSupportPlugIn() {
			//
			// Required for Win Forms Designer support
			//
			InitializeComponent();
		}
		public override void InitializePlugIn() {
			base.InitializePlugIn();
			CodeRush.Interfaces.RegisterXPOEngine(this);
		}
		public override void FinalizePlugIn() {
			// Unregistering comes before base finalization, mirroring InitializePlugIn, so the
			// engine is registered only between the two calls.
			CodeRush.Interfaces.UnregisterXPOEngine();
			base.FinalizePlugIn();
		}
		#endregion		
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			components = new System.ComponentModel.Container();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		private bool Contains(ITypeElement[] xpoAncestors, ITypeElement baseType) {
			if(xpoAncestors == null || baseType == null)
				return false;
			// A null entry means that XPO type was not found among the project's references, so it
			// is skipped rather than matched.
			foreach(ITypeElement type in xpoAncestors) {
				if(type == null)
					continue;
				if(baseType.Is(type))
					return true;
			}
			return false;
		}

		ITypeElement[] _PersistentAncestors;
		ITypeElement[] GetPersistentAncestors(IProjectElement projectElement) {
			// The array is filled on the first call with a non-null project and reused afterwards,
			// even when a later call passes a different project.
			if(_PersistentAncestors != null)
				return _PersistentAncestors;
			if(projectElement == null)
				return null;
			_PersistentAncestors = new ITypeElement[3];
			_PersistentAncestors[0] = (ITypeElement)projectElement.FindByFullNameInsideAssemblies("DevExpress.Xpo.XPObject", false, true);
			_PersistentAncestors[1] = (ITypeElement)projectElement.FindByFullNameInsideAssemblies("DevExpress.Xpo.XPBaseObject", false, true);
			_PersistentAncestors[2] = (ITypeElement)projectElement.FindByFullNameInsideAssemblies("DevExpress.Xpo.XPCustomObject", false, true);
			return _PersistentAncestors;
		}

		bool HasAttribute(CodeElement codeElement, string attributeName) {
			if(codeElement == null)
				return false;
			if(codeElement.AttributeCount > 0) {
				foreach(Attribute attribute in codeElement.Attributes) {
					// The prefix test only narrows the candidates; the full-name check decides.
					// For "Persistent", a PersistentAlias attribute passes the prefix but resolves
					// to DevExpress.Xpo.PersistentAliasAttribute, not
					// DevExpress.Xpo.PersistentAttribute, so it is rejected.
					if(attribute.Name.StartsWith(attributeName)) {
						ITypeElement attrDeclaration = attribute.GetDeclaration(false) as ITypeElement;
						// An unresolved attribute is skipped, so a later attribute can still
						// match.
						if(attrDeclaration == null)
							continue;
						if(attrDeclaration.FullName == "DevExpress.Xpo." + attributeName + "Attribute")
							return true;
					}
				}
			}
			return false;
		}
		bool HasPersistentAttribute(CodeElement codeElement) {
			return HasAttribute(codeElement, "Persistent");
		}
		bool HasNonPersistentAttribute(CodeElement codeElement) {
			return HasAttribute(codeElement, "NonPersistent");
		}
		bool HasPersistentAncestor(ITypeElement typeElement) {
			ArrayList inspectedTypes = new ArrayList ();
			return HasPersistentAncestor(typeElement, inspectedTypes);
		}
		bool HasPersistentAncestor(ITypeElement typeElement, ArrayList inspectedTypes) {
			if(typeElement == null || inspectedTypes == null)
				return false;
			if(typeElement.ElementType != LanguageElementType.Class)
				return false;
			// Recording each visited class stops the walk if a base-type chain loops back on
			// itself; a repeated type yields false.
			if(inspectedTypes.Contains(typeElement))
				return false;
			inspectedTypes.Add(typeElement);
			ITypeElement baseType = typeElement.GetBaseType(Resolver);
			// The walk stops at the first unresolved or non-class base, so such a chain counts as
			// not persistent.
			if(baseType != null && baseType.ElementType == LanguageElementType.Class) {
				ITypeElement[] persistentAncestors = GetPersistentAncestors(typeElement.Project);
				if(Contains(persistentAncestors, baseType))
					return true;
				return HasPersistentAncestor(baseType, inspectedTypes);
			}
			return false;
		}
		#region IXPOEngine Members

		public bool IsPersistent(TypeDeclaration type) {
			// Example: a class deriving from XPObject and marked NonPersistent gets true here,
			// then false after the override below.
			bool result = HasPersistentAncestor(type);
			if(!result)
				result = HasPersistentAttribute(type);
			if(result)
				result = !HasNonPersistentAttribute(type);
			return result;
		}
		#endregion

		static SourceTreeResolver _Resolver;
		static SourceTreeResolver Resolver {
			get {
				// The resolver is static and built lazily on first use, so every plug-in instance
				// shares it.
				if(_Resolver == null) {
					DevExpress.CodeRush.StructuralParser.SourceTreeResolverOptions options = new SourceTreeResolverOptions();
					options.CacheElementsFromAssemblies = true;
					options.SearchInAssemblies = true;
					_Resolver = new SourceTreeResolver(options);
				}
				return _Resolver;
			}
		}
	}
}
