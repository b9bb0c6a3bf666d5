using NUnit.Framework;

namespace Ut
{
	[TestFixture]
	public class Fixture
	{
		[Test]
		public void Passes() { Assert.AreEqual(2, 1 + 1); }

		[Test]
		public void Fails() { Assert.AreEqual(3, 1 + 1, "one and one"); }
	}
}
