using System;
using System.Xml;
using System.Threading;

namespace DevExpress.CodeRush.Core.Settings {
  internal class XmlTextWriterContainer : IDisposable {

    #region Data Members
    /// <summary>
    /// Held from construction until Dispose; this instance owns the release.
    /// </summary>
    private Mutex _Mutex;
    private XmlTextWriter _Writer;
    #endregion

    #region Construction

    /// <summary>
    /// Constructor. Initializes the <see cref="Writer"/> property and the held mutex with the values specified by the corresponding arguments.
    /// The writer's <see cref="XmlTextWriter.Formatting"/> and <see cref="XmlTextWriter.Indentation"/>
    /// properties are set to <see cref="Formatting.Indented"/> and 1, respectively.
    /// </summary>
    /// <param name="writer">An instance of the <see cref="XmlTextWriter"/> class.</param>
    /// <param name="mutex">An instance of the <see cref="Mutex"/> class obtained when the specified file was locked. (Note that the mutex will be released when the current instance's <see cref="IDisposable.Dispose"/> method is called.</param>
    /// <exception cref="ArgumentNullException"><paramref name="writer"/> is <see langword="null"/>.</exception>
    /// <exception cref="ArgumentNullException"><paramref name="mutex"/> is <see langword="null"/>.</exception>
    public XmlTextWriterContainer(Mutex mutex, XmlTextWriter writer) {
      if (mutex == null) {
        throw new ArgumentNullException("mutex", "mutex is null.");
      }
      if (writer == null) {
        throw new ArgumentNullException("writer", "writer is null.");
      }
      _Mutex = mutex;
      _Writer = writer;
      // Indented with a width of 1, each nesting level adds one space (the default indent
      // character).
      _Writer.Formatting = Formatting.Indented;
      _Writer.Indentation = 1;
    }
    #endregion

    #region Dispose
    /// <summary>
    /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources. Closes the <see cref="XmlTextWriter"/> referenced by the <see cref="Writer"/> property, sets the <see cref="Writer"/> property to <see langword="null"/>, releases the held mutex, and then clears the reference to it. If this method has already been called, it does nothing.
    /// </summary>
    public void Dispose() {
      // Close the writer before releasing the mutex, so buffered output is flushed to the file
      // while this process still holds the lock; reversing the order would let another process
      // open a partly written file.
      if (_Writer != null) {
        _Writer.Close();
      }
      // Nulling both fields makes a second Dispose call do nothing, so the mutex is never released
      // twice.
      _Writer = null;
      if (_Mutex != null) {
        // ReleaseMutex must run on the thread that acquired the mutex, otherwise it throws;
        // dispose this container on that same thread.
        _Mutex.ReleaseMutex();
      }
      _Mutex = null;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Gets an instance of the <see cref="XmlTextWriter"/> passed to the current instance's constructor.
    /// </summary>
    /// <value>An instance of the <see cref="XmlTextWriter"/>class.</value>
    /// <remarks>As the current instance is read-only, its <see cref="Writer"/> property never changes unless its <see cref="IDisposable.Dispose"/> method is called.</remarks>
    public XmlTextWriter Writer {
      get { return _Writer; }
    }
    #endregion
  }
}
