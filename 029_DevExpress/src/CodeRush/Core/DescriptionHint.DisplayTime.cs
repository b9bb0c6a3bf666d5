namespace DevExpress.CodeRush.Core {
	public partial class DescriptionHint {
		/// <summary>How long the hint shows, in milliseconds (the hint window's ShowInterval).</summary>
		public int DisplayTime {
			get { return ShowInterval; }
			set { ShowInterval = value; }
		}
	}
}
