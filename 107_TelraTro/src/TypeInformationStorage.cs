/*
 * Stores type records in two hash tables keyed by scope-qualified names: one for types declared
 * inside a method and one for all others. GetType builds the enclosing scope list with
 * ContextUtils and tries the local table first. On a miss it rebuilds the list from class and
 * namespace scopes and tries the global table. Each lookup tries a direct key, then prefixes the
 * name with the enclosing scopes, dropping the innermost scope after each miss. Both tables are
 * created on first access through their properties.
 */
namespace TelraTro {
	using System;
	using DevExpress.CodeRush.Common;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.CodeRush.VSCore;
	using System.Collections;
	using System.Collections.Specialized;

	public class TypeInformationStorage {
		private Hashtable _GlobalTypes;
		private Hashtable _LocalTypes;
		public TypeInformationStorage() {
		}

		/// <summary>
		/// Joins the scopes outermost first, because the list is filled innermost first: ["C", "N"]
		/// gives "N::C::". A null list yields an empty string.
		/// </summary>
		private string GetContextString(StringCollection context) {
			if (context == null)
				return string.Empty;
			string result = string.Empty;
			for (int i = context.Count - 1; i >= 0; --i)
				result += context[i] + "::";
			return result;
		}

		private string GetFullTypeName(string name, StringCollection context) {
			return GetContextString(context) + name;
		}

		private string GetFullTypeName(string name, string qualifier) {
			return qualifier + "::" + name;
		}

		/// <summary>
		/// Files the record under its FullName in the local or global table, chosen by
		/// DeclaredInsideMethod. If the name is already present, the first record stays and the new
		/// one is dropped.
		/// </summary>
		public void AddType(TypeInformation typeInfo) {
			if (typeInfo == null)
				return;
			string name = typeInfo.FullName;
			if (typeInfo.DeclaredInsideMethod) {
				if (!LocalTypes.Contains(name))
					LocalTypes.Add(name, typeInfo);
			}
			else {
				if (!GlobalTypes.Contains(name))
					GlobalTypes.Add(name, typeInfo);
			}
		}

		/// <summary>
		/// Tries the bare name, then keys such as N::C::T and N::T for each shorter scope chain.
		/// Each miss removes the first (innermost) entry, so on a total miss the caller's list ends
		/// up empty. Returns null without creating the table if it was never used.
		/// </summary>
		private TypeInformation GetGlobalType(string name, StringCollection context) {
			if (_GlobalTypes == null)
				return null;
			if (GlobalTypes.Contains(name))
				return GlobalTypes[name] as TypeInformation;
			while (context.Count > 0) {
				string typeName = GetFullTypeName(name, context);
				if (GlobalTypes.Contains(typeName))
					return GlobalTypes[typeName] as TypeInformation;
				context.RemoveAt(0);
			}
			return null;
		}

		/// <summary>
		/// Works like the global lookup, but first tries methodName + "()::" + name. That is the
		/// form GetContextName produces for a type whose declaring context is the method itself.
		/// </summary>
		private TypeInformation GetLocalType(string name, StringCollection context, string methodName) {
			if (_LocalTypes == null)
				return null;
			string contextName = methodName + "()::" + name;
			if (LocalTypes.Contains(contextName))
				return LocalTypes[contextName] as TypeInformation;
			while (context.Count > 0) {
				string typeName = GetFullTypeName(name, context);
				if (LocalTypes.Contains(typeName))
					return LocalTypes[typeName] as TypeInformation;
				context.RemoveAt(0);
			}
			return null;
		}

		/// <summary>
		/// Resolves Q::T in three steps: first the key Q::T, then the scope cut below, then Q::T
		/// under each shorter scope chain. It consumes the context list the same way as the
		/// unqualified lookup.
		/// </summary>
		private TypeInformation GetGlobalType(string name, StringCollection context, string qualifier) {
			if (_GlobalTypes == null)
				return null;
			string typeName = GetFullTypeName(name, qualifier);
			if (GlobalTypes.Contains(typeName))
				return GlobalTypes[typeName] as TypeInformation;
			// cut context if possible
			string contextString = GetContextString(context);
			// If the qualifier appears as a whole scope name in the enclosing scope path, the
			// scope before it is tried first. For context "N::C::" and qualifier "C", "N::C::T"
			// is looked up first, then the remaining scopes.
			int position = ("::" + contextString).IndexOf("::" + qualifier + "::");
			// Prefixing "::" lets the qualifier match the outermost scope, and the "::" on both
			// sides restricts matches to whole scope names, so qualifier C does not match scope
			// AC. The index found equals the length of the scopes before the qualifier in
			// contextString.
			if (position != -1) {
				string subContext = contextString.Substring(0, position);
				string fullname = subContext + typeName;
				if (GlobalTypes.Contains(fullname))
					return GlobalTypes[fullname] as TypeInformation;
			}
			while (context.Count > 0) {
				typeName = GetFullTypeName(GetFullTypeName(name, qualifier), context);
				if (GlobalTypes.Contains(typeName))
					return GlobalTypes[typeName] as TypeInformation;
				context.RemoveAt(0);
			}
			return null;
		}

		/// <summary>
		/// Mirrors the qualified global lookup on the local table, trying M()::Q::T first.
		/// </summary>
		private TypeInformation GetLocalType(string name, StringCollection context, string methodName, string qualifier) {
			if (_LocalTypes == null)
				return null;
			string contextName = methodName + "()::" + GetFullTypeName(name, qualifier);
			if (LocalTypes.Contains(contextName))
				return LocalTypes[contextName] as TypeInformation;
			contextName = GetFullTypeName(name, qualifier);
			// cut context if possible
			string contextString = GetContextString(context);
			int position = ("::" + contextString).IndexOf("::" + qualifier + "::");
			if (position != -1) {
				string subContext = contextString.Substring(0, position);
				string fullname = subContext + contextName;
				if (LocalTypes.Contains(fullname))
					return LocalTypes[fullname] as TypeInformation;
			}
			while (context.Count > 0) {
				contextName = GetFullTypeName(GetFullTypeName(name, qualifier), context);
				if (LocalTypes.Contains(contextName))
					return LocalTypes[contextName] as TypeInformation;
				context.RemoveAt(0);
			}
			return null;
		}

		/// <summary>
		/// methodName is set only when currentContext is itself a method, because the local walk
		/// stops at an enclosing method. On a miss the list is cleared and refilled with every
		/// class and namespace up to the root, since the local lookup has already truncated it.
		/// </summary>
		public TypeInformation GetType(string name, LanguageElement currentContext) {
			TypeInformation result = null;
			string methodName = string.Empty;
			StringCollection context = new StringCollection();
			ContextUtils.FillStringCollectionForLocalContext(currentContext, context, ref methodName);
			result = GetLocalType(name, context, methodName);
			if (result != null)
				return result;
			context.Clear();
			ContextUtils.FillStringCollectionForGlobalContext(currentContext, context);
			return GetGlobalType(name, context);
		}

		public TypeInformation GetType(string name, LanguageElement currentContext, string qualifier) {
			TypeInformation result = null;
			string methodName = string.Empty;
			StringCollection context = new StringCollection();
			ContextUtils.FillStringCollectionForLocalContext(currentContext, context, ref methodName);
			result = GetLocalType(name, context, methodName, qualifier);
			if (result != null)
				return result;
			context.Clear();
			ContextUtils.FillStringCollectionForGlobalContext(currentContext, context);
			return GetGlobalType(name, context, qualifier);
		}

		/// <summary>
		/// Empties both tables if they exist, without creating them.
		/// </summary>
		public void Clear() {
			if (_GlobalTypes != null)
				_GlobalTypes.Clear();
			if (_LocalTypes != null)
				_LocalTypes.Clear();
		}

		/// <summary>
		/// Created on first access, so AddType never sees null. The private lookups test the field
		/// instead, to avoid allocating an empty table.
		/// </summary>
		public Hashtable GlobalTypes {
			get {
				if (_GlobalTypes == null)
					_GlobalTypes = new Hashtable();
				return _GlobalTypes;
			}
		}
		public Hashtable LocalTypes {
			get {
				if (_LocalTypes == null)
					_LocalTypes = new Hashtable();
				return _LocalTypes; 
			}
		}
	}
}
