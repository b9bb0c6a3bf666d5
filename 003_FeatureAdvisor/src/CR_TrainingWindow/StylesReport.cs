/*
 * Produces the style sheet page by taking the template CSS text from CssStyles and writing it out
 * through the inherited WritePage under the name Styles.css.
 */
namespace CR_TrainingWindow
{
	class StylesReport : FileReport
	{
		public StylesReport(FilesManager filesManager) : base(filesManager) { }
		public override bool CreatePage()
		{
			ProfilingHelper.Enter();
			string content = CssStyles.GetTemplateStyle();
			ProfilingHelper.LogConditions(content);
			WritePage(content);
			ProfilingHelper.Exit();
			return true;
		}
		public override string Name { get { return "Styles.css"; } }
	}
}
