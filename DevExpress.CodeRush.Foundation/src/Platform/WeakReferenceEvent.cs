using System;
using System.Collections.Generic;
using System.Reflection;

namespace DevExpress.CodeRush.Platform {
	/// <summary>
	/// An event whose handlers don't keep their targets alive: a handler is called while its target lives and dropped
	/// once it is collected (a static handler stays).
	/// </summary>
	public class WeakReferenceEvent<T> where T : class {
		readonly List<Entry> entries = new List<Entry>();

		public void AddHandler(T handler) {
			Delegate d = handler as Delegate;
			if(d == null)
				return;
			lock(entries)
				foreach(Delegate single in d.GetInvocationList())
					entries.Add(new Entry(single));
		}

		public void RemoveHandler(T handler) {
			Delegate d = handler as Delegate;
			if(d == null)
				return;
			lock(entries)
				foreach(Delegate single in d.GetInvocationList()) {
					int index = entries.FindLastIndex(e => e.Is(single));
					if(index >= 0)
						entries.RemoveAt(index);
				}
		}

		public void FireEvents(object sender, EventArgs e) {
			var live = new List<Delegate>();
			lock(entries) {
				entries.RemoveAll(entry => !entry.IsAlive);
				foreach(Entry entry in entries) {
					Delegate d = entry.Create();
					if(d != null)
						live.Add(d);
				}
			}
			foreach(Delegate d in live)
				d.DynamicInvoke(sender, e);
		}

		class Entry {
			readonly WeakReference target;
			readonly MethodInfo method;
			readonly Type type;
			public Entry(Delegate handler) {
				target = handler.Target == null ? null : new WeakReference(handler.Target);
				method = handler.Method;
				type = handler.GetType();
			}
			public bool IsAlive => target == null || target.IsAlive;
			public bool Is(Delegate handler) {
				return handler.Method == method && (target == null ? handler.Target == null : ReferenceEquals(target.Target, handler.Target));
			}
			public Delegate Create() {
				if(target == null)
					return Delegate.CreateDelegate(type, method);
				object instance = target.Target;
				return instance == null ? null : Delegate.CreateDelegate(type, instance, method);
			}
		}
	}
}
