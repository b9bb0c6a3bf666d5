namespace DevExpress.CodeRush.Foundation.Adornments {
	public enum Direction {
		Left,
		Right,
		Up,
		Down
	}
}
