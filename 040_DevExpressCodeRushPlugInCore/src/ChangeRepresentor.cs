using System;
using System.Drawing;
using System.IO;
using System.Collections;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using CodeRushCore = DevExpress.CodeRush.Core.CodeRush;

namespace DevExpress.CodeRush.PlugInCore
{
	/// <summary>
	/// Drives a modal TextChangeSelector over a list of pending document changes, applying them one
	/// by one or all at once and restoring or marking the caret when the session ends.
	/// </summary>
	public class ChangeRepresentor : Component, ISupportInitialize
	{
		private enum SourceControlOperation { SkipFile, MakeWriteable, CheckOut };

		#region ISupportInitialize Members

		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
				FinalizeVariables();
			}
			base.Dispose( disposing );
		}

		void System.ComponentModel.ISupportInitialize.BeginInit()
		{
		}

		void System.ComponentModel.ISupportInitialize.EndInit()
		{
		}

		#endregion

		#region Initialization
		private System.ComponentModel.Container components;

		public ChangeRepresentor(System.ComponentModel.IContainer container)
		{
			container.Add(this);
			InitializeComponent();
			InitializeVariables();
			InitializeSelector();
		}

		public ChangeRepresentor()
		{
			InitializeComponent();
			InitializeVariables();
			InitializeSelector();
		}

		private void InitializeVariables()
		{
			_ActiveChangeNumber = -1;
			_IsPaused = false;
			_DocChangeElements  = new IDocChangeElementCollection();
			_MofifiedElements = new IDocChangeElementCollection();
			_LeaveMarkers = false;
		}

		private void FinalizeVariables()
		{
			_DocChangeElements  = null;
			_MofifiedElements = null;
		}

		/// <summary>
		/// Wires every selector event to this component and forces modal mode; a null selector
		/// (from an overridden CreateSelector) leaves the component unwired but usable.
		/// </summary>
		private void InitializeSelector(TextChangeSelector selector)
		{
			if (null == selector)
				return;
			selector.IsModalMode = true;
			selector.ShowNextCall				+= new TextChangeSelectorMovedEventHandler(_Selector_ShowNextCall);
			selector.ShowPreviousCall			+= new TextChangeSelectorMovedEventHandler(_Selector_ShowPreviousCall);
			selector.Commited					+= new TextChangeSelectorMovedEventHandler(_Selector_Commited);
			selector.AllCommited				+= new EventHandler(_Selector_AllCommited);
			selector.LastChangeCommited			+= new TextChangeSelectorMovedEventHandler(_Selector_LastChangeCommited);
			selector.Canceled					+= new EventHandler(_Selector_Canceled);
			selector.Suspended					+= new EventHandler(_Selector_Suspended);
			selector.Resumed					+= new EventHandler(_Selector_Resumed);
			selector.Stopped					+= new EventHandler(_Selector_Stopped);
		}

		private void InitializeSelector()
		{
			_Selector = CreateSelector();
			InitializeSelector(_Selector);
		}

		#endregion

		#region Destructors
		private void CleanUp()
		{
			if (null != _DocChangeElements)
				_DocChangeElements.Clear();
		}
		#endregion

		#region Utils
		private TextDocument GetTextDocument(string fullName)
		{
			TextDocument result = null;
			try
			{
				foreach (TextDocument txtDoc in CodeRushCore.Documents.AllTextDocuments)
				{
					if (txtDoc.FullName == fullName)
					{
						result = txtDoc;
						break;
					}
				}
			}
			catch(Exception e)
			{
				Log.SendError(string.Format("ChangeRepresentor : exception during getting AllTextDocuments (ChangeRepresentor\\GetTextDocument) {0}", e.Message));
			}
			return result;
		}

		private void ActivateDocument(string documentFullName)
		{
			if (null == documentFullName || documentFullName == string.Empty)
				return;
			try
			{
				CodeRushCore.File.Activate(documentFullName);
			}
			catch
			{
				Log.SendError(string.Format("ChangeRepresentor : can not activate closed text document {0}", documentFullName));
			}
		}

		private ArrayList FilterDocChangeElements( string documentFullName )
		{
			ArrayList result = new ArrayList();
			if (null == documentFullName || documentFullName == string.Empty)
				return result;
			for (int i = 0; i < _DocChangeElements.Count; i++)
			{
				IDocChangeElement docChangeElement = _DocChangeElements[i];
				if (null == docChangeElement)
					continue;
				if (docChangeElement.DocumentFullName != documentFullName)
					continue;
				result.Add(docChangeElement);
			}
			return result;
		}

		private void RefreshChangesDocument(ArrayList docElements, TextDocument newTextDocument)
		{
			if (null == docElements || docElements.Count == 0 || null == newTextDocument)
				return;
			for (int i = 0; i < docElements.Count; i++)
			{
				IDocChangeElement changeElement = docElements[i] as IDocChangeElement;
				if (null != changeElement)
					changeElement.RefreshDocument(newTextDocument);
			}
		}

		private void RefreshChangesDocumentIfNeeded(IDocChangeElement change)
		{
			// Only changes whose document was closed or replaced need rebinding; in-memory changes
			// on a still-valid document return early.
			if ((null == change) || (!change.IsDiscChange && change.DocumentIsValid))
				return;
			// The file is activated first so that it is open and appears among AllTextDocuments
			// before the lookup below.
			ActivateDocument( change.DocumentFullName );
			TextDocument newDocument = GetTextDocument( change.DocumentFullName );
			if (null == newDocument)
				return;
			// Every change in the same file is rebound, not just this one, so later changes in
			// that file do not repeat the activation.
			ArrayList selectedChanges = FilterDocChangeElements( change.DocumentFullName );
			RefreshChangesDocument( selectedChanges, newDocument);
		}

		private bool ChangeDocument(Document document)
		{
			if ( null == document)
				return false;
			if (CodeRushCore.Documents.Active == document)
				return true;
			bool result = true;
			try
			{
				CodeRushCore.File.Activate( document.FullName );
			}
			catch
			{
				Log.SendError("ChangeRepresentor : can not activate text document.");
				result = false;
			}
			return result;
		}

		private bool ChangeCaretPos( SourceRange range )
		{
			if( range == SourceRange.Empty )
				return false;
			bool result = true;
			try
			{
				TextView activeTextView = CodeRushCore.Documents.ActiveTextView;
				activeTextView.ShowText( range );
			}
			catch
			{
				result = false;
				Log.SendError("ChangeRepresentor : can not change caret pos.");
			}
			return result;
		}

		private bool ArrtHaveReadOnlyFlag( FileAttributes attr )
		{
			return ((attr & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);
		}

		private bool MakeDocumentWriteable(TextDocument document)
		{
			if (null == document)
				return false;
			string fullName = document.FullName;
			if (null == fullName || fullName == string.Empty || !File.Exists(fullName))
				return false;
			// Files that are already writable return true without touching their attributes.
			FileAttributes attr = File.GetAttributes(fullName);
			if (!ArrtHaveReadOnlyFlag(attr))
				return true;
			try
			{
				// Only the read-only bit is cleared; other attributes such as hidden or archive
				// are kept.
				attr = attr & (~FileAttributes.ReadOnly);
				File.SetAttributes(fullName, attr);
			}
			catch
			{
				return false;
			}
			return true;
		}

		private bool CheckOutDocument(TextDocument document)
		{
			if (!SCCUtils.DocumentIsUnderSourceControl(document))
				return true;
			// A controlled file that cannot be checked out is still made writable and reported as
			// success, so its change still goes ahead.
			if (!SCCUtils.GetDocumentCheckOutAbility(document))
			{
				MakeDocumentWriteable(document);
				return true;
			}
			return SCCUtils.CheckOutDocument(document);
		}

		private bool CheckOutDocumentIfNeeded(TextDocument document, SourceControlOperation sccOperation)
		{
			if (null == document)
				return false;
			if (SourceControlOperation.CheckOut == sccOperation)
			{
				return CheckOutDocument(document);
			}
			if (SourceControlOperation.MakeWriteable == sccOperation)
			{
				return MakeDocumentWriteable(document);
			}
			// SkipFile, or any other value, lets the change proceed without touching the file.
			return true;
		}

		private void RemoveUnavailableDocElements(NodeList files)
		{
			if (null == files || files.Count == 0)
				return;
			for (int i = 0; i < files.Count; i++)
			{
				SourceFile sf = files[i] as SourceFile;
				if (null == sf)
					continue;
				_DocChangeElements.RemoveByFullName( sf.Name );
			}
		}

		private NodeList GetDocumentFies()
		{
			NodeList result = new NodeList();
			if (null == _DocChangeElements || _DocChangeElements.Count == 0)
				return result;
			for (int i = 0; i < _DocChangeElements.Count; i++)
			{
				if (_DocChangeElements[i].FileNode != null)
					result.Add( _DocChangeElements[i].FileNode );
			}
			return result;
		}

		/// <summary>
		/// The list of files chosen for check-out is discarded; only the dialog's accept or decline
		/// result is used.
		/// </summary>
		private bool ActivateSourceControlDialog(Point location, NodeList files)
		{
			SourceControlDialog selDlg = CreateSourceControlDialog();
			NodeList needToCheckOut;
			return selDlg.Activate( location, files, out needToCheckOut);
		}

		private bool FilterFilesUnderSourceControl()
		{
			NodeList files = GetDocumentFies();
			Point loc = _Selector.Location;
			bool result = ActivateSourceControlDialog( loc, files );
			return result;
		}

		private void SaveCaretPos()
		{
			// Cleared first so that a failed capture leaves no stale position for a later restore
			// or marker.
			_InitialCaretPos = null;
			TextDocument textDoc = CodeRushCore.Documents.ActiveTextDocument;
			TextView activeTextView = CodeRushCore.Documents.ActiveTextView;
			if (null == textDoc || null == activeTextView)
				return;
			SourcePoint pt = CodeRushCore.Caret.SourcePoint;
			if (pt.IsEmpty)
				return;
			_InitialCaretPos = CodeRushCore.EditPoints.New( textDoc, pt, "ChangeRepresentor: Initial Care Position" );
			_ViewPosition = activeTextView.GetPosition();
		}

		private void LeaveMarker()
		{
			if (_InitialCaretPos == null || null == _InitialCaretPos.TextDocument)
				return;
			CodeRushCore.Markers.Drop( _InitialCaretPos.TextDocument, _InitialCaretPos.ToSourcePoint(), MarkerStyle.Bookmark);
		}

		private void RestoreInitialCaretPos()
		{
			if (_InitialCaretPos == null || null == _InitialCaretPos.TextDocument)
				return;
			PlaceCaret(_InitialCaretPos.TextDocument, _InitialCaretPos.ToSourcePoint());
			if (_ViewPosition != null)
				_ViewPosition.Restore();
		}

		private void PlaceCaret(TextDocument document, SourcePoint point)
		{
			if (point.IsEmpty || document == null || document.IsDisposed || document.FullName == null || document.FullName == string.Empty)
				return;
			if (CodeRushCore.Documents.ActiveTextDocument != document)
				CodeRushCore.File.Activate(document.FullName); 
			TextView activeTextView = CodeRushCore.Documents.ActiveTextView;
			if (activeTextView == null)
				return;
			activeTextView.Caret.MoveTo(point);
			// The caret is moved before scrolling, and the view scrolls only when the target line
			// is off screen.
			if (activeTextView != null && !activeTextView.Lines.IsVisible(point.Line))
				activeTextView.ShowText(point.Line);
		}

		private void LeaveCaretAtRecord(TextChangeArgs changeArgs)
		{
			if (null == changeArgs)
				return;
			PlaceCaret(changeArgs.Document, changeArgs.Range.Start);
		}

		private void LeaveCaretAtCurrentRecord()
		{
			TextChangeArgs textChangeArgs = GetActiveTextChangeArgs();
			if (null != textChangeArgs)
				LeaveCaretAtRecord(textChangeArgs);
		}
		#endregion

		#region SelectorHandling
		private TextChangeArgs GetTextChangeArgs(IDocChangeElement change)
		{
			if (null == change)
				return null;
			RefreshChangesDocumentIfNeeded( change );
			TextChangeArgs result = change.GetTextChangeArgs();
			return result;
		}

		private TextChangeArgs GetTextChangeArgs(int elementNumber)
		{
			// Out-of-range indexes, including -1 before the first Start and any index into an
			// empty list, return null.
			if (elementNumber < 0 || elementNumber > _DocChangeElements.Count - 1)
				return null;
			return GetTextChangeArgs(_DocChangeElements[elementNumber]);
		}

		private TextChangeArgs GetActiveTextChangeArgs()
		{
			return GetTextChangeArgs(_ActiveChangeNumber);
		}

		private void SelectPriorDocChangeElement()
		{
			// Clamped to 0, so stepping back from the first change stays on it.
			_ActiveChangeNumber--;
			if (_ActiveChangeNumber < 0)
				_ActiveChangeNumber = 0;
		}

		private void SelectNextDocChangeElement()
		{
			_ActiveChangeNumber++;
			// Clamped to the last index, so with 3 changes the index stays at 2. With an empty
			// list it becomes -1, which GetTextChangeArgs treats as no change.
			if (_ActiveChangeNumber > _DocChangeElements.Count - 1)
				_ActiveChangeNumber = _DocChangeElements.Count - 1;
		}

		private void SelectNearestDocChangeElement(MoveDirection direction)
		{
			if (MoveDirection.Back == direction)
				SelectPriorDocChangeElement();
			else if (MoveDirection.Forward == direction)
				SelectNextDocChangeElement();
		}

		private void CopyTextChangeArgs(TextChangeArgs srcArgs, TextChangeArgs destArgs)
		{
			if (null == srcArgs || null == destArgs)
				return;
			destArgs.Range			= srcArgs.Range;
			destArgs.NewText		= srcArgs.NewText;
			destArgs.Document		= srcArgs.Document;
			destArgs.TextWasChanged	= srcArgs.TextWasChanged;
		}

		/// <summary>
		/// For the duration of one apply, every other change in the same document is made fully
		/// pushable so that it shifts with the edit. EndUpdate must follow to restore their push
		/// options.
		/// </summary>
		private void BeginUpdate(IDocChangeElement element)
		{
			_MofifiedElements.Clear();
			for( int i = 0; i < _DocChangeElements.Count; i++ )
			{
				IDocChangeElement curElement = _DocChangeElements[i];
				if (null == curElement)
					continue;
				if (curElement == element)
					continue;
				if (null == curElement.Document)
					continue;
				// A change without a document matches nothing, so no other element is modified.
				if (null == element.Document || curElement.Document != element.Document)
					continue;
				curElement.MakeTotallyPushable();
				_MofifiedElements.Add(curElement);
			}
		}

		private void EndUpdate()
		{
			if (null == _MofifiedElements || _MofifiedElements.Count == 0)
				return;
			try
			{
				for (int i = 0; i < _MofifiedElements.Count; i++)
				{
					IDocChangeElement curElement = _MofifiedElements[i];
					if (null == curElement)
						continue;
					curElement.RestoreDefaultPushOptions();
				}
			}
			finally
			{
				_MofifiedElements.Clear();
			}
		}

		private void LeaveMarkerAtChangeElement(IDocChangeElement element)
		{
			if (null == element)
				return;
			// Reads the arguments without RefreshChangesDocumentIfNeeded, so the marker lands
			// wherever the element currently points.
			TextChangeArgs textEditChangeArgs = element.GetTextChangeArgs();
			if (null == textEditChangeArgs.Document || textEditChangeArgs.Range.IsEmpty)
				return;
			CodeRushCore.Markers.Drop(textEditChangeArgs.Document, textEditChangeArgs.Range.Start, MarkerStyle.Bookmark );
		}

		private void ExecuteCustomDocChangeElement(IDocChangeElement element)
		{
			ExecuteCustomDocChangeElement(element, null, SourceControlOperation.CheckOut);
		}

		private void ExecuteCustomDocChangeElement(IDocChangeElement element, DocChangeContext context, SourceControlOperation sccOperation)
		{
			// If check-out or making the file writable fails, the change is skipped quietly, and
			// no marker is dropped for it.
			if ( null == element || (!CheckOutDocumentIfNeeded(element.Document, sccOperation)) )
				return;
			try
			{
				element.ApplyChanges( context );
			}
			finally
			{
				if (_LeaveMarkers)
					LeaveMarkerAtChangeElement(element);
			}
		}

		private void ApplyActiveDocChangeElement()
		{
			ApplyDocChangeElement(_ActiveChangeNumber);
		}

		private void ApplyDocChangeElement(int elementNumber)
		{
			if (elementNumber < 0 || elementNumber > _DocChangeElements.Count - 1)
				return;
			ApplyDocChangeElement(_DocChangeElements[elementNumber]);
		}

		private void ApplyDocChangeElement(IDocChangeElement element)
		{
			if (null == element)
				return;
			// Wraps the edit in one compound action so that a single undo reverts it.
			using (element.Document.NewCompoundAction ("Selector : apply current change"))
			{
				BeginUpdate(element);
				try
				{
					ExecuteCustomDocChangeElement(element);
				}
				finally
				{
					EndUpdate();
				}
			}
		}

		private void ApplyAllChanges()
		{
			// If the user declines the source control dialog, nothing is applied.
			if (!FilterFilesUnderSourceControl())
				return;
			// One context is shared across all elements so that each one can see what earlier ones
			// applied in this pass.
			DocChangeContext changeContext = new DocChangeContext();
			for(int i = 0; i < _DocChangeElements.Count; i++)
			{
				IDocChangeElement dce = _DocChangeElements[i];
				if (null == dce)
					continue;
				RefreshChangesDocumentIfNeeded( dce );
				ChangeDocument( dce.Document );
				using (dce.Document.NewCompoundAction ($"Selector : apply change {i}"))
				{
					// The dialog above already dealt with check-out, so here files are only made
					// writable.
					ExecuteCustomDocChangeElement(dce, changeContext, SourceControlOperation.MakeWriteable);
				}
			}
		}

		private FileChangeCollection FormFileChanges(IDocChangeElementCollection docChanges)
		{
			FileChangeCollection files = new FileChangeCollection();
			int count = docChanges.Count;
			DocChangeContext context = new DocChangeContext();
			for(int i = 0; i < count; i++)
			{
				// Each element adds its file changes through the shared context; a null result
				// contributes nothing.
				FileChangeCollection docFiles = docChanges[i].FormFileChanges( context );
				if (null != docFiles)
					files.AddRange(docFiles);
			}
			return files;
		}

		private void ApplyAllChanges_New()
		{
			FileChangeCollection files = FormFileChanges( _DocChangeElements );
			if (null != files)
				CodeRushCore.File.ApplyChanges(files, true);
		}

		private void RefreshDocChangeElements(IDocChangeElementCollection docChangeElements )
		{
			_DocChangeElements.Clear();
			if (null == docChangeElements || docChangeElements.Count == 0)
				return;
			_DocChangeElements.AddRange( docChangeElements );
		}

		protected void InternalStart(IDocChangeElementCollection docChangeElements)
		{
			// The index is reset before the list is replaced. An empty or null collection leaves
			// the selector unstarted, yet Start still raises Started.
			_ActiveChangeNumber  = 0;
			// The caret is captured before anything is activated, so Stopped can return the user
			// to where they began.
			SaveCaretPos();
			RefreshDocChangeElements( docChangeElements );
			TextChangeArgs firstArgs = GetActiveTextChangeArgs();
			if (null == firstArgs || _DocChangeElements.Count == 0)
				return;
			_Selector.Start(firstArgs.Document, _DocChangeElements.Count, firstArgs.Range, firstArgs.NewText);
		}

		private void SuspendChanges()
		{
			_IsPaused = true;
		}

		private void ResumeChanges()
		{
			_IsPaused = false;
		}
		#endregion

		#region Properties
		public bool IsPaused 
		{
			get { return _IsPaused; }
			set { _IsPaused = value;}
		}

		public bool LeaveMarkers 
		{
			get { return _LeaveMarkers; }
			set { _LeaveMarkers = value; }
		}
		#endregion

		#region Events
		public event EventHandler Started;
		public event EventHandler Cancel;
		public event EventHandler Stopped;
		public event ChangeRepresentorPrepareEventHandler PrepareForStart;
		#endregion

		#region Virtuals
		protected virtual SourceControlDialog CreateSourceControlDialog()
		{
			return new SourceControlDialog();
		}

		protected virtual TextChangeSelector CreateSelector()
		{
			return new TextChangeSelector();
		}

		protected bool OnPrepareForStart(out IDocChangeElementCollection docChanges)
		{
			docChanges = null;
			PrepareForStart?.Invoke( this, out docChanges );
			// Reports true only for a non-empty collection, so Start() raises no Started event
			// when there is nothing to show.
			return (null != docChanges) && (docChanges.Count > 0);
		}

		protected virtual void OnStarted()
		{
			Started?.Invoke(this, new EventArgs());
		}

		protected virtual void OnCancel()
		{
			// On cancel the caret stays at the change being shown rather than going back to its
			// start, and the start point gets a numbered bookmark instead.
			LeaveCaretAtCurrentRecord();
			LeaveMarker();
			CleanUp();
			Cancel?.Invoke(this, new EventArgs());
		}

		protected virtual void OnStopped()
		{
			RestoreInitialCaretPos();
			CleanUp();
			Stopped?.Invoke(this, new EventArgs());
		}
		#endregion

		#region Methods
		public void Start()
		{
			if (OnPrepareForStart(out IDocChangeElementCollection docChanges))
			{
				InternalStart(docChanges);
				OnStarted();
			}
		}

		public void Start( IDocChangeElementCollection documentChanges )
		{
			InternalStart( documentChanges );
			OnStarted();
		}

		public void Stop()
		{
			_Selector.Stop();
		}
		#endregion

		#region Selector Handling
		private void _Selector_ShowNextCall(object sender, TextChangeArgs ea)
		{
			SelectNextDocChangeElement();
			CopyTextChangeArgs(GetActiveTextChangeArgs(), ea);
		}

		private void _Selector_ShowPreviousCall(object sender, TextChangeArgs ea)
		{
			SelectPriorDocChangeElement();
			CopyTextChangeArgs(GetActiveTextChangeArgs(), ea);
		}

		private void _Selector_Commited(object sender, TextChangeArgs ea)
		{
			// A change the selector flags as mispositioned is not applied, yet the selection still
			// moves on to the next one.
			if (!_Selector.PositionIsWrong)
				ApplyActiveDocChangeElement();
			// Moving next on the last change keeps the same index, so the selector receives that
			// change's arguments again.
			SelectNextDocChangeElement();
			CopyTextChangeArgs(GetActiveTextChangeArgs(), ea);
		}

		private void _Selector_LastChangeCommited(object sender, TextChangeArgs ea)
		{
			// do nothing
		}

		private void _Selector_AllCommited(object sender, EventArgs e)
		{
			ApplyAllChanges();
		}

		private void _Selector_Canceled(object sender, EventArgs e)
		{
			OnCancel();
		}

		private void _Selector_Suspended(object sender, EventArgs e)
		{
			SuspendChanges();
		}

		private void _Selector_Resumed(object sender, EventArgs e)
		{
			ResumeChanges();
		}

		private void _Selector_Stopped(object sender, EventArgs e)
		{
			OnStopped();
		}
		#endregion

		#region Members
		private IDocChangeElementCollection _DocChangeElements;
		private IDocChangeElementCollection _MofifiedElements;
		private TextChangeSelector _Selector;
		private int _ActiveChangeNumber;
		private bool _IsPaused;
		private bool _LeaveMarkers;
		private EditPoint _InitialCaretPos;
		private ViewPosition _ViewPosition;
		#endregion
	}
}
