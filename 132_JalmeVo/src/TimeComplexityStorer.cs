using System.Collections.Generic;
using System.Diagnostics;
using DevExpress.CodeRush.Core;

namespace JalmeVo
{
    /// <summary>
    /// Keeps how long the availability checks of each content provider take: a calculation runs
    /// from StartCalculation to EndCalculation, and its time is added to its provider's.
    /// </summary>
    public class TimeComplexityStorer
    {
        static readonly TimeComplexityStorer _Instance = new TimeComplexityStorer();
        readonly Dictionary<string, long> _Ticks = new Dictionary<string, long>();
        readonly Stopwatch _Stopwatch = new Stopwatch();
        string _Provider;

        public static TimeComplexityStorer Instance
        {
            get { return _Instance; }
        }

        public void StartCalculation(ContentProvider provider)
        {
            lock (_Ticks)
            {
                _Provider = provider == null ? string.Empty : provider.ProviderName;
                _Stopwatch.Restart();
            }
        }

        public void EndCalculation()
        {
            lock (_Ticks)
            {
                if (_Provider == null)
                    return;
                _Stopwatch.Stop();
                long ticks;
                _Ticks.TryGetValue(_Provider, out ticks);
                _Ticks[_Provider] = ticks + _Stopwatch.ElapsedTicks;
                _Provider = null;
            }
        }
    }
}
