/*
 * Represents one named code template that holds several alternative expansions, decides whether a
 * typed name triggers it, and picks the expansion whose context currently holds. A name containing
 * "?" makes the template dynamic: the MatchType getter lazily builds a DynamicMatch from the name,
 * and NameMatches, MatchingName and DescriptiveName read it. Templates persist both through
 * XmlSerializer attributes and through ISerializable, whose GetObjectData keys must stay in step
 * with the private deserialization constructor. Cloning copies header settings and deep-copies the
 * expansions through TemplateData.Clone, and CompareTo orders templates for sorting.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using EnvDTE;
using EnvDTE80;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core
{
	[Serializable, EditorBrowsable(EditorBrowsableState.Never)]
	public class Template : ISerializable, IComparable,ICloneable
	{
		/// <summary>
		/// Serialization key for _SuppressFormatting, shared by GetObjectData and the
		/// deserialization constructor so the written and read names cannot drift apart.
		/// </summary>
		private	const		string					StrSuppressFormatting = "_SuppressFormatting";
		private				string					_Name;
		private				string					_Comment;
		private				bool					_IsLangNeutral;
		/// <summary>
		/// Match state for names containing "?", null for static templates; _MatchType caches
		/// whether it exists, and the CaseSensitiveName setter invalidates that cache.
		/// </summary>
		private				DynamicMatch			_DynamicMatch;
		private				TemplateMatchType		_MatchType;
		private				ExpansionTriggerOption	_ExpansionTrigger;
		private				bool					_CaseSensitiveName;
		private				TemplateCategory		_Category;
		private				TemplateDataCollection	_Items;
		/// <summary>
		/// Starts at -1 in both public constructors and is serialized under the key "OptSubIndex",
		/// without an underscore.
		/// </summary>
		private             int						_OptSubIndex;
		private				bool					_IsMultiFile;
		private				bool					_SuppressFormatting;
public				Template()
		{
			_Name					   = String.Empty;
			_Comment				   = String.Empty;
			_ExpansionTrigger		   = ExpansionTriggerOption.Primary;
			_CaseSensitiveName		   = true;
			_Category				   = null;
			_Items					   = new TemplateDataCollection();
			_OptSubIndex			   = -1;
			_IsMultiFile			   = false;
			_SuppressFormatting			= false;
		}
		/// <summary>
		/// Unlike the parameterless constructor, this leaves _CaseSensitiveName, _IsMultiFile and
		/// _SuppressFormatting at false; a null name throws because the matching code calls methods
		/// on _Name.
		/// </summary>
		public				Template(string name)
		{
			if(name == null)
				throw new ArgumentNullException("name");
			_Name					= name;
			_Comment				= String.Empty;
			_ExpansionTrigger		= ExpansionTriggerOption.Primary;
			_Items					= new TemplateDataCollection();
			_OptSubIndex			= -1;
		}
		/// <summary>
		/// Restores exactly the fields GetObjectData writes; the match state and _IsLangNeutral are
		/// not part of the stream.
		/// </summary>
		private				Template(SerializationInfo info, StreamingContext context)
		{
 			_Name					= info.GetString("_Name");
			_Comment				= info.GetString("_Comment");
			_ExpansionTrigger		= (ExpansionTriggerOption)info.GetValue("_ExpansionTrigger", typeof(ExpansionTriggerOption));
			_CaseSensitiveName		= info.GetBoolean("_CaseSensitiveName");
			_Category				= info.GetValue("_Category", typeof(TemplateCategory)) as TemplateCategory;
			// _IsMultiFile and _SuppressFormatting may be absent from a stream, so each is read
			// only when HasMember finds its key, and it falls back to false when the stored value
			// cannot be read as a Boolean.
			try
			{
				if(HasMember(info, "_IsMultiFile"))
					_IsMultiFile		= info.GetBoolean("_IsMultiFile");
			}
			catch(System.Runtime.Serialization.SerializationException)
			{
				_IsMultiFile		= false;
			}
			try
			{
				if(HasMember(info, StrSuppressFormatting))
					_SuppressFormatting		= info.GetBoolean(StrSuppressFormatting);
			}
			catch(System.Runtime.Serialization.SerializationException)
			{
				_SuppressFormatting		= false;
			}
			_Items					= info.GetValue("_Items", typeof(TemplateDataCollection)) as TemplateDataCollection;
			_OptSubIndex			= info.GetInt32("OptSubIndex");
		}
		/// <summary>
		/// Scans the serialized entries linearly and compares names case-sensitively, so the
		/// constructor can probe optional keys before reading them.
		/// </summary>
		private bool HasMember(SerializationInfo info, string memberName)
		{
			SerializationInfoEnumerator enumerator = info.GetEnumerator();
			while(enumerator.MoveNext())
			{
				if(String.Compare(enumerator.Name, memberName) == 0)
					return true; 
			}
			return false;
		}
		public				override string ToString()
		{
			return _Name;
		}
		/// <summary>
		/// Removes as many characters left of the caret as the template name has; for a template
		/// named "fore" that is 4.
		/// </summary>
		public				void DeleteTemplateChars(EditPoint caret)
		{
			CodeRush.Documents.DeleteCharsLeft(caret, _Name.Length);
		}
		/// <summary>
		/// Walks _Items in collection order and returns the first expansion whose context test
		/// passes, so earlier items win when several apply; returns null when none does or the
		/// collection is empty.
		/// </summary>
		public				TemplateData FirstItemInContext()
		{
			for (int i = 0; i < _Items.Count; i++)
			{
				TemplateData currData = _Items[i];
				if(currData.ContextMatches())
					return currData;
			}
			return null;
		}
		
		/// <summary>
		/// This method and DeclareDynamicNamespaces do nothing for static templates or when no
		/// DynamicMatch has been built yet.
		/// </summary>
		public				void PrepareForExpansion()
		{
			if(_MatchType != TemplateMatchType.Dynamic)
				return;
			if(_DynamicMatch == null)
				return;
			_DynamicMatch.PrepareForExpansion();
		}
		public				void DeclareDynamicNamespaces()
		{
			if(_MatchType != TemplateMatchType.Dynamic)	
				return;
			if(_DynamicMatch == null)	
				return;
			_DynamicMatch.DeclareNamespaces();
		}
		/// <summary>
		/// Reuses an existing DynamicMatch, so a change of case sensitivity rebuilds the sequence
		/// on the same object; nextQuestionMark is the index of the first "?" in _Name.
		/// </summary>
		private				void BuildMatchSequence(int nextQuestionMark)
		{
			if(_DynamicMatch == null)	
				_DynamicMatch = new DynamicMatch(_Name);
			_DynamicMatch.BuildMatchSequence(_Name, nextQuestionMark, _CaseSensitiveName);
		}
		/// <summary>
		/// An exact name match, ignoring case when CaseSensitiveName is false, always succeeds, and
		/// for a dynamic template it also discards the old DynamicMatch and rebuilds it from _Name.
		/// Otherwise static templates fail and dynamic ones defer to DynamicMatch.Matches.
		/// MatchType is read before _DynamicMatch is used, and computing it builds the DynamicMatch
		/// when the name contains "?".
		/// </summary>
		public				bool NameMatches(string name)
		{
			if(String.Compare(_Name, name, !_CaseSensitiveName) == 0)
			{
				if (MatchType == TemplateMatchType.Dynamic)
				{
					_DynamicMatch = null;
					BuildDynamicMatch();
				}
				return true;
			}
			if(MatchType == TemplateMatchType.Static)
				return false;
			return _DynamicMatch.Matches(name, _Name, _CaseSensitiveName);
		}
		/// <summary>
		/// Like the Name setter, this assigns _Name without touching _MatchType or _DynamicMatch.
		/// </summary>
		public void						SetName(string value)
		{
			_Name = value;
		}
		/// <summary>
		/// Rejects only the two mismatches, a Primary-only template on a secondary trigger and a
		/// Secondary-only template on a primary one; Both accepts either trigger.
		/// </summary>
		public				bool TriggerMatches(bool isSecondaryTrigger)
		{
			if(_ExpansionTrigger == ExpansionTriggerOption.Primary && isSecondaryTrigger
			|| _ExpansionTrigger == ExpansionTriggerOption.Secondary && !isSecondaryTrigger)
				return false;
			return true;
		}
		[XmlAttribute]
		public				string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				_Name = value;
			}
		}
		[XmlElement, DefaultValue("")]
		public				string Comment
		{
			get
			{
				return _Comment;
			}
			set
			{
				_Comment = value;
			}
		}
		[XmlAttribute, DefaultValue(ExpansionTriggerOption.Primary)]
		public				ExpansionTriggerOption ExpansionTrigger
		{
			get
			{
				return _ExpansionTrigger;
			}
			set
			{
				_ExpansionTrigger = value;
			}
		}
		[XmlAttribute, DefaultValue(true)]
		public				bool CaseSensitiveName
		{
			get
			{
				return _CaseSensitiveName;
			}
			// A real change marks _MatchType Unknown so the next MatchType read rebuilds the
			// dynamic sequence with the new case rule; assigning the same value keeps the cache.
			set
			{
				if(_CaseSensitiveName == value)
					return;
				 _MatchType = TemplateMatchType.Unknown;
				 _CaseSensitiveName = value;
			}
		}
		[XmlAttribute, DefaultValue(false)]
		public bool IsMultiFile
		{
			get
			{
				return _IsMultiFile;
			}
			set
			{
				_IsMultiFile = value;
			}
		}
		[XmlAttribute, DefaultValue(false)]
		public bool SuppressFormatting
		{
			get
			{
				return _SuppressFormatting;
			}
			set
			{
				_SuppressFormatting = value;
			}
		}
		[XmlAttribute, DefaultValue(-1)]
		public				int OptSubIndex
		{
			get
			{
				return _OptSubIndex;
			}
			set
			{
				_OptSubIndex = value;
			}
		}
		[XmlElement(ElementName="Expansion")]
		public				TemplateDataCollection Items
		{
			get
			{
				return _Items;
			}
			set
			{
				_Items = value;
			}
		}
		[XmlIgnore]
		public				TemplateCategory Category
		{
			get
			{
				return _Category;
			}
			set
			{
				_Category = value;
			}
		}
		[XmlIgnore]
		public				bool IsPrimaryTriggered
		{
			get
			{
				return _ExpansionTrigger == ExpansionTriggerOption.Primary
					|| _ExpansionTrigger == ExpansionTriggerOption.Both;
			}
		}
		[XmlIgnore]
		public				bool IsSecondaryTriggered
		{
			get
			{
				return _ExpansionTrigger == ExpansionTriggerOption.Secondary
					|| _ExpansionTrigger == ExpansionTriggerOption.Both;
			}
		}
		
		/// <summary>
		/// For a dynamic template gives MatchingName followed by the raw name in parentheses, for
		/// example "ab (a?b)".
		/// </summary>
		[XmlIgnore]
		public				string DescriptiveName
		{
			get
			{
				if(MatchType == TemplateMatchType.Dynamic)
					return MatchingName + " (" + Name + ")";
				return Name;
			}
		}
		/// <summary>
		/// Rebuilds a display name segment by segment: each OriginalSequence entry starting with
		/// "?" is replaced by the KeySequence entry at the same index, and the others are copied.
		/// For example, OriginalSequence {"a", "?x"} with KeySequence[1] = "b" gives "ab". Yields
		/// an empty string when no sequence exists.
		/// </summary>
		[XmlIgnore]
		public				string MatchingName
		{
			get
			{
				if(MatchType == TemplateMatchType.Dynamic)
				{
					string matchingName = String.Empty;
					if(_DynamicMatch != null && _DynamicMatch.OriginalSequence != null)
					{
						for(int i = 0; i < _DynamicMatch.OriginalSequence.Length; i++)
						{
							if(_DynamicMatch.OriginalSequence[i].StartsWith("?"))
								matchingName += _DynamicMatch.KeySequence[i];
							else
								matchingName += _DynamicMatch.OriginalSequence[i];
						}
					}
					return matchingName;
				}
				else
					return _Name;
			}
		}
		[XmlIgnore]
		public				string ActionHint
		{
			get
			{
				if(_Category != null)
					return _Category.ActionHint;
				return "";
			}
		}
		[XmlIgnore]
		public				Color ActionHintColor
		{
			get
			{
				if(_Category != null)
					return _Category.ActionHintColor;
				return Color.Empty;
			}
		}
		/// <summary>
		/// Computed once and cached: BuildDynamicMatch runs, and the template is Dynamic when a
		/// DynamicMatch then exists and Static otherwise. Only an Unknown value triggers the
		/// computation, and the CaseSensitiveName setter restores that value.
		/// </summary>
		[XmlIgnore]
		public				TemplateMatchType MatchType
		{
			get
			{
				if(_MatchType == TemplateMatchType.Unknown)
				{
					BuildDynamicMatch();
					if(_DynamicMatch != null)
						_MatchType = TemplateMatchType.Dynamic;
					else
						_MatchType = TemplateMatchType.Static;
				}
				return _MatchType;
			}
		}
		[XmlIgnore, EditorBrowsable(EditorBrowsableState.Never)]
		public				DynamicMatch DynamicMatch
		{
			// Builds the match on first access; the result stays null for names without "?".
			get
			{
				if(_DynamicMatch == null)
					BuildDynamicMatch();
				return _DynamicMatch;
			}
		}
		[XmlIgnore]
		public				bool IsLangNeutral
		{
			get
			{
				return _IsLangNeutral;
			}
			set
			{
				_IsLangNeutral = value;
			}
		}
		[XmlIgnore]
		public				bool Enabled
		{
			// False only when the template has a category and that category is disabled; a
			// template without a category counts as enabled.
			get
			{
				if(_Category != null && !_Category.Enabled)
					return false;
				return true;
			}
		}
		
		/// <summary>
		/// Only names containing "?" get a DynamicMatch; for "a?b" the first "?" is at index 1, and
		/// that index is passed to BuildMatchSequence.
		/// </summary>
		private				void BuildDynamicMatch()
		{
			string name = _Name;
			int nextQuestionMark = name.IndexOf("?");
			if(nextQuestionMark >= 0)
				BuildMatchSequence(nextQuestionMark);
		}
		/// <summary>
		/// Copies the header settings onto a fresh template with no expansions; the Clone variants
		/// then add copies of the TemplateData items.
		/// </summary>
		private				Template MakeCopyWithoutData()
		{
			Template copy = new Template(_Name);
			copy.IsLangNeutral = IsLangNeutral;
			copy.Comment = _Comment;
			copy.ExpansionTrigger = _ExpansionTrigger;
			copy.IsMultiFile = _IsMultiFile;
			copy.SuppressFormatting = _SuppressFormatting;
			return copy;
		}
		/// <summary>
		/// dataIndex must be a valid index into _Items, and only that one expansion is cloned into
		/// the copy.
		/// </summary>
		private				Template MakeCopyWithData(int dataIndex)
		{
			Template copy = MakeCopyWithoutData();
			copy.Items.Add(_Items[dataIndex].Clone());
			return copy;
		}
		private				Template MakeCopyWithAllData()
		{
			Template copy = MakeCopyWithoutData();
			copy.CopyExpansionsFrom(this);
			return copy;
		}
		/// <summary>
		/// Appends a clone of every expansion of template to this one and keeps any expansions
		/// already present; a null template is ignored. Cloning keeps the two templates from
		/// sharing TemplateData objects.
		/// </summary>
		public				void CopyExpansionsFrom(Template template)
		{
			if(template == null)
				return;
			foreach(TemplateData data in template.Items)
				_Items.Add(data.Clone());
		}
		/// <summary>
		/// Keys written here must match those the private constructor reads; _Items is resorted
		/// first, so the stream holds the collection in its sorted order.
		/// </summary>
		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("_Name", _Name);
			info.AddValue("_Comment", _Comment);
			info.AddValue("_ExpansionTrigger", _ExpansionTrigger);
			info.AddValue("_CaseSensitiveName", _CaseSensitiveName);
			info.AddValue("_Category", _Category);
			info.AddValue("_IsMultiFile", _IsMultiFile);
			info.AddValue(StrSuppressFormatting, _SuppressFormatting);
			_Items.Resort();
			info.AddValue("_Items", _Items);
			info.AddValue("OptSubIndex", _OptSubIndex);
		}
		/// <summary>
		/// Orders templates by flags before names: language-specific before language-neutral,
		/// single-file before multi-file, and formatted before formatting-suppressed. When names
		/// are equal ignoring case, the case-sensitive template comes first, so a case-sensitive
		/// "Foo" precedes a case-insensitive "foo"; otherwise String.CompareTo decides. A null
		/// argument sorts after this template, and only exact Template instances are accepted, so
		/// subclasses throw.
		/// </summary>
		int IComparable.CompareTo(object obj)
		{
			if(obj == null)
				return -1;
			if(obj.GetType() != typeof(Template))
				throw new ArgumentException(string.Format("obj must be of type \"{0}\"", typeof(Template).FullName), "obj");
			Template x = (Template)obj;
			if(this._IsLangNeutral && !x.IsLangNeutral)
				return 1;
			if(!this._IsLangNeutral && x.IsLangNeutral)
				return -1;
			if(!this._IsMultiFile && x.IsMultiFile)
				return -1;
			if(this._IsMultiFile && !x.IsMultiFile)
				return 1;
			if(!this._SuppressFormatting && x.SuppressFormatting)
				return -1;
			if(this._SuppressFormatting && !x.SuppressFormatting)
				return 1;
			if(string.Compare(this._Name, x.Name, true) == 0)
			{
				if(this._CaseSensitiveName && !x.CaseSensitiveName)
					return -1;
				if(x.CaseSensitiveName && !this._CaseSensitiveName)
					return 1;
				return this._Name.CompareTo(x.Name);
			}
			return this._Name.CompareTo(x.Name);
		}

		/// <summary>
		/// Returns a copy that holds only the expansion at dataIndex.
		/// </summary>
		public				Template Clone(int dataIndex)
		{
			return MakeCopyWithData(dataIndex);
		}
		public				Template Clone()
		{
			return MakeCopyWithAllData();
		}
		object ICloneable.Clone()
		{
			return Clone();
		}
		[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use Template.Clone()")]
		public Template Duplicate()
		{
			return this.Clone();
		}
		[EditorBrowsable(EditorBrowsableState.Never), Obsolete("Use Template.Clone(Int32)")]
		public Template Duplicate(int dataIndex)
		{
			return this.Clone(dataIndex);
		}
	}
}
