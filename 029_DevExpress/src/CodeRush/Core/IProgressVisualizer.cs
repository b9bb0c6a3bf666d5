using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Common.Processing;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// A view of a long job's progress (a window, or the IDE's status bar), handed out by the
	/// progress service; the job reports to it as an IProcessingViewer and reads ProcessingAborted
	/// to stop when the user cancels.
	/// </summary>
	public interface IProgressVisualizer : IProcessingViewer
	{
		event EventHandler BeforeClose;
		event EventHandler BeforeShown;

		void Activate();
		void Increment();
		void SetStartLocation(Point location, HorizontalAlignment horizontalAlignment, System.Windows.Forms.VisualStyles.VerticalAlignment verticalAlignment);

		new bool ProcessingAborted { get; set; }
		bool Visible { get; set; }
		string Description { get; set; }
		Form Form { get; }
	}
}
