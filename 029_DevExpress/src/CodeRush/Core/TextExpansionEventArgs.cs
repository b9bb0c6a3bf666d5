/*
 * Abstract arguments for a text expansion that hold an array of locations, an array of expansion
 * strings, and a helper passed to the base. Location and Expansion return the first entry of their
 * array and fall back to SourcePoint.Empty or String.Empty when it is empty. ClearValues sets both
 * arrays to empty instead of null so those getters still work on a cleared instance.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core
{
	public abstract class TextExpansionEventArgs : BaseTextExpansionEventArgs
	{
		private SourcePoint[] _Locations;
		private string[] _Expansions;

		public TextExpansionEventArgs(SourcePoint[] locations, string[] expansions, TextExpansionHelper helper)
		{ SetValues(locations, expansions, helper); }

		public TextExpansionEventArgs()
		{ ClearValues(); }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public override void ClearValues()
		{
			_Locations = new SourcePoint[] { };
			_Expansions = new string[] { };
			base.ClearValues();
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public virtual void SetValues(SourcePoint[] locations, string[] expansions, TextExpansionHelper helper)
		{
			_Locations = locations;
			_Expansions = expansions;
			// The helper goes to the base SetValues overload, which stores the base's own state.
			SetValues(helper);
		}

		public SourcePoint Location
		{
			get 
			{
				if (_Locations.Length == 0)
					return SourcePoint.Empty;
				return _Locations[0]; 
			}
		}

		[Obsolete("Use Expansion")]
		[EditorBrowsable(EditorBrowsableState.Never)]
		public string Text
		{ get { return this.Expansion; } }

		public string Expansion
		{
			get
			{
				if (_Expansions.Length == 0)
					return String.Empty;
				return _Expansions[0];
			}
		}

		public SourcePoint[] Locations
		{ get { return _Locations; } }

		public string[] Expansions
		{ get { return _Expansions; } }
	}
}
