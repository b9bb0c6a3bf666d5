/*
 * Stores margin parts in a dictionary keyed by each part's Name, so a set holds at most one part
 * per name. Removal and lookup go by name, while Contains also requires the stored part to be the
 * same instance. A corner Size is kept alongside the parts and is not affected by adding, removing
 * or clearing them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.ZenmeRix.Margins
{
	public class MarginSet
	{
		private Dictionary<string, IComplexMarginPart> _Margins;
		private Size _Size;
		public MarginSet()
		{
			_Margins = new Dictionary<string, IComplexMarginPart>();
			_Size = Size.Empty;
		}
		/// <summary>
		/// Copies the keys into a new array, so later changes to the set do not alter an array
		/// already returned.
		/// </summary>
		private string[] GetMarginNames()
		{
			if (_Margins == null)
				return new string[] { };

			string[] result = new string[_Margins.Count];
			_Margins.Keys.CopyTo(result, 0);
			return result;
		}
		private IComplexMarginPart GetMargin(string name)
		{
			IComplexMarginPart margin;
			if (_Margins.TryGetValue(name, out margin))
				return margin;

			return null;
		}
		/// <summary>
		/// A null margin is ignored; a margin whose name is already present replaces the stored one
		/// instead of throwing.
		/// </summary>
		public void Add(IComplexMarginPart margin)
		{
			if (margin == null)
				return;

			string name = margin.Name;
			if (_Margins.ContainsKey(name))
			{
				_Margins[name] = margin;
				return;
			}

			_Margins.Add(name, margin);
		}
		/// <summary>
		/// Removes only when the stored entry is this same instance, so a different part registered
		/// under the same name stays.
		/// </summary>
		public void Remove(IComplexMarginPart margin)
		{
			if (!Contains(margin))
				return;

			Remove(margin.Name);
		}
		public void Remove(string name)
		{
			if (name == null)
				return;

			if (_Margins.ContainsKey(name))
				_Margins.Remove(name);
		}
		/// <summary>
		/// Interfaces cannot overload ==, so the final check is reference equality with the stored
		/// part.
		/// </summary>
		public bool Contains(IComplexMarginPart margin)
		{
			if (margin == null)
				return false;

			string name = margin.Name;
			IComplexMarginPart storedMargin;
			if (!_Margins.TryGetValue(name, out storedMargin))
				return false;

			return storedMargin == margin;
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetCornerMarginSize(Size size)
		{
			_Size = size;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Size GetCornerMarginSize()
		{
			return _Size;
		}
		/// <summary>
		/// Clears only the parts; the corner size set by SetCornerMarginSize is kept.
		/// </summary>
		public void Clear()
		{
			_Margins.Clear();
		}

		public string[] MarginNames
		{
			get { return GetMarginNames(); }
		}
		public int Count
		{
			get { return _Margins.Count; }
		}
		public IComplexMarginPart this[string name]
		{
			get { return GetMargin(name); }
		}
	}
}
