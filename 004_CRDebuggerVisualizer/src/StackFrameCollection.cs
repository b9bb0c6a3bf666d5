/*
 * Holds a thread's call stack as an array of FRAMEINFO records fetched once from the debugger. A
 * parallel array holds StackFrame wrappers, each created the first time its frame is enumerated or
 * indexed. Slot i of the wrapper array wraps FRAMEINFO i. UnwindTo builds a new collection over
 * the same records and already-created wrappers, with some frames dropped. Dispose disposes each
 * created wrapper and clears both arrays.
 */
using System.Collections;
using System.Collections.Generic;
using Microsoft.VisualStudio.Debugger.Interop;

namespace CR_DebuggerVisualizer
{
    internal class StackFrameCollection : ICallStack
    {
        private FRAMEINFO[] _FrameInfos;
        /// <summary>
        /// A slot stays null until its frame is first read through the enumerator or the indexer.
        /// </summary>
        private IStackFrame[] _InstantiatedFrames;

        private StackFrameCollection(IEnumDebugFrameInfo2 collection)
        {
            _FrameInfos = GetFrameInfos(collection);
            _InstantiatedFrames = new IStackFrame[_FrameInfos.Length];
        }
        private StackFrameCollection(FRAMEINFO[] frameInfos, IStackFrame[] instantiatedFrames)
        {
            _FrameInfos = frameInfos;
            _InstantiatedFrames = instantiatedFrames;
        }

        /// <summary>
        /// Reads every frame at once: it takes the count, rewinds the enumerator and fetches that
        /// many entries into a new array. A null enumerator gives an empty array. Slots that Next
        /// leaves unfilled keep default values, whose null m_pFrame makes StackFrames skip them and
        /// the indexer return null.
        /// </summary>
        private FRAMEINFO[] GetFrameInfos(IEnumDebugFrameInfo2 collection)
        {
            if (collection == null)
                return new FRAMEINFO[0];

            uint count;
            collection.GetCount(out count);

            FRAMEINFO[] frameInfoCollection = new FRAMEINFO[count];
            uint fetched = 0;

            collection.Reset();
            collection.Next(count, frameInfoCollection, ref fetched);

            return frameInfoCollection;
        }
        /// <summary>
        /// Asks for function names, argument names and types, return type, language and stack
        /// range, with numbers in radix 10. Returns null for a null thread or when enumeration
        /// fails or gives no enumerator.
        /// </summary>
        public static StackFrameCollection FromDebugThread(IDebugThread2 pThread)
        {
            if (pThread == null)
                return null;

            IEnumDebugFrameInfo2 collection;
            if (pThread.EnumFrameInfo(enum_FRAMEINFO_FLAGS.FIF_FUNCNAME |
                                             enum_FRAMEINFO_FLAGS.FIF_RETURNTYPE |
                                             enum_FRAMEINFO_FLAGS.FIF_ARGS |
                                             enum_FRAMEINFO_FLAGS.FIF_LANGUAGE |
                                             enum_FRAMEINFO_FLAGS.FIF_STACKRANGE |
                                             enum_FRAMEINFO_FLAGS.FIF_FUNCNAME_ARGS |
                                             enum_FRAMEINFO_FLAGS.FIF_FUNCNAME_ARGS_TYPES |
                                             enum_FRAMEINFO_FLAGS.FIF_FUNCNAME_ARGS_NAMES |
                                             enum_FRAMEINFO_FLAGS.FIF_ARGS_TYPES |
                                             enum_FRAMEINFO_FLAGS.FIF_ARGS_NAMES,
                                             10, out collection) == Microsoft.VisualStudio.VSConstants.S_OK && collection != null)
                return new StackFrameCollection(collection);

            return null;
        }

        /// <summary>
        /// Keeps frame 0, drops the frameNumber frames after it, and keeps the rest in order.
        /// Example: frames A, B, C, D, E with frameNumber 2 give A, D, E, since the length is 5 - 2
        /// = 3 and slots 1 and 2 take indexes 3 and 4. A frameNumber of 0, or a disposed
        /// collection, returns this instance. Wrappers already created are shared with the new
        /// collection.
        /// </summary>
        public ICallStack UnwindTo(int frameNumber)
        {
            if (_FrameInfos == null || frameNumber == 0)
                return this;

            FRAMEINFO[] newFrameInfos = new FRAMEINFO[_FrameInfos.Length - frameNumber];
            IStackFrame[] newInstantiatedFrames = new IStackFrame[_InstantiatedFrames.Length - frameNumber];
            newFrameInfos[0] = _FrameInfos[0];
            newInstantiatedFrames[0] = _InstantiatedFrames[0];
            for (int index = 1; index < _FrameInfos.Length - frameNumber; index++)
            {
                newFrameInfos[index] = _FrameInfos[index + frameNumber];
                newInstantiatedFrames[index] = _InstantiatedFrames[index + frameNumber];
            }
            return new StackFrameCollection(newFrameInfos, newInstantiatedFrames);
        }
        #region IEnumerable<StackFrame> Members

        /// <summary>
        /// Walks the frames in order, returning the cached wrapper or creating and caching one.
        /// Frames without a frame object are skipped, so the sequence can be shorter than
        /// FrameCount and its positions need not match indexer indexes.
        /// </summary>
        private IEnumerable<IStackFrame> StackFrames
        {
            get
            {
                for (int index = 0; index < _FrameInfos.Length; index++)
                {
                    if (_InstantiatedFrames[index] != null)
                    {
                        yield return _InstantiatedFrames[index];
                        continue;
                    }

                    IDebugStackFrame2 frame = _FrameInfos[index].m_pFrame;
                    if (frame == null)
                        continue;

                    StackFrame result = new StackFrame(_FrameInfos[index], frame);
                    _InstantiatedFrames[index] = result;
                    yield return result;
                }
            }
        }

        public IEnumerator<IStackFrame> GetEnumerator()
        {
            return StackFrames.GetEnumerator();
        }
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        private StackFrame GetFrameFromInfo(FRAMEINFO info)
        {
            IDebugStackFrame2 frame = info.m_pFrame;
            if (frame == null)
                return null;
            return new StackFrame(info, frame);
        }

        /// <summary>
        /// After this, FrameCount is 0, the indexer returns null and UnwindTo returns this
        /// instance.
        /// </summary>
        public void Dispose()
        {
            if (_InstantiatedFrames != null)
            {
                foreach (IStackFrame frame in _InstantiatedFrames)
                {
                    if (frame != null)
                        frame.Dispose();

                }
            }
            _FrameInfos = null;
            _InstantiatedFrames = null;
        }

        /// <summary>
        /// Returns the raw COM frame at index 0 without creating a wrapper, or null for an empty
        /// stack.
        /// </summary>
        internal IDebugStackFrame2 FirstIDebugStackFrame2
        {
            get
            {
                if (_FrameInfos.Length == 0)
                    return null;
                return _FrameInfos[0].m_pFrame;
            }
        }

        #region ICallStack Members
        /// <summary>
        /// Returns null for a disposed collection or an index outside 0 to FrameCount - 1. A frame
        /// without a frame object yields null and leaves its slot empty, so it is rechecked on each
        /// access.
        /// </summary>
        public IStackFrame this[int index]
        {
            get
            {
                if (_FrameInfos == null || _FrameInfos.Length == 0 || index < 0 || _FrameInfos.Length <= index)
                    return null;

                if (_InstantiatedFrames[index] == null)
                {
                    StackFrame result = GetFrameFromInfo(_FrameInfos[index]);
                    _InstantiatedFrames[index] = result;
                }
                return _InstantiatedFrames[index];
            }
        }
        /// <summary>
        /// Returns null for an empty or disposed stack.
        /// </summary>
        public IStackFrame FirstFrame { get { return this[0]; } }
        public int FrameCount { get { if (_FrameInfos == null) return 0; return _FrameInfos.Length; } }
        #endregion
    }
}
