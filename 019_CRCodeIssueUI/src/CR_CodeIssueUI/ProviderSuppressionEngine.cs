/*
 * Keeps track of which code issue providers are suppressed, and where, and which projects and
 * project items have code issues turned off, and saves all of it to one XML cache file per
 * solution. An element counts as suppressed when it carries a matching SuppressMessage attribute,
 * or when one of its scopes is listed in the scope-wide suppressions or in the per-provider list.
 * Project and item state uses lowercased keys. Projects hold a default, and item lists hold
 * exceptions to it. LoadSuppressions replaces the project and item state from the file, while
 * SaveSuppressions rewrites the whole file from memory.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using STR = DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics.General;
using System.Xml;
using XmlNode = System.Xml.XmlNode;
using XmlElement = System.Xml.XmlElement;
using XmlAttribute = System.Xml.XmlAttribute;
using System.IO;
using DevExpress.ZenmeRix.IO;

namespace CR_CodeIssueUI
{
	public class ProviderSuppressionEngine : IProviderSuppressionEngine
	{
		private string _Name;
		private string _Category;
		/// <summary>
		/// Scopes suppressed for every provider; IsSuppressedInScope checks these before the
		/// per-provider list.
		/// </summary>
		private ProviderSuppression _ScopeSuppressions;
		/// <summary>
		/// Per-provider scope suppressions, keyed by provider name and scope string.
		/// </summary>
		private ProviderSuppressionList _Suppressions;
		/// <summary>
		/// Lowercased full names of projects whose items default to code issues off.
		/// </summary>
		private List<string> _DisabledProjects = new List<string>();
		/// <summary>
		/// Per project, lowercased item paths turned off while the project itself is on.
		/// </summary>
		private Dictionary<string, List<string>> _DisabledProjectItems = new Dictionary<string, List<string>>();
		/// <summary>
		/// Per project, lowercased item paths turned on while the project itself is off.
		/// </summary>
		private Dictionary<string, List<string>> _EnabledProjectItems = new Dictionary<string, List<string>>();

		/// <summary>
		/// Element and attribute names of the cache XML; saving and loading share them, so changing
		/// one makes saved state go unread on the next load.
		/// </summary>
		private const string STR_ScopeSuppressions = "ScopeSuppressions";
		private const string STR_ProviderSuppressionList = "ProviderSuppressionList";
		private const string STR_SuppressedProjects = "SuppressedProjects"; //used in the Cache File
		private const string STR_SuppressedProject = "SuppressedProject";
		private const string STR_FullPath = "FullPath";

		/// <summary>
		/// Both suppression containers are created here, so scope checks work before any
		/// LoadSuppressions call.
		/// </summary>
		public ProviderSuppressionEngine(string category, string name)
		{
			_Category = category;
			_Name = name;
			_ScopeSuppressions = new ProviderSuppression();
			_Suppressions = new ProviderSuppressionList();
		}

		/// <summary>
		/// A null scope gives a null scope string, which is handed on to the suppression containers
		/// unchanged.
		/// </summary>
		private string GetScopeString(ScopeLocation scope)
		{
			if (scope == null)
				return null;
			return scope.GetLocationString();
		}

		/// <summary>
		/// With StoreCacheNearSolutionFile set, "src\App.sln" becomes
		/// "src\App.IssueSuppression.dxcache". Otherwise the file is "App.IssueSuppression.dxcache"
		/// under the solution's storage base path. An unnamed solution gives null, and both load
		/// and save then do nothing.
		/// </summary>
		private string GetSupressionsXmlFilePath(SolutionElement solution)
		{
			string solutionFile = solution.Name;
			if (string.IsNullOrEmpty(solutionFile))
				return null;

			if (IssueSuppressionsOptions.Instance.StoreCacheNearSolutionFile)
				return Path.ChangeExtension(solutionFile, ".IssueSuppression.dxcache");

			string solutionFileName = Path.GetFileNameWithoutExtension(solutionFile);
			return Path.Combine(solution.GetStorageBasePath(), solutionFileName + ".IssueSuppression.dxcache");
		}

		/// <summary>
		/// Returns an empty list when the element or its location is null; otherwise it returns
		/// whatever GetParentScopes yields for the element's location.
		/// </summary>
		private List<ScopeLocation> GetScopesToCheck(IElement element)
		{
			List<ScopeLocation> scopes = new List<ScopeLocation>();
			if (element == null)
				return scopes;
			ScopeLocation parent = ScopeLocation.GetElementLocation(element);
			if (parent == null)
				return scopes;

			IEnumerable<ScopeLocation> parentScopes = parent.GetParentScopes();
			if (parentScopes != null)
				scopes.AddRange(parentScopes);
			return scopes;
		}

		/// <summary>
		/// Accepts either an ISuppressionScope or a ScopeLocation. Any other object leaves the
		/// scope string empty. A scope-wide suppression wins before the provider name is looked at,
		/// which is how IsSuppressed(ScopeLocation) works with an empty provider name.
		/// </summary>
		private bool IsSuppressedInScope(string providerName, object scope)
		{
			string scopeString = string.Empty;
			ISuppressionScope suppressionScope = scope as ISuppressionScope;
			if (suppressionScope != null)
				scopeString = suppressionScope.GetScopeString();
			ScopeLocation loc = scope as ScopeLocation;
			if (loc != null)
				scopeString = GetScopeString(loc);
			if (_ScopeSuppressions != null)
				if (_ScopeSuppressions.IsSuppressed(scopeString))
					return true;

			return _Suppressions.IsSuppressed(providerName, scopeString);
		}

		/// <summary>
		/// Only CodeIssueProvider instances are told about the change and cause the global event.
		/// For other providers, the list is updated but nobody is notified.
		/// </summary>
		private void SuppressionChanged(ProviderBase provider, ScopeLocation scope, bool enabled)
		{
			if (provider as CodeIssueProvider != null)
			{
				((CodeIssueProvider)provider).OnSuppressChanged(SuppressionScope.Create(scope));
				CodeIssueSuppressionChanges changes = GetCodeIssueSuppressionChanges((CodeIssueProvider)provider, scope, enabled);
				EventNexus.OnCodeIssueSuppressionChanged(this, new CodeIssueSuppressionChangedEventArgs(changes));
			}
		}

		/// <summary>
		/// Wraps a single scope change inside a single provider change. The top-level ScopeChanges
		/// list is left empty, so listeners find the change only through SuppressionChanges.
		/// </summary>
		private CodeIssueSuppressionChanges GetCodeIssueSuppressionChanges(CodeIssueProvider codeIssue, ScopeLocation scope, bool enabled)
		{
			ProviderSuppressionScopeChange scopeChange = new ProviderSuppressionScopeChange();
			if (enabled)
				scopeChange.ChangeType = ProviderSuppressionScopeChangeType.Enable;
			else
				scopeChange.ChangeType = ProviderSuppressionScopeChangeType.Suppress;
			scopeChange.ScopeLocation = scope.GetLocationString();
			List<ProviderSuppressionScopeChange> scopeChanges = new List<ProviderSuppressionScopeChange>();
			scopeChanges.Add(scopeChange);

			List<global::DevExpress.CodeRush.Core.ProviderSuppressionChange> suppressionChanges = new List<global::DevExpress.CodeRush.Core.ProviderSuppressionChange>();
			suppressionChanges.Add(new ProviderSuppressionScopeChangesChange(codeIssue.ProviderName, scopeChanges));

			CodeIssueSuppressionChanges result = new CodeIssueSuppressionChanges();
			result.ScopeChanges = new List<ProviderSuppressionScopeChange>();
			result.SuppressionChanges = suppressionChanges;
			return result;
		}

		#region Save/Load

		/// <summary>
		/// Missing containers are recreated first. A null solution, an unnamed solution or a
		/// missing file then leaves the in-memory state as it is. Any exception is logged and
		/// swallowed, so sections read before the failure stay loaded.
		/// </summary>
		public void LoadSuppressions(SolutionElement solution)
		{
			if (_ScopeSuppressions == null)
				_ScopeSuppressions = new ProviderSuppression();
			if (_Suppressions == null)
				_Suppressions = new ProviderSuppressionList();

			if (solution == null)
				return;

			try
			{
				Log.Send("LoadSuppressions");
				string filePath = GetSupressionsXmlFilePath(solution);
				if (filePath == null)
					return ;
				if (!System.IO.File.Exists(filePath))
					return ;
				Log.Send("LoadSuppressions: " + filePath);
				
				using (MemoryStream stream = new MemoryStream())
				{
					FileUtilities.ReadFile(filePath, stream);
					XmlDocument doc = new XmlDocument();
					// With no resolver, the parser does not fetch external DTDs or entities named
					// in the cache file.
					doc.XmlResolver = null;
					doc.Load(stream);
					// Newer files nest every section under a "Suppression" root. Older files keep
					// the sections at document level, so each lookup falls back to the document.
					XmlNode rootNode = doc.SelectSingleNode("Suppression");
					XmlNode node = null;
					if (rootNode != null)
						node = rootNode.SelectSingleNode(STR_ScopeSuppressions);
					else
						node = doc.SelectSingleNode(STR_ScopeSuppressions);
					if (node != null)
					{
						_ScopeSuppressions.Read(node);
					}
					XmlNode listNode = null;
					if (rootNode != null)
						listNode = rootNode.SelectSingleNode(STR_ProviderSuppressionList);
					else
						listNode = doc.SelectSingleNode(STR_ProviderSuppressionList); //old
					if (listNode != null)
					{
						_Suppressions.Read(listNode);
					}
					// This runs even when both suppression sections are absent, so project and
					// item state is cleared and reloaded on every successful read.
					LoadSuppressedItems(rootNode, doc);
				}
				Log.Send("_Suppressions.Count = " + _Suppressions.Count);
			}
			catch (System.Exception ex)
			{
				Log.SendException(ex);
			}
		}

		/// <summary>
		/// Writes each disabled project as &lt;SuppressedProject FullPath="..."/&gt; inside one
		/// SuppressedProjects element, in list order.
		/// </summary>
		void SaveSuppressedProjects(XmlDocument doc, XmlElement rootNode)
		{
			XmlElement node = doc.CreateElement(STR_SuppressedProjects);
			for (int i = 0; i < _DisabledProjects.Count; i++)
			{
				 XmlElement element = doc.CreateElement(STR_SuppressedProject);
				XmlAttribute attr = doc.CreateAttribute(STR_FullPath);
				attr.Value = _DisabledProjects[i];
				element.Attributes.Append(attr);

				node.AppendChild(element);
			}
			rootNode.AppendChild(node);
		}

		/// <summary>
		/// The list is cleared before reading, so projects that are no longer in the file do not
		/// survive a reload. Only the first attribute of each entry is checked, and an entry whose
		/// first attribute is not FullPath is skipped.
		/// </summary>
		void LoadSuppressedProjects(XmlDocument doc, XmlNode rootNode)
		{
			XmlNode node = null;
			if (rootNode != null)
				node = rootNode.SelectSingleNode(STR_SuppressedProjects);
			else
				node = doc.SelectSingleNode(STR_SuppressedProjects);
			if (_DisabledProjects == null)
				_DisabledProjects = new List<string>();
			_DisabledProjects.Clear();
			if (node == null)
				return;
			// ChildNodes can also hold comments or text, so nodes are filtered by name.
			foreach (object item in node.ChildNodes)
			{
				if (!(item is XmlNode))
					continue;
				XmlNode xmlChild = item as XmlNode;
				if (xmlChild.Name != STR_SuppressedProject)
					continue;
				if (xmlChild.Attributes != null && xmlChild.Attributes.Count > 0)
				{
					XmlAttribute attr = xmlChild.Attributes[0];
					if (attr != null)
					{
						if (attr.Name != STR_FullPath)
							continue;  
						string fileName = attr.Value;
						_DisabledProjects.Add(fileName);
					}
				}
			}
		}

		/// <summary>
		/// Produces &lt;dictionaryName&gt;&lt;Project FullPath="p"&gt;&lt;Item
		/// FullPath="f"/&gt;...&lt;/Project&gt;&lt;/dictionaryName&gt;. Projects with empty lists
		/// are still written as empty Project elements.
		/// </summary>
		private void SaveSuppressedItems(XmlDocument doc, XmlElement rootNode, Dictionary<string, List<string>> dictionary, string dictionaryName)
		{
			XmlElement node = doc.CreateElement(dictionaryName);
			foreach (string projectKey in dictionary.Keys)
			{
				XmlElement projectNode = doc.CreateElement("Project");
				XmlAttribute attr = doc.CreateAttribute(STR_FullPath);
				attr.Value = projectKey;
				projectNode.Attributes.Append(attr);
				IList<string> fileList = dictionary[projectKey];
				foreach (string file in fileList)
				{
					XmlElement itemNode = doc.CreateElement("Item");
					XmlAttribute itemAttr = doc.CreateAttribute(STR_FullPath);
					itemAttr.Value = file;
					itemNode.Attributes.Append(itemAttr);
					projectNode.AppendChild(itemNode);
				}
				node.AppendChild(projectNode);
			}
			rootNode.AppendChild(node);
		}

		/// <summary>
		/// Project and Item nodes count only when they have exactly one attribute, and that
		/// attribute is FullPath. A repeated Project FullPath makes Dictionary.Add throw, which
		/// ends the whole load in LoadSuppressions' catch.
		/// </summary>
		private void LoadSuppressedItems(XmlDocument doc, XmlNode rootNode, Dictionary<string, List<string>> dictionary, string dictionaryName)
		{
			XmlNode node = null;
			if (rootNode != null)
				node = rootNode.SelectSingleNode(dictionaryName);
			else
				node = doc.SelectSingleNode(dictionaryName);
			if (node == null)
				return;
			foreach (object item in node.ChildNodes)
			{
				if (item == null)
					continue;
				if (!(item is XmlNode))
					continue;
				XmlNode xmlChild = item as XmlNode;
				if (xmlChild.Name != "Project")
					continue;
				if (xmlChild.Attributes == null)
					continue;
				if (xmlChild.Attributes.Count != 1)
					continue;
				XmlAttribute attr = xmlChild.Attributes[0];
				if (attr == null)
					continue;
				if (attr.Name != STR_FullPath)
					continue;
				List<string> list = new List<string>();
				dictionary.Add(attr.Value, list);

				foreach (object subItem in xmlChild.ChildNodes)
				{
					if (subItem == null)
						continue;
					if (!(subItem is XmlNode))
						continue;
					XmlNode xmlSubChild = subItem as XmlNode;
					if (xmlSubChild.Name != "Item")
						continue;
					if (xmlSubChild.Attributes == null)
						continue;
					if (xmlSubChild.Attributes.Count != 1)
						continue;
					XmlAttribute xmlSubChildAttr = xmlSubChild.Attributes[0];
					if (xmlSubChildAttr == null)
						continue;
					if (xmlSubChildAttr.Name != STR_FullPath)
						continue;
					list.Add(xmlSubChildAttr.Value);
				}
			}
		}

		/// <summary>
		/// Section order does not matter on reading, because the loader finds each section by
		/// element name.
		/// </summary>
		private void SaveProjectItemsSuppressions(XmlDocument doc, XmlElement rootNode)
		{
			SaveSuppressedProjects(doc, rootNode);
			SaveSuppressedItems(doc, rootNode, _EnabledProjectItems, "EnabledItems");
			SaveSuppressedItems(doc, rootNode, _DisabledProjectItems, "DisabledItems");
		}

		/// <summary>
		/// Both dictionaries are cleared before reading, so a load replaces item state instead of
		/// merging with it.
		/// </summary>
		private void LoadSuppressedItems(XmlNode rootNode, XmlDocument doc)
		{
			LoadSuppressedProjects(doc, rootNode);

			if (_EnabledProjectItems == null)
				_EnabledProjectItems = new Dictionary<string, List<string>>();
			_EnabledProjectItems.Clear();
			if (_DisabledProjectItems == null)
				_DisabledProjectItems = new Dictionary<string, List<string>>();
			_DisabledProjectItems.Clear();
			LoadSuppressedItems(doc, rootNode, _EnabledProjectItems, "EnabledItems");
			LoadSuppressedItems(doc, rootNode, _DisabledProjectItems, "DisabledItems");
		}

		/// <summary>
		/// The whole document is built in memory and then written in one FileUtilities.WriteFile
		/// call. The file is not touched when the solution or its name is missing, and exceptions
		/// are logged instead of thrown.
		/// </summary>
		public void SaveSuppressions(SolutionElement solution)
		{
			if (solution == null)
				return;
			try
			{
				string filePath = GetSupressionsXmlFilePath(solution);
				if (filePath == null)
					return;
				using (MemoryStream ms = new MemoryStream())
				{
					XmlDocument outputDoc = new XmlDocument();
					XmlElement rootNode = outputDoc.CreateElement("Suppression");
					// The scope section is added only when Write returns a node.
					if (_ScopeSuppressions != null)
					{
						XmlNode scopeNode = _ScopeSuppressions.Write(outputDoc);
						if (scopeNode != null)
							rootNode.AppendChild(scopeNode);
					}
					if (_Suppressions != null)
					{
						XmlNode node = _Suppressions.Write(outputDoc);
						rootNode.AppendChild(node);
					}
					SaveProjectItemsSuppressions(outputDoc, rootNode);
					// The root goes into the document only after all its sections have been added.
					outputDoc.AppendChild(rootNode);
					outputDoc.Save(ms);
					ms.Flush();
					FileUtilities.WriteFile(filePath, ms);
				}
			}
			catch (System.Exception ex)
			{
				Log.SendException(ex);
			}
		}

		#endregion

		/// <summary>
		/// Clears only memory. The cache file keeps its old contents until SaveSuppressions runs.
		/// </summary>
		public void ClearSuppressions()
		{
			if (_ScopeSuppressions != null)
				_ScopeSuppressions.Reset();
			if (_Suppressions != null)
				_Suppressions.Clear();
			if (_DisabledProjects != null)
				_DisabledProjects.Clear();
			if (_EnabledProjectItems != null)
				_EnabledProjectItems.Clear();
			if (_DisabledProjectItems != null)
				_DisabledProjectItems.Clear();
		}

		/// <summary>
		/// Updates the per-provider list first, so listeners see the new state when they are
		/// notified.
		/// </summary>
		public void Enable(ProviderBase provider, ScopeLocation scope)
		{
			string scopeString = GetScopeString(scope);
			_Suppressions.Enable(provider.ProviderName, scopeString);
			SuppressionChanged(provider, scope, true);
		}

		public void Suppress(ProviderBase provider, ScopeLocation scope)
		{
			string scopeString = GetScopeString(scope);
			_Suppressions.Suppress(provider.ProviderName, scopeString);
			SuppressionChanged(provider, scope, false);
		}

		/// <summary>
		/// The check also counts scope-wide suppressions, but Enable and Suppress here change only
		/// the per-provider list.
		/// </summary>
		public void ToggleSuppression(ProviderBase provider, ScopeLocation scope)
		{
			if (IsSuppressed(provider, scope))
				Enable(provider, scope);
			else
				Suppress(provider, scope);
		}

		/// <summary>
		/// The scope-wide Enable and Suppress raise no change event, unlike the provider overloads.
		/// </summary>
		public void Enable(ScopeLocation scope)
		{
			string scopeString = GetScopeString(scope);
			_ScopeSuppressions.Enable(scopeString);
		}

		public void Suppress(ScopeLocation scope)
		{
			string scopeString = GetScopeString(scope);
			_ScopeSuppressions.Suppress(scopeString);
		}

		public void ToggleSuppression(ScopeLocation scope)
		{
			if (IsSuppressed(scope))
				Enable(scope);
			else
				Suppress(scope);
		}

		public bool IsSuppressed(ScopeLocation scope)
		{
			return IsSuppressedInScope("", scope);
		}

		public bool IsSuppressed(ProviderBase provider, ScopeLocation scope)
		{
			return IsSuppressedInScope(provider.ProviderName, scope);
		}

		/// <summary>
		/// checks if suppression happens either through suppression attribute 
		/// or through CRTool's own suppressions.
		/// </summary>
		/// <param name="provider"></param>
		/// <param name="element"></param>
		/// <returns></returns>
		public bool IsSuppressed(CodeIssueProvider provider, IElement element)
		{
			// Attributes are checked before any scope lookup. A null provider or element counts as
			// not suppressed.
			if (provider == null || element == null)
				return false;

			if (HaveSuppressionAttribute(provider, element))
				return true;

			List<ScopeLocation> scopesToCheck = GetScopesToCheck(element);
			foreach (ScopeLocation scope in scopesToCheck)
			{
				if (IsSuppressedInScope(provider.ProviderName, scope))
					return true;
			}
			return false;
		}

		/// <summary>
		/// For example, [SuppressMessage("CodeRush", "MyProvider")] on the resolved attribute
		/// parent suppresses the provider whose ProviderName is "MyProvider".
		/// </summary>
		private bool HaveSuppressionAttribute(CodeIssueProvider provider, IElement element)
		{
			IHasAttributes attributeParent = GetAttributeParent(element);
			if (attributeParent == null)
				return false;

			List<IAttributeElement> suppressMessageAttributes = GetSuppressMessageAttributes(attributeParent);
			if (suppressMessageAttributes == null || suppressMessageAttributes.Count == 0)
				return false;

			List<IAttributeElement> providerSuppressAttributes = FindProviderSuppressionAttributes(suppressMessageAttributes, provider);
			return providerSuppressAttributes != null && providerSuppressAttributes.Count > 0;
		}

		private List<IAttributeElement> FindProviderSuppressionAttributes(List<IAttributeElement> suppressMessageAttributes, CodeIssueProvider provider)
		{
			if (suppressMessageAttributes == null || suppressMessageAttributes.Count == 0)
				return null;
			if (provider == null)
				return null;

			List<IAttributeElement> result = new List<IAttributeElement>();
			for (int i = 0; i < suppressMessageAttributes.Count; i++)
			{
				IAttributeElement item = suppressMessageAttributes[i];
				// Index 1 exists because GetSuppressMessageAttributes keeps only attributes with
				// at least two arguments. The compare with ProviderName is exact and
				// case-sensitive.
				IPrimitiveExpression expression = item.Arguments[1] as IPrimitiveExpression;
				if (expression != null && expression.Value != null && ((expression.Value as string) == provider.ProviderName))
					result.Add(item);
			}
			return result;
		}

		/// <summary>
		/// The name must be exactly "SuppressMessage", compared ignoring case only when the
		/// element's language is not case-sensitive. The first argument must be the string
		/// "CodeRush" in exactly that case.
		/// </summary>
		private List<IAttributeElement> GetSuppressMessageAttributes(IHasAttributes attributeParent)
		{
			if (attributeParent == null || attributeParent.Attributes == null)
				return null;
			
			List<IAttributeElement> list = new List<IAttributeElement>();
			for (int i = 0; i < attributeParent.Attributes.Count; i++)
			{
				IAttributeElement item = attributeParent.Attributes[i];
				if (item == null || string.IsNullOrEmpty(item.Name) || item.Arguments == null)
					continue;
				if (string.Compare(item.Name, "SuppressMessage", !CodeRush.Language.IsLanguageCaseSensitive(item)) != 0)
					continue;
				if (item.Arguments.Count < 2)
					continue;
				IPrimitiveExpression expression = item.Arguments[0] as IPrimitiveExpression;
				if (expression == null || expression.Value == null)
					continue;
				string category = expression.Value as string;
				if (category == null || category != "CodeRush")
					continue;
				list.Add(item);
			}
			return list;
		}

		/// <summary>
		/// Variables declared directly in a type are fields and are not local. Local declarations,
		/// local variables and parameters are.
		/// </summary>
		private static bool IsLocalDeclaration(IMemberElement memberElement)
		{
			if (memberElement == null)
				return false;
			if (memberElement is IBaseVariable && memberElement.Parent is ITypeElement)
				return false;
			if (memberElement is ILocalDeclaration)
				return true;
			IBaseVariable variable = memberElement as IBaseVariable;
			if (variable != null && variable.IsLocal)
				return true;
			if (memberElement is IParameterElement)
				return true;
			return false;
		}

		//
		// Summary:
		//     Returns the attribute parent of a specific element, this is useful in the resolving class based attribute that defined at the bottom of the class or
		// the attributes for an event declaration
		//
		// Parameters:
		//   element:
		//The element for which to make attribute parent
		internal static IHasAttributes GetAttributeParent(IElement element)
		{
			// A type is its own attribute parent.
			ITypeElement type = element as ITypeElement;
			if (type != null)
				return type;

			// A property or event accessor gives way to its property or event, since the
			// attributes sit there.
			IMethodElement method = element as IMethodElement;
			if (method != null)
			{
				if (method.ParentProperty != null || method.ParentEvent != null)
					return method.Parent as IHasAttributes;
			}

			// A non-local member carries its own attributes. A local variable or parameter falls
			// through to its enclosing member, so a method's SuppressMessage covers its locals.
			IMemberElement member = element as IMemberElement;
			if (member != null && !IsLocalDeclaration(member))
				return member;

			IMemberElement parentMember = element.ParentMember;
			if (parentMember != null)
				return parentMember;

			ITypeElement parentType = element.ParentType;
			if (parentType != null)
				return parentType;

			return null;
		}

		/// <summary>
		/// checks if suppression happens through CRTool's own suppressions
		/// in the scope or any of its parent scopes.
		/// </summary>
		/// <param name="provider"></param>
		/// <param name="scope"></param>
		/// <returns></returns>
		public bool IsSuppressed(CodeIssueProvider provider, ISuppressionScope scope)
		{
			// Unlike the element overload, this one does not look at SuppressMessage attributes
			// and checks only the scopes GetParentScopes returns.
			if (provider == null || scope == null)
				return false;
			
			IEnumerable<ISuppressionScope> scopes = scope.GetParentScopes();
			foreach (ISuppressionScope item in scopes)
			{
				if (IsSuppressedInScope(provider.ProviderName, item))
					return true;
			}
			return false;
		}

		//
		// Summary:
		//     Returns a new suppression object for a scope based on the element. The hierarchy is based on the actual hierarchy of the members.
		//
		// Parameters:
		//   element:
		//     The element to use to create the scope.
		public ISuppressionScope GetSuppressionScope(IElement element)
		{
			return SuppressionScope.Create(element);
		}

		public ProviderSuppression ScopeSuppressions
		{
			get
			{
				return _ScopeSuppressions;
			}
		}

		public ProviderSuppressionList Suppressions
		{
			get
			{
				return _Suppressions;
			}
		}

		/// <summary>
		/// Stored names are lowercased, so the lookup ignores case.
		/// </summary>
		public bool ProjectIsDisabled(string projectFullName)
		{
			projectFullName = projectFullName.ToLower();
			return _DisabledProjects.Contains(projectFullName);
		}

		/// <summary>
		/// Clearing both exception lists resets every item to the project's new default. Left in
		/// place, exceptions recorded against the old default would invert meaning. This also
		/// creates empty entries, which are saved as empty Project elements.
		/// </summary>
		public void ToggleProjectDisableStatus(string projectName)
		{
			projectName = projectName.ToLower();
			if (!_DisabledProjects.Contains(projectName))
			{
				_DisabledProjects.Add(projectName);
			}
			else
			{
				_DisabledProjects.Remove(projectName);
			}
			List<string> enabledItems;
			List<string> disabledItems;
			GetProjectItemsStatusCollections(projectName, out enabledItems, out disabledItems);
			enabledItems.Clear();
			disabledItems.Clear();
		}

		/// <summary>
		/// Missing entries are added, so the lists returned are the live ones stored in the
		/// dictionaries and callers can change them in place.
		/// </summary>
		private void GetProjectItemsStatusCollections(string projectFullName, out List<string> enabledItems, out List<string> disabledItems)
		{
			if (!_EnabledProjectItems.ContainsKey(projectFullName))
				_EnabledProjectItems.Add(projectFullName, new List<string>());
			if (!_DisabledProjectItems.ContainsKey(projectFullName))
				_DisabledProjectItems.Add(projectFullName, new List<string>());

			enabledItems = _EnabledProjectItems[projectFullName];
			disabledItems = _DisabledProjectItems[projectFullName];
		}

		/// <summary>
		/// Priority order is explicit enable, explicit disable, then the project default. Empty
		/// arguments count as enabled. The lookup also creates empty entries for an unseen project.
		/// </summary>
		public bool GetProjectItemCodeIssuesEnabledStatus(string projectFullName, string fullPathValue)
		{
			if (string.IsNullOrEmpty(projectFullName) || string.IsNullOrEmpty(fullPathValue))
				return true;
			fullPathValue = fullPathValue.ToLower();
			projectFullName = projectFullName.ToLower();
			List<string> enabledItems;
			List<string> disabledItems;
			GetProjectItemsStatusCollections(projectFullName, out enabledItems, out disabledItems);
			if (enabledItems.Contains(fullPathValue))
				return true;
			if (disabledItems.Contains(fullPathValue))
				return false;
			//Nothing present here
			if (_DisabledProjects.Contains(projectFullName))
				return false;  //The project is disabled, so this item is disabled as well
			return true;  //The project is enabled, so this item is enabled as well
		}

		/// <summary>
		/// Items ie project item or solution items
		/// </summary>
		/// <param name="projectFullName">The project caption in the tree element text (actually it's the FullName of the _Project).</param>
		/// <param name="changedItems">FullPath for all the items whose status has changed</param>
		public void ChangeProjectItemsCodeIssueEnabledStatus(string projectFullName, List<string> changedItems)
		{
			projectFullName = projectFullName.ToLower();
			bool isProjectEnabled = !ProjectIsDisabled(projectFullName);
			List<string> enabledItems = null;
			List<string> disabledItems = null;
			GetProjectItemsStatusCollections(projectFullName, out enabledItems, out disabledItems); //Gets the proper dictionary or creates a new one if needed
			for (int i = 0; i < changedItems.Count; i++)
			{
				string currentFile = changedItems[i].ToLower();
				if (string.IsNullOrEmpty(currentFile))
					continue;
				// The status is read before either list changes, so each item flips exactly once
				// per call.
				if (GetProjectItemCodeIssuesEnabledStatus(projectFullName, currentFile))
				{ //currently enabled, need to disable
					if (enabledItems.Contains(currentFile))
						enabledItems.Remove(currentFile);
					if (isProjectEnabled && !disabledItems.Contains(currentFile))
						disabledItems.Add(currentFile);
				}
				else
				{ //currently disabled, need to enable
					if (disabledItems.Contains(currentFile))
						disabledItems.Remove(currentFile);
					if (!isProjectEnabled && !enabledItems.Contains(currentFile))
						enabledItems.Add(currentFile);
				}
			}
		}

		/// <summary>
		/// Drops the items from both exception lists, so they revert to the project default.
		/// </summary>
		public void RemoveItems(List<string> changedItems, string projectFullName)
		{
			if (changedItems == null || string.IsNullOrEmpty(projectFullName))
				return;

			List<string> enabledItems = null;
			List<string> disabledItems = null;
			projectFullName = projectFullName.ToLower();
			
			GetProjectItemsStatusCollections(projectFullName, out enabledItems, out disabledItems); //Gets the proper dictionary or creates a new one if needed
			for (int i = 0; i < changedItems.Count; i++)
			{
				string currentFile = changedItems[i].ToLower();
				if (enabledItems.Contains(currentFile))
					enabledItems.Remove(currentFile);
				if (disabledItems.Contains(currentFile))
					disabledItems.Remove(currentFile);
			}
		}

		/// <summary>
		/// New items take the effective status of their parent item and go into the matching list,
		/// with no check for duplicates.
		/// </summary>
		public void AddItems(List<string> changedItems, string projectFullName, string parentItemName)
		{
			if (changedItems == null || string.IsNullOrEmpty(projectFullName) || string.IsNullOrEmpty(parentItemName))
				return;

			List<string> enabledItems = null;
			List<string> disabledItems = null;
			projectFullName = projectFullName.ToLower();
			parentItemName = parentItemName.ToLower();

			GetProjectItemsStatusCollections(projectFullName, out enabledItems, out disabledItems); //Gets the proper dictionary or creates a new one if needed
			bool isEnabled = GetProjectItemCodeIssuesEnabledStatus(projectFullName, parentItemName);

			for (int i = 0; i < changedItems.Count; i++)
			{
				string currentFile = changedItems[i].ToLower();
				if (isEnabled)
					enabledItems.Add(currentFile);
				else
					disabledItems.Add(currentFile);
			}
		}

		/// <summary>
		/// The old name is a bare file name placed in the new name's folder. With newName
		/// "src\B.cs" and oldName "A.cs", the key "src\a.cs" becomes "src\b.cs" in whichever list
		/// holds it. A newName without a folder changes nothing.
		/// </summary>
		public void RenameItem(string newName, string oldName, string projectFullName)
		{
			if (string.IsNullOrEmpty(newName) || string.IsNullOrEmpty(oldName) || string.IsNullOrEmpty(projectFullName))
				return;

			List<string> enabledItems = null;
			List<string> disabledItems = null;
			projectFullName = projectFullName.ToLower();

			string path = System.IO.Path.GetDirectoryName(newName);
			if (string.IsNullOrEmpty(path))
				return;
			string oldFullName = Path.Combine(path, oldName).ToLower();
			newName = newName.ToLower();
			
			GetProjectItemsStatusCollections(projectFullName, out enabledItems, out disabledItems); //Gets the proper dictionary or creates a new one if needed

			if (enabledItems.Contains(oldFullName))
			{
				enabledItems.Remove(oldFullName);
				enabledItems.Add(newName);
			}

			if (disabledItems.Contains(oldFullName))
			{
				disabledItems.Remove(oldFullName);
				disabledItems.Add(newName);
			}
		}
	}
}
