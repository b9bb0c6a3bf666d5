using System.Collections.Generic;

namespace CR_DebuggerVisualizer
{
	/// <summary>
	/// Holds 2 frames for each thread
	/// </summary>
	class FramesCache
	{
		/// <summary>
		/// Either frame may be null; a thread's entry is removed only once both are null.
		/// </summary>
		private class Frames
		{
			public IStackFrame PreviousFrame
			{
				get;
				set;
			}

			public IStackFrame ActiveFrame
			{
				get;
				set;
			}
		}

		/// <summary>
		/// Keyed by debugger thread ID; this cache owns the frames it holds and disposes them when
		/// they are replaced or cleared.
		/// </summary>
		private Dictionary<uint, Frames> _Cache = new Dictionary<uint, Frames>();


		/// <summary>
		/// Remembers stack frames for a specified thread.
		/// </summary>
		/// <param name="threadId">Debugger thread ID.</param>
		/// <param name="frame">Stack frame to remember.</param>
		public void SetPreviousFrame(uint threadId, IStackFrame frame)
		{
			Frames val;
            if (_Cache.TryGetValue(threadId, out val))
            {
                var oldFrame = val.PreviousFrame;
				// The old frame is disposed only when it differs from the new one; disposing an
				// equal frame could break the one being stored.
				if (oldFrame != null && !oldFrame.IsSame(frame, true))
                    oldFrame.Dispose();
				val.PreviousFrame = frame;
			}
			else
				_Cache.Add(threadId, new Frames { PreviousFrame = frame });
		}


		/// <summary>
		/// Remembers stack frames for a specified thread.
		/// </summary>
		/// <param name="threadId">Debugger thread ID.</param>
		/// <param name="frame">Stack frame to remember.</param>
		public void SetActiveFrame(uint threadId, IStackFrame frame)
		{
			Frames val;
            if (_Cache.TryGetValue(threadId, out val))
			{
				var oldFrame = val.ActiveFrame;
				if (oldFrame != null && !oldFrame.IsSame(frame, true))
                    oldFrame.Dispose();
				val.ActiveFrame = frame;
			}
			else
				_Cache.Add(threadId, new Frames { ActiveFrame = frame });
		}


		/// <summary>
		/// Removes all remembered active frames.
		/// </summary>
		public void ClearActiveFrames()
		{
			// Iterates over a copy of the keys because entries are removed inside the loop.
			foreach (var threadId in new List<uint>(_Cache.Keys))
            {
				var f = _Cache[threadId];
                if (f.ActiveFrame != null)
                {
                    f.ActiveFrame.Dispose();
					f.ActiveFrame = null;
                }
                // remove thread info if no frames associated with it
				if (f.PreviousFrame == null && f.ActiveFrame == null)
					_Cache.Remove(threadId);
            }
		}

		/// <summary>
		/// Removes all remembered previous frames.
		/// </summary>
		public void ClearPreviousFrames()
		{
			foreach (var threadId in new List<uint>(_Cache.Keys))
			{
                var f = _Cache[threadId];
				if (f.PreviousFrame != null)
                {
					f.PreviousFrame.Dispose();
					f.PreviousFrame = null;
                }
                // remove thread info if no frames associated with it
				if (f.PreviousFrame == null && f.ActiveFrame == null)
					_Cache.Remove(threadId);
			}
		}

		/// <summary>
		/// Returns the previous stack frame for a specified thread.
		/// </summary>
		/// <param name="threadId">Debugger thread ID.</param>
		/// <returns>
		/// Previous stack frame or null.
		/// </returns>
		public IStackFrame GetPreviousFrame(uint threadId)
		{
			Frames val;
            if (_Cache.TryGetValue(threadId, out val))
				return val.PreviousFrame;
			return null;
		}

		/// <summary>
		/// Returns the active stack frame for a specified thread.
		/// </summary>
		/// <param name="threadId">Debugger thread ID.</param>
		/// <returns>
		/// Active stack frame or null.
		/// </returns>
		public IStackFrame GetActiveFrame(uint threadId)
		{
			Frames val;
			if (_Cache.TryGetValue(threadId, out val))
				return val.ActiveFrame;
			return null;
		}
	}
}
