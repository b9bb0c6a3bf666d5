/*
 * Keeps, for one provider, a list of scopes. Each scope has a location string and a suppressed
 * flag, and the list is saved to DecoupledStorage sections or to XML. ProviderSuppression owns the
 * list and looks up scopes by exact location. Suppress creates a scope the first time a location
 * is used, Enable changes only scopes that already exist, and IsSuppressed returns false for
 * unknown locations. In storage, the provider section holds ProviderName and Count, and each scope
 * gets its own subsection named after the parent. In XML, a ProviderSuppression element carries a
 * ProviderName attribute and one ScopeSuppression child per scope, and each child wraps a
 * ScopeLocation node.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using System.Xml;

namespace CR_CodeIssueUI
{
	/// <summary>
	/// Represents a list of provider suppression scopes.
	/// Each scope defines a set of specific located issues (a scope)
	/// that can be suppressed when the suppression for the
	/// parent issue is disabled.
	/// </summary>
	public class ProviderSuppression
	{
		#region Storage Constants

		/// <summary>
		/// Count sits in the provider's own section, while Scope is a prefix joined with an index
		/// to name each scope's subsection.
		/// </summary>
		private const string StrCount = "Count";
		private const string StrScope = "Scope";
		private const string StrProviderName = "ProviderName";
		#endregion

		#region XML variables
		private const string STR_ProviderSuppression = "ProviderSuppression";
		#endregion


		private string _ProviderName;
		private List<ProviderSuppressionScope> _Scopes;

		public ProviderSuppression()
		{
			Reset();
		}
		#region Read/Write

		private void ReadScopes(string section,
			DecoupledStorage storage)
		{
			// The list is replaced, not appended to, so Load throws away any scopes already in
			// memory.
			_Scopes = new List<ProviderSuppressionScope>();
			ReadScopes(_Scopes, section, storage);
		}
		private void ReadScopes(List<ProviderSuppressionScope> scopes,
			string section, DecoupledStorage storage)
		{
			// A section that was never saved reads a Count of 0, which gives an empty list.
			int count = storage.ReadInt32(section, StrCount, 0);
			for (int i = 0; i < count; i++)
			{
				// For section "Prov" and i = 2 the key is "ProvScope2". This must match the key
				// format in WriteScopes, or saved scopes won't be found.
				string key = section + StrScope + i;
				ProviderSuppressionScope scope = new ProviderSuppressionScope();
				scope.Load(key, storage);
				scopes.Add(scope);
			}
		}

		private void WriteScopes(string section,
			DecoupledStorage storage)
		{
			WriteScopes(_Scopes, section, storage);
		}
		private void WriteScopes(List<ProviderSuppressionScope> scopes,
			string section, DecoupledStorage storage)
		{
			// A null list is stored as Count 0, so reading it back gives an empty list.
			int count = scopes == null ? 0 : scopes.Count;
			storage.WriteInt32(section, StrCount, count);
			for (int i = 0; i < count; i++)
			{
				string key = section + StrScope + i;
				scopes[i].Save(key, storage);
			}
		}
		#endregion

		#region Scopes
		/// <summary>
		/// A null scope is ignored, and no duplicate check is made.
		/// </summary>
		private void AddScope(ProviderSuppressionScope scope)
		{
			if (scope == null)
				return;
			_Scopes.Add(scope);
		}
		#endregion

		public void Reset()
		{
			_Scopes = new List<ProviderSuppressionScope>();
		}

		#region Load/Save
		public void Load(string section,
			DecoupledStorage storage)
		{
			_ProviderName = storage.ReadString(section, StrProviderName, "");
			ReadScopes(section, storage);
		}

		public void Save(string section,
			DecoupledStorage storage)
		{
			storage.WriteString(section, StrProviderName, _ProviderName);
			WriteScopes(section, storage);
		}

		#endregion

		#region Methods
		/// <summary>
		/// For a location with no entry yet, a new scope is added and flagged. A null location
		/// makes both lookups return null, so nothing changes.
		/// </summary>
		public void Suppress(string scope)
		{
			ProviderSuppressionScope providerSuppressionScope = GetScope(scope);
			if (providerSuppressionScope == null)
				providerSuppressionScope = AddScope(scope);
			if (providerSuppressionScope != null)
				providerSuppressionScope.IsSuppressed = true;
		}

		/// <summary>
		/// No entry is created here, because a missing scope already counts as not suppressed.
		/// </summary>
		public void Enable(string scope)
		{
			ProviderSuppressionScope providerSuppressionScope = GetScope(scope);
			if (providerSuppressionScope == null)
				return;
			providerSuppressionScope.IsSuppressed = false;
		}

		public bool IsSuppressed(string scope)
		{
			ProviderSuppressionScope providerSuppressionScope = GetScope(scope);
			if (providerSuppressionScope == null)
				return false;
			return providerSuppressionScope.IsSuppressed;
		}

		/// <summary>
		/// Linear search with string equality, and the first match wins. A later entry with the
		/// same location is never returned.
		/// </summary>
		public ProviderSuppressionScope GetScope(string scope)
		{
			if (scope == null)
				return null;
			foreach (ProviderSuppressionScope providerSuppressionScope in _Scopes)
			{
				if (providerSuppressionScope.Location == scope)
					return providerSuppressionScope;
			}
			return null;
		}

		/// <summary>
		/// No check is made for an existing location, so calling this twice adds two entries and
		/// GetScope only ever sees the first.
		/// </summary>
		public ProviderSuppressionScope AddScope(string scope)
		{
			if (scope == null)
				return null;
			ProviderSuppressionScope providerSuppressionScope = new ProviderSuppressionScope();
			providerSuppressionScope.Location = scope;
			AddScope(providerSuppressionScope);
			return providerSuppressionScope;
		}

		public void SetScopes(IEnumerable<ProviderSuppressionScope> scopes)
		{
			Reset();
			// The list constructor copies the given sequence, so later changes to the caller's
			// collection don't show up here.
			_Scopes = new List<ProviderSuppressionScope>(scopes);
		}
		#endregion

		#region XmlSerializable
		public XmlNode Write(XmlDocument doc)
		{
			if (doc == null)
				return null;

			XmlElement node = doc.CreateElement(STR_ProviderSuppression);

			XmlAttribute attr = doc.CreateAttribute(StrProviderName);
			attr.Value = _ProviderName;
			node.Attributes.Append(attr);

			foreach (ProviderSuppressionScope providerSuppressionScope in _Scopes)
			{
				XmlNode childNode = providerSuppressionScope.Write(doc);
				if (childNode != null)
					node.AppendChild(childNode);
			}
			return node;
		}

		public void Read(XmlNode node)
		{
			if (node == null)
				return;

			// The list is cleared before the name check, so a node with the wrong name leaves an
			// empty list but keeps the old ProviderName.
			_Scopes.Clear();

			if (node.Name != ProviderSuppression.STR_ProviderSuppression)
				return;

			// Expects the ProviderName attribute to be present, as Write always adds it.
			XmlAttribute attr = node.Attributes[StrProviderName];
			_ProviderName = attr.Value;

			// Every child becomes a scope. A child that isn't a ScopeSuppression element keeps the
			// default empty location and unsuppressed flag, yet is still added.
			foreach (XmlNode childNode in node.ChildNodes)
			{
				ProviderSuppressionScope providerSuppressionScope = new ProviderSuppressionScope();
				providerSuppressionScope.Read(childNode);
				AddScope(providerSuppressionScope);
			}
		}
		#endregion

		#region properties
		public string ProviderName
		{
			get { return _ProviderName; }
			set { _ProviderName = value; }
		}

		public IEnumerable<ProviderSuppressionScope> Scopes
		{
			get { return _Scopes; }
		}

		public int ScopeCount
		{
			get
			{
				if (_Scopes != null)
					return _Scopes.Count;
				return 0;
			}
		}

		/// <summary>
		/// An index outside 0..ScopeCount-1 throws from the list indexer.
		/// </summary>
		public ProviderSuppressionScope this[int index]
		{
			get
			{
				if (_Scopes != null)
					return _Scopes[index];
				return null;
			}
		}
		#endregion
	}

	/// <summary>
	/// Represents a specific located issue (a scope)
	/// that can be suppressed when the suppression for the
	/// owner ProviderSuppression is disabled.
	/// </summary>
	public class ProviderSuppressionScope
	{
		#region Storage Constants
		private const string StrLocation = "Location";
		private const string StrIsSuppressed = "IsSuppressed";
		#endregion

		#region XML variables
		private const string STR_IsSuppressed = "IsSuppressed";
		private const string STR_ScopeSuppression = "ScopeSuppression";
		#endregion

		private string _Location;
		private bool _IsSuppressed;

		public ProviderSuppressionScope()
		{
			Reset();
		}
		public void Reset()
		{
			// An empty location means the scope has not been bound to any place yet.
			_Location = string.Empty;
			_IsSuppressed = false;
		}
		#region Load/Save
		public void Load(string section,
			DecoupledStorage storage)
		{
			_Location = storage.ReadString(section, StrLocation);
			_IsSuppressed = storage.ReadBoolean(section, StrIsSuppressed, false);
		}

		public void Save(string section,
			DecoupledStorage storage)
		{
			storage.WriteString(section, StrLocation, _Location);
			storage.WriteBoolean(section, StrIsSuppressed, _IsSuppressed);
		}
		#endregion
		#region Methods
		public ScopeLocation GetScopeLocation()
		{
			// Rebuilds the structured location from the stored string form.
			return ScopeLocation.FromString(Location);
		}
		#endregion

		#region XmlSerializable
		public XmlNode Write(XmlDocument doc)
		{
			if (doc == null)
				return null;

			// Create a xml node
			XmlElement scopeNode = doc.CreateElement(STR_ScopeSuppression);

			// Add IsSuppressed attribute
			XmlAttribute attr = doc.CreateAttribute(STR_IsSuppressed);
			// bool.ToString gives "True" or "False", which bool.Parse in Read accepts.
			attr.Value = _IsSuppressed.ToString();
			scopeNode.Attributes.Append(attr);

			// Add Scope Node
			XmlNode node = ScopeLocation.FromString(_Location).Write(doc);
			scopeNode.AppendChild(node);

			return scopeNode;
		}

		public void Read(XmlNode node)
		{
			if (node == null)
				return;
			if (node.Name != ProviderSuppressionScope.STR_ScopeSuppression)
				return;

			XmlNodeList node2List = node.ChildNodes;

			// Read IsSuppressed attribute
			XmlAttribute attr = node.Attributes[STR_IsSuppressed];
			_IsSuppressed = bool.Parse(attr.Value);

			// Read Scope Node
			XmlNode scopeNode = node2List[0];
			ScopeLocation scopeLocation = new ScopeLocation();
			scopeLocation.Read(scopeNode);
			_Location = scopeLocation.GetLocationString();
		}
		#endregion

		#region properties
		public string Location
		{
			get { return _Location; }
			set { _Location = value; }
		}
		public bool IsSuppressed
		{
			get { return _IsSuppressed; }
			set { _IsSuppressed = value; }
		}
		#endregion
	}
}
