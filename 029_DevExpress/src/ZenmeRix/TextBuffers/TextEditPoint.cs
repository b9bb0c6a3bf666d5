/*
 * Tracks a position in a Visual Studio text buffer with a zero-width IVsTextLineMarker, so the
 * point follows edits made to the text. Callers use 1-based line and offset, which are converted
 * to and from the marker's 0-based indexes. The position is cached: Move and the marker-change
 * callback only flag it as stale, and Line, Offset or SourcePoint re-read the marker's span when
 * next accessed. The point registers with its TextBuffer on construction and must be disposed
 * explicitly to destroy the marker and unregister. IsPushable selects the marker behavior flags.
 */
using System;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;

namespace DevExpress.ZenmeRix.TextBuffers
{
	internal sealed class TextEditPoint : ITextEditPoint, IDisposable, IVsTextMarkerClient
	{
		private TextBuffer m_TextBuffer;
		private IVsTextLineMarker m_Marker;
		/// <summary>
		/// True means m_Line and m_Offset are stale and the next read must query the marker.
		/// </summary>
		private bool m_MarkerMoved;
		private int m_Line;
		private int m_Offset;
		private bool m_IsPushable;

		/// <summary>
		/// Order matters: the marker must exist before its behavior is set, and the flag is raised
		/// last so the first read fetches the real span. Because m_IsPushable starts false, new
		/// points get MB_LEFTEDGE_LEFTTRACK.
		/// </summary>
		public TextEditPoint(TextBuffer textBuffer,
			int line, int offset)
		{
			if (textBuffer == null)
				throw new ArgumentNullException("textBuffer");

			m_TextBuffer = textBuffer;
			m_TextBuffer.AddTextEditPoint(this);

			CreateMarker(line, offset);
			UpdateMarkerBehavior();

			m_MarkerMoved = true;
		}

		/// <summary>
		/// Reaching the finalizer means Dispose was skipped; Dispose(false) only logs, leaving the
		/// marker and the buffer registration untouched.
		/// </summary>
		~TextEditPoint()
		{
			Dispose(false);
		}

		/// <summary>
		/// Destroys the marker before unregistering from the buffer and clearing the reference.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!disposing)
			{
				Diagnostics.TextBuffers.Log.SendErrorWithStackTrace("TextEditPoint.Finalize() method called by garbage collection. This should never happen.");
				return;
			}

			DestroyMarker();

			m_TextBuffer.RemoveTextEditPoint(this);
			m_TextBuffer = null;
		}

		private void CreateMarker(int line, int offset)
		{
			if (m_Marker != null)
			{
				Diagnostics.TextBuffers.Log.SendWarningWithStackTrace("Attempted to create marker but it already exists.");
				return;
			}

			int lineIndex = line - 1;
			int charIndex = offset - 1;

			IVsTextLineMarker[] markerArray = new IVsTextLineMarker[1];

			// Passing this as the client makes the buffer call back OnAfterMarkerChange when edits
			// move the marker.
			int hr = m_TextBuffer.VsBuffer.CreateLineMarker(
				0, lineIndex, charIndex, lineIndex, charIndex,
				this, markerArray);

			// On failure m_Marker stays null; later moves and reads only log, and Line and Offset
			// stay at their initial 0.
			if (DevExpress.ZenmeRix.Win32.HResult.Failed(hr))
			{
				Diagnostics.TextBuffers.Log.SendErrorWithStackTrace(
					"Attempted to create marker at {0},{1} but IVsTextLines.CreateLineMarker() failed with a bad HRESULT (0x{2:x8}).",
					line, offset, hr);
				return;
			}

			m_Marker = markerArray[0];
		}

		private void DestroyMarker()
		{
			if (m_Marker == null)
			{
				Diagnostics.TextBuffers.Log.SendWarningWithStackTrace("Attempted to destroy marker but it does not exist");
				return;
			}

			// Each failure is only logged, and the reference is cleared regardless, so a later
			// DestroyMarker just warns.
			int hr = m_Marker.UnadviseClient();
			if (DevExpress.ZenmeRix.Win32.HResult.Failed(hr))
			{
				Diagnostics.TextBuffers.Log.SendWarningWithStackTrace(
					"IVsTextLines.UnadviseClient() failed with bad HRESULT (0x{0:x8}).", hr);
			}

			hr = m_Marker.Invalidate();
			if (DevExpress.ZenmeRix.Win32.HResult.Failed(hr))
			{
				Diagnostics.TextBuffers.Log.SendWarningWithStackTrace(
					"IVsTextLines.Invalidate() failed with bad HRESULT (0x{0:x8}).", hr);
			}

			m_Marker = null;
		}

		private void CalcLineOffset()
		{
			if (!m_MarkerMoved)
				return;

			if (m_Marker == null)
			{
				Diagnostics.TextBuffers.Log.SendWarningWithStackTrace("Attempted to get line/offset of marker but it does not exist.");
				return;
			}

			TextSpan[] spanArray = new TextSpan[1];
			int hr = m_Marker.GetCurrentSpan(spanArray);
			if (DevExpress.ZenmeRix.Win32.HResult.Failed(hr))
			{
				Diagnostics.TextBuffers.Log.SendErrorWithStackTrace(
					"IVsTextLineMarker.GetCurrentSpan() returned a bad HRESULT ({0:x8}).", hr);

				return;
			}

			m_Line = spanArray[0].iStartLine + 1;
			m_Offset = spanArray[0].iStartIndex + 1;

			m_MarkerMoved = false;
		}

		private void UpdateMarkerBehavior()
		{
			if (m_Marker == null)
			{
				Diagnostics.TextBuffers.Log.SendWarningWithStackTrace("Attempted to update marker behavior but it does not exist.");
				return;
			}

			// Pushable points use the default behavior; others use MB_LEFTEDGE_LEFTTRACK.
			MARKERBEHAVIORFLAGS flags =
				(m_IsPushable) ?
				MARKERBEHAVIORFLAGS.MB_DEFAULT :
				MARKERBEHAVIORFLAGS.MB_LEFTEDGE_LEFTTRACK;

			int hr = m_Marker.SetBehavior((uint)flags);
			if (DevExpress.ZenmeRix.Win32.HResult.Failed(hr))
			{
				Diagnostics.TextBuffers.Log.SendError(
					"IVsTextLines.SetBehavior() failed with a bad HRESULT (0x{0:x8}).", hr);
			}
		}

		/// <summary>
		/// Takes 1-based positions; on success the cache is only flagged, so the next read returns
		/// the span the marker actually reports. On failure the flag is left alone and the previous
		/// position stands.
		/// </summary>
		public void Move(int line, int offset)
		{
			if (m_Marker == null)
			{
				Diagnostics.TextBuffers.Log.SendWarningWithStackTrace("Attempted to move marker but it does not exist.");
				return;
			}

			int lineIndex = line - 1;
			int charIndex = offset - 1;

			int hr = m_Marker.ResetSpan(lineIndex, charIndex, lineIndex, charIndex);
			if (DevExpress.ZenmeRix.Win32.HResult.Failed(hr))
			{
				Diagnostics.TextBuffers.Log.SendErrorWithStackTrace(
					"Attempted to move marker to {0},{1} but IVsTextLineMarker.ResetSpan() failed with a bad HRESULT (0x{2:x8}).",
					line, offset, hr);

				return;
			}

			m_MarkerMoved = true;
		}

		public void Move(DevExpress.CodeRush.StructuralParser.SourcePoint point)
		{
			this.Move(point.Line, point.Offset);
		}

		#region ITextEditPoint

		ITextBuffer ITextEditPoint.TextBuffer
		{
			get { return this.TextBuffer; }
		}

		public TextBuffer TextBuffer
		{
			get { return m_TextBuffer; }
		}

		public int Line
		{
			get
			{
				this.CalcLineOffset();
				return m_Line;
			}
		}

		public int Offset
		{
			get
			{
				this.CalcLineOffset();
				return m_Offset;
			}
		}

		public DevExpress.CodeRush.StructuralParser.SourcePoint SourcePoint
		{
			get
			{
				this.CalcLineOffset();
				return new DevExpress.CodeRush.StructuralParser.SourcePoint(m_Line, m_Offset);
			}
		}

		/// <summary>
		/// Setting the current value is a no-op; a change re-applies the marker behavior at once.
		/// </summary>
		public bool IsPushable
		{
			get { return m_IsPushable; }
			set
			{
				if (value == m_IsPushable)
					return;

				m_IsPushable = value;
				UpdateMarkerBehavior();
			}
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion

		#region IVsTextMarkerClient

		/// <summary>
		/// The command, tip-text and lifecycle callbacks are not used: they return E_NOTIMPL or do
		/// nothing.
		/// </summary>
		int IVsTextMarkerClient.GetMarkerCommandInfo(IVsTextMarker pMarker, int iItem, string[] pbstrText, uint[] pcmdf)
		{
			return VSConstants.E_NOTIMPL;
		}

		void IVsTextMarkerClient.MarkerInvalidated()
		{
		}

		void IVsTextMarkerClient.OnAfterSpanReload()
		{
		}

		void IVsTextMarkerClient.OnBufferSave(string pszFileName)
		{
		}

		void IVsTextMarkerClient.OnBeforeBufferClose()
		{
		}

		int IVsTextMarkerClient.ExecMarkerCommand(IVsTextMarker pMarker, int iItem)
		{
			return VSConstants.E_NOTIMPL;
		}

		/// <summary>
		/// Only marks the cache stale, so the marker's span is fetched lazily on the next Line,
		/// Offset or SourcePoint read.
		/// </summary>
		int IVsTextMarkerClient.OnAfterMarkerChange(IVsTextMarker pMarker)
		{
			m_MarkerMoved = true;
			return VSConstants.S_OK;
		}

		int IVsTextMarkerClient.GetTipText(IVsTextMarker pMarker, string[] pbstrText)
		{
			return VSConstants.E_NOTIMPL;
		}

		#endregion
	}
}
