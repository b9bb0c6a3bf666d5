/*
 * Asks handlers whether a method is an extension method. The resolver and method are read-only
 * inputs, and a handler answers by setting Result, which stays false unless one does.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public class CheckIsExtensionMethodEventArgs : EventArgs {
		private ISourceTreeResolver _Resolver;
		private IMethodElement _Method;
		private bool _Result;

		public CheckIsExtensionMethodEventArgs(ISourceTreeResolver resolver, IMethodElement method) {
			_Resolver = resolver;
			_Method = method;
		}

		public ISourceTreeResolver Resolver { get { return _Resolver; } }
		public IMethodElement Method { get { return _Method; } }
		public bool Result { get { return _Result; } set { _Result = value; } }
	}
}
