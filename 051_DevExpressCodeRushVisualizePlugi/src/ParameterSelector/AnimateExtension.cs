/*
 * Runs time-based animations keyed by any object, using DispatcherTimer ticks that call a callback
 * with progress from 0 to 1 and then a completion callback. ElementDictionary holds the current
 * timer for each object, and ElementDictionaryList holds the timers gathered by AnimateEnqueue;
 * each dictionary is guarded by locking itself. Animate replaces the current timer, while
 * AnimateEnqueue adds a further started timer when one is already current. Each timer that reaches
 * full progress unregisters itself through ClearElement, and AnimationIsActive and RemoveAnimate
 * read and stop whatever is still registered.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Animation;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
    public static class AnimateExtension {
        /// <summary>
        /// Holds the current timer for each animated object; Animate replaces the entry, and it is
        /// removed when its timer finishes or when RemoveAnimate runs.
        /// </summary>
        static readonly Dictionary<object, System.Windows.Threading.DispatcherTimer> ElementDictionary = new Dictionary<object, System.Windows.Threading.DispatcherTimer>();
        /// <summary>
        /// Filled once AnimateEnqueue is called while an animation is current; the list is seeded
        /// with that current timer, and the entry is dropped when its list becomes empty.
        /// </summary>
        static readonly Dictionary<object, List<System.Windows.Threading.DispatcherTimer>> ElementDictionaryList = new Dictionary<object, List<System.Windows.Threading.DispatcherTimer>>();

        /// <summary>
        /// Default tick interval in milliseconds; together with defaultFramesCount it gives a
        /// default duration of 3 * 100 = 300 ms.
        /// </summary>
        const int defaultFrameTime = 3;
        const int defaultFramesCount = 100;

        /// <summary>
        /// Creates and starts another timer and appends it to the object's list; the list must
        /// already exist, otherwise the indexer throws KeyNotFoundException.
        /// </summary>
        static void AddNewTimer(object scroll, int milliseconds, Action<double> method, Action completed) {
            var newTimer = CreateNewTimer(method, completed, scroll, milliseconds);
            newTimer.Interval = TimeSpan.FromMilliseconds(milliseconds);
            lock (ElementDictionaryList) {
                ElementDictionaryList[scroll].Add(newTimer);
            }
        }
        static System.Windows.Threading.DispatcherTimer CreateNewTimer(Action<double> method, Action completed, object elem, int frameTime) {
            return CreateNewTimer(method, completed, elem, frameTime, defaultFramesCount);
        }
        /// <summary>
        /// Unregisters a finished timer. The current-timer entry is removed only if it still holds
        /// this timer, so an entry that Animate has since replaced stays in place.
        /// </summary>
        static void ClearElement(object elem, System.Windows.Threading.DispatcherTimer timer) {
            lock (ElementDictionary) {
                if (ElementDictionary.ContainsKey(elem) && ElementDictionary[elem] == timer)
                    ElementDictionary.Remove(elem);
            }
            lock (ElementDictionaryList) {
                if (ElementDictionaryList.ContainsKey(elem)) {
                    ElementDictionaryList[elem].Remove(timer);
                    if (ElementDictionaryList[elem].Count == 0) {
                        ElementDictionaryList.Remove(elem);
                    }
                }
            }
        }
        /// <summary>
        /// Progress is elapsed wall-clock time divided by frameTime * framesCount, clamped to 1, so
        /// it follows real time and not the tick count. For example, frameTime 3 with 100 frames
        /// gives 300 ms, and a tick at 150 ms passes 0.5. At progress 1 the timer stops,
        /// unregisters and calls completed. A non-positive frameTime leaves the timer's default
        /// interval.
        /// </summary>
        static System.Windows.Threading.DispatcherTimer CreateNewTimer(Action<double> method, Action completed, object elem, int frameTime, int framesCount) {
            System.Windows.Threading.DispatcherTimer timer = new System.Windows.Threading.DispatcherTimer();
            timer = new System.Windows.Threading.DispatcherTimer();
            if (frameTime > 0) {
                timer.Interval = TimeSpan.FromMilliseconds(frameTime);
            }
            DateTime animationStartTime = DateTime.Now;
            timer.Tick += (object d, EventArgs e) => {
                var value = (DateTime.Now - animationStartTime).TotalMilliseconds / (frameTime * framesCount);
                method.Invoke(value <= 1 ? value : 1);
                if (value >= 1) {
                    timer.Stop();
                    ClearElement(elem, timer);
                    completed.Invoke();
                }
            };
            timer.Start();
            return timer;
        }

        public static bool AnimationIsActive(this object scroll) {
            lock (ElementDictionary) {
                if (ElementDictionary.ContainsKey(scroll))
                    return true;
            }
            lock (ElementDictionaryList) {
                if (ElementDictionaryList.ContainsKey(scroll))
                    return true;
            }
            return false;
        }

        public static void Animate(this object scroll, Action<double> method, Action completed) {
            Animate(scroll, defaultFrameTime, method, completed);
        }
        /// <summary>
        /// Stops any current timer for the object before storing the new one, so the replaced
        /// animation's completed callback never runs.
        /// </summary>
        public static void Animate(this object scroll, int milliseconds, Action<double> method, Action completed) {
            lock (ElementDictionary) {
                if (ElementDictionary.ContainsKey(scroll)) {
                    ElementDictionary[scroll].Stop();
                    ElementDictionary[scroll] = CreateNewTimer(method, completed, scroll, milliseconds);
                }
                else {
                    ElementDictionary.Add(scroll, CreateNewTimer(method, completed, scroll, milliseconds));
                }
            }
        }

        public static void AnimateEnqueue(this object scroll, Action<double> method, Action completed) {
            AnimateEnqueue(scroll, defaultFrameTime, method, completed);
        }
        /// <summary>
        /// Falls through to Animate when the object has no current timer. Otherwise the first
        /// enqueue seeds the list with the current timer so that RemoveAnimate also stops it, then
        /// adds a new timer that starts at once like every timer from CreateNewTimer. The inner
        /// re-lock of ElementDictionary is re-entrant on the same thread.
        /// </summary>
        public static void AnimateEnqueue(this object scroll, int milliseconds, Action<double> method, Action completed) {
            lock (ElementDictionary) {
                lock (ElementDictionaryList) {
                    if (ElementDictionary.ContainsKey(scroll)) {
                        if (ElementDictionaryList.ContainsKey(scroll))
                            AddNewTimer(scroll, milliseconds, method, completed);
                        else {
                            lock (ElementDictionary) {
                                ElementDictionaryList.Add(scroll, new List<System.Windows.Threading.DispatcherTimer>() { ElementDictionary[scroll] });
                            }
                            AddNewTimer(scroll, milliseconds, method, completed);
                        }
                        return;
                    }
                }
            }
            Animate(scroll, milliseconds, method, completed);
        }

        /// <summary>
        /// Stops the current timer and every listed timer without calling their completed
        /// callbacks.
        /// </summary>
        public static void RemoveAnimate(this object scroll) {
            lock (ElementDictionary) {
                System.Windows.Threading.DispatcherTimer timer = null;
                ElementDictionary.TryGetValue(scroll, out timer);
                if (timer != null) {
                    timer.Stop();
                    ElementDictionary.Remove(scroll);
                }
            }
            RemoveAnimateQueue(scroll);
        }
        static void RemoveAnimateQueue(object scroll) {
            lock (ElementDictionaryList) {
                List<System.Windows.Threading.DispatcherTimer> timerList;
                ElementDictionaryList.TryGetValue(scroll, out timerList);
                if (timerList != null) {
                    foreach (var item in timerList) {
                        item.Stop();
                    }
                    ElementDictionaryList.Remove(scroll);
                }
            }
        }

    }
}
