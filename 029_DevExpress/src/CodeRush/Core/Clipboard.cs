/*
 * Snapshots the clipboard text together with the editor state at the moment it changed, and
 * watches the system clipboard so a new snapshot is taken on each change. ClipboardMonitor creates
 * a hidden ClipboardWindow once ZenmeRixLoaded fires, and the window registers either as a
 * clipboard format listener or as a clipboard viewer, depending on the OS version. Each change
 * message calls DoChange. DoChange builds a ClipboardEntry, raises ClipboardChanged unless the
 * lock count is above zero, then stores a clone as the last entry. Copy and cut commands record
 * the last operation beforehand so the next entry picks it up, and closing a document releases the
 * last entry's anchor.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Core;
using Version = System.Version;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Holds one clipboard snapshot. The public constructor fills every field once through
	/// UpdateFields; afterwards only SetLastOperation, DocumentClosed and Dispose change the state.
	/// </summary>
	public sealed class ClipboardEntry : DisposableObject, ICloneable
	{
		private string _Text;
		private string _BestGuessType;
		private string _LanguageID;
		private DateTime _Time;
		private SourceLocation _Source;
		private ClipboardOperation _Operation;
		private bool _FromIDE;
		/// <summary>
		/// Owned by this entry: Dispose and DocumentClosed dispose it, so it must not be shared
		/// with another entry.
		/// </summary>
		private EditPoint _Anchor;
		private Document _Document;
		private bool _HoldsArrayType;
		private bool _HoldsMethodName;
		private bool _HoldsImplicitVariableName;
		private string _ElementFullTypeName;
		private string _ElementPropertyName;
		private string _ArrayBaseType;
		/// <summary>
		/// Resolved element for the guessed type; when null, the Type property falls back to a
		/// lookup by name.
		/// </summary>
		private DevExpress.CodeRush.StructuralParser.ITypeElement _BestGuesTypeElement;
		private DevExpress.CodeRush.StructuralParser.IAliasDeclaration _AliasElement;

		/// <summary>
		/// Strings, flags and parser elements are shared by reference, and _Document is shared too.
		/// Source and Anchor are taken from their own Clone methods instead, because disposing one
		/// entry disposes its anchor.
		/// </summary>
		private ClipboardEntry(ClipboardEntry entry)
		{
			_Text = entry._Text;
			_BestGuessType = entry._BestGuessType;
			_LanguageID = entry._LanguageID;
			_Time = entry._Time;
			if (entry._Source != null)
				_Source = entry._Source.Clone();
			_Operation = entry._Operation;
			_FromIDE = entry._FromIDE;
			_HoldsArrayType = entry._HoldsArrayType;
			_HoldsMethodName = entry._HoldsMethodName;
			_HoldsImplicitVariableName = entry._HoldsImplicitVariableName;
			if (entry._Anchor != null)
				_Anchor = entry._Anchor.Clone();
			_Document = entry._Document;
			_ElementFullTypeName = entry._ElementFullTypeName;
			_ElementPropertyName = entry._ElementPropertyName;
			_ArrayBaseType = entry._ArrayBaseType;
			_BestGuesTypeElement = entry._BestGuesTypeElement;
			_AliasElement = entry._AliasElement;
		}

		/// <summary>
		/// UpdateFields does not read _Operation, so assigning the operation afterwards is enough.
		/// </summary>
		public ClipboardEntry(ClipboardOperation operation)
		{
			UpdateFields();
			_Operation = operation;
		}

		public ClipboardEntry()
			: this(ClipboardOperation.Unknown)
		{
		}

		/// <summary>
		/// Create an EditPoint that remains synchronized with the document
		/// as it is edited, for use later in finding the original location in
		/// the document where this clipboard entry came from.
		/// </summary>
		private void UpdateAnchorField()
		{
			// Without an active IDE and a focused editor, _Anchor and _Document keep their
			// defaults, so HasAnchor and HasDocument report false.
			if (!_FromIDE)
				return;
			if (!CodeRush.Editor.HasFocus)
				return;
			_Document = CodeRush.Documents.Active;
			TextView textView = CodeRush.TextViews.Active;
			if (textView != null)
				_Anchor = CodeRush.EditPoints.New(textView.TextDocument, textView.Selection.StartSourcePoint, "ClipboardEntry Anchor");
			else
				_Anchor = null;
		}

		private void UpdateSourceField()
		{
			// Reset first so an entry taken outside the IDE, or without editor focus, reports
			// HasSource false.
			_Source = null;
			if (FromIDE)
				if (CodeRush.Editor.HasFocus)
				_Source = CodeRush.Location.Current;
		}

		private void UpdateLanguageIDField()
		{
			// Entries from outside the IDE carry an empty language ID rather than null.
			_LanguageID = String.Empty;
			if (FromIDE)
				_LanguageID = CodeRush.Language.Active;
		}

		/// <summary>
		/// Turns ResolveAliases on, then asks the resolver for the declaration of the parent's Type
		/// and keeps it only if it is an alias declaration. Returns null when the parent is not
		/// IHasType or has no type. The finally block restores the saved option even if resolution
		/// throws.
		/// </summary>
		private DevExpress.CodeRush.StructuralParser.IAliasDeclaration GetAlias(StructuralParser.IExpression typeReference)
		{
			bool save = StructuralParser.ParserServices.SourceTreeResolver.Options.ResolveAliases;
			StructuralParser.ParserServices.SourceTreeResolver.Options.ResolveAliases = true;
			try
			{
				DevExpress.CodeRush.StructuralParser.IHasType lhsExpression = typeReference.Parent as StructuralParser.IHasType;
				if (lhsExpression != null)
					if (lhsExpression.Type != null)
						return DevExpress.CodeRush.StructuralParser.ParserServices.SourceTreeResolver.GetDeclaration(lhsExpression.Type) as DevExpress.CodeRush.StructuralParser.IAliasDeclaration;
					else
						return null;
				else
					return null;
			}
			finally
			{
				StructuralParser.ParserServices.SourceTreeResolver.Options.ResolveAliases = save;
			}
		}

		private void SetBestGuessType(string ident)
		{
			// Reparsing first makes Source.Active reflect the current buffer rather than a stale
			// tree.
			CodeRush.Source.ParseIfTextChanged();
			DevExpress.CodeRush.StructuralParser.IElement activeElement = CodeRush.Source.Active;
			DevExpress.CodeRush.StructuralParser.ITypeElement activeType = activeElement as DevExpress.CodeRush.StructuralParser.ITypeElement;
			// When the active element is a type element it is used directly. Otherwise only a type
			// reference whose name equals the trimmed clipboard text is resolved. For example,
			// copying "Foo" with the caret on a reference named Foo yields Foo's type and any
			// alias behind it.
			if (activeType == null)
			{
				StructuralParser.ITypeReferenceExpression activeTypeRef = activeElement as StructuralParser.ITypeReferenceExpression;
				if (activeTypeRef != null)
					if (activeTypeRef.Name == ident)
					{
						activeType = activeTypeRef.Resolve(DevExpress.CodeRush.StructuralParser.ParserServices.SourceTreeResolver) as DevExpress.CodeRush.StructuralParser.ITypeElement;
						_AliasElement = GetAlias(activeTypeRef);

					}
			}
			// Nothing resolved: both best-guess fields stay as the caller reset them, which
			// triggers the caller's fallback.
			if (activeType == null)
				return;
			_BestGuessType = activeType.FullName;
			_BestGuesTypeElement = activeType;
		}

		private void UpdateBestGuessTypeField()
		{
			// Both fields are reset so every early return leaves an empty guess, which Type and
			// ToString treat as unknown.
			_BestGuessType = String.Empty;
			_BestGuesTypeElement = null;
			if (String.IsNullOrEmpty(_Text))
				return;
			string currentIdentifier = _Text.Trim();
			if (String.IsNullOrEmpty(currentIdentifier))
				return;
			if (!_FromIDE)
				return;
			if (CodeRush.Documents == null)
				return;
			if (CodeRush.Documents.Active == null)
				return;

			SetBestGuessType(currentIdentifier);
			// Fallback path: resolve an expression in the editor context instead. A resolved type
			// supplies its short Name here, not the FullName used by SetBestGuessType. An
			// unresolved one falls back to GetTypeName on the raw identifier.
			if (String.IsNullOrEmpty(_BestGuessType))
			{
				DevExpress.CodeRush.StructuralParser.Expression expression = GetActiveExpression(currentIdentifier);
				if (expression == null)
					return;
				DevExpress.CodeRush.StructuralParser.ITypeElement resolution = expression.Resolve(DevExpress.CodeRush.StructuralParser.ParserServices.SourceTreeResolver) as DevExpress.CodeRush.StructuralParser.ITypeElement;
				// This assignment replaces any alias recorded by SetBestGuessType, even with null.
				_AliasElement = GetAlias(expression);
				if (resolution == null)
					_BestGuessType = CodeRush.Source.GetTypeName(currentIdentifier);
				else
				{
					_BestGuessType = resolution.Name;
					_BestGuesTypeElement = StructuralParser.LiteModelUtils.FindElementInSnapshotStructure(resolution) as StructuralParser.ITypeElement;
				}
			}
		}

		/// <summary>
		/// An active element that is already an expression is returned as is. Otherwise the
		/// clipboard text is parsed and parented to the active element, so resolution happens in
		/// that scope.
		/// </summary>
		private StructuralParser.Expression GetActiveExpression(string currentIdentifier)
		{
			StructuralParser.LanguageElement canResolve = CodeRush.Source != null ? CodeRush.Source.Active : null;
			if (canResolve == null)
				return null;
			StructuralParser.Expression expression = canResolve as StructuralParser.Expression;
			if (expression == null)
			{
				expression = CodeRush.Language.ParseExpression(currentIdentifier);
				if (expression != null)
					expression.SetParent(canResolve);
			}
			return expression;
		}

		/// <summary>
		/// Tries the clipboard text itself as a reference expression first. Failing that, it starts
		/// from the active reference and climbs while the parent is also a reference, returning the
		/// outermost one.
		/// </summary>
		private StructuralParser.ElementReferenceExpression GetTopReferenceExpression()
		{
			StructuralParser.ElementReferenceExpression activeReference = CodeRush.Language.ParseExpression(this.Text) as StructuralParser.ElementReferenceExpression;
			if (activeReference != null)
				return activeReference;
			activeReference = CodeRush.Source.Active as StructuralParser.ElementReferenceExpression;
			while (activeReference != null)
				if (activeReference.Parent is StructuralParser.ElementReferenceExpression)
					activeReference = (StructuralParser.ElementReferenceExpression)activeReference.Parent;
				else
					return activeReference;
			return null;
		}

		/// <summary>
		/// propertyName is the top reference's own name and qualifierName is its qualifier's name.
		/// Either stays empty when missing, including when the qualifier is not an element
		/// reference.
		/// </summary>
		private void GetReferenceQualifierNamesFromActiveReference(out string propertyName, out string qualifierName)
		{
			propertyName = String.Empty;
			qualifierName = String.Empty;
			StructuralParser.ElementReferenceExpression activeReference = GetTopReferenceExpression();
			if (activeReference == null)
				return;
			propertyName = activeReference.Name;
			StructuralParser.ElementReferenceExpression qualifierReference = activeReference.Qualifier as StructuralParser.ElementReferenceExpression;
			if (qualifierReference == null)
				return;
			qualifierName = qualifierReference.Name;
		}

		private void GetReferenceQualifierNames(out string propertyName, out string qualifierName)
		{
			propertyName = String.Empty;
			qualifierName = String.Empty;
			GetReferenceQualifierNamesFromActiveReference(out propertyName, out qualifierName);
			// Both names found from the syntax tree: no text fallback is needed.
			if (!CodeRush.StrUtil.IsNullOrEmpty(propertyName) && !CodeRush.StrUtil.IsNullOrEmpty(qualifierName))
				return;
			string text = Text;
			// Splits at the last operator and skips one character after it. For example, "Foo.Bar"
			// with "." gives qualifier "Foo" and property "Bar". With no operator, any partial
			// result from the tree is kept.
			int typeAccessOperatorPosition = text.LastIndexOf(CodeRush.Language.TypeAccessOperator);
			if (typeAccessOperatorPosition == -1)
				return;
			qualifierName = text.Substring(0, typeAccessOperatorPosition);
			propertyName = text.Substring(typeAccessOperatorPosition + 1);
		}

		private void UpdateElementTypeNamesFields()
		{
			string propertyName;
			string qualifierName;
			GetReferenceQualifierNames(out propertyName, out qualifierName);
			// Both names are required; otherwise the element name fields stay null.
			if (CodeRush.StrUtil.IsNullOrEmpty(propertyName) || CodeRush.StrUtil.IsNullOrEmpty(qualifierName))
				return;
			// The qualifier counts only if it maps to a type name that FindType resolves;
			// otherwise nothing is recorded.
			string typeName = CodeRush.Source.GetTypeName(qualifierName);
			StructuralParser.ITypeElement type = CodeRush.Source.FindType(typeName);
			if (type == null)
				return;
			_ElementFullTypeName = type.FullName;
			_ElementPropertyName = propertyName;
		}

		private void UpdateHoldsArrayTypeField()
		{
			_HoldsArrayType = false;
			_ArrayBaseType = String.Empty;
			// The array check reads _BestGuessType, so it relies on UpdateBestGuessTypeField
			// having run first.
			StructuralParser.TypeReferenceExpression bestGuessTypeRef = CodeRush.Source.GetTypeRefExpression(_BestGuessType);
			if (bestGuessTypeRef == null)
				return;
			_HoldsArrayType = bestGuessTypeRef.IsArrayType;
			if (_HoldsArrayType)
			{
				// The element type of a parsed array reference is stored as generated source text.
				_ArrayBaseType = CodeRush.Language.GenerateExpressionCode(bestGuessTypeRef.BaseType);
				return;
			}
			// Basic fallback: a type name ending in "()" counts as an array, and its base type is
			// the name minus those two characters. For example, "Integer()" gives "Integer".
			if (CodeRush.Language.IsBasic)
				if (_BestGuessType != null)
				if (_BestGuessType.EndsWith("()"))
				{
					_HoldsArrayType = true;
					_ArrayBaseType = _BestGuessType.Substring(0, _BestGuessType.Length - 2);
				}
		}

		/// <summary>
		/// True when the caret is inside the active method's name, or when the active type has a
		/// member whose name equals the clipboard text exactly and that member is a method.
		/// </summary>
		private void UpdateHoldsMethodNameField()
		{
			_HoldsMethodName = false;
			StructuralParser.Method activeMethod = CodeRush.Source.ActiveMethod;
			if (activeMethod != null)
			{
				StructuralParser.SourceRange nameRange = activeMethod.NameRange;
				_HoldsMethodName = nameRange.Contains(CodeRush.Caret.SourcePoint);
			}
			if (!_HoldsMethodName)
			{
				StructuralParser.ITypeElement activeType = CodeRush.Source.ActiveType as StructuralParser.ITypeElement;
				if (activeType != null)
				{
					StructuralParser.IMethodElement method = activeType.FindMember(_Text, false) as StructuralParser.IMethodElement;
					_HoldsMethodName = method != null;
				}
			}
		}

		/// <summary>
		/// True when the caret is inside the active implicit variable's name. Otherwise it scans
		/// the active member's variables for one with the same name as the text that is implicit,
		/// stopping at the first match.
		/// </summary>
		private void UpdateHoldsImplicitVariableNameField()
		{
			_HoldsImplicitVariableName = false;
			StructuralParser.ImplicitVariable activeVariable = CodeRush.Source.ActiveDeclaration as StructuralParser.ImplicitVariable;
			if (activeVariable != null)
			{
				StructuralParser.SourceRange variableNameRange = activeVariable.NameRange;
				_HoldsImplicitVariableName = variableNameRange.Contains(CodeRush.Caret.SourcePoint) && activeVariable != null;
			}
			if (!_HoldsImplicitVariableName)
			{
				StructuralParser.Member activeMethod = CodeRush.Source.ActiveMember as StructuralParser.Member;
				if (activeMethod != null)
					foreach (StructuralParser.BaseVariable variable in activeMethod.AllVariables)
						if (variable.Name == _Text)
							if (variable is StructuralParser.ImplicitVariable)
							{
								_HoldsImplicitVariableName = true;
								break;
							}
			}
		}

		/// <summary>
		/// Text, time and the IDE flag come first because every later step reads _Text or _FromIDE.
		/// Type analysis runs only with editor focus, and best-guess type must precede the array
		/// check. Any exception is logged, and the fields not yet reached keep their defaults.
		/// </summary>
		private void UpdateFields()
		{
			try
			{
				_Text = CodeRush.Clipboard.GetText();
				_Time = DateTime.Now;
				_FromIDE = CodeRush.IDE.IsActive;
				UpdateSourceField();
				UpdateAnchorField();
				UpdateLanguageIDField();
				if (CodeRush.Editor.HasFocus)
				{
					UpdateBestGuessTypeField();
					UpdateHoldsArrayTypeField();
					UpdateHoldsMethodNameField();
					UpdateElementTypeNamesFields();
					UpdateHoldsImplicitVariableNameField();
				}
			}
			catch (Exception ex)
			{
				Log.SendException(String.Format("Exception has occured when updating fields inside {0}", this.GetType().FullName), ex);
			}
		}

		/// <summary>
		/// Disposing the anchor releases the edit point; the fields are reset to their empty
		/// values.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_Anchor != null)
				{
					_Anchor.Dispose();
					_Anchor = null;
				}
				_Document = null;
				_Text = null;
				_BestGuessType = null;
				_LanguageID = null;
				_Time = DateTime.MinValue;
				_Source = null;
				_Operation = ClipboardOperation.Unknown;
				_FromIDE = false;
			}
		}

		/// <summary>
		/// Called by the monitor when the entry's document closes. Afterwards HasDocument and
		/// HasAnchor are false, and AnchorPoint and CaretPoint return Empty.
		/// </summary>
		internal void DocumentClosed()
		{
			_Document = null;
			if (_Anchor != null)
			{
				_Anchor.Dispose();
				_Anchor = null;
			}
		}

		internal void SetLastOperation(ClipboardOperation operation)
		{
			_Operation = operation;
		}

		public override string ToString()
		{
			// An empty or null guess prints as "?".
			string type = "?";
			if (_BestGuessType != null)
				if (_BestGuessType.Length > 0)
					type = _BestGuessType;
			return
				"{" +
				String.Format("Time = {0}, FromIDE = {1}, Type = {2}, Operation = {3}, LanguageID = {4}", Time.ToShortTimeString(), FromIDE, type, Operation, LanguageID) +
				"}";
		}

		#region Accessors for public members.
		public string BestGuessType
		{ get { return _BestGuessType; } }

		public string Text
		{ get { return _Text; } }

		public DateTime Time
		{ get { return _Time; } }

		/// <summary>
		/// Each call without a stored element repeats the FindType lookup by name.
		/// </summary>
		public DevExpress.CodeRush.StructuralParser.ITypeElement Type
		{ get { return _BestGuesTypeElement != null ? _BestGuesTypeElement : CodeRush.Source.FindType(BestGuessType); } }

		public DevExpress.CodeRush.StructuralParser.IAliasDeclaration Alias
		{ get { return _AliasElement; } }

		public SourceLocation Source
		{ get { return _Source; } }

		public bool FromIDE
		{ get { return _FromIDE; } }

		public ClipboardOperation Operation
		{ get { return _Operation; } }

		public string LanguageID
		{ get { return _LanguageID; } }

		public EditPoint Anchor
		{ get { return _Anchor; } }

		/// <summary>
		/// The anchor's current position, which reflects edits made since the copy, or Empty once
		/// the anchor is gone.
		/// </summary>
		public StructuralParser.SourcePoint AnchorPoint
		{
			get 
			{ 
				if (Anchor == null)
					return StructuralParser.SourcePoint.Empty;
				else
					return new DevExpress.CodeRush.StructuralParser.SourcePoint(Anchor.Line, Anchor.Offset);
			}
		}

		/// <summary>
		/// Adds the absolute line and column distances between caret and anchor, as recorded in
		/// Source, to the anchor's current position. For example, recorded anchor 10:4, caret 12:8
		/// and anchor now at 15:4 give 17:8.
		/// </summary>
		public DevExpress.CodeRush.StructuralParser.SourcePoint CaretPoint
		{
			get 
			{ 
				if (Anchor == null)
					return DevExpress.CodeRush.StructuralParser.SourcePoint.Empty;
				else
				{
					int lineOffset = Source.CaretLine - Source.AnchorLine;
					int columnOffset = Source.CaretColumn - Source.AnchorColumn;
					return new DevExpress.CodeRush.StructuralParser.SourcePoint(Anchor.Line + Math.Abs(lineOffset), Anchor.Offset + Math.Abs(columnOffset));
				}
			}
		}

		public Document Document { get { return _Document; } }

		public bool HasAnchor { get { return _Anchor != null; } }

		public bool HasSource { get { return _Source != null; } }

		public bool HasDocument { get { return _Document != null; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string ElementFullTypeName
		{ get { return _ElementFullTypeName; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string ElementPropertyName
		{ get { return _ElementPropertyName; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public string ArrayBaseType
		{ get { return _ArrayBaseType; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool HoldsArrayType
		{ get { return _HoldsArrayType; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool HoldsImplicitVariableName
		{ get { return _HoldsImplicitVariableName; } }

		[EditorBrowsable(EditorBrowsableState.Never)]
		public bool HoldsMethodName
		{ get { return _HoldsMethodName; } }
		#endregion

		#region ICloneable Members

		object ICloneable.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Delegates to the private copy constructor; the result must be disposed separately from
		/// this entry.
		/// </summary>
		public ClipboardEntry Clone()
		{
			return new ClipboardEntry(this);
		}

		#endregion
	}

	/// <summary>
	/// Bridges clipboard window messages and IDE events to ClipboardEntry snapshots and the
	/// ClipboardChanged event.
	/// </summary>
	internal sealed class ClipboardMonitor : Monitor
	{
		#region Inner class: ClipboardWindow
		/// <summary>
		/// Hidden native window whose only job is receiving clipboard notifications and calling
		/// back into the owning monitor.
		/// </summary>
		class ClipboardWindow : NativeWindow, IDisposable, IWin32Window
		{
			private ClipboardMonitor _Monitor;
			private bool _Enabled;
			private bool _ProcessingChangeCBChain;
			private Win32.HWND _NextWindow;

			public ClipboardWindow(ClipboardMonitor aMonitor)
			{
				_Monitor = aMonitor;
				CreateParams cp = new CreateParams();
				// Named as the core's timer window is: Mono's Windows Forms sets each window's title and
				// takes no null caption.
				cp.Caption = GetType().Name;
				// The handle must exist before Enabled installs a listener, since both
				// registration APIs take this window.
				CreateHandle(cp);
			}

			/// <summary>
			/// Runs Dispose if the owner never did, so registration is still undone.
			/// </summary>
			~ClipboardWindow()
			{
				Dispose();
			}

			public void Dispose()
			{
				// Disabling first uninstalls while the handle is still valid; DestroyHandle
				// follows.
				Enabled = false;
				DestroyHandle();
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// OS version 6.0 or later uses the format listener API; earlier versions use the
			/// viewer chain. Install and Uninstall both use this test so they always pair.
			/// </summary>
			private bool CanUseAddClipboardFormatListener()
			{
				if (Environment.OSVersion.Version >= new Version(6, 0))
					return true;
				else
					return false;
			}

			private void InstallClipboardViewer()
			{
				// Set up the clipboard viewer
				_NextWindow = Win32.NativeMethods.SetClipboardViewer(this);
			}

			private void UninstallClipboardViewer()
			{
				// Remove this window from the clipboard viewer list
				try
				{
					// Hands our place in the chain to _NextWindow. Failures are only logged, and
					// the next window is cleared either way.
					Win32.NativeMethods.ChangeClipboardChain(this, _NextWindow);
				}
				catch (Exception ex)
				{
					Log.SendException("Exception thrown in call to ChangeClipboardChain...", ex);
				}
				_NextWindow = Win32.HWND.Empty;
			}

			private void InstallClipboardFormatListener()
			{
				try
				{
					// A false return is logged as an error rather than thrown, so enabling
					// continues.
					if (!Win32.NativeMethods.AddClipboardFormatListener(this))
						Log.SendError("Can not add clipboard format listener!");
				}
				catch (Exception ex)
				{
					Log.SendException(ex);
				}
			}

			private void UninstallClipboardFormatListener()
			{
				try
				{
					if (!Win32.NativeMethods.RemoveClipboardFormatListener(this))
						Log.SendError("Can not remove clipboard format listener!");
				}
				catch (Exception ex)
				{
					Log.SendException(ex);
				}
			}

			private void Install()
			{
				if (CanUseAddClipboardFormatListener())
					InstallClipboardFormatListener();
				else
					InstallClipboardViewer();
			}

			private void Uninstall()
			{
				if (CanUseAddClipboardFormatListener())
					UninstallClipboardFormatListener();
				else
					UninstallClipboardViewer();
			}

			private void ClipboardChanged()
			{
				Log.SendMsg("ClipboardChanged");
				// Every change notification ends up in the monitor's DoChange.
				_Monitor.DoChange();
			}

			private void ForwardMessage(ref Message aMsg)
			{
				// Nothing is sent when this window is last in the chain.
				if (NextWindow != Win32.HWND.Empty)
					NextWindow.SendMessage((Win32.WindowMessage)aMsg.Msg, aMsg.WParam, aMsg.LParam);
			}

			private void ForwardMessageTimeout(ref Message aMsg)
			{
				// The timeout version keeps an unresponsive next viewer from stalling this window,
				// which matters because draw notifications are forwarded on each change.
				if (NextWindow != Win32.HWND.Empty)
					NextWindow.SendMessageTimeout((Win32.WindowMessage)aMsg.Msg, aMsg.WParam, aMsg.LParam, 200);
			}

			protected override void WndProc(ref Message aMsg)
			{
				switch ((Win32.WindowMessage)aMsg.Msg)
				{
					// Destroy-clipboard, clipboard-update and draw-clipboard messages each count
					// as a change.
					case Win32.WindowMessage.WM_DESTROYCLIPBOARD:
						ClipboardChanged();
						break;
					case Win32.WindowMessage.WM_CHANGECBCHAIN:		// Old Method
						// Guards against a WM_CHANGECBCHAIN arriving while one is being handled;
						// the flag is cleared in finally, even after the inner break.
						if (_ProcessingChangeCBChain)
						{
							Log.SendError("ClipboardWindow.WndProc/WM_CHANGECBCHAIN: Recursion detected.");
							break;
						}
						_ProcessingChangeCBChain = true;
						try
						{
							// When the window leaving the chain is our next one, its successor
							// becomes our next; any other removal is passed along. A successor
							// equal to our own handle is refused to avoid a loop.
							if (aMsg.WParam == (IntPtr)(_NextWindow))
							{
								if (aMsg.LParam == this.Handle)
								{
									Log.SendError("ClipboardWindow.WndProc/WM_CHANGECBCHAIN: Attempted to set next window to ourselves.");
									break;
								}
								_NextWindow = (Win32.HWND)(aMsg.LParam);
							}
							else
								ForwardMessage(ref aMsg);
						}
						finally
						{
							_ProcessingChangeCBChain = false;
						}
						break;
					case Win32.WindowMessage.WM_CLIPBOARDUPDATE:	// New Method
						ClipboardChanged();
						break;
					case Win32.WindowMessage.WM_DRAWCLIPBOARD:		// Old Method
						ClipboardChanged();
						// The draw notification must continue down the viewer chain so later
						// viewers still see changes.
						ForwardMessageTimeout(ref aMsg);
						break;
					case Win32.WindowMessage.WM_DESTROY:		
						// Uninstalls before the handle is gone.
						Enabled = false;
						break;
					default:
						base.WndProc(ref aMsg);
						break;
				}
			}

			public bool Enabled
			{
				get { return _Enabled; }
				set 
				{
					// Same value is a no-op, so Install and Uninstall run exactly once per actual
					// state change and stay paired.
					if (_Enabled == value)
						return;
					_Enabled = value;
					if (_Enabled)
					{
						Log.SendMsg("ClipboardWindow Enabled");
						Install();
					}
					else
					{
						Log.SendMsg("ClipboardWindow Disabled");
						Uninstall();
					}
				}
			}

			public Win32.HWND NextWindow
			{ get { return _NextWindow; } }
		}
		#endregion

		private ClipboardWindow _Window;

		#region Monitor override
		protected internal override void InitializeMonitor(InitializeCause cause)
		{
			// ZenmeRixLoaded is needed only once; its handler unsubscribes itself.
			EventNexus.CommandExecuting += new CommandExecutingEventHandler(ehCommandExecuting);
			EventNexus.ZenmeRixLoaded += new ZenmeRixLoadedEventHandler(ehZenmeRixLoaded);
			EventNexus.DocumentClosing += new DocumentEventHandler(ehDocumentClosing);
		}

		protected internal override void FinalizeMonitor(FinalizeCause cause)
		{
			EventNexus.CommandExecuting -= new CommandExecutingEventHandler(ehCommandExecuting);
			EventNexus.DocumentClosing -= new DocumentEventHandler(ehDocumentClosing);
			// Disposing the window removes it from the clipboard chain or listener list before it
			// is dropped.
			if (_Window != null)
			{
				_Window.Dispose();
				_Window = null;
			}
			_ClipboardChangedArgs = null;
		}

		/// <summary>
		/// Matches a command group together with specific command IDs from two command sets. The
		/// cut test below does the same with its own IDs.
		/// </summary>
		private bool IsCopyOperation(CommandEventArgs ea)
		{
			return
				((ea.CommandGroup == (Guid)DevExpress.ZenmeRix.Interop.VisualStudioCommands.CMDSETID_StandardCommandSet97)
						&& (ea.CommandID == 15))
				||
				((ea.CommandGroup == (Guid)DevExpress.ZenmeRix.Interop.VisualStudioCommands.CMDSETID_StandardCommandSet2K)
						&& (ea.CommandID == 59));
		}

		private bool IsCutOperation(CommandEventArgs ea)
		{
			return
				((ea.CommandGroup == (Guid)DevExpress.ZenmeRix.Interop.VisualStudioCommands.CMDSETID_StandardCommandSet97)
						&& (ea.CommandID == 16))
				||
				((ea.CommandGroup == (Guid)DevExpress.ZenmeRix.Interop.VisualStudioCommands.CMDSETID_StandardCommandSet2K)
						&& (ea.CommandID == 58 || ea.CommandID == 61));
		}
		#endregion

		#region Private members
		private ClipboardChangedEventArgs _ClipboardChangedArgs;
		private int _ClipboardChangedEventLockCount;
		#endregion

		/// <summary>
		/// A single args object is reused: DoChange fills it before raising the event and clears it
		/// afterwards.
		/// </summary>
		private ClipboardChangedEventArgs ClipboardChangedArgs
		{
			get
			{
				if (_ClipboardChangedArgs == null)
					_ClipboardChangedArgs = new ClipboardChangedEventArgs();
				return _ClipboardChangedArgs;
			}
		}

		#region Event handlers
		protected internal override string Name
		{ get { return "ClipboardMonitor"; } }

		private void ehCommandExecuting(CommandExecutingEventArgs ea)
		{
			// Recorded on CodeRush.Clipboard so the next ClipboardEntry is created with this
			// operation.
			if (IsCopyOperation(ea))
				CodeRush.Clipboard.SetLastOperation(ClipboardOperation.Copy);
			else if (IsCutOperation(ea))
				CodeRush.Clipboard.SetLastOperation(ClipboardOperation.Cut);
		}

		private bool _Enabled = true;
		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; }
		}

		private void ehZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
		{
			EventNexus.ZenmeRixLoaded -= new ZenmeRixLoadedEventHandler(ehZenmeRixLoaded);
			// The lock lets the initial DoChange store the clipboard's existing content as the
			// last entry without raising ClipboardChanged. The finally block always releases it.
			LockClipboardChangedEvent();
			try
			{
				_Window = new ClipboardWindow(this);
				_Window.Enabled = true;
				Log.SendMsg("ZenmeRix clipboard window: {0}", _Window.Handle);
				DoChange();
			}
			finally
			{
				UnlockClipboardChangedEvent();
			}
		}

		private void ehDocumentClosing(DocumentEventArgs ea)
		{
			// Only the stored last entry is checked, and its anchor is released only if it belongs
			// to the closing document.
			if (CodeRush.Clipboard.LastEntry != null)
				if (CodeRush.Clipboard.LastEntry.Document == ea.Document)
					CodeRush.Clipboard.LastEntry.DocumentClosed();
		}
		#endregion

		#region Helper methods
		private void DoChange()
		{
			Log.SendMsg(">>>ClipboardMonitor.DoChange");
			// Exits early when disabled, or when the clipboard has neither text nor an object.
			if (!Enabled)
			{
				Log.SendMsg("ClipboardMonitor is not enabled.");
				return;
			}
			if (!CodeRush.Clipboard.HasText)
				if (!CodeRush.Clipboard.HasObject)
				{
					Log.SendMsg("ClipboardMonitor has not text and no object.");
					return;
				}
			try
			{
				using(ClipboardEntry entry = new ClipboardEntry(CodeRush.Clipboard.LastOperation))
				{
					// Content copied outside the IDE cannot be tied to a copy or cut command, so
					// its operation is reset to Unknown.
					if (!entry.FromIDE)
						entry.SetLastOperation(ClipboardOperation.Unknown);
					if (!ClipboardChangedEventLocked)
					{
						Log.SendMsg("OnClipboardChanged");
						ClipboardChangedArgs.SetValues(entry);
						EventNexus.OnClipboardChanged(ClipboardChangedArgs);
						ClipboardChangedArgs.ClearValues();
					}
					else
						Log.SendMsg("ClipboardChangedEventLocked");
					// The clone is stored because the using block disposes entry, including its
					// anchor, right after this line.
					CodeRush.Clipboard.SetLastEntry(entry.Clone());
				}
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
			Log.SendMsg("<<<ClipboardMonitor.DoChange");
		}

		internal void LockClipboardChangedEvent()
		{
			// Calls nest: the event stays suppressed while the count is above zero, so each Lock
			// must be paired with one Unlock.
			_ClipboardChangedEventLockCount++;
		}

		internal void UnlockClipboardChangedEvent()
		{
			_ClipboardChangedEventLockCount--;
		}

		internal bool ClipboardChangedEventLocked
		{
			get { return _ClipboardChangedEventLockCount > 0; }
		}
		#endregion
	}
}
