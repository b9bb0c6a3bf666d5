/*
 * Start and stop control, with a flag telling whether it is currently running.
 */
namespace DevExpress.CodeRush.VisualStudio.LineTransformations
{
    interface IAnimationDriver
    {
        void Start();
        void Stop();
        bool IsRunning { get; }
    }
}
