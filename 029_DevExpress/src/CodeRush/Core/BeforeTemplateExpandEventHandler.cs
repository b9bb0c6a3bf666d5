/*
 * Declares a callback that receives the before-template-expand arguments.
 */
namespace DevExpress.CodeRush.Core {
	#region BeforeTemplateExpandEventHandler Event Arguments
	public delegate void BeforeTemplateExpandEventHandler(BeforeTemplateExpandEventArgs ea);
	#endregion
}
