using DevExpress.ZenmeRix.Controls.XtraEditors;
using Xunit;

namespace DevExpressZenmeRixControls.Tests {
	/// <summary>070's tile group and tile lists (built in the stand-in, whose groups hold them).</summary>
	public class TileCollectionsTests {
		class TileControl : ITileControl {
			public TileControlViewInfo ViewInfo { get; } = new TileControlViewInfo();
			public int Refreshes;
			public void OnPropertiesChanged() { Refreshes++; }
		}

		[Fact]
		public void GroupInsertedPastTheEndIsAppendedAndARemovedTileLosesItsPress() {
			TileControl control = new TileControl();
			TileGroupCollection groups = new TileGroupCollection(control);
			TileGroup first = new TileGroup(), second = new TileGroup();
			groups.Add(first);
			groups.Insert(7, second);
			Assert.Same(second, groups[1]);

			TileItem tile = new TileItem { ItemInfo = new TileItemViewInfo() };
			second.Items.Add(tile);
			Assert.Same(control, tile.Control);
			control.ViewInfo.PressedInfo = new TileControlHitInfo(tile.ItemInfo);
			int refreshes = control.Refreshes;
			second.Items.Remove(tile);
			Assert.Null(control.ViewInfo.PressedInfo);
			Assert.Null(tile.Collection);
			Assert.True(control.Refreshes > refreshes);
		}
	}
}
