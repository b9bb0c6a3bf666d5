/*
 * Represents a code issue that a provider found over a source range, and lets it bind to an editor
 * text marker so its range can follow the marker. While a marker is bound and not released, Range
 * reads and writes go through the marker. When the marker raises any of its released, invalidated,
 * span-reloaded or before-buffer-close events, the binding is dropped, the last range is copied
 * into the stored field, and the marker is kept as RemovedMarker. Serialization stores the
 * provider by name along with the current range, and the deserializing constructor looks the
 * provider up again by that name.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Security.Permissions;
using System.Runtime.Serialization;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.TextMarkers;

namespace DevExpress.CodeRush.Core {
	#region BaseCodeIssue Class
	[Serializable()]
	public abstract class BaseCodeIssue : System.Runtime.Serialization.ISerializable {
		#region Fields

		private CodeIssueProvider _Provider;
		private SourceRange _Range;
		private bool _HighlightInCodeEditor;
		private ITextMarker _RemovedMarker;
		private ITextMarker _Marker;
		#endregion

		#region Construction

		/// <summary>
		/// Deserializing constructor. An empty provider name, which GetObjectData writes when no
		/// provider was set, leaves _Provider null. No marker is restored, so a deserialized issue
		/// starts unbound.
		/// </summary>
		protected BaseCodeIssue(SerializationInfo info, StreamingContext context) {
			string providerName = info.GetString("_ProviderName");
			if (!string.IsNullOrEmpty(providerName))
				_Provider = CodeRush.Issues.Get(providerName);
			_Range = (SourceRange)info.GetValue("_Range", typeof(SourceRange));
			_HighlightInCodeEditor = info.GetBoolean("_HighlightInCodeEditor");
		}

		/// <summary>
		/// The default issue has no provider, an empty range and highlighting turned on.
		/// </summary>
		public BaseCodeIssue() : this(null, SourceRange.Empty) { }
		public BaseCodeIssue(CodeIssueProvider provider, SourceRange range) {
			this._Provider = provider;
			_Range = range;
			_Marker = null;
			_HighlightInCodeEditor = true;
		}

		#endregion

		/// <summary>
		/// A live marker's range takes priority over the stored copy, because edits in the editor
		/// move the marker but do not update _Range.
		/// </summary>
		private SourceRange GetRange() {
			if (_Marker != null && !_Marker.IsReleased)
				return _Marker.Range;
			return _Range;
		}
		/// <summary>
		/// Writes to both the marker and the field, so the stored copy is still current if the
		/// marker is later released.
		/// </summary>
		private void SetRange(SourceRange range) {
			if (_Marker != null && !_Marker.IsReleased)
				_Marker.Range = range;
			_Range = range;
		}
		/// <summary>
		/// Each marker event that ends the marker's usefulness goes to the same handler, which
		/// unbinds the issue and remembers the marker.
		/// </summary>
		void HookEvents() {
			_Marker.Released += ehRemoveMarker;
			_Marker.Invalidated += ehRemoveMarker;
			_Marker.SpanReloaded += ehRemoveMarker;
			_Marker.BeforeBufferClose += ehRemoveMarker;
		}
		/// <summary>
		/// Must mirror HookEvents exactly, so that the departing marker keeps no handler pointing
		/// at this issue.
		/// </summary>
		void UnHookEvents() {
			_Marker.Released -= ehRemoveMarker;
			_Marker.Invalidated -= ehRemoveMarker;
			_Marker.SpanReloaded -= ehRemoveMarker;
			_Marker.BeforeBufferClose -= ehRemoveMarker;
		}
		/// <summary>
		/// Passes true so that the lost marker is kept in _RemovedMarker.
		/// </summary>
		void ehRemoveMarker(object sender, EventArgs e) {
			RemoveTextMarkerBinding(true);
		}
		/// <summary>
		/// Does nothing when no marker is bound or the marker is released; otherwise it makes the
		/// marker's visibility match HighlightInCodeEditor.
		/// </summary>
		private void SetMarkerVisibility() {
			if (_Marker == null || _Marker.IsReleased)
				return;
			if (_HighlightInCodeEditor)
				_Marker.Show();
			else
				_Marker.Hide();
		}

		/// <summary>
		/// A null marker is ignored and leaves any existing binding in place. Otherwise the
		/// previous marker is unhooked first, with its range captured into _Range, and the
		/// remembered removed marker is cleared before the new one is hooked.
		/// </summary>
		internal void BindToTextMarker(ITextMarker marker) {
			if (marker == null)
				return;
			RemoveTextMarkerBinding();
			_RemovedMarker = null;
			_Marker = marker;
			HookEvents();
			SetMarkerVisibility();
		}
		internal void ClearRemovedMarker() { _RemovedMarker = null; }
		internal void RemoveTextMarkerBinding() { RemoveTextMarkerBinding(false); }
		/// <summary>
		/// storeMarker decides whether the departing marker is remembered in RemovedMarker or
		/// forgotten. _Range is captured through GetRange before _Marker is nulled, because
		/// afterwards GetRange would only return the old stored value. If the marker is already
		/// released, GetRange falls back to _Range, so the stored range stays as it was.
		/// </summary>
		internal void RemoveTextMarkerBinding(bool storeMarker) {
			if (_Marker == null)
				return;
			if (storeMarker)
				_RemovedMarker = _Marker;
			else
				_RemovedMarker = null;
			_Range = GetRange();
			UnHookEvents();
			_Marker = null;
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void UpdateRangeFromMarker() {
			if (_Marker == null)
				return;
			_Range = _Marker.Range;
		}
		/// <summary>
		/// Returns the stored copy, which may lag behind the live range of a bound marker.
		/// </summary>
		public SourceRange GetStoredRange() { return _Range; }

		#region Properties
		public CodeIssueProvider Provider {
			get { return _Provider; }
			set { _Provider = value; }
		}
		internal ITextMarker Marker { get { return _Marker; } }
		internal ITextMarker RemovedMarker { get { return _RemovedMarker; } }
		public SourceRange Range {
			get { return GetRange(); }
			set { SetRange(value); }
		}
		/// <summary>
		/// Setting an unchanged value returns early. Otherwise a bound marker is shown or hidden at
		/// once.
		/// </summary>
		public bool HighlightInCodeEditor {
			get { return _HighlightInCodeEditor; }
			set {
				if (_HighlightInCodeEditor == value)
					return;
				_HighlightInCodeEditor = value;
				SetMarkerVisibility();
			}
		}
		#endregion

		#region ISerializable Members

		/// <summary>
		/// Writes the provider's name rather than the provider itself. It writes the live range
		/// through GetRange, so a bound issue is saved at the marker's current position. The marker
		/// itself is not serialized.
		/// </summary>
		[SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context) {
			string providerName = string.Empty;
			if (_Provider != null)
				providerName = _Provider.Name;
			info.AddValue("_ProviderName", providerName);
			info.AddValue("_Range", GetRange(), typeof(SourceRange));
			info.AddValue("_HighlightInCodeEditor", _HighlightInCodeEditor);
		}
		#endregion
	}
	#endregion
}
