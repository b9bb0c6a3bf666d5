/*
 * Service registered as "Outlining" whose methods each forward one command to
 * CodeRush.Command.Execute, all with the same GUID string and a different numeric id. It keeps no
 * state, so its calls need no particular order.
 */
namespace DevExpress.CodeRush.Core
{
	#region Related Snippets

	// Service_OutliningServices.cs
	public sealed class OutliningServices : Service
	{
		#region Constructor

		/// <summary>
		/// Because the constructor is internal, only code in this assembly can create the service.
		/// </summary>
		internal OutliningServices()
		{
		}

		#endregion
		protected internal override string Name
		{
			get
			{
				return "Outlining";
			}
		}

		public void Toggle()
		{
			CodeRush.Command.Execute("{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}", 129);
		}
		public void ToggleAll()
		{
			CodeRush.Command.Execute("{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}", 130);
		}
		public void CollapseToDefinitions()
		{
			CodeRush.Command.Execute("{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}", 133);
		}
		public void StartAutomatic()
		{
			CodeRush.Command.Execute("{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}", 144); 
		}
		public void CollapseSelection()
		{
			CodeRush.Command.Execute("{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}", 128);
		}
		public void ExpandCurrent()
		{
			CodeRush.Command.Execute("{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}", 132);
		}
		public void Stop()
		{
			CodeRush.Command.Execute("{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}", 131);
		}
	}

	//
	#endregion
}
