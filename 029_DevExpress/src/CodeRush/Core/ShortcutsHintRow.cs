/*
 * Describes one row of a shortcuts hint: an action whose key bindings fill the key column,
 * behavior text that may mark emphasis with <b>…</b>, and an optional icon. The key text is
 * resolved lazily from the action's bindings, or taken literally when the action name starts with
 * "$". Measuring and painting share one routine that walks the same text segments, so painted
 * widths match measured ones. CalculateSize stores the row height and column widths for later
 * reads, while GetDefaultSize computes the same numbers without storing them. Clone copies every
 * field, including stored sizes and the resolved key name.
 */
using DevExpress.CodeRush.Core.Design;

using System;
using System.ComponentModel;
using System.Drawing;

namespace DevExpress.CodeRush.Core {
	[TypeConverter(typeof(ShortcutsHintRowConverter))]
	public partial class ShortcutsHintRow : ICloneable {
		#region Fields
		/// <summary>
		/// Defaults to true, matching the DefaultValue(true) on Visible.
		/// </summary>
		bool _Visible = true;

		string _RowName;
		string _ActionName;
		string _KeyName;
		string _Behavior;
		BehaviorIcon _Icon;
		RowStyle _RowStyle;
		int _Height;
		int _Width;
		int _KeyWidth;
		int _BehaviorWidth;
		int _IconWidth;
		int _IconHeight;
		/// <summary>
		/// Placeholder shown when an action has no bindings, and separator between several
		/// bindings; both can be changed through UndefinedText and OrText.
		/// </summary>
		string _Undefined = "{undefined}";
		string _Or = " or ";
		#endregion

		#region Init
		/// <summary>
		/// Leaves _KeyName null, so the first KeyName read resolves it; icon sizes start at zero.
		/// </summary>
		public ShortcutsHintRow() {
			_ActionName = "";
			_RowName = "";
			_Behavior = "";
			this._Icon = BehaviorIcon.None;
			this._IconWidth = 0;
			this._IconHeight = 0;
		}
		/// <summary>
		/// The behavior text is the action's Description, or empty when no action has this name.
		/// </summary>
		public ShortcutsHintRow(string actionName) : this(actionName, GetActionDescription(actionName), BehaviorIcon.None) {
		}
		public ShortcutsHintRow(string actionName, string behavior) : this(actionName, behavior, BehaviorIcon.None) {
		}
		/// <summary>
		/// Unlike the parameterless constructor, this one leaves _RowName null.
		/// </summary>
		public ShortcutsHintRow(string actionName, string behavior, BehaviorIcon icon) {
			_ActionName = actionName;
			_Behavior = behavior;
			_Icon = icon;
			SetDefaultIconSize();
		}
		private void SetDefaultIconSize() {
			this._IconWidth = _Icon != BehaviorIcon.None ? FrmShortcutsHint.INT_IconWidth : 0;
			// Height is also taken from INT_IconWidth, so a row icon is sized square; without an
			// icon both sizes are zero.
			this._IconHeight = _Icon != BehaviorIcon.None ? FrmShortcutsHint.INT_IconWidth : 0;
		}
		#endregion

		#region Backend Methods
		/// <summary>
		/// Splits Behavior at &lt;b&gt; and &lt;/b&gt;: text before a tag uses the normal font,
		/// text between tags the emphasis font, each segment placed at xPos plus the width so far,
		/// and the height is the tallest segment. For "Press &lt;b&gt;Enter&lt;/b&gt; now" the
		/// segments are "Press ", "Enter" and " now", and the width is the sum of their truncated
		/// widths. The brush may be null when only measuring.
		/// </summary>
		private System.Drawing.SizeF MeasureOrPaintBehaviorText(Graphics graphics, Font normalFont, Font emphasisFont, Brush behaviorBrush, int xPos, int yPos, bool doPaint) {
			string text = this.Behavior;
			if(text == null)
				return SizeF.Empty;
			int width = 0;
			int height = 0;
			// Each pass removes at least a tag or breaks, so the loop ends. A <b> with no closing
			// tag draws nothing on that pass, and the rest is drawn in the normal font on the
			// next; a lone </b> is drawn literally.
			while(text.Length > 0) {
				int emphasisStartTagPos = text.IndexOf("<b>");
				if(emphasisStartTagPos >= 0) {
					string textBeforeTag = text.Substring(0, emphasisStartTagPos);
					text = text.Remove(0, emphasisStartTagPos + 3);
					if(textBeforeTag.Length > 0) {
						if(doPaint)
							graphics.DrawString(textBeforeTag, normalFont, behaviorBrush, xPos + width, yPos);
						SizeF actionDescriptionSize = CodeRush.Graphics.MeasureString(graphics, textBeforeTag, normalFont);
						if(actionDescriptionSize.Height > height)
							height = (int)actionDescriptionSize.Height;
						width += (int)actionDescriptionSize.Width;
					}
					int emphasisEndTagPos = text.IndexOf("</b>");
					if(emphasisEndTagPos >= 0) {
						string textBetweenTags = text.Substring(0, emphasisEndTagPos);
						text = text.Remove(0, emphasisEndTagPos + 4);
						if(doPaint)
							graphics.DrawString(textBetweenTags, emphasisFont, behaviorBrush, xPos + width, yPos);
						SizeF emphasisDescriptionSize = CodeRush.Graphics.MeasureString(graphics, textBetweenTags, emphasisFont);
						if(emphasisDescriptionSize.Height > height)
							height = (int)emphasisDescriptionSize.Height;
						width += (int)emphasisDescriptionSize.Width;
					}
				}
				else {
					if(doPaint)
						graphics.DrawString(text, normalFont, behaviorBrush, xPos + width, yPos);
					SizeF actionDescriptionSize = CodeRush.Graphics.MeasureString(graphics, text, normalFont);
					if(actionDescriptionSize.Height > height)
						height = (int)actionDescriptionSize.Height;
					width += (int)actionDescriptionSize.Width;
					break;
				}
			}
			// Each segment width was truncated to an int before summing, so the total can be a few
			// pixels below a single measurement of the whole string.
			return new Size(width, height);
		}

		/// <summary>
		/// Static because it is called in a constructor initializer, before the instance exists.
		/// </summary>
		private static string GetActionDescription(string actionName) {
			Action action = CodeRush.Actions.Get(actionName);
			if(action == null)
				return "";
			return action.Description;
		}
		private string GetKeyName(string actionName) {
			// Two bindings such as "Ctrl+A" and "Tab" give "Ctrl+A or Tab"; null or no bindings
			// give the undefined text.
			string[] combinations = CodeRush.Key.ActionToKeyNames(actionName);
			if(combinations == null || combinations.Length == 0)
				return _Undefined;

			string combinedKeys = "";
			for(int i = 0; i < combinations.Length; i++) {
				string combination = combinations[i];
				combinedKeys += combination;
				if(i != combinations.Length - 1)
					combinedKeys += _Or;
			}

			return combinedKeys;
		}
		#endregion

		#region Public Methods
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void CalculateSize(Graphics graphics, Font keyFont, Font normalFont, Font emphasisFont) {
			SizeF keySize = CodeRush.Graphics.MeasureString(graphics, this.KeyName, keyFont);
			SizeF behaviorSize = GetBehaviorSize(graphics, normalFont, emphasisFont);
			float iconHeight = Math.Max(behaviorSize.Height, _IconHeight);
			_Height = (int)Math.Max(keySize.Height, iconHeight) + FrmShortcutsHint.TextTopBottomMargin * 2;
			_KeyWidth = (int)keySize.Width;
			_BehaviorWidth = (int)behaviorSize.Width;
			_Width = _KeyWidth + _BehaviorWidth;
			if(_IconWidth > 0)
				_Width += 4 + this._IconWidth; // 4px after the CHECK mark
		}
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Size GetDefaultSize(Graphics graphics, Font keyFont, Font normalFont, Font emphasisFont) {
			SizeF keySize = CodeRush.Graphics.MeasureString(graphics, this.KeyName, keyFont);
			SizeF behaviorSize = GetBehaviorSize(graphics, normalFont, emphasisFont);
			float iconHeight = Math.Max(behaviorSize.Height, _IconHeight);
			int height = (int)Math.Max(keySize.Height, iconHeight) + FrmShortcutsHint.TextTopBottomMargin * 2;
			int keyWidth = (int)keySize.Width;
			int behaviorWidth = (int)behaviorSize.Width;
			int width = keyWidth + behaviorWidth;
			if(_IconWidth > 0)
				width += 4 + this._IconWidth; // 4px after the CHECK mark
			return new Size(width, height);
		}
		/// <summary>
		/// Zeroes the key and behavior widths, so only the overall width and height carry the given
		/// values.
		/// </summary>
		public void SetDefaultSize(int width, int height) {
			this._Height = height;
			this._KeyWidth = 0;
			this._BehaviorWidth = 0;
			this._Width = width;
		}
		public void SetIconSize(int width, int height) {
			// Sizes are stored only when no icon is set. A row with an icon keeps the size
			// SetDefaultIconSize gave it, and a later change to Icon overwrites these values.
			if(Icon != BehaviorIcon.None)
				return;
			this._IconWidth = width;
			this._IconHeight = height;
		}
		public void UpdateKeyName() {
			// "$Ctrl+Space" becomes the literal "Ctrl+Space"; a null or empty action name goes
			// through the binding lookup.
			if(_ActionName != null && _ActionName.Length > 0 && _ActionName[0] == '$')
				_KeyName = _ActionName.Substring(1, _ActionName.Length - 1);
			else
				_KeyName = GetKeyName(_ActionName);
		}
		public System.Drawing.SizeF GetBehaviorSize(Graphics graphics, Font normalFont, Font emphasisFont) {
			return this.MeasureOrPaintBehaviorText(graphics, normalFont, emphasisFont, null, 0, 0, false);
		}
		public void PaintBehaviorText(Graphics graphics, Font normalFont, Font emphasisFont, Brush brush, int xPos, int yPos) {
			this.MeasureOrPaintBehaviorText(graphics, normalFont, emphasisFont, brush, xPos, yPos, true);
		}
		#endregion

		#region Public Properties
		[Description("The name of the Action documented by this row. The shortcut(s) associated with this Action will appear in the Key column of the ShortcutsHint. If you want to bypass Action name look-up and specify a literal string to appear in this column, precede the string with the \"$\" character."), Localizable(true)]
		public string ActionName {
			get { return _ActionName; }
			set { _ActionName = value; }
		}
		[Description("The name of the row."), Localizable(true)]
		public string RowName {
			get { return _RowName; }
			set { _RowName = value; }
		}
		[Localizable(true)]
		public string Behavior {
			get { return _Behavior; }
			set { _Behavior = value; }
		}
		[Description("The Icon to show in the Behavior column of this row.")]
		public BehaviorIcon Icon {
			get { return _Icon; }
			// Resets the icon size on every assignment, discarding any size given through
			// SetIconSize.
			set {
				this._Icon = value;
				this.SetDefaultIconSize();
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string KeyName {
			get {
				// Only null or empty triggers a lookup. The undefined placeholder is non-empty, so
				// it is also kept, and a later ActionName change is not reflected until
				// UpdateKeyName is called.
				if((_KeyName == "") || (_KeyName == null))
					UpdateKeyName();
				return _KeyName;
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int KeyWidth {
			get { return _KeyWidth; }
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int BehaviorWidth {
			get { return _BehaviorWidth; }
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int IconWidth {
			get { return _IconWidth; }
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int IconHeight {
			get { return _IconHeight; }
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Width {
			get { return _Width; }
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public int Height {
			get { return _Height; }
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string UndefinedText {
			get { return _Undefined; }
			set {
				_Undefined = value;
			}
		}
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string OrText {
			get { return _Or; }
			set {
				_Or = value;
			}
		}
		public RowStyle RowStyle {
			get { return _RowStyle; }
			set {
				if(_RowStyle == value)
					return;
				_RowStyle = value;
			}
		}
		[Category("Appearance"), Description("True if this row is visible."), DefaultValue(true)]
		public bool Visible {
			get { return _Visible; }
			set {
				if(_Visible == value)
					return;
				_Visible = value;
			}
		}
		#endregion
		public object Clone() {
			// Starts from the parameterless constructor and then overwrites every field, so the
			// clone keeps this row's resolved key name and stored sizes instead of recomputing
			// them.
			ShortcutsHintRow clone = new ShortcutsHintRow();
			clone._ActionName = this._ActionName;
			clone._KeyName = this._KeyName;
			clone._Behavior = this._Behavior;
			clone._Icon = this._Icon;
			clone._RowStyle = this._RowStyle;
			clone._Height = this._Height;
			clone._KeyWidth = this._KeyWidth;
			clone._BehaviorWidth = this._BehaviorWidth;
			clone._IconWidth = this._IconWidth;
			clone._IconHeight = this._IconHeight;
			clone._Width = this._Width;
			clone._RowName = this._RowName;
			clone._Visible = this._Visible;
			clone._Undefined = this._Undefined;
			clone._Or = this._Or;
			return clone;
		}
	}
}
