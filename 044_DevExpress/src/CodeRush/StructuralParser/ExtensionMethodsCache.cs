/*
 * Caches the extension methods found in a namespace or type, grouped by name, so later lookups
 * against the same element read the cache instead of scanning members again. Get fills the entry
 * for an element on its first request under a lock, then answers from that element's name index.
 * Clear empties the cache under the same lock. For a namespace every type in it is scanned, for a
 * type only that type, and only module elements or static types are searched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Diagnostics.Parser;

namespace DevExpress.CodeRush.StructuralParser
{
	public class ExtensionMethodsCache
	{
		/// <summary>
		/// Maps each namespace or type element to a HybridObjectStorage from name to
		/// IElementCollection. For elements that are neither, the value is null, and that null is
		/// cached as well.
		/// </summary>
		private Hashtable _Cache;

		public ExtensionMethodsCache()
		{
			_Cache = DevExpress.ZenmeRix.Collections.DictionaryFactory.CreateAdaptiveHash();
		}
		
		private bool Contains(IElement node)
		{
			return _Cache.ContainsKey(node);
		}

		/// <summary>
		/// Returns null when the element isn't cached, when its cached entry is null, or when no
		/// method has that name.
		/// </summary>
		private IElementCollection GetFromCache(IElement node, string name, bool isCaseSensitive)
		{
			if (!Contains(node))
				return null;

			HybridObjectStorage hashedMethods = _Cache[node] as HybridObjectStorage;
			if (hashedMethods == null)
				return null;

			return hashedMethods.Get(name, !isCaseSensitive) as IElementCollection;
		}

		/// <summary>
		/// Groups elements by the key that LiteModelUtils.GetSignaturePart returns, and elements
		/// with the same key share one collection in input order. An empty input gives an empty
		/// storage; a null input gives null.
		/// </summary>
		private HybridObjectStorage HashElementsByName(IElementCollection methods)
		{
			if (methods == null)
				return null;

			HybridObjectStorage result = new HybridObjectStorage();
			for (int i = 0, count = methods.Count; i < count; i++)
			{
				IElement element = methods[i];
				string name = LiteModelUtils.GetSignaturePart(element, false);

				IElementCollection elementsWithSameName = null;

				if (result.Contains(name))
				{
					elementsWithSameName = result.Get(name) as IElementCollection;
				}
				else
				{
					elementsWithSameName = new IElementCollection();
					result.Add(name, elementsWithSameName);
				}

				elementsWithSameName.Add(element);
			}

			return result;
		}
		
		private bool CanContainExtensionMethods(ITypeElement type)
		{
			return type != null && (type is IModuleElement || type.IsStatic);
		}
		
		private void GetExtensionMethods(ISourceTreeResolver resolver, IElementCollection result, ITypeElement type)
		{
			if (result == null || type == null)
				return;

			if (!CanContainExtensionMethods(type))
				return;

			// CompleteElementIfNeeded runs before Members is read, so the scan below sees the
			// completed type.
			IAssemblyModel assembly = type.AssemblyModel;
			
			if (assembly != null)
				assembly.CompleteElementIfNeeded(type);
				
			IMemberElementCollection members = type.Members;
			for (int i = 0, count = (members as ICollection).Count; i < count; i++)
			{
				IMethodElement method = members[i] as IMethodElement;
				// Only methods that report IsExtensionMethod against the given resolver are kept.
				if (method != null && method.IsExtensionMethod(resolver))
					result.Add(method);
			}
		}
		
		private IElementCollection GetExtensionMethodsFromNamespace(ISourceTreeResolver resolver, INamespaceElement nameSpace)
		{
			if (nameSpace == null)
				return null;

			IElementCollection result = new IElementCollection();

			ITypeElementCollection types = nameSpace.Types;
			for (int i = 0, count = (types as ICollection).Count; i < count; i++)
				GetExtensionMethods(resolver, result, types[i]);
				
			return result;
		}
		
		private IElementCollection GetExtensionMethodsFromType(ISourceTreeResolver resolver, ITypeElement type)
		{
			if (type == null)
				return null;

			IElementCollection result = new IElementCollection();

			GetExtensionMethods(resolver, result, type);

			return result;
		}
		
		/// <summary>
		/// Any element other than a namespace or a type yields null, which AddToCache then stores
		/// as a null entry.
		/// </summary>
		private IElementCollection GetExtensionMethods(ISourceTreeResolver resolver, IElement element)
		{
			if (element == null)
				return null;
				
			INamespaceElement nameSpace = element as INamespaceElement;
			if (nameSpace != null)
				return GetExtensionMethodsFromNamespace(resolver, nameSpace);
			
			ITypeElement type = element as ITypeElement;
			if (type != null)
				return GetExtensionMethodsFromType(resolver, type);

			return null;
		}
		
		private void AddToCache(ISourceTreeResolver resolver, IElement element)
		{
			IElementCollection extensionMethods = GetExtensionMethods(resolver, element);
			
			HybridObjectStorage hashedMethods = HashElementsByName(extensionMethods);
			
			_Cache.Add(element, hashedMethods);
		}
		
		/// <summary>
		/// This overload creates a new SourceTreeResolver on every call.
		/// </summary>
		public IElementCollection Get(IElement element, string name, bool isCaseSensitive)
		{
			return Get(new SourceTreeResolver(), element, name, isCaseSensitive);
		}
			
		/// <summary>
		/// A null element returns null without locking. For example, the first Get for a namespace
		/// holding two static classes scans both, caches the grouped result and returns the group
		/// for name. A second Get with another name only reads the cache.
		/// </summary>
		public IElementCollection Get(ISourceTreeResolver resolver, IElement element, string name, bool isCaseSensitive)
		{
			if (element == null)
				return null;

			// The lock makes the check and the add one step, since Hashtable.Add throws on a
			// duplicate key. Clear takes the same lock.
			lock(this)
			{
				if (Contains(element))
					return GetFromCache(element, name, isCaseSensitive);
		
				AddToCache(resolver, element);
		
				return GetFromCache(element, name, isCaseSensitive);
			}
		}
		
		public void Clear()
		{
			lock(this)
			{
				_Cache.Clear();
			}
		}
	}
}
