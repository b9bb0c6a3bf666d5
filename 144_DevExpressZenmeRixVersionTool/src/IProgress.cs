namespace DevExpress.ZenmeRix.VersionTool
{
	/// <summary>
	/// Progress of a run over the installers: one step for each installer that ran.
	/// </summary>
	public interface IProgress
	{
		void Step();
		void SetStep(int step);
		void SetMinimum(int min);
		void SetMaximum(int max);
	}
}
