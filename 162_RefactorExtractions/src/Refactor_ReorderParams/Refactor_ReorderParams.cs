/*
 * Shows a hint window that explains how added and deleted lines are marked, keeps a log of
 * text-buffer edits by line, and provides bitmap and rectangle helpers plus a collector of method
 * declarations and call references. The hint window builds its controls from resources and loads
 * its marker captions. SetOptimalSize then sizes the window from those measured captions, and the
 * legend panel paints them as a new-code marker and a deleted-code marker.
 * CodeRangeEventsCollection records paste and delete events through Add2 and shifts the lines of
 * events it already holds so they follow later edits. ApplyToCodeRange then writes the deletions,
 * in the order SmartTextBufferEventsComparer gives, into a CodeRange. MethodCallAnalyzeInstruction
 * sorts each analyzed target into declarations or replaceable references, which callers read
 * afterwards.
 */
using System;
using System.Collections;
using System.Drawing;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;
using CodeDifference = DevExpress.Refactor.Core.UI.CodeDifference;
using EnvDTE;
using System.Windows.Forms;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.Win32;

namespace Refactor_ReorderParams {
	#region CodeRangeChangedHint
	/// <summary>
	/// A hint window with a title bar, a close button and a legend panel; the constructor passes
	/// every child control to AddDragControl.
	/// </summary>
	public class CodeRangeChangedHint : MessageHintBase
	{
		private ImageList ilImages;
		private SimpleButton btnClose;
		private Panel pnlLegend;
		private System.Windows.Forms.Panel pnlTitle;
		private System.Windows.Forms.Label lblLegend;
		private System.Windows.Forms.Panel pnlBody;
		private System.Windows.Forms.Label lblTitle;
		/// <summary>
		/// Margin in pixels, used both by SetOptimalSize for layout and by pnlLegend_Paint as the
		/// first marker's origin; the constructor sets it to 5.
		/// </summary>
		private int _BorderOffset;
		/// <summary>
		/// Marker captions measured in SetOptimalSize and drawn in pnlLegend_Paint, filled by
		/// LoadUserInterfaceText; if they change, SetOptimalSize must run again for the window to
		/// fit them.
		/// </summary>
		private string _NewLinesText;
		private string _DeletedLinesText;

		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Required for Windows Form Designer support
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CodeRangeChangedHint));
			this.ilImages = new System.Windows.Forms.ImageList(this.components);
			this.btnClose = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.pnlBody = new System.Windows.Forms.Panel();
			this.pnlLegend = new System.Windows.Forms.Panel();
			this.lblLegend = new System.Windows.Forms.Label();
			this.pnlTitle = new System.Windows.Forms.Panel();
			this.lblTitle = new System.Windows.Forms.Label();
			this.pnlBody.SuspendLayout();
			this.pnlTitle.SuspendLayout();
			this.SuspendLayout();
			// 
			// ilImages
			// 
			this.ilImages.ImageSize = ((System.Drawing.Size)(resources.GetObject("ilImages.ImageSize")));
			this.ilImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilImages.ImageStream")));
			this.ilImages.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// btnClose
			// 
			this.btnClose.AccessibleDescription = resources.GetString("btnClose.AccessibleDescription");
			this.btnClose.AccessibleName = resources.GetString("btnClose.AccessibleName");
			this.btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("btnClose.Anchor")));
			this.btnClose.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnClose.BackgroundImage")));
			this.btnClose.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnClose.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("btnClose.Dock")));
			this.btnClose.Enabled = ((bool)(resources.GetObject("btnClose.Enabled")));
			this.btnClose.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.TopLeft;
			this.btnClose.ImageIndex = 0;
			this.btnClose.ImageList = this.ilImages;
			this.btnClose.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("btnClose.ImeMode")));
			this.btnClose.Location = ((System.Drawing.Point)(resources.GetObject("btnClose.Location")));
			this.btnClose.Name = "btnClose";
			this.btnClose.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("btnClose.RightToLeft")));
			this.btnClose.Size = ((System.Drawing.Size)(resources.GetObject("btnClose.Size")));
			this.btnClose.TabIndex = ((int)(resources.GetObject("btnClose.TabIndex")));
			this.btnClose.TabStop = false;
			this.btnClose.Text = resources.GetString("btnClose.Text");
			this.btnClose.Visible = ((bool)(resources.GetObject("btnClose.Visible")));
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// pnlBody
			// 
			this.pnlBody.AccessibleDescription = resources.GetString("pnlBody.AccessibleDescription");
			this.pnlBody.AccessibleName = resources.GetString("pnlBody.AccessibleName");
			this.pnlBody.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pnlBody.Anchor")));
			this.pnlBody.AutoScroll = ((bool)(resources.GetObject("pnlBody.AutoScroll")));
			this.pnlBody.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("pnlBody.AutoScrollMargin")));
			this.pnlBody.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("pnlBody.AutoScrollMinSize")));
			this.pnlBody.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnlBody.BackgroundImage")));
			this.pnlBody.Controls.Add(this.pnlLegend);
			this.pnlBody.Controls.Add(this.lblLegend);
			this.pnlBody.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pnlBody.Dock")));
			this.pnlBody.Enabled = ((bool)(resources.GetObject("pnlBody.Enabled")));
			this.pnlBody.Font = ((System.Drawing.Font)(resources.GetObject("pnlBody.Font")));
			this.pnlBody.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pnlBody.ImeMode")));
			this.pnlBody.Location = ((System.Drawing.Point)(resources.GetObject("pnlBody.Location")));
			this.pnlBody.Name = "pnlBody";
			this.pnlBody.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pnlBody.RightToLeft")));
			this.pnlBody.Size = ((System.Drawing.Size)(resources.GetObject("pnlBody.Size")));
			this.pnlBody.TabIndex = ((int)(resources.GetObject("pnlBody.TabIndex")));
			this.pnlBody.Text = resources.GetString("pnlBody.Text");
			this.pnlBody.Visible = ((bool)(resources.GetObject("pnlBody.Visible")));
			// 
			// pnlLegend
			// 
			this.pnlLegend.AccessibleDescription = resources.GetString("pnlLegend.AccessibleDescription");
			this.pnlLegend.AccessibleName = resources.GetString("pnlLegend.AccessibleName");
			this.pnlLegend.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pnlLegend.Anchor")));
			this.pnlLegend.AutoScroll = ((bool)(resources.GetObject("pnlLegend.AutoScroll")));
			this.pnlLegend.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("pnlLegend.AutoScrollMargin")));
			this.pnlLegend.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("pnlLegend.AutoScrollMinSize")));
			this.pnlLegend.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnlLegend.BackgroundImage")));
			this.pnlLegend.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pnlLegend.Dock")));
			this.pnlLegend.Enabled = ((bool)(resources.GetObject("pnlLegend.Enabled")));
			this.pnlLegend.Font = ((System.Drawing.Font)(resources.GetObject("pnlLegend.Font")));
			this.pnlLegend.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pnlLegend.ImeMode")));
			this.pnlLegend.Location = ((System.Drawing.Point)(resources.GetObject("pnlLegend.Location")));
			this.pnlLegend.Name = "pnlLegend";
			this.pnlLegend.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pnlLegend.RightToLeft")));
			this.pnlLegend.Size = ((System.Drawing.Size)(resources.GetObject("pnlLegend.Size")));
			this.pnlLegend.TabIndex = ((int)(resources.GetObject("pnlLegend.TabIndex")));
			this.pnlLegend.Text = resources.GetString("pnlLegend.Text");
			this.pnlLegend.Visible = ((bool)(resources.GetObject("pnlLegend.Visible")));
			this.pnlLegend.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlLegend_Paint);
			// 
			// lblLegend
			// 
			this.lblLegend.AccessibleDescription = resources.GetString("lblLegend.AccessibleDescription");
			this.lblLegend.AccessibleName = resources.GetString("lblLegend.AccessibleName");
			this.lblLegend.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblLegend.Anchor")));
			this.lblLegend.AutoSize = ((bool)(resources.GetObject("lblLegend.AutoSize")));
			this.lblLegend.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblLegend.Dock")));
			this.lblLegend.Enabled = ((bool)(resources.GetObject("lblLegend.Enabled")));
			this.lblLegend.Font = ((System.Drawing.Font)(resources.GetObject("lblLegend.Font")));
			this.lblLegend.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(111)), ((System.Byte)(107)), ((System.Byte)(71)));
			this.lblLegend.Image = ((System.Drawing.Image)(resources.GetObject("lblLegend.Image")));
			this.lblLegend.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblLegend.ImageAlign")));
			this.lblLegend.ImageIndex = ((int)(resources.GetObject("lblLegend.ImageIndex")));
			this.lblLegend.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblLegend.ImeMode")));
			this.lblLegend.Location = ((System.Drawing.Point)(resources.GetObject("lblLegend.Location")));
			this.lblLegend.Name = "lblLegend";
			this.lblLegend.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblLegend.RightToLeft")));
			this.lblLegend.Size = ((System.Drawing.Size)(resources.GetObject("lblLegend.Size")));
			this.lblLegend.TabIndex = ((int)(resources.GetObject("lblLegend.TabIndex")));
			this.lblLegend.Text = resources.GetString("lblLegend.Text");
			this.lblLegend.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblLegend.TextAlign")));
			this.lblLegend.Visible = ((bool)(resources.GetObject("lblLegend.Visible")));

			// 
			// pnlTitle
			// 
			this.pnlTitle.AccessibleDescription = resources.GetString("pnlTitle.AccessibleDescription");
			this.pnlTitle.AccessibleName = resources.GetString("pnlTitle.AccessibleName");
			this.pnlTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pnlTitle.Anchor")));
			this.pnlTitle.AutoScroll = ((bool)(resources.GetObject("pnlTitle.AutoScroll")));
			this.pnlTitle.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("pnlTitle.AutoScrollMargin")));
			this.pnlTitle.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("pnlTitle.AutoScrollMinSize")));
			this.pnlTitle.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnlTitle.BackgroundImage")));
			this.pnlTitle.Controls.Add(this.lblTitle);
			this.pnlTitle.Controls.Add(this.btnClose);
			this.pnlTitle.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pnlTitle.Dock")));
			this.pnlTitle.Enabled = ((bool)(resources.GetObject("pnlTitle.Enabled")));
			this.pnlTitle.Font = ((System.Drawing.Font)(resources.GetObject("pnlTitle.Font")));
			this.pnlTitle.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pnlTitle.ImeMode")));
			this.pnlTitle.Location = ((System.Drawing.Point)(resources.GetObject("pnlTitle.Location")));
			this.pnlTitle.Name = "pnlTitle";
			this.pnlTitle.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pnlTitle.RightToLeft")));
			this.pnlTitle.Size = ((System.Drawing.Size)(resources.GetObject("pnlTitle.Size")));
			this.pnlTitle.TabIndex = ((int)(resources.GetObject("pnlTitle.TabIndex")));
			this.pnlTitle.Text = resources.GetString("pnlTitle.Text");
			this.pnlTitle.Visible = ((bool)(resources.GetObject("pnlTitle.Visible")));
			this.pnlTitle.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlTitle_Paint);
			// 
			// lblTitle
			// 
			this.lblTitle.AccessibleDescription = resources.GetString("lblTitle.AccessibleDescription");
			this.lblTitle.AccessibleName = resources.GetString("lblTitle.AccessibleName");
			this.lblTitle.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lblTitle.Anchor")));
			this.lblTitle.AutoSize = ((bool)(resources.GetObject("lblTitle.AutoSize")));
			this.lblTitle.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lblTitle.Dock")));
			this.lblTitle.Enabled = ((bool)(resources.GetObject("lblTitle.Enabled")));
			this.lblTitle.Font = ((System.Drawing.Font)(resources.GetObject("lblTitle.Font")));
			this.lblTitle.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(111)), ((System.Byte)(107)), ((System.Byte)(71)));
			this.lblTitle.Image = ((System.Drawing.Image)(resources.GetObject("lblTitle.Image")));
			this.lblTitle.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblTitle.ImageAlign")));
			this.lblTitle.ImageIndex = ((int)(resources.GetObject("lblTitle.ImageIndex")));
			this.lblTitle.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lblTitle.ImeMode")));
			this.lblTitle.Location = ((System.Drawing.Point)(resources.GetObject("lblTitle.Location")));
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lblTitle.RightToLeft")));
			this.lblTitle.Size = ((System.Drawing.Size)(resources.GetObject("lblTitle.Size")));
			this.lblTitle.TabIndex = ((int)(resources.GetObject("lblTitle.TabIndex")));
			this.lblTitle.Text = resources.GetString("lblTitle.Text");
			this.lblTitle.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lblTitle.TextAlign")));
			this.lblTitle.Visible = ((bool)(resources.GetObject("lblTitle.Visible")));
			// 
			// CodeRangeChangedHint
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.BorderColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(205)), ((System.Byte)(175)));
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.pnlBody);
			this.Controls.Add(this.pnlTitle);
			this.DockPadding.All = 2;
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.HasShadow = true;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "CodeRangeChangedHint";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.pnlBody.ResumeLayout(false);
			this.pnlTitle.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		public CodeRangeChangedHint() : base()
		{
			// The InitializeComponent() call is required for Windows Forms designer support.
			InitializeComponent();
			// Must follow InitializeComponent, because the controls it registers are created there
			// and are null before it.
			PopulateDragControls();
	
			_BorderOffset = 5;
			
			pnlLegend.BackColor = CodeRush.VSSettings.PlainText.BackgroundColor;
				
			// Runs in the constructor so the marker captions exist before any SetOptimalSize or
			// paint call reads them.
			LoadUserInterfaceText();
		}
		
		public void LoadUserInterfaceText()
		{
			lblLegend.Text = ReorderParameters.LegendText;
			lblTitle.Text = ReorderParameters.TitleText;
			_DeletedLinesText = CodeDifference.DeletedLinesLabelText;
			_NewLinesText = CodeDifference.NewLinesLabelText;
		}

		void PopulateDragControls()
		{
			AddDragControl(lblTitle);
			AddDragControl(btnClose);
			AddDragControl(pnlTitle);
			AddDragControl(pnlBody);
			AddDragControl(pnlLegend);
			AddDragControl(lblLegend);
		}
		
		/// <summary>
		/// Sizes the window to fit the title and both markers, then places the legend inside the
		/// body. Example with offset 5, markers measuring 80x16 and 90x16, a title right edge of
		/// 100 and a 16-wide close button: titleWidth is 121, markerWidth 100 and markerHeight 47,
		/// so the inner size is 121x47 and the overall size is 131 wide by 47 plus the legend label
		/// height plus 20 high.
		/// </summary>
		public void SetOptimalSize()
		{
			using(Graphics graph = pnlLegend.CreateGraphics())
			{								
				Size addMarkerSize = TextViewLineMarker.MeasureMarker(graph, _NewLinesText);
				Size deleteMarkerSize = TextViewLineMarker.MeasureMarker(graph, _DeletedLinesText);

				int titleWidth = lblTitle.Right + _BorderOffset + btnClose.Width;
		
				// Width takes the wider caption plus a margin on each side; height stacks both
				// markers with three margins.
				int markerWidth = Math.Max(addMarkerSize.Width, deleteMarkerSize.Width) + 2 * _BorderOffset;
				int markerHeight = addMarkerSize.Height + deleteMarkerSize.Height + 3 * _BorderOffset;

				Size innerSize = new Size(Math.Max(titleWidth, markerWidth),
						markerHeight);
				
				Size overallSize = new Size(innerSize.Width + 2 * _BorderOffset,
						innerSize.Height + lblLegend.Height + 4 * _BorderOffset);

				// The window is never narrower than the title panel plus equal padding on both
				// sides, taken from the panel's X position.
				Width = Math.Max(overallSize.Width,
						pnlTitle.Width + pnlTitle.Location.X * 2); //x2  (all other paddings considered = location)
				Height = overallSize.Height + pnlTitle.Height;

				lblLegend.Top = _BorderOffset;
				
				pnlLegend.Location = new Point(_BorderOffset, lblLegend.Bottom + _BorderOffset);
				pnlLegend.Height = markerHeight;
				// Read after the window has been resized, so the legend spans the body's width at
				// that moment, less a margin on each side.
				pnlLegend.Width = pnlBody.Width - 2 * _BorderOffset;	
			}
		}

		void pnlTitle_Paint(object sender, PaintEventArgs e)
		{
			// Draws a one-pixel separator three pixels above the panel's bottom edge, across its
			// full width.
			Panel panel = (Panel)sender;
			
			using (Pen pen = new Pen(Color.FromArgb(0xE9,0xE9,0xD7)))
				e.Graphics.DrawLine(pen, 0, panel.Size.Height-3, panel.Size.Width, panel.Size.Height-3);
		}

		void pnlLegend_Paint(object sender, PaintEventArgs e)
		{
			if (sender is Panel)
			{
				Panel panel = (Panel)sender;
				int itemHeight = 0;
				Point startPoint = new Point(_BorderOffset, _BorderOffset);
				string newText = _NewLinesText;
				string deletedText = _DeletedLinesText;
			
				// Frames the panel inside its bounds. It then draws the new-code marker at the
				// margin and the deleted-code marker directly below it, moved down by the height
				// the first Draw reported.
				using (Pen pen = new Pen(Color.FromArgb(0xE9,0xE9,0xD7)))
					e.Graphics.DrawRectangle(pen, 0, 0, panel.Width - 1, panel.Height - 1);
				TextViewLineMarker.Draw(e.Graphics, startPoint, CodeChangeKind.NewCode, newText, out itemHeight);
				startPoint.Offset(0, itemHeight);
				TextViewLineMarker.Draw(e.Graphics, startPoint, CodeChangeKind.DeletedCode, deletedText, out itemHeight);
			}
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			Close();
		}
	}

	#endregion

	#region SmartTextBufferEventsComparer
	/// <summary>
	/// Orders buffer-change events by line number, and on the same line a deletion sorts before a
	/// paste. A pair involving a null or non-event object compares as equal, as does a pair with
	/// the same line and operation.
	/// </summary>
	public class SmartTextBufferEventsComparer : IComparer
	{
		#region IComparer Members

		public int Compare(object x, object y)
		{
			SmartTextBufferChangedEventArgs _x = x as SmartTextBufferChangedEventArgs;
			SmartTextBufferChangedEventArgs _y = y as SmartTextBufferChangedEventArgs;

			if (_x == null && _y == null)
				return 0;

			if (_x != null && _y != null)
			{
				if (_x.Line < _y.Line)
					return -1;
				else if (_x.Line > _y.Line)
					return 1;
				else if (_x.Line == _y.Line)
				{
					if (_x.Operation == SmartTextBufferOperation.DeletingText && _y.Operation == SmartTextBufferOperation.PastingText)
						return -1;
					else if (_x.Operation == SmartTextBufferOperation.PastingText && _y.Operation == SmartTextBufferOperation.DeletingText)
						return 1;
					else
						return 0;
				}
			}

			return 0;
		}

		#endregion
	}
	#endregion

	#region CodeRangeEventsCollection
	/// <summary>
	/// Typed list of buffer-change events whose Line values stay in step with later edits recorded
	/// through Add2.
	/// </summary>
	public class CodeRangeEventsCollection : CollectionBase
	{
		public CodeRangeEventsCollection()
		{
		}

		#region Collection members
		public SmartTextBufferChangedEventArgs this[int index]
		{
			get
			{
				return (SmartTextBufferChangedEventArgs)List[index];
			}
			set
			{
				List[index] = value;
			}
		}
		#endregion

		#region Private members
		/// <summary>
		/// Макрофункция смещения cтрок
		/// </summary>
		/// <param name="line">Номер линии,  начиная с которой необходимо сместить остальные линии</param>
		/// <param name="shiftMode">Режим смещения строк (по типу рассматриваемых событий)</param>
		/// <param name="shiftDirection">Направление смещения (-1 - вверх, 1 - вниз)</param>
		private void ShiftEvetsFromLine(int line,
			EventShiftMode shiftMode, int shiftDirection)
		{
			// Only the sign of shiftDirection counts: any negative value moves events up one line,
			// and zero or any positive value moves them down one.
			int direction = 1;
			if (shiftDirection < 0)
				direction = -1;

			for (int i=0; i<Count; i++)
			{
				bool fitShiftMode;
				switch(shiftMode)
				{
					case EventShiftMode.AllEvents:
						fitShiftMode = true;
						break;
					case EventShiftMode.onlyPasteEvents:
						fitShiftMode = this[i].Operation == SmartTextBufferOperation.PastingText;
						break;
					case EventShiftMode.onlyRemoveEvents:
						fitShiftMode = this[i].Operation == SmartTextBufferOperation.DeletingText;
						break;
					default:
						fitShiftMode = false;
						break;
				}

				if ((this[i].Line == line && fitShiftMode) || (this[i].Line > line))
					this[i].Line += direction;
			}
		}

		private void AddPasteTextEvent(SmartTextBufferChangedEventArgs ea)
		{
			FindInPasteEventsList(ea);
			FindInRemoveEventsList(ea);
			// Events at or after the pasted line move down one before the new event is stored, so
			// the new event keeps its own line.
			ShiftEvetsFromLine(ea.Line, EventShiftMode.AllEvents, 1);
			List.Add(ea);
		}

		private void AddRemoveTextEvent(SmartTextBufferChangedEventArgs ea)
		{
			FindInPasteEventsList(ea);
			FindInRemoveEventsList(ea);
			// Events at or after the deleted line move up one, then the event is stored at its own
			// line.
			ShiftEvetsFromLine(ea.Line, EventShiftMode.AllEvents, -1);
			List.Add(ea);
		}

		private void InnerAddTextEvent(SmartTextBufferChangedEventArgs ea)
		{
			// Stores without shifting; only GetRemoveEvents uses it, to fill a derived list whose
			// lines are already adjusted.
			List.Add(ea);
		}
		#endregion

		#region Public macrofunctions  
		/// <summary>
		/// Records an edit after adjusting earlier events' lines; operations other than deleting or
		/// pasting text are ignored.
		/// </summary>
		public void Add2(SmartTextBufferChangedEventArgs ea)
		{
			switch(ea.Operation)				
			{
				case (SmartTextBufferOperation.DeletingText):
					AddRemoveTextEvent(ea);
					break;
				case (SmartTextBufferOperation.PastingText):
					AddPasteTextEvent(ea);
					break;
			}
		}

		/// <summary>
		/// Builds a new collection that holds the same event objects, for deletions only, sorted by
		/// line.
		/// </summary>
		private CodeRangeEventsCollection GetRemoveEvents()
		{
			CodeRangeEventsCollection result = new CodeRangeEventsCollection();
			for (int i=0; i<Count; i++)
			{
				if (this[i].Operation == SmartTextBufferOperation.DeletingText)
				{
					result.InnerAddTextEvent(this[i]);
				}
			}

			result.Sort();
			return result;
		}

		/// <summary>
		/// For each recorded deletion in line order, passes the deleted text to
		/// CodeRush.Language.GetComment, trims its trailing terminators and adds it to the range at
		/// the event's current line. A null range does nothing.
		/// </summary>
		public void ApplyToCodeRange(CodeRange codeRange)
		{
			if (codeRange == null)
				return;

			CodeRangeEventsCollection removeEvents = GetRemoveEvents();
			
			for (int i=0; i<removeEvents.Count; i++)
			{
				string copyOfEnd = CodeRush.Language.GetComment(removeEvents[i].Text);
				int currentLine = removeEvents[i].Line;
				RefactorUtils.TrimEndTerminators(ref copyOfEnd);

				codeRange.AddLine(currentLine, copyOfEnd);
			}
		}

		/// <summary>
		/// Returns the index of the first deletion event on the given event's line, or -1 when
		/// there is none.
		/// </summary>
		public int FindInRemoveEventsList(SmartTextBufferChangedEventArgs ea)
		{
			for (int i=0; i<Count; i++)
			{
				if (this[i].Line == ea.Line &&
					this[i].Operation == SmartTextBufferOperation.DeletingText)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Returns the index of the first paste event on the given event's line, or -1 when there
		/// is none.
		/// </summary>
		public int FindInPasteEventsList(SmartTextBufferChangedEventArgs ea)
		{
			for (int i=0; i<Count; i++)
			{
				if (this[i].Line == ea.Line &&
					this[i].Operation == SmartTextBufferOperation.PastingText)
				{
					return i;
				}
			}	

			return -1;
		}

		/// <summary>
		/// Returns the index of the first event of any operation on the given event's line, or -1.
		/// </summary>
		public int FindInChangeEventsList(SmartTextBufferChangedEventArgs ea)
		{
			for (int i=0; i<Count; i++)
			{
				if (this[i].Line == ea.Line)
				{
					return i;
				}
			}	

			return -1;
		}

		public void Sort()
		{
			// ArrayList.Sort is not stable, so events the comparer treats as equal may change
			// order.
			InnerList.Sort(new SmartTextBufferEventsComparer());
		}
		#endregion
	}
	#endregion

	#region GraphicUtils
	/// <summary>
	/// Static helpers that copy drawn pixels into bitmaps and that translate, clip and grow
	/// rectangles.
	/// </summary>
	public class GraphicUtils
	{
		/// <summary>
		/// Copies rect from the source Graphics into a new bitmap of rect's size, with rect's
		/// top-left at (0,0). Both device contexts are released before the target Graphics is
		/// disposed, and the caller owns the returned bitmap.
		/// </summary>
		public static Bitmap GetBitmapFromGraphics(Graphics gr, Rectangle rect) 
		{
			Bitmap result = new Bitmap(rect.Width, rect.Height);
			using (Graphics graph = Graphics.FromImage(result))
			{
				IntPtr ptr = gr.GetHdc();
				IntPtr ptrForWork = graph.GetHdc();
				NativeMethods.BitBlt(
					(HDC)ptrForWork, 
					0,
					0,
					rect.Width,
					rect.Height,
					(HDC)ptr,
					rect.X,
					rect.Y);

				gr.ReleaseHdc(ptr);
				graph.ReleaseHdc(ptrForWork);
			}

			return result;
		}

		/// <summary>
		/// Copies a Bitmap without preserving Alpha (transparency) channel.
		/// </summary>
		/// <param name="bm">The original Bitmap.</param>
		/// <returns>A deep copy of the Bitmap that conforms to Format24bppRgb pixel format.</returns>
		public static Bitmap CopyBitmap(Bitmap bm)
		{
			return CopyBitmap(bm, new Rectangle(0,0,bm.Width, bm.Height));
		}

		/// <summary>
		/// Copies a Bitmap without preserving Alpha (transparency) channel.
		/// </summary>
		/// <param name="bm">The original Bitmap.</param>
		/// <param name="rect">Required rectangle.</param>
		/// <returns>A deep copy of the Bitmap that conforms to Format24bppRgb pixel format.</returns>
		public static Bitmap CopyBitmap(Bitmap bm, Rectangle rect)
		{
			// Bitmap.Clone throws when rect does not lie inside the source bitmap.
			return bm.Clone(rect,System.Drawing.Imaging.PixelFormat.Format24bppRgb);
		}

		public static Point CorrectPoint(Point correctPoint, int left, int top)
		{
			int x = correctPoint.X - left;
			int y = correctPoint.Y - top;

			return new Point(x, y);
		}

		public static Rectangle CorrectRectangle(Rectangle rect, int left, int top)
		{
			Point correctPoint = new Point(left, top);
			return CorrectRectangle(rect, correctPoint);
		}

		/// <summary>
		/// Moves rect into coordinates relative to p and clips only what falls left of or above the
		/// new origin. Example: rect (10,20,100x50) with p (30,5) gives left -20, so width drops to
		/// 80 and left becomes 0; top is 15, and the result is (0,15,80x50). Right and bottom edges
		/// are never clipped.
		/// </summary>
		public static Rectangle CorrectRectangle(Rectangle rect, Point p)
		{
			Size correctSize = rect.Size;
			int left = rect.X - p.X;
			int top = rect.Y - p.Y;

			if (left < 0) 
			{
				correctSize.Width = correctSize.Width + left;
				left = 0;
			}

			if (top < 0)
			{
				correctSize.Height = correctSize.Height + top;
				top = 0;
			}
			
			return new Rectangle(new Point(left, top), correctSize);
		}

		public static Rectangle OffsetRect(Rectangle rect, int xValue, int yValue)
		{
			int left = rect.Left + xValue;
			int top = rect.Top + yValue;
			
			int width = rect.Width;
			int height = rect.Height;

			return new Rectangle(new Point(left, top), new Size(width, height));
		}	

		/// <summary>
		/// Keeps position and width; a negative value shrinks the height.
		/// </summary>
		public static Rectangle IncRectangleHeight(Rectangle rect, int value)
		{
			int left = rect.Left;
			int top = rect.Top;
			
			int width = rect.Width;
			int height = rect.Height + value;

			return new Rectangle(new Point(left, top), new Size(width, height));
		}
	}
	#endregion

	#region MethodCallAnalyzeInstruction
	/// <summary>
	/// Gathers the method declarations and the replaceable references that AnalyzeTarget is handed;
	/// callers read them through Declarations and References once analysis is done.
	/// </summary>
	public class MethodCallAnalyzeInstruction : ElementInstruction, IElementAnalyzeInstruction
	{
		private LanguageElementCollection _Declarations;
		
		private LanguageElementCollection _References;

		public MethodCallAnalyzeInstruction()
			: base(false, true)
		{
			this._Declarations = new LanguageElementCollection();
			this._References = new LanguageElementCollection();
		}

		/// <summary>
		/// A call of the method is a reference to reorder too: the cascade's reference search hands the whole call (as for
		/// Introduce Parameter Object), which the replacer's GetFileChangesForMethodCall takes as it is.
		/// </summary>
		protected override bool IsValidMethodReference(IElement element)
		{
			return base.IsValidMethodReference(element) || element is IMethodCallExpression || element is IMethodCallStatement;
		}

		public bool CanReplaceReference(IElement element)
		{
			// Widens the reference test to constructor initializers and plain element reference
			// expressions.
			return this.IsValidMethodReference(element) || element is IConstructorInitializerElement || element is IElementReferenceExpression;
		}

		/// <summary>
		/// Always returns true. Method elements go to declarations, and any other target goes to
		/// references only if CanReplaceReference accepts it and it converts to a non-null language
		/// element.
		/// </summary>
		public bool AnalyzeTarget(SourceTreeResolver resolver, IElement declaration, IElement target)
		{
			if (target is IMethodElement)
			{
				var statement = target.ToLanguageElement();
				this._Declarations.Add(statement);
			}
			else
			{
				if (this.CanReplaceReference(target))
				{
					var reference = target.ToLanguageElement();
					if(reference != null)
						this._References.Add(reference);					
				}
			}
			return true;
		}
		
		public LanguageElementCollection References
		{
			get
			{
				return this._References;
			}
		}

		public LanguageElementCollection Declarations
		{
			get
			{
				return this._Declarations;
			}
		}
	}
	#endregion
}
