using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.VisualStudio.Debugger.Interop;

namespace DebugVisualizer.Tests {
	/// <summary>
	/// A thread of the debugged program stopped at a statement, as the IDE's debugger hands it over: its one frame (its
	/// name and language) evaluates the names of the values the test gives.
	/// </summary>
	class DebuggerThread : IDebugThread2 {
		readonly Frame frame;

		public DebuggerThread(string functionName, string language, params DebuggerProperty[] values) {
			frame = new Frame(this, values);
			FrameInfo = new FRAMEINFO {
				m_bstrFuncName = functionName, m_bstrLanguage = language, m_bstrModule = "Shop.dll", m_bstrArgs = "()",
				m_pFrame = frame
			};
		}

		public FRAMEINFO FrameInfo { get; }
		/// <summary>The statement the thread stopped at (zero-based lines and columns), or null for none.</summary>
		public TEXT_POSITION[] Statement { get; set; }

		public int EnumFrameInfo(enum_FRAMEINFO_FLAGS dwFieldSpec, uint nRadix, out IEnumDebugFrameInfo2 ppEnum) {
			ppEnum = new Frames(new[] { FrameInfo });
			return 0;
		}
		public int GetThreadId(out uint pdwThreadId) { pdwThreadId = 7; return 0; }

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

		/// <summary>The frame's expressions: a name of a value the test gives evaluates to it, any other text fails to parse.</summary>
		class Frame : IDebugStackFrame2, IDebugExpressionContext2 {
			readonly DebuggerThread thread;
			readonly Dictionary<string, DebuggerProperty> values;
			public Frame(DebuggerThread thread, DebuggerProperty[] values) {
				this.thread = thread;
				this.values = values.ToDictionary(v => v.Name);
			}
			public int GetExpressionContext(out IDebugExpressionContext2 ppExprCxt) { ppExprCxt = this; return 0; }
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
			public int GetThread(out IDebugThread2 ppThread) { ppThread = thread; return 0; }

			// What else a frame offers is not asked for here.
			public int GetCodeContext(out IDebugCodeContext2 ppCodeCxt) { ppCodeCxt = null; return E_NOTIMPL; }
			public int GetDocumentContext(out IDebugDocumentContext2 ppCxt) {
				ppCxt = thread.Statement == null ? null : new StatementContext(thread.Statement);
				return ppCxt == null ? E_NOTIMPL : 0;
			}
			public int GetName(out string pbstrName) { pbstrName = null; return E_NOTIMPL; }
			public int GetInfo(enum_FRAMEINFO_FLAGS dwFieldSpec, uint nRadix, FRAMEINFO[] pFrameInfo) => E_NOTIMPL;
			public int GetPhysicalStackRange(out ulong paddrMin, out ulong paddrMax) { paddrMin = paddrMax = 0; return E_NOTIMPL; }
			public int GetLanguageInfo(ref string pbstrLanguage, ref Guid pguidLanguage) => E_NOTIMPL;
			public int GetDebugProperty(out IDebugProperty2 ppProperty) { ppProperty = null; return E_NOTIMPL; }
			public int EnumProperties(enum_DEBUGPROP_INFO_FLAGS dwFields, uint nRadix, ref Guid guidFilter, uint dwTimeout, out uint pcelt, out IEnumDebugPropertyInfo2 ppEnum) { pcelt = 0; ppEnum = null; return E_NOTIMPL; }
			int IDebugExpressionContext2.GetName(out string pbstrName) { pbstrName = null; return E_NOTIMPL; }
		}

		/// <summary>The document context of the stop: the statement's start and end.</summary>
		class StatementContext : IDebugDocumentContext2 {
			readonly TEXT_POSITION[] statement;
			public StatementContext(TEXT_POSITION[] statement) { this.statement = statement; }
			public int GetStatementRange(TEXT_POSITION[] pBegSourcePos, TEXT_POSITION[] pEndSourcePos) {
				pBegSourcePos[0] = statement[0];
				pEndSourcePos[0] = statement[1];
				return 0;
			}
			public int GetName(enum_GETNAME_TYPE gnType, out string pbstrFileName) { pbstrFileName = "Checkout.cs"; return 0; }
			public int GetDocument(out IDebugDocument2 ppDocument) { ppDocument = null; return E_NOTIMPL; }
			public int EnumCodeContexts(out IEnumDebugCodeContexts2 ppEnumCodeCxts) { ppEnumCodeCxts = null; return E_NOTIMPL; }
			public int GetLanguageInfo(ref string pbstrLanguage, ref Guid pguidLanguage) => E_NOTIMPL;
			public int GetSourceRange(TEXT_POSITION[] pBegSourcePos, TEXT_POSITION[] pEndSourcePos) => E_NOTIMPL;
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

	/// <summary>An event of the IDE's debugger; what it is goes with its interface identifier.</summary>
	class DebuggerEvent : IDebugEvent2 {
		public int GetAttributes(out uint pdwAttrib) { pdwAttrib = 0; return 0; }
	}
}
