using DevExpress.XamlTools.XamlWriter;
using Xunit;

namespace DevExpress.XamlTools.Tests {
	/// <summary>
	/// The XAML writers name a brush's colour when its packed ARGB value is a known colour's.
	/// </summary>
	public class KnownColorsTests {
		[Fact]
		public void NamesYellowGreenByItsArgbValue() {
			Assert.True(KnownColors.TryGetValue(0xFF9ACD32, out string name));
			Assert.Equal("YellowGreen", name);
		}
	}
}
