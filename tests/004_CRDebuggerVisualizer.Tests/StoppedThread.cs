using System;
using System.Collections.Generic;
using System.Linq;
using DebugVisualizer.Tests;
using Microsoft.VisualStudio.Debugger.Interop;

namespace CR_DebuggerVisualizer.Tests {
	/// <summary>
	/// A thread of the debugged program stopped at a statement of a file, as the IDE's debugger hands it over: its one
	/// frame (its function and language) is at the statement, and its expression context evaluates the texts the test
	/// gives to their values; any other text fails to parse, as the debugger tells of a name it doesn't know.
	/// </summary>
	class StoppedThread : IDebugThread2 {
		readonly FRAMEINFO frameInfo;

		/// <param name="line">The statement's line, from 1; it runs from column <paramref name="startColumn"/> to <paramref name="endColumn"/> (from 1).</param>
		public StoppedThread(string functionName, string fileName, int line, int startColumn, int endColumn, Dictionary<string, DebuggerProperty> values) {
			var frame = new Frame(this, fileName, line - 1, startColumn - 1, endColumn - 1, values);
			frameInfo = new FRAMEINFO { m_bstrFuncName = functionName, m_bstrLanguage = "C#", m_bstrModule = "Shop.dll", m_bstrArgs = "()", m_pFrame = frame };
		}

		public int EnumFrameInfo(enum_FRAMEINFO_FLAGS dwFieldSpec, uint nRadix, out IEnumDebugFrameInfo2 ppEnum) {
			ppEnum = new Frames(new[] { frameInfo });
			return 0;
		}

		class Frames : IEnumDebugFrameInfo2 {
			readonly FRAMEINFO[] items;
			uint next;
			public Frames(FRAMEINFO[] items) { this.items = items; }
			public int GetCount(out uint pcelt) { pcelt = (uint)items.Length; return 0; }
			public int Next(uint celt, FRAMEINFO[] rgelt, ref uint pceltFetched) {
				pceltFetched = 0;
				while (pceltFetched < celt && next < items.Length)
					rgelt[pceltFetched++] = items[next++];
				return pceltFetched == celt ? 0 : 1;
			}
			public int Reset() { next = 0; return 0; }
			public int Skip(uint celt) { next = Math.Min((uint)items.Length, next + celt); return 0; }
			public int Clone(out IEnumDebugFrameInfo2 ppEnum) { ppEnum = new Frames(items); return 0; }
		}

		class Frame : IDebugStackFrame2, IDebugExpressionContext2, IDebugDocumentContext2 {
			readonly StoppedThread thread;
			readonly string fileName;
			readonly TEXT_POSITION start, end;
			readonly Dictionary<string, DebuggerProperty> values;
			public Frame(StoppedThread thread, string fileName, int line, int startColumn, int endColumn, Dictionary<string, DebuggerProperty> values) {
				this.thread = thread;
				this.fileName = fileName;
				start = new TEXT_POSITION { dwLine = (uint)line, dwColumn = (uint)startColumn };
				end = new TEXT_POSITION { dwLine = (uint)line, dwColumn = (uint)endColumn };
				this.values = values;
			}
			public int GetExpressionContext(out IDebugExpressionContext2 ppExprCxt) { ppExprCxt = this; return 0; }
			public int GetDocumentContext(out IDebugDocumentContext2 ppCxt) { ppCxt = this; return 0; }
			public int GetThread(out IDebugThread2 ppThread) { ppThread = thread; return 0; }
			public int ParseText(string pszCode, enum_PARSEFLAGS dwFlags, uint nRadix, out IDebugExpression2 ppExpr, out string pbstrError, out uint pichError) {
				pichError = 0;
				if (values.TryGetValue(pszCode, out DebuggerProperty value)) {
					ppExpr = new Expression(value);
					pbstrError = null;
					return 0;
				}
				ppExpr = null;
				pbstrError = $"The name '{pszCode}' does not exist in the current context";
				return 1;
			}
			public int GetName(enum_GETNAME_TYPE gnType, out string pbstrFileName) { pbstrFileName = fileName; return 0; }
			public int GetStatementRange(TEXT_POSITION[] pBegPosition, TEXT_POSITION[] pEndPosition) {
				pBegPosition[0] = start;
				pEndPosition[0] = end;
				return 0;
			}

			// What else a frame and its document offer is not asked for here.
			public int GetCodeContext(out IDebugCodeContext2 ppCodeCxt) { ppCodeCxt = null; return E_NOTIMPL; }
			public int GetName(out string pbstrName) { pbstrName = null; return E_NOTIMPL; }
			public int GetInfo(enum_FRAMEINFO_FLAGS dwFieldSpec, uint nRadix, FRAMEINFO[] pFrameInfo) => E_NOTIMPL;
			public int GetPhysicalStackRange(out ulong paddrMin, out ulong paddrMax) { paddrMin = paddrMax = 0; return E_NOTIMPL; }
			public int GetLanguageInfo(ref string pbstrLanguage, ref Guid pguidLanguage) => E_NOTIMPL;
			public int GetDebugProperty(out IDebugProperty2 ppProperty) { ppProperty = null; return E_NOTIMPL; }
			public int EnumProperties(enum_DEBUGPROP_INFO_FLAGS dwFields, uint nRadix, ref Guid guidFilter, uint dwTimeout, out uint pcelt, out IEnumDebugPropertyInfo2 ppEnum) { pcelt = 0; ppEnum = null; return E_NOTIMPL; }
			int IDebugExpressionContext2.GetName(out string pbstrName) { pbstrName = null; return E_NOTIMPL; }
			public int GetDocument(out IDebugDocument2 ppDocument) { ppDocument = null; return E_NOTIMPL; }
			public int EnumCodeContexts(out IEnumDebugCodeContexts2 ppEnumCodeCxts) { ppEnumCodeCxts = null; return E_NOTIMPL; }
			public int GetLanguageInfo(ref string pbstrLanguage, ref Guid pguidLanguage, int unused) => E_NOTIMPL;
			public int GetSourceRange(TEXT_POSITION[] pBegPosition, TEXT_POSITION[] pEndPosition) => E_NOTIMPL;
			public int Compare(enum_DOCCONTEXT_COMPARE Compare, IDebugDocumentContext2[] rgpDocContextSet, uint dwDocContextSetLen, out uint pdwDocContext) { pdwDocContext = 0; return E_NOTIMPL; }
			public int Seek(int nCount, out IDebugDocumentContext2 ppDocContext) { ppDocContext = null; return E_NOTIMPL; }
		}

		class Expression : IDebugExpression2 {
			readonly DebuggerProperty value;
			public Expression(DebuggerProperty value) { this.value = value; }
			public int EvaluateSync(enum_EVALFLAGS dwFlags, uint dwTimeout, IDebugEventCallback2 pExprCallback, out IDebugProperty2 ppResult) { ppResult = value; return 0; }
			public int EvaluateAsync(enum_EVALFLAGS dwFlags, IDebugEventCallback2 pExprCallback) => E_NOTIMPL;
			public int Abort() => E_NOTIMPL;
		}

		const int E_NOTIMPL = unchecked((int)0x80004001);
		public int GetThreadId(out uint pdwThreadId) { pdwThreadId = 7; return 0; }
		public int GetName(out string pbstrName) { pbstrName = null; return E_NOTIMPL; }
		public int SetThreadName(string pszName) => E_NOTIMPL;
		public int GetProgram(out IDebugProgram2 ppProgram) { ppProgram = null; return E_NOTIMPL; }
		public int CanSetNextStatement(IDebugStackFrame2 pStackFrame, IDebugCodeContext2 pCodeContext) => E_NOTIMPL;
		public int SetNextStatement(IDebugStackFrame2 pStackFrame, IDebugCodeContext2 pCodeContext) => E_NOTIMPL;
		public int Suspend(out uint pdwSuspendCount) { pdwSuspendCount = 0; return E_NOTIMPL; }
		public int Resume(out uint pdwSuspendCount) { pdwSuspendCount = 0; return E_NOTIMPL; }
		public int GetThreadProperties(enum_THREADPROPERTY_FIELDS dwFields, THREADPROPERTIES[] ptp) => E_NOTIMPL;
		public int GetLogicalThread(IDebugStackFrame2 pStackFrame, out IDebugLogicalThread2 ppLogicalThread) { ppLogicalThread = null; return E_NOTIMPL; }
	}
}
