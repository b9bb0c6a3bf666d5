/*
 * Asks handlers whether a type is a test fixture; a handler sets TypeIsTestFixture, which starts
 * as false, using the inherited attribute helpers.
 */
using System;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Testing {
	public class IsTestFixtureEventArgs : UnitTestEventArgs {
		ITypeElement _Type;
		bool _TypeIsTestFixture = false;
		public IsTestFixtureEventArgs(ITypeElement type, SourceTreeResolver resolver)
			: base(resolver) {
			this._Type = type;
		}
		public ITypeElement Type {
			get { return _Type; }
		}
		public bool TypeIsTestFixture {
			get { return _TypeIsTestFixture; }
			set { _TypeIsTestFixture = value; }
		}
	}
}
