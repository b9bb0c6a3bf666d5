/*
 * Holds a description, status text and an untyped state object for one piece of background work,
 * and wraps that holder with an integer work amount in event arguments for work that has started.
 * The shorter constructors chain to the two-argument one, so any text not supplied becomes an
 * empty string rather than null.
 */
using System;

namespace CR_DuplicateCodeUI
{
	public class BackgroundThreadWorkState
	{
		public BackgroundThreadWorkState()
			: this(string.Empty, string.Empty)
		{
		}

		public BackgroundThreadWorkState(string description)
			: this(description, string.Empty)
		{
		}

		public BackgroundThreadWorkState(string description, string statusText)
		{
			_Description = description;
			_StatusText = statusText;
		}

		public string Description
		{
			get { return _Description; }
			set { _Description = value; }
		}

		public string StatusText
		{
			get { return _StatusText; }
			set { _StatusText = value; }
		}

		/// <summary>
		/// Untyped slot that no constructor sets; it stays null until assigned.
		/// </summary>
		public object State
		{
			get { return _State; }
			set { _State = value; }
		}

		private object _State;
		private string _Description;
		private string _StatusText;
	}

	public class BackgroundThreadWorkStartedEventArgs : EventArgs
	{
		public BackgroundThreadWorkStartedEventArgs(BackgroundThreadWorkState state, int workAmount)
		{
			_WorkAmount = workAmount;
			_State = state;
		}

		public BackgroundThreadWorkState State
		{
			get { return _State; }
		}

		public int WorkAmount
		{
			get { return _WorkAmount; }
		}

		private int _WorkAmount;
		private BackgroundThreadWorkState _State;
	}
}
