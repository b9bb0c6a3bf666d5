/*
 * Collects code snippets, each a text with a highlight flag, and shows them in a
 * CodePreviewWindowHint form that it creates and owns. ShowPreview, PreparePreview and WindowSize
 * each push the current snippet list and the active language to the hint before it measures or
 * shows, so snippets must be added before those calls. A shown hint is registered with
 * CodePreviewWindowManager and is removed from it on hide. Hiding runs on the hint's thread
 * through BeginInvoke when its handle exists. A clearing hide disposes the hint and drops the
 * field, after which members that check for null do nothing or return defaults.
 */
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.UserControls
{
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;
	public class CodePreviewWindow : ICodePreviewWindow, ICodePreviewWindowBase
	{
		/// <summary>
		/// Signature used to queue HideCodePreviewHint on the hint's thread, carrying the clear
		/// flag.
		/// </summary>
		private delegate void HideCodePreviewHintHandler(bool clear);
		
		#region Fields
		/// <summary>
		/// Created in every constructor and set to null only by a clearing hide.
		/// </summary>
		private CodePreviewWindowHint _CodePreviewHint;
		/// <summary>
		/// Snippets in the order they were added; the hint joins their text in this same order.
		/// </summary>
		private ArrayList             _PreviewCode;
		
		/// <summary>
		/// These two fields only back the properties at the end of the class; the constructor
		/// values go to the hint instead.
		/// </summary>
		private bool _MoveByHalfLineUp;
		private bool _DrawBottom;
		#endregion
		
		#region Constructors
		public CodePreviewWindow()
		{
			// An empty insertion point makes the hint place itself at LocationPoint rather than
			// beside the code.
			InitializeWindow(CodeRush.TextViews.Active, SourcePoint.Empty, false, false);
		}
		
		public CodePreviewWindow(TextView view)
		{
			InitializeWindow(view, SourcePoint.Empty, false, false);
		}

		public CodePreviewWindow(TextView view, SourcePoint insertionPoint)
		{
			InitializeWindow(view, insertionPoint, false, false);
		}
		
		public CodePreviewWindow(TextView view, SourcePoint insertionPoint, bool moveByHalfLineUp)
		{
			InitializeWindow(view, insertionPoint, moveByHalfLineUp, false);
		}

		public CodePreviewWindow(TextView view, SourcePoint insertionPoint, bool moveByHalfLineUp, bool drawBottom)
		{
			InitializeWindow(view, insertionPoint, moveByHalfLineUp, drawBottom);
		}
		#endregion
		
		#region InitializeWindow
		
		private void InitializeWindow(TextView view, SourcePoint insertionPoint, bool moveByHalfLineUp, bool drawBottom)
		{
			_CodePreviewHint = new CodePreviewWindowHint(view, insertionPoint, moveByHalfLineUp, drawBottom);
			_PreviewCode     = new ArrayList();
		}
		#endregion	

		#region ICodePreviewWindow methods
		public void ShowPreview()
		{
			// The hint copies the list, so code added after this call appears only after the next
			// push.
			_CodePreviewHint.PreviewCode   = _PreviewCode;
			_CodePreviewHint.LanguageID    = CodeRush.Language.Active;
			_CodePreviewHint.ShowPreview();

			CodePreviewWindowManager.AddWindow(_CodePreviewHint);
		}

		public void HidePreview()
		{
			HidePreview(true);
		}

		public void HidePreview(bool clear)
		{
			if(_CodePreviewHint != null)
			{
				// Unregistered at once, even when the actual hide is queued below.
				CodePreviewWindowManager.RemoveWindow(_CodePreviewHint);
				if(_CodePreviewHint.IsHandleCreated)
				{
					// BeginInvoke returns without waiting, so the hint may still be visible and
					// undisposed when this method returns.
					_CodePreviewHint.BeginInvoke(new HideCodePreviewHintHandler(HideCodePreviewHint), new object[] { clear });
				}
				else
				{
					// Without a handle there is nothing to marshal to, so the hide runs here on
					// the caller's thread.
					HideCodePreviewHint(clear);
				}
			}
			  
			  // The snippet list is dropped only when clearing, so adding code after a clearing
			  // hide throws until a new window is built.
			  if(clear)
			  	_PreviewCode = null;
		}

		private void HideCodePreviewHint(bool clear)
		{
			// A queued call can arrive after an earlier clearing hide has already nulled the hint.
			if(_CodePreviewHint == null)
			{
				return;
			}
				
			if(!_CodePreviewHint.IsDisposed)
			{
				_CodePreviewHint.HidePreview();
			}
				
			if(clear)
			{
				// Disposed and nulled together, so later null checks skip the dead form.
				_CodePreviewHint.Dispose();
				_CodePreviewHint = null;
			}
		}
		
		/// <summary>
		/// Measures the resulting window but does not display it.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void PreparePreview()
		{
			// Calculate Bounds
			_CodePreviewHint.PreviewCode   = _PreviewCode;
			_CodePreviewHint.LanguageID    = CodeRush.Language.Active;
			_CodePreviewHint.CalculateBounds();
		}

		public void AddCode(string text)
		{
			AddCode(text, false);
		}
		
		public void AddCode(string text, bool isHighlighted)
		{
			// This keeps empty pieces from the split below out of the list; for example, a
			// highlight that starts at 0 adds no unhighlighted snippet.
			if(text == null || text == string.Empty)
			{
				return;
			}
			
			PreviewCode snippet = new PreviewCode(text, isHighlighted);
			_PreviewCode.Add(snippet);
		}

		/// <summary>
		/// Splits the text into up to three snippets. Example: "int x = 5;" with start 4 and end 5
		/// gives "int ", then a highlighted "x", then " = 5;".
		/// </summary>
		public void AddCode(string text, int highlightStart, int highlightEnd)
		{
			try
			{
				// The start must lie inside the text, the exclusive end may equal the length,
				// and the start must come before the end; anything else adds the whole text
				// unhighlighted.
				if (
				    (highlightStart >= 0 && highlightStart < text.Length) &&
				    (highlightEnd >= 0 && highlightEnd <= text.Length) &&
					(highlightStart < highlightEnd)
				   )
				{
					int length            = highlightEnd - highlightStart;
					string unHighlighted  = text.Substring(0, highlightStart);
					string toHighlight    = text.Substring(highlightStart, length);

					AddCode(unHighlighted);
					AddHighlightedCode(toHighlight);
				
					// False when the highlight runs to the end of the text, leaving no remainder.
					if (highlightEnd < text.Length)
					{
						string remainder = text.Substring(highlightEnd);
						AddCode(remainder);
					}
				}
				else
				{
					AddCode(text);				
				}
			}
			catch
			{
				// A null text fails on Length and lands here, where AddCode ignores it, so null
				// adds nothing.
				AddCode(text);
			}
		}

		
		public void AddHighlightedCode(string text)
		{
			AddCode(text, true);
		}
		#endregion
		
		#region ICodePreviewWindow Properties
		[EditorBrowsable(EditorBrowsableState.Never)]
		public MessageHintBase  Hint
		{
			// Null after a clearing hide.
			get { return _CodePreviewHint;  }
		}
		
		public SourcePoint  InsertionPoint
		{
			get { return _CodePreviewHint.InsertionPoint; }
			set { _CodePreviewHint.InsertionPoint = value;}
		}
		
		[EditorBrowsable(EditorBrowsableState.Never)]
		public Point  LocationPoint
		{
			set 
			{
				// Used by the hint for placement only when the insertion point is empty.
				if(_CodePreviewHint != null)
				{
					_CodePreviewHint.LocationPoint = value;
				}
			}
		}
		
		public bool HasArrow
		{
			set { _CodePreviewHint.HasArrow = value; }
		}
            
		public Color BackColor
		{
			set { _CodePreviewHint.BackColor = value; }
		}
            
		public Color CodeColor
		{
			set { _CodePreviewHint.CodeColor = value; }
		}
            
		public Color HighlightedCodeColor
		{
			set { _CodePreviewHint.HighlightedCodeColor = value; }
		}

		public bool IsMouseDown
		{
			get 
			{
				if(_CodePreviewHint == null)
					return false;
				return _CodePreviewHint.IsMouseDown;
			}
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public Size WindowSize
		{
			get
			{
				// Also loads the joined text into the hint's code view, because the size is
				// measured from that view.
				_CodePreviewHint.PreviewCode   = _PreviewCode;
				_CodePreviewHint.LanguageID    = CodeRush.Language.Active;
				return _CodePreviewHint.GetWindowSize();
			}
		}
		#endregion
            
		#region ICodePreviewWindow Methods
		public void CorrectLocation(IEnumerable<SourceRange> reservedRanges)
		{
			// Does nothing once the hint has been cleared or disposed.
			if(_CodePreviewHint == null || _CodePreviewHint.IsDisposed)
				return;
			
			CodePreviewWindowManager.CorrectLocationIfNeeded(_CodePreviewHint, reservedRanges);
		}
		#endregion
		#region ICodePreviewWindow Setters/Getters
		public TextView TextView
		{
			get 
			{
				if(_CodePreviewHint != null)
					return _CodePreviewHint.TextView;
				else
					return null;
			}
			set
			{
				if(_CodePreviewHint != null)
					_CodePreviewHint.TextView = value;
			}
		}

		public bool MoveByHalfLineUp
		{
			get { return _MoveByHalfLineUp; }
			set { _MoveByHalfLineUp = value; }
		}
		
		public bool DrawBottom
		{
			get { return _DrawBottom; }
			set { _DrawBottom = value; }
		}
		#endregion
	}
}
