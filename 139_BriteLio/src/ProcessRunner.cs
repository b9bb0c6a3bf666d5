/*
 * Launches an external program with the given file name and arguments, and can capture its output.
 * Callers set CreateWindow and WaitForExit before calling Execute, because Execute reads both when
 * it fills the start info. When waiting, two worker threads read standard output and standard
 * error at the same time while the calling thread waits for the exit. The exit code then decides
 * whether the captured text is thrown as an exception.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace BriteLio
{
	// Define a class to run a process
	public class ProcessRunner
	{
		// Private members
		private string _FileName, _Arguments, _Output, _ErrOutput;
		private bool _AbortOnErr, _WaitForExit;
		private Process _Process = new Process();
		private bool _CreateWindow = true;
		public ProcessRunner(string aFileName, string aArguments, bool aAbortOnErr)
		{
			_FileName = aFileName;
			_Arguments = aArguments;
			_AbortOnErr = aAbortOnErr;
		}
		public bool CreateWindow
		{
		  get{return _CreateWindow;}
		  set{_CreateWindow = value;}
		}
		public string Output
		{
			get
			{
				// Returns the error text unless it is exactly the empty string; in that case the
				// standard output text is returned.
				if (_ErrOutput != "")
					return _ErrOutput;
				else
					return _Output;
			}
		}
		public bool WaitForExit
		{
			get{return _WaitForExit;}
			set{_WaitForExit = value;}
		}
		private void ReadErrThreadProc()
		{
			_ErrOutput = _Process.StandardError.ReadToEnd();
		}
		private void ReadOutThreadProc()
		{
			_Output = _Process.StandardOutput.ReadToEnd();
		}
		public void Execute()
		{
			_Process.StartInfo.FileName = _FileName;
			_Process.StartInfo.Arguments = _Arguments;
			// Streams are redirected only when Execute waits, because only then do reader threads
			// consume them.
			_Process.StartInfo.RedirectStandardOutput = _WaitForExit;
			_Process.StartInfo.RedirectStandardError = _WaitForExit;
			_Process.StartInfo.UseShellExecute = false;
			_Process.StartInfo.CreateNoWindow = !_CreateWindow;
			_Process.Start();
			if (_WaitForExit)
			{
				// Each stream gets its own reader so that neither pipe can fill up and stall the
				// child while the other is being read.
				Thread OutputThread = new Thread(new ThreadStart(ReadOutThreadProc));
				OutputThread.Start();
				Thread ErrOutputThread = new Thread(new ThreadStart(ReadErrThreadProc));
				ErrOutputThread.Start();
				_Process.WaitForExit();
				// Spins until both readers finish, so _Output and _ErrOutput are set before Output
				// is read below.
				do
				{}
				while (OutputThread.IsAlive || ErrOutputThread.IsAlive);
				// The exit code is read before Close, which releases the process's resources.
				int ExitCode = _Process.ExitCode;
				_Process.Close();
				if ((ExitCode != 0) && _AbortOnErr)
					throw(new Exception(Output));
			}
			else
				_Process.Close();
		}
	}
}
