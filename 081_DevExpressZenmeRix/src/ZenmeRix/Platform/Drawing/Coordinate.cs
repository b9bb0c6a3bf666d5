using System;
using System.Globalization;

namespace DevExpress.ZenmeRix.Platform.Drawing {
	/// <summary>
	/// One device-independent coordinate of the drawing platform; converts freely to and from double.
	/// </summary>
	public struct Coordinate : IEquatable<Coordinate> {
		public static readonly Coordinate Zero = new Coordinate(0d);
		readonly double _Value;
		public Coordinate(double value) {
			_Value = value;
		}
		public double Value {
			get { return _Value; }
		}
		public static implicit operator double(Coordinate coordinate) {
			return coordinate._Value;
		}
		public static implicit operator Coordinate(double value) {
			return new Coordinate(value);
		}
		public bool Equals(Coordinate other) {
			return _Value.Equals(other._Value);
		}
		public override bool Equals(object obj) {
			return obj is Coordinate && Equals((Coordinate)obj);
		}
		public override int GetHashCode() {
			return _Value.GetHashCode();
		}
		public override string ToString() {
			return _Value.ToString(CultureInfo.InvariantCulture);
		}
	}
}
