/*
 * Declares callbacks for reporting the start, steps, stop and cancellation of a pass over options
 * pages.
 */
namespace ValbeTix
{
    interface IOptionsPageTextSearchProgress
    {
        void Started(int pagecount);
        void Progressed();
        void Stopped();
        void Cancel();
        bool IsCancelled { get; }
    }
}
