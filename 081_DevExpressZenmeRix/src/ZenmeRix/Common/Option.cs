using System;

namespace DevExpress.ZenmeRix.Common {
	/// <summary>
	/// A value that may be missing, as the IDE helpers return it when a call fails: IsSome with a
	/// Value, or IsNone. Reading the Value of None throws.
	/// </summary>
	public struct Option<T> {
		readonly T _Value;
		readonly bool _HasValue;

		Option(T value) {
			_Value = value;
			_HasValue = true;
		}

		public static readonly Option<T> None = new Option<T>();
		public static Option<T> Some(T value) {
			return new Option<T>(value);
		}

		public bool IsSome { get { return _HasValue; } }
		public bool IsNone { get { return !_HasValue; } }
		public T Value {
			get {
				if (!_HasValue)
					throw new InvalidOperationException("The option has no value.");
				return _Value;
			}
		}

		public override string ToString() {
			return _HasValue ? "Some(" + _Value + ")" : "None";
		}
	}
}
