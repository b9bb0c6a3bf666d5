/*
 * Holds a thread's call stack as an array of FRAMEINFO records fetched once from the debugger,
 * plus a parallel, index-aligned array of StackFrame wrappers created on demand. FromDebugThread
 * is the only public way to build one. Enumeration and the indexer both fill the same cache, so
 * each position gets at most one wrapper. UnwindTo builds a shorter collection that shares both
 * the records and the cached wrappers. Dispose disposes every wrapper created so far and nulls
 * both arrays, after which FrameCount is 0 and the indexer returns null.
 */
using DevExpress.CodeRush.Platform.CallStack;
using DevExpress.CodeRush.Win32;
using Microsoft.VisualStudio.Debugger.Interop;
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.CodeRush.VisualStudio.Debugger
{
    internal class StackFrameCollection : ICallStack, IEnumerable<IStackFrame>, IEnumerable
    {
        /// <summary>
        /// Same length as instantiatedFrames. Slot i of one always corresponds to slot i of the
        /// other.
        /// </summary>
        FRAMEINFO[] frameInfos;
        StackFrame[] instantiatedFrames;
        IEvaluationOutput output;

        StackFrameCollection(IEnumDebugFrameInfo2 collection, IEvaluationOutput output)
        {
            frameInfos = GetFrameInfos(collection);
            instantiatedFrames = new StackFrame[frameInfos.Length];
            this.output = output;
        }

        StackFrameCollection(FRAMEINFO[] frameInfos, StackFrame[] instantiatedFrames, IEvaluationOutput output)
        {
            this.frameInfos = frameInfos;
            this.instantiatedFrames = instantiatedFrames;
            this.output = output;
        }

        /// <summary>
        /// Reads the count, resets the enumerator and fetches every record in one Next call. A null
        /// enumerator, a failed HRESULT at any step, or a zero count all give an empty array.
        /// </summary>
        FRAMEINFO[] GetFrameInfos(IEnumDebugFrameInfo2 collection)
        {
            if (collection == null)
                return new FRAMEINFO[0];

            uint nCount;
            int hr = collection.GetCount(out nCount);
            if (!HResult.Succeeded(hr) || nCount == 0)
                return new FRAMEINFO[0];

            FRAMEINFO[] frameInfos = new FRAMEINFO[nCount];
            uint nFetched = 0;
            hr = collection.Reset();
            if (!HResult.Succeeded(hr))
                return new FRAMEINFO[0];

            hr = collection.Next(nCount, frameInfos, ref nFetched);
            if (!HResult.Succeeded(hr))
                return new FRAMEINFO[0];

            return frameInfos;
        }

        public static StackFrameCollection FromDebugThread(IDebugThread2 pThread, IEvaluationOutput output)
        {
            if (pThread == null)
                return null;

            IEnumDebugFrameInfo2 frames;
            // These fields supply what StackFrame reads: the function name, the argument text with
            // types and names, the language for engine lookup, the module, and m_pFrame, which is
            // the pointer each wrapper needs.
            enum_FRAMEINFO_FLAGS flags = enum_FRAMEINFO_FLAGS.FIF_FUNCNAME | enum_FRAMEINFO_FLAGS.FIF_RETURNTYPE | enum_FRAMEINFO_FLAGS.FIF_ARGS
                | enum_FRAMEINFO_FLAGS.FIF_LANGUAGE | enum_FRAMEINFO_FLAGS.FIF_MODULE | enum_FRAMEINFO_FLAGS.FIF_STACKRANGE
                | enum_FRAMEINFO_FLAGS.FIF_FRAME | enum_FRAMEINFO_FLAGS.FIF_ARGS_TYPES | enum_FRAMEINFO_FLAGS.FIF_ARGS_NAMES;
            // The 10 is the radix for formatted values, so numbers in the frame text appear in
            // decimal.
            if (pThread.EnumFrameInfo(flags, 10, out frames) == HResult.S_OK && frames != null)
                return new StackFrameCollection(frames, output);

            return null;
        }

        /// <summary>
        /// Keeps frame 0 and drops the frameNumber frames right after it. For example, with 5
        /// frames and frameNumber 2, the result has 3 frames: the old 0, 3 and 4. The wrappers are
        /// shared, so disposing either collection disposes the frames the other still holds.
        /// </summary>
        public ICallStack UnwindTo(int frameNumber)
        {
            if (frameInfos == null || frameNumber == 0)
                return this;

            FRAMEINFO[] newFrameInfo = new FRAMEINFO[frameInfos.Length - frameNumber];
            StackFrame[] newCachedFrames = new StackFrame[frameInfos.Length - frameNumber];
            newFrameInfo[0] = frameInfos[0];
            newCachedFrames[0] = instantiatedFrames[0];
            for (int i = 1; i < frameInfos.Length - frameNumber; ++i)
            {
                newFrameInfo[i] = frameInfos[i + frameNumber];
                newCachedFrames[i] = instantiatedFrames[i + frameNumber];
            }
            return new StackFrameCollection(newFrameInfo, newCachedFrames, output);
        }

        public IEnumerator<IStackFrame> GetEnumerator()
        {
            return StackFrames.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Frames without a frame pointer are skipped and get no wrapper. Enumeration can therefore
        /// yield fewer items than FrameCount, and a yielded item's position need not equal its
        /// index.
        /// </summary>
        private IEnumerable<IStackFrame> StackFrames
        {
            get
            {
                for (int i = 0; i < frameInfos.Length; i++)
                {
                    if (instantiatedFrames[i] != null)
                        yield return instantiatedFrames[i];
                    else
                    {
                        IDebugStackFrame2 frame = frameInfos[i].m_pFrame;
                        if (frame != null)
                        {
                            StackFrame instantiated = new StackFrame(frameInfos[i], frame, output);
                            instantiatedFrames[i] = instantiated;
                            yield return instantiated;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when the record has no frame pointer. The indexer caches that null, so such
        /// an index is retried on every access.
        /// </summary>
        StackFrame GetFrameFromInfo(FRAMEINFO info)
        {
            IDebugStackFrame2 frame = info.m_pFrame;
            if (frame != null)
                return new StackFrame(info, frame, output);

            return null;
        }

        /// <summary>
        /// Disposes every wrapper created so far, including ones shared with an unwound collection,
        /// then drops both arrays.
        /// </summary>
        public void Dispose()
        {
            if (instantiatedFrames != null)
            {
                foreach (StackFrame instantiatedFrame in instantiatedFrames)
                {
                    if (instantiatedFrame != null)
                        instantiatedFrame.Dispose();
                }
            }

            frameInfos = null;
            instantiatedFrames = null;
        }

        /// <summary>
        /// Gives the raw pointer of the top frame without creating a StackFrame wrapper.
        /// </summary>
        internal IDebugStackFrame2 FirstIDebugStackFrame2
        {
            get
            {
                if (frameInfos.Length == 0)
                    return null;
                return frameInfos[0].m_pFrame;
            }
        }

        /// <summary>
        /// Returns null for an empty stack, an index outside the array, or a collection that has
        /// been disposed. Otherwise it creates and caches the wrapper on first request.
        /// </summary>
        public StackFrame this[int index]
        {
            get
            {
                if (frameInfos == null || frameInfos.Length == 0)
                    return null;
                if (index < 0 || frameInfos.Length <= index)
                    return null;

                if(instantiatedFrames[index] == null)
                {
                    StackFrame frame = GetFrameFromInfo(frameInfos[index]);
                    instantiatedFrames[index] = frame;
                }

                return instantiatedFrames[index];
            }
        }

        public StackFrame FirstFrame { get { return this[0]; } }
        IStackFrame ICallStack.FirstFrame { get { return FirstFrame; } }
        IStackFrame ICallStack.this[int index] { get { return this[index]; } }

        public int FrameCount { get { return frameInfos == null ? 0 : frameInfos.Length; } }
    }
}
