using System;
using System.ComponentModel.Design;

namespace DevExpress.CodeRush.Core.BubbleHints.Design
{
	/// <summary>
	/// The designer of the bubble hint controller on a form's design surface: the component
	/// designer, which puts the controller in the component tray.
	/// </summary>
	internal class BubbleHintDesigner : ComponentDesigner
	{
	}
}
