using System;

namespace DevExpress.ZenmeRix.TextBuffers
{
	/// <summary>
	/// Represents a base class for all TextBufferObjects.  Internal.
	/// </summary>
	internal abstract class TextBufferObject
	{
		/// <summary>
		/// Derived objects read their buffer through this field, which is never null after
		/// construction.
		/// </summary>
		private TextBuffer m_TextBuffer;

		/// <summary>
		/// Initializes a new instance of the TextBufferObject class.
		/// </summary>
		/// <param name="textBuffer">The TextBuffer object to wrap.</param>
		public TextBufferObject(TextBuffer textBuffer)
		{
			if (textBuffer == null) throw new ArgumentNullException("textBuffer");
			m_TextBuffer = textBuffer;
		}

		/// <summary>
		/// Gets the associated TextBuffer.
		/// </summary>
		public TextBuffer TextBuffer
		{
			get { return m_TextBuffer; }
		}
	}
}
