namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>
	/// How a colliding visual gives way: ConstantX moves it along its direction keeping its x,
	/// ShrinkHolder makes it smaller by the overlap, Color leaves it in place (its colour marks it).
	/// </summary>
	public enum ResolveCollisionStrategy {
		ConstantX,
		ShrinkHolder,
		Color
	}
}
