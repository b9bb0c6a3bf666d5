using System.Collections;
using System.Data;
using System.Data.SqlClient;
using DevExpress.ZenmeRix.Controls.XtraGrid.Blending;
using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Layout.Frames;
using Xunit;

namespace XtraGridTests {
	public class LayoutViewAndStylesTests {
		static SqlDataAdapter Adapter(string table) {
			SqlDataAdapter adapter = new SqlDataAdapter();
			adapter.TableMappings.Add("Table", table);
			return adapter;
		}

		// The layout view fills its card from the adapter whose table mapping names the bound table.
		[Fact]
		public void DBAdapter_PicksTheAdapterMappedToTheBoundTable() {
			DataSet data = new DataSet();
			data.Tables.Add("Customers");
			data.Tables.Add("Orders");
			SqlDataAdapter customers = Adapter("Customers"), orders = Adapter("Orders");

			DBAdapter adapter = new DBAdapter(new ArrayList { customers, orders }, data.Tables["Orders"], null);

			Assert.Same(orders, adapter.Adapter);
			Assert.Equal("Orders", adapter.TableName);
			Assert.Same(data, adapter.DataSet);
		}

		// A style is written out unless a handler of NeedSerializeStyle says no.
		[Fact]
		public void AlphaStyles_WritesAStyleUnlessAHandlerRefusesIt() {
			AlphaStyles styles = new AlphaStyles(null);
			styles.Add("Shown", 1);
			styles.Add("Hidden", 2);
			Assert.True(styles.IsNeedSerializeStyle(new DictionaryEntry("Hidden", 2)));

			styles.NeedSerializeStyle += (sender, e) => e.NeedSerialize = !"Hidden".Equals(e.Entry.Key);

			Assert.False(styles.IsNeedSerializeStyle(new DictionaryEntry("Hidden", 2)));
			Assert.True(styles.IsNeedSerializeStyle(new DictionaryEntry("Shown", 1)));
		}
	}
}
