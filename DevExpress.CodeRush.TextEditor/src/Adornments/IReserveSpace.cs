using System.Collections.Generic;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>
	/// A model whose visual must not overlap the visuals it collides with (CollidingItems: the names
	/// of their kinds): the layer moves it by LocationMove, or shrinks it, as Strategy says.
	/// </summary>
	public interface IReserveSpace {
		IEnumerable<string> CollidingItems { get; }
		Direction LocationMove { get; }
		ResolveCollisionStrategy Strategy { get; }
	}
}
