/*
 * Shows a pop-up strip of the files around a source file, each drawn by FilePainter at double
 * size, at the bottom of the text view under the cursor. One window lives in a static field.
 * ShowWindow creates it or refills it through InitWindow, and HideWindow hides it at once or arms
 * a timer that hides it once the cursor leaves both the strip and the solution issue bar. In
 * self-managing mode a 100 ms timer polls the cursor and refills the strip when the cursor rests
 * over another file in the bar. Moving onto a cell reloads the bar for that file, shows FileHint
 * and raises FileItemSelected.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;
using System.Collections.Generic;

namespace CR_CodeIssueUI {
	class FileZoomWindow : MessageHintBase {
		const int INT_ScaleSize = 2;
		/// <summary>
		/// Lower bound on a file's width in the strip, so each cell is at least 41 pixels wide.
		/// </summary>
		const int INT_MinimalFileWidth = 20;
		/// <summary>
		/// Extra height below the solution issue bar within which the cursor still keeps the window
		/// open.
		/// </summary>
		const int INT_ValidMouseMoveRectHeight = 10;

		enum InitEventsMode {
			Subscribe,
			Unsubscibe
		}
		Rectangle _FileRect;
		int _BorderOffset;
		File _LastActiveFile;
		CodeIssueOptions _Options;
		List<File> _Files = new List<File>();

		bool _DoNotShowWindow;

		TextView _TextView;
		SourceFile _SourceFile;
		Rectangle _SolutionRect;

		bool _WaitingForMouseHover;

		/// <summary>
		/// Shared by the single window kept in _FileZoomWindow; ShowWindow sets the manager and the
		/// self-managing flag before the window is built or refilled.
		/// </summary>
		static ICodeIssueManager _Manager;
		static Timer _ClosingTimer;
		static Timer _MouseMoveTimer;
		static FileZoomWindow _FileZoomWindow;
		static Point _MousePosition;
		static bool _ManageOurself;

		public FileZoomWindow(SourceFile activeFile, TextView textView) {
			BackColor = Color.White;
			BorderColor = Color.FromArgb(123, 140, 186);
			IsDragableByMouse = false;
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			// Offset of the first cell from the window edge; GetWindowSize adds twice this (6 or
			// 4) to the size.
			_BorderOffset = HasBorder ? 3 : 2;
			InitTimers();
			InitEvents(InitEventsMode.Subscribe);
			InitWindow(activeFile, textView);
		}
		/// <summary>
		/// Because the timers are static fields, the cleanup also clears them for the whole class.
		/// </summary>
		~FileZoomWindow() {
			CleanUpWindow();
		}

		/// <summary>
		/// Centres the window horizontally on the cursor and sets its bottom one pixel above the
		/// text view's bottom, then clamps it to the view's width. The left clamp runs last, so a
		/// window wider than the view starts at the view's left edge. Example: cursor x 500, width
		/// 211 and a view spanning 0–600 give x 395, clamped to 389.
		/// </summary>
		Point GetWindowPos(TextView textView, Rectangle solutionIssuesRect) {
			Point mousePos = Cursor.Position;
			int width = Size.Width;
			int height = Size.Height;
			Rectangle textWindowRect = textView.ScreenBounds;
			mousePos.X = mousePos.X - width / 2;
			mousePos.Y = textWindowRect.Bottom - height - 1;
			int maxWindowBound = textWindowRect.X + textWindowRect.Width;
			if(mousePos.X + width > maxWindowBound) {
				mousePos.X = maxWindowBound - width;
			}
			if(mousePos.X < textWindowRect.X) {
				mousePos.X = textWindowRect.X;
			}
			return mousePos;
		}

		Size GetWindowSize() {
			// Each cell is 2·width + 1 pixels wide, hence the added FilesCount. Example: 5 files
			// of width 20 with a border give 5·20·2 + 6 + 5 = 211 by 5·2 + 6 = 16.
			int width = _FileRect.Width * FilesCount * 2;
			int height = _FileRect.Height * 2;
			int borderSize = HasBorder ? 6 : 4;
			return new Size(width + borderSize + FilesCount, height + borderSize);
		}
		/// <summary>
		/// Returns the first file with that name and its cell, found with the same step
		/// RepaintWindow uses; gives null and an empty rectangle when no file matches.
		/// </summary>
		File GetFileByName(string fileName, out Rectangle fileRect) {
			fileRect = Rectangle.Empty;
			for(int i = 0, count = _Files.Count; i < count; i++) {
				File file = _Files[i];
				if(file.FileName == fileName) {
					fileRect = GetFileRect(i * (_FileRect.Width * 2 + 1) + _BorderOffset);
					return file;
				}
			}
			return null;
		}
		Rectangle GetFileRect(int xOffset) {
			// The cells are 1 pixel wider than twice the file width. RepaintWindow,
			// GetFileUnderMouse and GetFileByName step by this width.
			return new Rectangle(xOffset, _BorderOffset, _FileRect.Width * 2 + 1, _FileRect.Height * 2);
		}
		File GetFileUnderMouse(out Rectangle fileRect) {
			fileRect = Rectangle.Empty;
			int startXOffset = _BorderOffset;
			Point mousePos = PointToClient(Cursor.Position);
			// Y is pinned inside the cell row, so only the cursor's x picks the cell.
			mousePos.Y = _BorderOffset + 1;
			for(int i = 0; i < _Files.Count; i++) {
				fileRect = GetFileRect(startXOffset);
				startXOffset += fileRect.Width;
				if(fileRect.Contains(mousePos)) {
					return _Files[i];
				}
			}
			return null;
		}

		void InitEvents(InitEventsMode initMode) {
			switch(initMode) {
				case InitEventsMode.Subscribe:
					Paint += FileZoomWindow_Paint;
					MouseMove += FileZoomWindow_MouseMove;
					MouseClick += FileZoomWindow_MouseClick;
					MouseLeave += FileZoomWindow_MouseLeave;
					EventNexus.OptionsChanged += EventNexus_OptionsChanged;
					break;
				case InitEventsMode.Unsubscibe:
					Paint -= FileZoomWindow_Paint;
					MouseMove -= FileZoomWindow_MouseMove;
					MouseClick -= FileZoomWindow_MouseClick;
					MouseLeave -= FileZoomWindow_MouseLeave;
					EventNexus.OptionsChanged -= EventNexus_OptionsChanged;
					break;
			}
		}
		/// <summary>
		/// Each construction creates new shared timers. The poll timer starts enabled only in
		/// self-managing mode, and the closing timer stays off until StartClosing.
		/// </summary>
		void InitTimers() {
			_ClosingTimer = new Timer();
			_ClosingTimer.Interval = 800;
			_ClosingTimer.Enabled = false;
			_ClosingTimer.Tick += ClosingTimer_Tick;

			_MouseMoveTimer = new Timer();
			_MouseMoveTimer.Interval = 100;
			_MouseMoveTimer.Enabled = _ManageOurself;
			_MouseMoveTimer.Tick += MouseMoveTimer_Tick;
		}

		void InitWindow(SourceFile activeFile, TextView textView) {
			// When the bar's file width, rounded and at least 1, exceeds the PixelsCount option,
			// the window is only flagged not to show, and its earlier files, size and position
			// stay as they were.
			if((int)Math.Max(1d, Math.Round(SolutionPainter.FileWidth)) > Options.PixelsCount) {
				_DoNotShowWindow = true;
				return;
			}
			int fileWidth = (int)Math.Max(INT_MinimalFileWidth, Math.Round(SolutionPainter.FileWidth));

			_TextView = textView;
			_SourceFile = activeFile;
			_SolutionRect = _Manager.SolutionIssuesRect;
			_Files = GetFilesToShow(activeFile);
			_FileRect = new Rectangle(0, 0, fileWidth, FilePainter.FileHeight);
			// An empty file list also keeps the window from showing.
			_DoNotShowWindow = _Files == null || _Files.Count == 0;
			HasShadow = true;
			// Size must be set before Location, since GetWindowPos reads Size to centre the
			// window.
			Size = GetWindowSize();
			Location = GetWindowPos(textView, _SolutionRect);
		}
		void CloseFileHint() {
			FileHint.HideHint();
		}

		void CleanUpWindow() {
			CloseFileHint();
			InitEvents(InitEventsMode.Unsubscibe);
			_Files = null;
			_TextView = null;
			_SourceFile = null;
			_LastActiveFile = null;
			if(_ClosingTimer != null) {
				_ClosingTimer.Tick -= ClosingTimer_Tick;
				_ClosingTimer = null;
			}
			if(_MouseMoveTimer != null) {
				_MouseMoveTimer.Tick -= MouseMoveTimer_Tick;
				_MouseMoveTimer = null;
			}
		}

		/// <summary>
		/// Paints every file left to right, scaled, stepping by each cell's own width.
		/// </summary>
		void RepaintWindow(Graphics graphics) {
			int xOffset = _BorderOffset;
			FilePainter painter = new FilePainter();
			foreach(File file in _Files) {
				Rectangle fileRect = GetFileRect(xOffset);
				painter.Paint(graphics, fileRect, file, true);
				xOffset += fileRect.Width;
			}
		}

		bool ContainsCursor() {
			// Keeps the window open while the cursor is over it (and it is topmost), or over the
			// solution bar extended 10 pixels downward.
			bool mouseOverFileZoomWindow = Bounds.Contains(Cursor.Position) && IsTopmost;
			Rectangle mouseCaptureRect = _SolutionRect;
			mouseCaptureRect.Height += INT_ValidMouseMoveRectHeight;
			return mouseOverFileZoomWindow || mouseCaptureRect.Contains(Cursor.Position);
		}
		static void StartClosing() {
			_ClosingTimer.Enabled = true;
		}
		public List<File> GetFilesToShow(SourceFile activeFile) {
			int count = Options.FilesCount;
			return GetFilesToShow(activeFile, count);
		}
		/// <summary>
		/// For each project whose file list holds activeFile, copies a run of up to count files
		/// centred on it and shifted to stay inside the list. Example: 12 files, the file at index
		/// 10 and count 5 give start 8, which would run past the end, so start becomes 7 and files
		/// 7–11 are returned. A file listed in several projects adds one run per match.
		/// </summary>
		public List<File> GetFilesToShow(SourceFile activeFile, int count) {
			List<File> filesToShow = new List<File>();
			List<ProjectPainter> projectPainters = SolutionPainter.ProjectPainters;
			if(projectPainters == null)
				return filesToShow;
			foreach(ProjectPainter projectPainter in projectPainters) {
				for(int i = 0; i < projectPainter.Files.Count; i++) {
					if(projectPainter.Files[i].SourceFile == activeFile) {
						int filesCount = projectPainter.Files.Count;
						int actualCount = Math.Min(count, filesCount);
						File[] filesArray = new File[actualCount];
						// Centres on count, not actualCount; when count exceeds the list, the
						// clamps below still bring the start to 0.
						int startIndex = i - count / 2;
						if(startIndex < 0)
							startIndex = 0;
						if(actualCount + startIndex > filesCount)
							startIndex = filesCount - actualCount;
						projectPainter.Files.CopyTo(startIndex, filesArray, 0, actualCount);
						filesToShow.AddRange(filesArray);
					}
				}
			}
			return filesToShow;
		}

		public static bool ShowWindow(ICodeIssueManager manager, SourceFile file) {
			return ShowWindow(manager, file, true);
		}
		/// <summary>
		/// Throws ArgumentNullException for a null manager. Returns false without showing when
		/// InitWindow flags the window; otherwise it shows the window and, when self-managing,
		/// starts the cursor poll.
		/// </summary>
		public static bool ShowWindow(ICodeIssueManager manager, SourceFile file, bool manageOurself) {
			// Validity check
			if(manager == null)
			{
				throw new ArgumentNullException("manager");
			}

			_Manager = manager;
			_ManageOurself = manageOurself;

			// Create and show window if needed
			if(_FileZoomWindow == null) {
				_FileZoomWindow = new FileZoomWindow(file, manager.TextView);
			}
			else {
				_FileZoomWindow.InitWindow(file, manager.TextView);
			}
			if(_FileZoomWindow._DoNotShowWindow)
				return false;

			if (_ManageOurself && _MouseMoveTimer != null)
				_MouseMoveTimer.Enabled = true;

			if(!_FileZoomWindow.Visible)
				_FileZoomWindow.Show();

			return true;
		}
		/// <summary>
		/// With forceClose the window hides now; otherwise the closing timer checks every 800 ms
		/// and hides it only once ContainsCursor is false.
		/// </summary>
		public static void HideWindow(bool forceClose) {
			if(_FileZoomWindow != null) {
				if(forceClose)
					_FileZoomWindow.HideEverything();
				else
					StartClosing();
			}
		}
		/// <summary>
		/// Stops both timers before hiding so no later tick rechecks the cursor, then closes the
		/// file hint and raises HintHidden.
		/// </summary>
		void HideEverything() {
			_ClosingTimer.Enabled = false;
			_MouseMoveTimer.Enabled = false;
			HasShadow = false;
			Visible = false;
			FileHint.HideHint();
			if(HintHidden != null)
				HintHidden(this, new EventArgs());
		}

		#region Properties
		public List<File> Files {
			get { return _Files; }
		}
		int FilesCount {
			get { return _Files.Count; }
		}
		void SetOptions() {
			_Options = new CodeIssueOptions();
			_Options.Load();
		}
		/// <summary>
		/// Loaded on first use and reloaded by EventNexus_OptionsChanged.
		/// </summary>
		CodeIssueOptions Options {
			get {
				if(_Options == null) {
					SetOptions();
				}
				return _Options;
			}
		}
		public static FileZoomWindow Instance {
			get { return _FileZoomWindow; }
		}
		public static bool IsActive {
			get { return _FileZoomWindow != null && _FileZoomWindow.Visible; }
		}
		public static bool ManageClosing {
			get { return _ManageOurself; }
		}
		public static Point Position {
			get {
				if(_FileZoomWindow == null)
					return Point.Empty;
				return _FileZoomWindow.Location;
			}
		}
		public static Rectangle HintBounds {
			get {
				if(!IsActive)
					return Rectangle.Empty;
				return _FileZoomWindow.Bounds;
			}
		}
		/// <summary>
		/// Reads 0 and ignores writes while the window is not visible.
		/// </summary>
		public static double HintOpacity {
			get {
				if(!IsActive)
					return 0;
				return _FileZoomWindow.Opacity;
			}
			set {
				if(!IsActive)
					return;
				_FileZoomWindow.Opacity = value;
			}
		}
		#endregion

		#region Class EventHandles
		public static event EventHandler HintHidden;
		public static event EventHandler FileItemSelected;
		#endregion

		#region UI Event Handlers
		void FileZoomWindow_Paint(object sender, PaintEventArgs e) {
			RepaintWindow(e.Graphics);
		}
		/// <summary>
		/// Rebuilds the solution bar for the file and repaints both the bar and this strip at once.
		/// It then shows FileHint at the cell's left edge, level with the window's top, and raises
		/// FileItemSelected.
		/// </summary>
		void OnActiveFileChanged(File file, Rectangle fileRect) {
			_Manager.InitSolutionPainter(file.SourceFile);
			_Manager.RepaintSolutionIssuesRect();
			using(Graphics graphics = CreateGraphics()) {
				RepaintWindow(graphics);
			}
			Point hintPos = PointToScreen(fileRect.Location);
			hintPos.Y = Location.Y;
			FileHint.ShowHint(file.SourceFile, hintPos);
			if(FileItemSelected != null)
				FileItemSelected(this, new EventArgs());
		}
		/// <summary>
		/// Outside the window's bounds, as when MouseMoveTimer_Tick calls it, the cell of the
		/// current source file is used instead of the one under the cursor. Work is done only when
		/// that file differs from the last one. FileNameUnderMouse is set first, so FilePainter
		/// draws the file in the under-mouse column.
		/// </summary>
		void FileZoomWindow_MouseMove(object sender, MouseEventArgs e) {
			Rectangle fileRect = Rectangle.Empty;

			// Get file under mouse
			File file = null;
			if(Bounds.Contains(Cursor.Position)) {
				file = GetFileUnderMouse(out fileRect);
			}
			else {
				if(_SourceFile != null) {
					file = GetFileByName(_SourceFile.Name, out fileRect);
				}
			}
			if(file == null)
				return;
			if(file != _LastActiveFile) {
				SolutionPainter.FileNameUnderMouse = file.FileName;

				OnActiveFileChanged(file, fileRect);
				_LastActiveFile = file;
			}
		}
		/// <summary>
		/// Activates the clicked file in the IDE; the repaint is skipped when the window has been
		/// disposed by then.
		/// </summary>
		void FileZoomWindow_MouseClick(object sender, MouseEventArgs e) {
			Rectangle fileRect;
			File file = GetFileUnderMouse(out fileRect);
			if(file == null)
				return;
			CodeRush.File.Activate(file.FileName);
			if(!IsDisposed) {
				using(Graphics graphics = CreateGraphics()) {
					RepaintWindow(graphics);
				}
			}
		}
		/// <summary>
		/// Starts the closing countdown only in self-managing mode.
		/// </summary>
		void FileZoomWindow_MouseLeave(object sender, EventArgs e) {
			if(_ManageOurself)
				StartClosing();
		}
		void ClosingTimer_Tick(object sender, EventArgs e) {
			if(!ContainsCursor())
				HideEverything();
		}
		/// <summary>
		/// Needs two ticks. A tick that sees the cursor move arms the hover, and the next tick that
		/// finds it unmoved (about 100 ms still) handles it once. Rests over the window or above
		/// the solution bar are ignored.
		/// </summary>
		void MouseMoveTimer_Tick(object sender, EventArgs e) {
			// Mouse Moved
			if(_MousePosition != Cursor.Position) {
				_MousePosition = Cursor.Position;
				_WaitingForMouseHover = true;
				return;
			}

			// Mouse Linger
			if (_WaitingForMouseHover && _MousePosition == Cursor.Position)
			{
				_WaitingForMouseHover = false;
				if (Bounds.Contains(_MousePosition) || _MousePosition.Y < _SolutionRect.Y)
				{
					return;
				}

				// Looks up the bar element at the cursor's x relative to the bar. Only a source
				// file other than the current one refills the window, and the synthetic mouse move
				// then selects that file's cell.
				SourceFile hoverFile = SolutionPainter.GetElement(_MousePosition.X - _SolutionRect.X, 1) as SourceFile;
				if (hoverFile == null)
				{
					return;
				}
				if (_SourceFile != hoverFile)
				{
					ShowWindow(_Manager, hoverFile);
					FileZoomWindow_MouseMove(this, new MouseEventArgs(MouseButtons.Left, 0, 0, 0, 0));
				}
			}
		}
        #endregion
        /// <summary>
        /// Reloads options only when the code issues page is among the changed pages; the new
        /// values are read by the next InitWindow.
        /// </summary>
        void EventNexus_OptionsChanged(OptionsChangedEventArgs ea) {
			if(ea.OptionsPages.Contains(typeof(OptCodeIssues))) {
				SetOptions();
			}
		}
	}
}
