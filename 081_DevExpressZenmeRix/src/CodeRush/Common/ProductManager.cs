namespace DevExpress.CodeRush.Common {
	using System;
	using System.Collections.Generic;

	/// <summary>
	/// Identifiers of the products that product modules register with ProductManager.
	/// </summary>
	public static class ProductIds {
		public static readonly Guid RefactorForCSharp = new Guid("5d0c4c38-8f7b-4a55-9d8e-2f3b6a1c7e41");
	}

	/// <summary>
	/// Keeps the products whose modules the loader has loaded. A product counts as loaded only
	/// once its module is registered here; until then every query answers false.
	/// </summary>
	public static class ProductManager {
		static readonly List<Guid> _LoadedProducts = new List<Guid>();

		public static bool IsProductLoaded(Guid productId) {
			lock(_LoadedProducts)
				return _LoadedProducts.Contains(productId);
		}
	}
}
