/*
 * Holds one regex rewrite rule (a name, an enabled flag, a match pattern, a replacement, a
 * comment, sample test lines and a sort position) and moves it to and from one section of a
 * DecoupledStorage. Load reads every value from that section. It accepts the test lines either as
 * numbered Test keys under a TestCount header or as a single string list, while Save always writes
 * the list form. CompareTo orders rules by Order alone, which the collection's binary-search
 * insert relies on.
 */
using System;
using DevExpress.CodeRush.Core;

namespace CR_SelectionInversion
{
	public class SelectionInversion : IComparable, ICloneable
	{
		private const string STR_Name = "Name";
		private const string STR_Enabled = "Enabled";
		private const string STR_MatchWith = "MatchWith";
		private const string STR_ReplaceWith = "ReplaceWith";
		private const string STR_Comment = "Comment";
		private const string STR_Order = "Order";
		private const string STR_TestCount = "TestCount";
		private const string STR_Test = "Test";

		/// <summary>
		/// Reads test lines stored as a TestCount value plus keys Test0 to Test(n-1); a count of 2
		/// reads Test0 and Test1, and a count of zero leaves an empty array.
		/// </summary>
		private void OldLoadTests(DecoupledStorage storage, string section)
		{
			int lCount = storage.ReadInt32(section, STR_TestCount);
			_Tests = new string[lCount];
			for(int i=0; i<lCount; i++)
			{
				_Tests[i] = (string)storage.ReadString(section, STR_Test + i.ToString(), true);
			}
		}

		#region Private instance variables
		/// <summary>
		/// The string setters below turn null into an empty string, matching these starting values.
		/// </summary>
		private string _Name = string.Empty;
		private bool _Enabled = true;
		private string _MatchWith = string.Empty;
		private string _ReplaceWith = string.Empty;
		private string _Comment = string.Empty;
		private string[] _Tests = new string[0];
		/// <summary>
		/// Stays -1 until a collection assigns a position; through CompareTo it sorts before any
		/// renumbered rule, whose Orders start at 0.
		/// </summary>
		private int _Order = -1;
		#endregion Private instance variables

		#region Public Properties
		public string Name
		{
			get
			{
				return _Name;
			}
			set
			{
				if (value == null)
					value = string.Empty;
				if (_Name == value)
					return;
				
				_Name = value;
			}
		}

		public  string MatchWith
		{
			get
			{
				return _MatchWith;
			}
			set
			{
				if (value == null)
					value = string.Empty;
				if (_MatchWith == value)
					return;
				
				_MatchWith = value;
			}
		}

		public  string ReplaceWith
		{
			get
			{
				return _ReplaceWith;
			}
			set
			{
				if (value == null)
					value = string.Empty;
				if (_ReplaceWith == value)
					return;
				
				_ReplaceWith = value;
			}
		}

		public  string Comment
		{
			get
			{
				return _Comment;
			}
			set
			{
				if (value == null)
					value = string.Empty;
				if (_Comment == value)
					return;
				
				_Comment = value;
			}
		}

		/// <summary>
		/// The getter hands out the stored array itself, so editing its elements changes this rule;
		/// the setter stores a copy, and its equality test compares references, not contents.
		/// </summary>
		public  string[] Tests
		{
			get
			{
				return _Tests;
			}
			set
			{
				if (value == null)
					value = new string[0];
				if (_Tests == value)
					return;
				
				_Tests = (string[])value.Clone();
			}
		}
		#endregion Public Properties
		public bool Enabled
		{
			get
			{
				return _Enabled;
			}
			set
			{
				if (_Enabled == value)
					return;
				
				_Enabled = value;
			}
		}

		public int Order
		{
			get
			{
				return _Order;
			}
			set
			{
				if (_Order == value)
					return;
				
				_Order = value;
			}
		}

		public override string ToString()
		{
			return _Name;
		}
		public void Load(DecoupledStorage storage, string section)
		{
			_Name        = storage.ReadString (section, STR_Name);
			_Enabled     = storage.ReadBoolean(section, STR_Enabled, true);
			_MatchWith   = storage.ReadString (section, STR_MatchWith);
			_ReplaceWith = storage.ReadString (section, STR_ReplaceWith);
			_Comment     = storage.ReadString (section, STR_Comment);
			_Order       = storage.ReadInt32 (section, STR_Order, -1);
			// A TestCount key marks the numbered layout; without it the tests are read as one
			// string list.
			if(storage.ValueExists(section, STR_TestCount))
			{
				OldLoadTests(storage, section);
			}
			else
			{
				_Tests       = storage.ReadStrings(section, STR_Test, true);
			}
		}

		public void Save(DecoupledStorage storage, string section)
		{
			storage.WriteString (section, STR_Name, _Name);
			storage.WriteBoolean(section, STR_Enabled, _Enabled);
			storage.WriteString (section, STR_MatchWith, _MatchWith);
			storage.WriteString (section, STR_ReplaceWith, _ReplaceWith);
			storage.WriteString (section, STR_Comment, _Comment);
			storage.WriteInt32 (section, STR_Order, _Order);
			storage.WriteStrings(section, STR_Test, _Tests, true);
		}

		#region IComparable Members

		/// <summary>
		/// Throws for null or any other type. Equal Orders compare as 0, so the collection's
		/// BinarySearch may land on any of the equal rules.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (!(obj is SelectionInversion))
			{
				throw new ArgumentException(string.Format("obj must be of type {0}", typeof(SelectionInversion).FullName));
			}
			return _Order.CompareTo(((SelectionInversion)obj)._Order);
		}

		#endregion

		#region ICloneable Members

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		/// <summary>
		/// Builds a new rule with the enabled flag, match, replacement and comment, and a copy of
		/// the tests array, so the clone's array can be edited without touching this one.
		/// </summary>
		public SelectionInversion Clone()
		{
			SelectionInversion result = new SelectionInversion();
			result._Enabled = _Enabled;
			result._MatchWith = _MatchWith;
			result._ReplaceWith = _ReplaceWith;
			result._Comment = _Comment;
			if (_Tests != null)
			{
				result._Tests = (string[])_Tests.Clone();
			}
			else
			{
				result._Tests = new string[0];
			}
			
			return result;
		}

		#endregion
	}
}
