/*
 * Tracks margin parts for each editor view, keyed by name, and a corner margin size per view.
 * Registering creates the per-view set on demand, and unregistering drops the set once it is
 * empty. Adding, removing and querying the four side margins is passed on to a pluggable engine.
 * When no engine is set, those members return null or false, or do nothing. Changing a corner size
 * raises CornerMarginSizeChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.ZenmeRix.Margins
{
	public class MarginServices : CodeRush.Core.Service
	{
		private const string ExtensionName = "Margins";
		/// <summary>
		/// Holds one MarginSet per view, created lazily by AddSetIfNeeded and removed once its last
		/// margin is unregistered.
		/// </summary>
		private Dictionary<CodeRush.Core.TextView, MarginSet> _Margins;
		/// <summary>
		/// Static, so every MarginServices instance sees the same engine; FinalizeService clears it
		/// for all of them.
		/// </summary>
		private static IMarginsEngine _Engine;

		public MarginServices()
		{
			_Margins = new Dictionary<CodeRush.Core.TextView, MarginSet>();
		}

		protected internal override void InitializeService(CodeRush.Core.InitializeCause cause) { }
		protected internal override void FinalizeService(CodeRush.Core.FinalizeCause cause)
		{
			_Engine = null;
		}
		protected internal override string Name { get { return ExtensionName; } }

		/// <summary>
		/// Returns the view's existing set, or creates and stores an empty one; a null view gives
		/// null and stores nothing.
		/// </summary>
		private MarginSet AddSetIfNeeded(CodeRush.Core.TextView view)
		{
			if (view == null)
				return null;

			MarginSet result;
			if (_Margins.TryGetValue(view, out result))
				return result;

			result = new MarginSet();
			_Margins.Add(view, result);
			return result;
		}

		/// <summary>
		/// Handlers receive EventArgs.Empty with no view or size, so they must call
		/// GetCornerMarginSize for the view they care about.
		/// </summary>
		protected virtual void OnCornerMarginSizeChanged()
		{
			if (CornerMarginSizeChanged != null)
				CornerMarginSizeChanged(this, EventArgs.Empty);
		}
		/// <summary>
		/// Creates the view's set if needed, so a corner size can be stored for a view with no
		/// margins; the event fires on every call, even when the size is unchanged.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void SetCornerMarginSize(CodeRush.Core.TextView view, Size size)
		{
			if (view == null)
				return;

			MarginSet set = AddSetIfNeeded(view);
			if (set == null)
				return;

			set.SetCornerMarginSize(size);
			OnCornerMarginSizeChanged();
		}
		/// <summary>
		/// The margin is stored under its Name, replacing any margin already registered with that
		/// name for this view.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void RegisterMargin(CodeRush.Core.TextView view, IComplexMarginPart margin)
		{
			if (view == null || margin == null)
				return;

			MarginSet set = AddSetIfNeeded(view);
			if (set == null)
				return;

			set.Add(margin);
		}
		/// <summary>
		/// Finds the first view whose set holds this exact instance and removes it there only. Both
		/// exits leave the loop right after the change, which matters because a foreach over Keys
		/// would throw after _Margins.Remove. Dropping an emptied set also discards its corner
		/// size, so GetCornerMarginSize then returns Size.Empty.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void UnregisterMargin(IComplexMarginPart margin)
		{
			Dictionary<CodeRush.Core.TextView, MarginSet>.KeyCollection keys = _Margins.Keys;
			foreach (CodeRush.Core.TextView view in keys)
			{
				MarginSet set = _Margins[view];
				if (set.Contains(margin))
				{
					set.Remove(margin);
					if (set.Count == 0)
					{
						_Margins.Remove(view);
						return;
					}
					break;
				}
			}
		}
		/// <summary>
		/// An unknown view or name changes nothing; as above, an emptied set is removed along with
		/// its corner size.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void UnregisterMargin(CodeRush.Core.TextView view, string name)
		{
			if (view == null)
				return;

			MarginSet set;
			if (!_Margins.TryGetValue(view, out set))
				return;

			set.Remove(name);
			if (set.Count == 0)
				_Margins.Remove(view);
		}


		/// <summary>
		/// These four pass straight through to the engine and give null when no engine is set.
		/// </summary>
		public IComplexMarginPart AddLeftMargin(CodeRush.Core.TextView view)
		{
			return (Engine == null) ? null : Engine.AddLeftMargin(view);
		}
		public IComplexMarginPart AddRightMargin(CodeRush.Core.TextView view)
		{
			return (Engine == null) ? null : Engine.AddRightMargin(view);
		}
		public IComplexMarginPart AddBottomMargin(CodeRush.Core.TextView view)
		{
			return (Engine == null) ? null : Engine.AddBottomMargin(view);
		}
		public IComplexMarginPart AddTopMargin(CodeRush.Core.TextView view, int size)
		{
			return (Engine == null) ? null : Engine.AddTopMargin(view, size);
		}


		/// <summary>
		/// These do nothing without an engine; they do not touch _Margins, so named registrations
		/// stay as they are.
		/// </summary>
		public void RemoveLeftMargin(CodeRush.Core.TextView view)
		{
			if (Engine == null)
				return;

			Engine.RemoveLeftMargin(view);
		}
		public void RemoveRightMargin(CodeRush.Core.TextView view)
		{
			if (Engine == null)
				return;

			Engine.RemoveRightMargin(view);
		}
		public void RemoveBottomMargin(CodeRush.Core.TextView view)
		{
			if (Engine == null)
				return;

			Engine.RemoveBottomMargin(view);
		}
		public void RemoveTopMargin(CodeRush.Core.TextView view)
		{
			if (Engine == null)
				return;

			Engine.RemoveTopMargin(view);
		}


		/// <summary>
		/// With no engine set these report false whatever is registered in _Margins.
		/// </summary>
		public bool HasLeftMargin(CodeRush.Core.TextView view)
		{
			return (Engine == null) ? false : Engine.HasLeftMargin(view);
		}
		public bool HasRightMargin(CodeRush.Core.TextView view)
		{
			return (Engine == null) ? false : Engine.HasRightMargin(view);
		}
		public bool HasBottomMargin(CodeRush.Core.TextView view)
		{
			return (Engine == null) ? false : Engine.HasBottomMargin(view);
		}
		public bool HasTopMargin(CodeRush.Core.TextView view)
		{
			return (Engine == null) ? false : Engine.HasTopMargin(view);
		}


		/// <summary>
		/// Returns null when the view is null, has no set, or has no margin with that name.
		/// </summary>
		public IComplexMarginPart FindMargin(CodeRush.Core.TextView view, string name)
		{
			if (view == null)
				return null;

			MarginSet set;
			if (!_Margins.TryGetValue(view, out set))
				return null;

			return set[name];
		}
		/// <summary>
		/// Views with no set, including ones whose set was dropped on becoming empty, report
		/// Size.Empty.
		/// </summary>
		public Size GetCornerMarginSize(CodeRush.Core.TextView view)
		{
			if (view == null)
				return Size.Empty;

			MarginSet set;
			if (!_Margins.TryGetValue(view, out set))
				return Size.Empty;

			return set.GetCornerMarginSize();
		}

		/// <summary>
		/// Writes the static field, so setting it through one instance changes the engine for all
		/// instances.
		/// </summary>
		public IMarginsEngine Engine
		{
			get { return _Engine; }
			set { _Engine = value; }
		}

		public event EventHandler CornerMarginSizeChanged;
	}
}
