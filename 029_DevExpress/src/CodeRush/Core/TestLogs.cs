/*
 * Keeps named text logs in a hashtable, one growing string per name, appended to by the Write,
 * WriteLine, WriteFormat and WriteException overloads. A log exists only after ActiveLogName names
 * it. Writes to a name with no entry are dropped, and Clear removes the entry, so later writes to
 * it are dropped too. The overloads without a log name go to the active log.
 */
using System;
using System.Text;
using System.ComponentModel;
using System.Collections;
using System.Diagnostics;

namespace DevExpress.CodeRush.Core {
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TestLogs {
		private Hashtable _TestLogs;
		private string _ActiveLogName;
		public TestLogs() {
			_TestLogs = new Hashtable();
		}
		/// <summary>
		/// Walks the exception and every inner exception, outermost first, adding message, source
		/// and stack trace for each level.
		/// </summary>
		private string GetExceptionString(Exception e) {
			StringBuilder sb = new StringBuilder("");
			while (e != null) {
				sb.AppendFormat("{0}\r\n {1}\r\n {2}\r\n", e.Message, e.Source, e.StackTrace);
				e = e.InnerException;
			}
			return sb.ToString();
		}
		/// <summary>
		/// Appends after a line break, and only to a log that already exists.
		/// </summary>
		public void WriteException(string log, Exception e) {
			if (_TestLogs.ContainsKey(log))
				_TestLogs[log] = string.Format("{0}\r\n{1}", _TestLogs[log], GetExceptionString(e));
		}
		public void WriteException(Exception e) {
			WriteException(_ActiveLogName, e);
		}
		public void WriteFormat(string log, string format, params object[] args) {
			if (_TestLogs.ContainsKey(log))
				_TestLogs[log] = _TestLogs[log] + string.Format(format, args);
		}
		public void Write(string aLog, string aString) {
			if(_TestLogs.ContainsKey(aLog))
				_TestLogs[aLog] = string.Format("{0}{1}", _TestLogs[aLog], aString);
		}
		public void WriteLine(string aLog, string aString) {
			if(_TestLogs.ContainsKey(aLog))
				_TestLogs[aLog] = string.Format("{0}\r\n{1}", _TestLogs[aLog], aString);
		}
		public void Write(string aString) {
			Write(_ActiveLogName, aString);
		}
		public void WriteFormat(string format, params object[] args) {
			WriteFormat(_ActiveLogName, format, args);
		}
		public void WriteLine(string aString) {
			WriteLine(_ActiveLogName, aString);
		}
		/// <summary>
		/// Appends the ToString text of each object in turn; an unknown log receives nothing.
		/// </summary>
		public void Write(string aLog, params object[] aObjects) {
			if(_TestLogs.ContainsKey(aLog))
				for(int i = 0; i < aObjects.Length; i++) 
					_TestLogs[aLog] = string.Format("{0}{1}", _TestLogs[aLog], aObjects[i].ToString());
		}
		public void Write(params object[] aObjects) {
			Write(_ActiveLogName, aObjects);
		}
		/// <summary>
		/// Removes the whole entry rather than emptying it, so the indexer reads "" afterwards and
		/// further writes no longer land.
		/// </summary>
		public void Clear(string aLog) {
			if(_TestLogs.ContainsKey(aLog))
				_TestLogs.Remove(aLog);
		}
		public void Clear() {
			Clear(_ActiveLogName);
		}
		/// <summary>
		/// Reads the hashtable directly, so an active name without an entry gives null, unlike the
		/// indexer's empty string.
		/// </summary>
		public string ActiveLog { get { return (string)_TestLogs[_ActiveLogName]; } }
		/// <summary>
		/// A name that has no log yet gets an empty log; an existing log becomes active as it is.
		/// </summary>
		public string ActiveLogName { 
			get { return _ActiveLogName; } 
			set { 
				_ActiveLogName = value;
				if (_TestLogs.ContainsKey(value) == false)
					_TestLogs[_ActiveLogName] = ""; 
			}
		}
		public ICollection Names { get { return _TestLogs.Keys; } }
		public ICollection Values { get { return _TestLogs.Values; } }
		public string this[string aLog] {
			// Missing logs read as an empty string.
			get { return _TestLogs.Contains(aLog) ? (string)_TestLogs[aLog] : ""; }
		}
	}
}
