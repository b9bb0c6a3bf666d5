using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DevExpress.CodeRush.Core;
using Microsoft.VisualStudio.TextManager.Interop;

namespace CR_DebuggerVisualizer.Tests {
	/// <summary>
	/// The open file's text buffer with line markers, which 095's test editor doesn't make: the visualizer binds the
	/// statement's range to the document (its edit points are the buffer's markers). Every other call goes to the test
	/// editor's buffer. A marker keeps the span it is given (the test doesn't edit the text).
	/// </summary>
	class MarkedBuffer : RealProxy, IRemotingTypeInfo {
		readonly object buffer;

		MarkedBuffer(object buffer) : base(typeof(IVsTextLines)) { this.buffer = buffer; }

		/// <summary>Puts the buffer with markers under the document the core keeps of the file.</summary>
		public static void Under(TextDocument document) {
			FieldInfo field = typeof(TextDocument).GetField("_TextBufferObject", BindingFlags.NonPublic | BindingFlags.Instance);
			field.SetValue(document, new MarkedBuffer(field.GetValue(document)).GetTransparentProxy());
		}

		public string TypeName { get; set; }
		public bool CanCastTo(Type type, object o) { return type.IsInstanceOfType(buffer); }

		public override IMessage Invoke(IMessage msg) {
			var call = (IMethodCallMessage)msg;
			object[] args = call.Args;
			object result;
			if (call.MethodName == "CreateLineMarker") {
				var marker = new Marker();
				marker.Span = new TextSpan { iStartLine = (int)args[1], iStartIndex = (int)args[2], iEndLine = (int)args[3], iEndIndex = (int)args[4] };
				((IVsTextLineMarker[])args[6])[0] = (IVsTextLineMarker)marker.GetTransparentProxy();
				result = 0;
			} else
				result = call.MethodBase.Invoke(buffer, args);
			return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
		}

		class Marker : RealProxy {
			public TextSpan Span;
			public Marker() : base(typeof(IVsTextLineMarker)) { }
			public override IMessage Invoke(IMessage msg) {
				var call = (IMethodCallMessage)msg;
				object[] args = call.Args;
				if (call.MethodName == "GetCurrentSpan")
					((TextSpan[])args[0])[0] = Span;
				else if (call.MethodName == "ResetSpan")
					Span = new TextSpan { iStartLine = (int)args[0], iStartIndex = (int)args[1], iEndLine = (int)args[2], iEndIndex = (int)args[3] };
				return new ReturnMessage(0, args, args.Length, call.LogicalCallContext, call);
			}
		}
	}
}
