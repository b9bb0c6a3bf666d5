using System.Linq;
using System.Drawing;
using DevExpress.CodeRush.Shell;
using DevExpress.CodeRush.TextMarkers;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Xunit;

namespace DevExpress.CodeRush.Shell.Tests {
	public class MarkerTypeTests {
		static uint ColorData(MarkerType marker, __tagVSCOLORDATA element) {
			uint color;
			Assert.Equal(VSConstants.S_OK, ((IVsHiColorItem)marker).GetColorData((int)element, out color));
			return color;
		}

		[Fact]
		public void ErrorMarkerDescribesARedSquiggleToTheEditor() {
			var marker = new OnTheFlyErrorMarkerType();
			var lineColor = new COLORINDEX[1];
			var lineStyle = new LINESTYLE[1];
			((IVsPackageDefinedTextMarkerType)marker).GetDefaultLineStyle(lineColor, lineStyle);
			Assert.Equal(COLORINDEX.CI_RED, lineColor[0]);
			Assert.Equal(LINESTYLE.LI_SQUIGGLY, lineStyle[0]);
			string name;
			marker.GetDisplayName(out name);
			Assert.Equal("CR - Error", name);
			// The line colour is the marker's RGB colour; the foreground, not customised, is the palette index.
			Assert.Equal((uint)ColorTranslator.ToWin32(CRTextMarkerColors.OnTheFlyErrorIssueColor), ColorData(marker, __tagVSCOLORDATA.CD_LINECOLOR));
			Assert.Equal(0x01000000u | (uint)COLORINDEX.CI_USERTEXT_FG, ColorData(marker, __tagVSCOLORDATA.CD_FOREGROUND));
		}

		[Fact]
		public void AnUnknownColorElementIsRefused() {
			uint color;
			Assert.Equal(VSConstants.E_INVALIDARG, ((IVsHiColorItem)new DeadCodeMarkerType()).GetColorData(99, out color));
			Assert.Equal(0u, color);
		}

		[Fact]
		public void MarkersSharingAPaletteIndexDifferInColor() {
			// Design issues share dark green, hints and warnings share blue: only their RGB colours tell them apart.
			Assert.Equal(3, new[] {
				ColorData(new LightCodeSmellMarkerType(), __tagVSCOLORDATA.CD_LINECOLOR),
				ColorData(new ModerateCodeSmellMarkerType(), __tagVSCOLORDATA.CD_LINECOLOR),
				ColorData(new SevereCodeSmellMarkerType(), __tagVSCOLORDATA.CD_LINECOLOR) }.Distinct().Count());
			Assert.NotEqual(ColorData(new OnTheFlyHintMarkerType(), __tagVSCOLORDATA.CD_LINECOLOR),
				ColorData(new OnTheFlyWarningMarkerType(), __tagVSCOLORDATA.CD_LINECOLOR));
		}
	}
}
