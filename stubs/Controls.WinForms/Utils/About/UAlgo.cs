// Stand-in for the control suite's usage-statistics client, which reports what the user does to
// the maker's server. Such a service is not rebuilt here: events are taken and nothing is sent or
// kept.
namespace DevExpress.ZenmeRix.Controls.Utils.About {
	public class UAlgo {
		static readonly UAlgo _Default = new UAlgo();

		public static UAlgo Default {
			get { return _Default; }
		}

		/// <summary>The version the events are told under (a product's own, beside the suite's).</summary>
		public static int VersionIdExt { get; set; }

		/// <summary>Takes an event of the given kind and action; nothing is sent.</summary>
		public void DoEvent(int kind, int action, string name) {
		}
	}
}
