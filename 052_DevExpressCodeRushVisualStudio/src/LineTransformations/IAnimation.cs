/*
 * Something that draws itself one step at a time when asked.
 */
namespace DevExpress.CodeRush.VisualStudio.LineTransformations
{
    interface IAnimation
    {
        void DrawNextStep();
    }
}
