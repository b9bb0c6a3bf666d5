/*
 * Extends every Windows Forms control with a BubbleHint property whose BubbleHintInfo is kept in a
 * table keyed by control. At run time each such control also gets a watcher that forwards its
 * mouse and disposal events back here. Entering a control starts a timer set to that hint's
 * DisplayTime, and when it fires an active hint with text is shown and handed to the watcher.
 * Leaving stops that timer and starts a 250 ms timer that hides the hint unless the mouse is on
 * it. BeginInit must run before hints are attached at run time, since it creates the watcher table
 * and both timers.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Collections;
using DevExpress.CodeRush.Core.BubbleHints.Design;

namespace DevExpress.CodeRush.Core.BubbleHints
{
	/// <summary>
	/// ProvideProperty makes the designer show a BubbleHint entry on each control, backed by the
	/// GetBubbleHint and SetBubbleHint pair below; CanExtend accepts any Control, so every control
	/// qualifies.
	/// </summary>
	[ProvideProperty("BubbleHint", typeof(Control))]
	[Designer(typeof(BubbleHintDesigner))]
	public class BubbleHintController : Component, IExtenderProvider, IBubbleHintStyle, ISupportInitialize
	{
		/// <summary>
		/// Maps each extended control to its BubbleHintInfo; created in InitValues, so it exists in
		/// design mode as well as at run time.
		/// </summary>
		private Hashtable _Controls;
		/// <summary>
		/// Control whose display timer is pending; the visible-timer tick reads it, and mouse leave
		/// clears it.
		/// </summary>
		private System.Windows.Forms.Control _CurrentControl;
		/// <summary>
		/// Maps each control to its ControlWatcher; created only outside design mode in BeginInit,
		/// so in the designer it stays null.
		/// </summary>
		private Hashtable _Watchers;
		/// <summary>
		/// One-shot timer whose interval is set on each mouse enter from that control's
		/// DisplayTime; its tick shows the hint.
		/// </summary>
		private System.Windows.Forms.Timer _VisibleTimer;
		/// <summary>
		/// One-shot grace timer with a fixed 250 ms interval, started on mouse leave to hide the
		/// hint of _KillControl.
		/// </summary>
		private System.Windows.Forms.Timer _KillTimer;
		private System.Windows.Forms.Control _KillControl;
		/// <summary>
		/// Passed to each watcher as it is created and pushed to all existing watchers by the
		/// Enabled setter.
		/// </summary>
		private bool _Enabled;
		private Color _BackColor;
		private Color _BorderColor;
		private Color _CaptionColor;
		private Font _CaptionFont;
		private int _DisplayTime;
		private bool _FadeIn;
		private bool _FadeOut;
		private int _MaxWidth;
		private int _Opacity;
		private Color _TextColor;
		private Font _TextFont;
		private int _VisibleTime;

		[Description("Occurs when the bubble hint style changes.")]
		public event EventHandler StyleChanged;

		public BubbleHintController()
		{
			InitValues();
		}

		/// <summary>
		/// Adding itself to the container means the container disposes this component along with
		/// the rest of the form's components.
		/// </summary>
		public BubbleHintController(IContainer aContainer)
		{
			aContainer.Add(this);
			InitValues();
		}

		/// <summary>
		/// Outside design mode each watcher is disposed, which unhooks its control and hides and
		/// disposes a shown hint, then both timers. Every BubbleHintInfo in the table is disposed
		/// in either mode, including ones supplied through SetBubbleHint.
		/// </summary>
		protected override void Dispose(bool aDisposing)
		{
			if (!DesignMode)
			{
				if (_Watchers != null)
				{
					IDictionaryEnumerator Enumerator = _Watchers.GetEnumerator();
					while (Enumerator.MoveNext())
					{
						ControlWatcher CW = (ControlWatcher)Enumerator.Value;
						if (CW != null)
							CW.Dispose();
					}
				}
				if (_VisibleTimer != null)
					_VisibleTimer.Dispose();
				if (_KillTimer != null)
					_KillTimer.Dispose();
			}
			if (_Controls != null)
			{
				IDictionaryEnumerator Enumerator = _Controls.GetEnumerator();
				while (Enumerator.MoveNext())
				{
					BubbleHintInfo BH = (BubbleHintInfo)Enumerator.Value;
					if (BH != (BubbleHintInfo)null)
						BH.Dispose();
				}
			}
			base.Dispose(aDisposing);
		}

		/// <summary>The form whose controls carry the hints; the hints it shows stay above it.</summary>
		[DefaultValue(null)]
		public Form Owner { get; set; }

		public bool CanExtend(object aExtendee)
		{
			return (aExtendee is System.Windows.Forms.Control);
		}

		[Description("Determines the bubble hint shown when the mouse hovers over the control")]
		public BubbleHintInfo GetBubbleHint(System.Windows.Forms.Control aControl)
		{
			// Creates an entry the first time a control is asked about, so callers always get an
			// object back; outside design mode the new entry also gets a watcher.
			BubbleHintInfo Result;
			if (_Controls.ContainsKey(aControl))
				Result = (BubbleHintInfo)(_Controls[aControl]);
			else
			{
				Result = new BubbleHintInfo(this);
				_Controls.Add(aControl, Result);
				if (!DesignMode)
					AddWatcher(aControl);
			}
			return Result;
		}

		/// <summary>
		/// Replacing an existing entry keeps the control's current watcher; only a control seen for
		/// the first time gets one, so each control has at most one watcher.
		/// </summary>
		public void SetBubbleHint(System.Windows.Forms.Control aControl, BubbleHintInfo aValue)
		{
			if (_Controls.ContainsKey(aControl))
				_Controls[aControl] = aValue;
			else
			{
				_Controls.Add(aControl, aValue);
				if (!DesignMode)
					AddWatcher(aControl);
			}
		}

		/// <summary>
		/// Designer-generated code calls this before setting properties. The run-time objects made
		/// here are required by AddWatcher, the mouse handlers and the Enabled setter.
		/// </summary>
		public void BeginInit()
		{
			if (!DesignMode)
			{
				_Watchers = DictionaryFactory.CreateAdaptiveHash();
				_VisibleTimer = new System.Windows.Forms.Timer();
				_VisibleTimer.Enabled = false;
				_VisibleTimer.Tick += new EventHandler(ehVisibleTimer_Tick);
				_KillTimer = new System.Windows.Forms.Timer();
				_KillTimer.Enabled = false;
				_KillTimer.Interval = 250;
				_KillTimer.Tick += new EventHandler(ehKillTimer_Tick);
			}
		}

		/// <summary>
		/// Intentionally empty; all run-time setup happens in BeginInit.
		/// </summary>
		public void EndInit()
		{
		}

		/// <summary>
		/// The color that bubble hint backgrounds will be drawn with.
		/// </summary>
		[Description("The color that bubble hint backgrounds will be drawn with.")]
		public Color BackColor
		{
			get { return _BackColor; }
			set
			{
				if (_BackColor != value)
				{
					// The Old snapshot is taken before the field changes and New after, so
					// StyleChanging can match hints still carrying the previous values; assigning
					// the current color does nothing.
					IBubbleHintStyle Old = new BubbleHintStyle(this);
					_BackColor = value;
					IBubbleHintStyle New = new BubbleHintStyle(this);
					StyleChanging(Old, New);
					OnStyleChanged();
				}
			}
		}

		/// <summary>
		/// The color that bubble hint borders will be drawn with.
		/// </summary>
		[Description("The color that bubble hint borders will be drawn with.")]
		public Color BorderColor
		{
			get { return _BorderColor; }
			set
			{
				if (_BorderColor != value)
				{
					IBubbleHintStyle Old = new BubbleHintStyle(this);
					_BorderColor = value;
					IBubbleHintStyle New = new BubbleHintStyle(this);
					StyleChanging(Old, New);
					OnStyleChanged();
				}
			}
		}

		/// <summary>
		/// The color that bubble hint captions will be drawn with.
		/// </summary>
		[Description("The color that bubble hint captions will be drawn with.")]
		public Color CaptionColor
		{
			get { return _CaptionColor; }
			set
			{
				if (_CaptionColor != value)
				{
					IBubbleHintStyle Old = new BubbleHintStyle(this);
					_CaptionColor = value;
					IBubbleHintStyle New = new BubbleHintStyle(this);
					StyleChanging(Old, New);
					OnStyleChanged();
				}
			}
		}

		/// <summary>
		/// The font that bubble hint captions will be displayed in.
		/// </summary>
		[Description("The font that bubble hint captions will be displayed in.")]
		public Font CaptionFont
		{
			get { return _CaptionFont; }
			set
			{
				// Unlike the color setters, there is no equality check here, so assigning the same
				// font still re-pushes the style and raises StyleChanged.
				IBubbleHintStyle Old = new BubbleHintStyle(this);
				_CaptionFont = value;
				IBubbleHintStyle New = new BubbleHintStyle(this);
				StyleChanging(Old, New);
				OnStyleChanged();
			}
		}

		/// <summary>
		/// The amount of time that must elapse (in milliseconds) before bubble hints are displayed.
		/// </summary>
		[Description("The amount of time that must elapse (in milliseconds) before bubble hints are displayed.")]
		public int DisplayTime
		{
			get { return _DisplayTime; }
			set
			{
				IBubbleHintStyle Old = new BubbleHintStyle(this);
				_DisplayTime = value;
				IBubbleHintStyle New = new BubbleHintStyle(this);
				StyleChanging(Old, New);
				OnStyleChanged();
			}
		}

		/// <summary>
		/// Determines whether bubble hints fade in when displayed.
		/// </summary>
		[Description("Determines whether bubble hints fade in when displayed.")]
		public bool FadeIn
		{
			get { return _FadeIn; }
			set
			{
				IBubbleHintStyle Old = new BubbleHintStyle(this);
				_FadeIn = value;
				IBubbleHintStyle New = new BubbleHintStyle(this);
				StyleChanging(Old, New);
				OnStyleChanged();
			}
		}

		/// <summary>
		/// Determines whether bubble hints fade out when hidden.
		/// </summary>
		[Description("Determines whether bubble hints fade out when hidden.")]
		public bool FadeOut
		{
			get { return _FadeOut; }
			set
			{
				IBubbleHintStyle Old = new BubbleHintStyle(this);
				_FadeOut = value;
				IBubbleHintStyle New = new BubbleHintStyle(this);
				StyleChanging(Old, New);
				OnStyleChanged();
			}
		}

		/// <summary>
		/// The maximum width in which bubble hints will be rendered.
		/// </summary>
		[Description("The maximum width in which bubble hints will be rendered.")]
		public int MaxWidth
		{
			get { return _MaxWidth; }
			set
			{
				IBubbleHintStyle Old = new BubbleHintStyle(this);
				_MaxWidth = value;
				IBubbleHintStyle New = new BubbleHintStyle(this);
				StyleChanging(Old, New);
				OnStyleChanged();
			}
		}

		/// <summary>
		/// The maximum opacity (0-100) in which bubble hints will be rendered.
		/// </summary>
		[Description("The maximum opacity (0-100) in which bubble hints will be rendered.")]
		public int Opacity
		{
			get { return _Opacity; }
			set
			{
				IBubbleHintStyle Old = new BubbleHintStyle(this);
				_Opacity = value;
				IBubbleHintStyle New = new BubbleHintStyle(this);
				StyleChanging(Old, New);
				OnStyleChanged();
			}
		}

		/// <summary>
		/// The color that bubble hint text will be drawn with.
		/// </summary>
		[Description("The color that bubble hint text will be drawn with.")]
		public Color TextColor
		{
			get { return _TextColor; }
			set
			{
				if (_TextColor != value)
				{
					IBubbleHintStyle Old = new BubbleHintStyle(this);
					_TextColor = value;
					IBubbleHintStyle New = new BubbleHintStyle(this);
					StyleChanging(Old, New);
					OnStyleChanged();
				}
			}
		}

		/// <summary>
		/// The font that bubble hint text will be displayed in.
		/// </summary>
		[Description("The font that bubble hint text will be displayed in.")]
		public Font TextFont
		{
			get { return _TextFont; }
			set
			{
				IBubbleHintStyle Old = new BubbleHintStyle(this);
				_TextFont = value;
				IBubbleHintStyle New = new BubbleHintStyle(this);
				StyleChanging(Old, New);
				OnStyleChanged();
			}
		}

		/// <summary>
		/// The amount of time that must elapse (in milliseconds) before bubble hints are hidden.
		/// </summary>
		[Description("The amount of time that must elapse (in milliseconds) before bubble hints are hidden.")]
		public int VisibleTime
		{
			get { return _VisibleTime; }
			set
			{
				if (_VisibleTime != value)
				{
					IBubbleHintStyle Old = new BubbleHintStyle(this);
					_VisibleTime = value;
					IBubbleHintStyle New = new BubbleHintStyle(this);
					StyleChanging(Old, New);
					OnStyleChanged();
				}
			}
		}

		/// <summary>
		/// Stops itself first, then hides the left control's hint unless the pointer is over the
		/// hint, so the user can move onto a bubble without it vanishing. A control whose watcher
		/// was removed yields null from the Hashtable lookup and ends here.
		/// </summary>
		private void ehKillTimer_Tick(object sender, EventArgs e)
		{
			_KillTimer.Stop();
			if (_KillControl == null)
				return;
			ControlWatcher CW = (ControlWatcher)(_Watchers[_KillControl]);
			if (CW == null)
				return;
			if (CW.HasBubbleHint && !CW.BubbleHint.HasMouse)
				CW.BubbleHint.HideHint();
		}

		/// <summary>
		/// Disabled first so the hint shows at most once per entry. Nothing is shown if a hint is
		/// already up, if the entry is inactive or if its text is empty. Otherwise the form gets
		/// Owner when one is set, and is stored in the watcher before Show, so the watcher tracks
		/// its Closed event.
		/// </summary>
		private void ehVisibleTimer_Tick(object aSender, EventArgs ea)
		{
			_VisibleTimer.Enabled = false;
			ControlWatcher CW = (ControlWatcher)(_Watchers[_CurrentControl]);
			if (CW == null || CW.HasBubbleHint)
				return;
			BubbleHintInfo BHI = (BubbleHintInfo)(_Controls[_CurrentControl]);
			if (BHI.Active && BHI.Text != "")
			{
				BubbleHintForm BH = BubbleHintManager.PointToCursor(BHI);
				if (Owner != null)
					BH.Owner = Owner;
				CW.BubbleHint = BH;
				BH.Show();
			}
		}

		/// <summary>
		/// A disposed control has its hint hidden and its watcher removed and disposed, which
		/// unhooks the watcher from the control; the control's BubbleHintInfo stays in _Controls.
		/// </summary>
		private void lCW_Disposed(object aSender, EventArgs ea)
		{
			ControlWatcher CW = (ControlWatcher)aSender;
			if (CW.HasBubbleHint)
				CW.BubbleHint.HideHint();
			_Watchers.Remove(CW.Control);
			CW.Dispose();
		}

		/// <summary>
		/// Re-entering while the control's hint is still shown does not restart the display timer.
		/// The delay is the DisplayTime of that control's own BubbleHintInfo rather than the
		/// controller's.
		/// </summary>
		private void lCW_MouseEnter(object aSender, EventArgs ea)
		{
			ControlWatcher CW = (ControlWatcher)aSender;
			if (CW.HasBubbleHint)
				return;
			_CurrentControl = CW.Control;
			BubbleHintInfo BHI = (BubbleHintInfo)(_Controls[CW.Control]);
			_VisibleTimer.Interval = BHI.DisplayTime;
			_VisibleTimer.Enabled = true;
		}

		/// <summary>
		/// Stops a pending show, records the control for the kill timer and marks its shown hint as
		/// killing before the grace period starts.
		/// </summary>
		private void lCW_MouseLeave(object aSender, EventArgs ea)
		{
			_VisibleTimer.Stop();
			ControlWatcher CW = (ControlWatcher)aSender;
			_KillControl = CW.Control;
			_CurrentControl = null;
			if (CW.HasBubbleHint)
				CW.BubbleHint.Killing = true;
			_KillTimer.Start();
		}

		/// <summary>
		/// Seeds every style field from BubbleHintManager's defaults; fonts are cloned so this
		/// controller holds separate Font instances. The ShouldSerialize methods compare against
		/// the same defaults.
		/// </summary>
		private void InitValues()
		{
			_Controls = DictionaryFactory.CreateAdaptiveHash();
			_Enabled = true;
			_BackColor = BubbleHintManager.BackColor;
			_BorderColor = BubbleHintManager.BorderColor;
			_CaptionColor = BubbleHintManager.CaptionColor;
			_CaptionFont = (Font)(BubbleHintManager.CaptionFont.Clone());
			_DisplayTime = BubbleHintManager.DisplayTime;
			_FadeIn = BubbleHintManager.FadeIn;
			_FadeOut = BubbleHintManager.FadeOut;
			_MaxWidth = BubbleHintManager.MaxWidth;
			_Opacity = BubbleHintManager.Opacity;
			_TextColor = BubbleHintManager.TextColor;
			_TextFont = (Font)(BubbleHintManager.TextFont.Clone());
			_VisibleTime = BubbleHintManager.VisibleTime;
		}

		/// <summary>
		/// Enables or disables bubble hints.
		/// </summary>
		[DefaultValue(true), Description("Enables or disables bubble hints.")]
		public bool Enabled
		{
			get { return _Enabled; }
			set
			{
				// Each existing watcher receives the flag; a disabled watcher unhooks from its
				// control and drops any shown hint, and watchers made later take the current value
				// in AddWatcher.
				_Enabled = value;
				if (!DesignMode)
				{
					IDictionaryEnumerator Enumerator = _Watchers.GetEnumerator();
					while (Enumerator.MoveNext())
					{
						ControlWatcher CW = (ControlWatcher)Enumerator.Value;
						if (CW != null)
							CW.Enabled = _Enabled;
					}
				}
			}
		}

		/// <summary>
		/// Designer convention: false keeps the property out of generated code; true only when the
		/// value differs from BubbleHintManager's default.
		/// </summary>
		private bool ShouldSerializeBackColor()
		{
			return (_BackColor != BubbleHintManager.BackColor);
		}

		private bool ShouldSerializeBorderColor()
		{
			return (_BorderColor != BubbleHintManager.BorderColor);
		}

		private bool ShouldSerializeCaptionColor()
		{
			return (_CaptionColor != BubbleHintManager.CaptionColor);
		}

		private bool ShouldSerializeCaptionFont()
		{
			// Font.Equals compares font attributes rather than identity, so the cloned default
			// counts as unchanged.
			return !(_CaptionFont.Equals(BubbleHintManager.CaptionFont));
		}

		private bool ShouldSerializeDisplayTime()
		{
			return (_DisplayTime != BubbleHintManager.DisplayTime);
		}

		private bool ShouldSerializeFadeIn()
		{
			return (_FadeIn != BubbleHintManager.FadeIn);
		}

		private bool ShouldSerializeFadeOut()
		{
			return (_FadeOut != BubbleHintManager.FadeOut);
		}

		private bool ShouldSerializeMaxWidth()
		{
			return (_MaxWidth != BubbleHintManager.MaxWidth);
		}

		private bool ShouldSerializeOpacity()
		{
			return (_Opacity != BubbleHintManager.Opacity);
		}

		private bool ShouldSerializeTextColor()
		{
			return (_TextColor != BubbleHintManager.TextColor);
		}

		private bool ShouldSerializeTextFont()
		{
			return !(_TextFont.Equals(BubbleHintManager.TextFont));
		}

		private bool ShouldSerializeVisibleTime()
		{
			return (_VisibleTime != BubbleHintManager.VisibleTime);
		}

		/// <summary>
		/// The watcher subscribes to the control's events at once when _Enabled is true; requires
		/// _Watchers from BeginInit.
		/// </summary>
		protected void AddWatcher(System.Windows.Forms.Control aControl)
		{
			ControlWatcher CW = new ControlWatcher(aControl, _Enabled);
			CW.Disposed += new EventHandler(lCW_Disposed);
			CW.MouseEnter += new EventHandler(lCW_MouseEnter);
			CW.MouseLeave += new EventHandler(lCW_MouseLeave);
			_Watchers.Add(aControl, CW);
		}

		/// <summary>
		/// Walks every entry, and only those that compare equal to the old snapshot get SetStyle
		/// with the new one. An entry that does not compare equal keeps its own settings.
		/// </summary>
		protected void StyleChanging(IBubbleHintStyle aOldStyle, IBubbleHintStyle aNewStyle)
		{
			IDictionaryEnumerator Enumerator = _Controls.GetEnumerator();
			while (Enumerator.MoveNext())
			{
				BubbleHintInfo BHI = (BubbleHintInfo)Enumerator.Value;
				if (BHI == aOldStyle)
					BHI.SetStyle(aNewStyle);
			}
		}

		protected void OnStyleChanged()
		{
			OnStyleChanged(EventArgs.Empty);
		}

		protected virtual void OnStyleChanged(EventArgs ea)
		{
			if (StyleChanged != null)
				StyleChanged(this, ea);
		}

		/// <summary>
		/// Snapshot of the twelve style values copied from any IBubbleHintStyle; the controller's
		/// setters use it to capture state before and after a change. Fonts are copied by
		/// reference, not cloned.
		/// </summary>
		private struct BubbleHintStyle : IBubbleHintStyle
		{
			private Color _BackColor;
			private Color _BorderColor;
			private Color _CaptionColor;
			private Font _CaptionFont;
			private int _DisplayTime;
			private bool _FadeIn;
			private bool _FadeOut;
			private int _MaxWidth;
			private int _Opacity;
			private Color _TextColor;
			private Font _TextFont;
			private int _VisibleTime;

			public BubbleHintStyle(IBubbleHintStyle aStyle)
			{
				_BackColor = aStyle.BackColor;
				_BorderColor = aStyle.BorderColor;
				_CaptionColor = aStyle.CaptionColor;
				_CaptionFont = aStyle.CaptionFont;
				_DisplayTime = aStyle.DisplayTime;
				_FadeIn = aStyle.FadeIn;
				_FadeOut = aStyle.FadeOut;
				_MaxWidth = aStyle.MaxWidth;
				_Opacity = aStyle.Opacity;
				_TextColor = aStyle.TextColor;
				_TextFont = aStyle.TextFont;
				_VisibleTime = aStyle.VisibleTime;
			}

			public Color BackColor
			{
				get { return _BackColor; }
				set { _BackColor = value; }
			}

			public Color BorderColor
			{
				get { return _BorderColor; }
				set { _BorderColor = value; }
			}

			public Color CaptionColor
			{
				get { return _CaptionColor; }
				set { _CaptionColor = value; }
			}
			public Font CaptionFont
			{
				get { return _CaptionFont; }
				set { _CaptionFont = value; }
			}

			public int DisplayTime
			{
				get { return _DisplayTime; }
				set { _DisplayTime = value; }
			}

			public bool FadeIn
			{
				get { return _FadeIn; }
				set { _FadeIn = value; }
			}

			public bool FadeOut
			{
				get { return _FadeOut; }
				set { _FadeOut = value; }
			}

			public int MaxWidth
			{
				get { return _MaxWidth; }
				set { _MaxWidth = value; }
			}

			public int Opacity
			{
				get { return _Opacity; }
				set { _Opacity = value; }
			}

			public Color TextColor
			{
				get { return _TextColor; }
				set { _TextColor = value; }
			}

			public Font TextFont
			{
				get { return _TextFont; }
				set { _TextFont = value; }
			}

			public int VisibleTime
			{
				get { return _VisibleTime; }
				set { _VisibleTime = value; }
			}
		}

		/// <summary>
		/// Links one control to the controller. While enabled it subscribes to the control's
		/// MouseEnter, MouseLeave and Disposed and re-raises them with itself as sender. It also
		/// holds the hint form currently shown for that control.
		/// </summary>
		private class ControlWatcher: IDisposable
		{
			private System.Windows.Forms.Control _Control;
			private BubbleHintForm _BubbleHint;
			private bool _Enabled;

			public event EventHandler Disposed;
			public event EventHandler MouseEnter;
			public event EventHandler MouseLeave;

			public ControlWatcher(System.Windows.Forms.Control aControl): this(aControl, true)
			{
			}

			public ControlWatcher(System.Windows.Forms.Control aControl, bool aEnabled)
			{
				_Control = aControl;
				_Enabled = aEnabled;
				Enable(_Enabled);
			}

			/// <summary>
			/// Both disposal paths run Enable(false), which unhooks the control's events.
			/// </summary>
			~ControlWatcher()
			{
				Dispose(false);
			}

			public void Dispose()
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}

			protected virtual void Dispose(bool aDisposing)
			{
				Enable(false);
			}

			private void Control_Disposed(object aSender, EventArgs ea)
			{
				if (Disposed != null)
					Disposed(this, ea);
			}

			private void Control_MouseEnter(object aSender, EventArgs ea)
			{
				if (MouseEnter != null)
					MouseEnter(this, ea);
			}

			private void Control_MouseLeave(object aSender, EventArgs ea)
			{
				if (MouseLeave != null)
					MouseLeave(this, ea);
			}

			/// <summary>
			/// A form closing on its own clears the property, which unsubscribes, hides and
			/// disposes it. HasBubbleHint then turns false so the next mouse enter can show a new
			/// hint.
			/// </summary>
			private void BubbleHint_Closed(object aSender, EventArgs ea)
			{
				BubbleHint = null;
			}

			/// <summary>
			/// Disabling first drops the shown hint. Removal uses new delegates over the same
			/// method and target, which match the subscribed ones by delegate equality. Calling
			/// Enable(true) twice would subscribe twice, so the Enabled setter only acts on a
			/// change.
			/// </summary>
			protected void Enable(bool aValue)
			{
				if (_BubbleHint != null && !aValue)
					BubbleHint = null;
				if (_Control == null)
					return;
				if (aValue)
				{
					_Control.MouseEnter += new EventHandler(Control_MouseEnter);
					_Control.MouseLeave += new EventHandler(Control_MouseLeave);
					_Control.Disposed += new EventHandler(Control_Disposed);
				}
				else
				{
					_Control.MouseEnter -= new EventHandler(Control_MouseEnter);
					_Control.MouseLeave -= new EventHandler(Control_MouseLeave);
					_Control.Disposed -= new EventHandler(Control_Disposed);
				}
			}

			public System.Windows.Forms.Control Control
			{
			get { return _Control; }
			}

			public BubbleHintForm BubbleHint
			{
				get { return _BubbleHint; }
				set
				{
					// Casting to object forces reference comparison. The old form's Closed handler
					// is detached before HideHint, so a Closed raised while hiding cannot re-enter
					// this setter.
					if ((object)_BubbleHint != (object)value)
					{
						if (_BubbleHint != null)
						{
							_BubbleHint.Closed -= new EventHandler(BubbleHint_Closed);
							_BubbleHint.HideHint();
							_BubbleHint.Dispose();
						}
						_BubbleHint = value;
						if (_BubbleHint != null)
							_BubbleHint.Closed += new EventHandler(BubbleHint_Closed);
					}
				}
			}

			public bool Enabled
			{
				get { return _Enabled; }
				set
				{
					if (_Enabled != value)
					{
						_Enabled = value;
						Enable(_Enabled);
					}
				}
			}

			public bool HasBubbleHint
			{
				get { return (_BubbleHint != null); }
			}
		}
	}
}
