// Stand-in for DevExpress.Mvvm.UI.Interactivity (Behavior, Behavior<T>, BehaviorCollection,
// Interaction) of the maker's MVVM suite: behaviours attached to an element, attached on add to an
// element's Behaviors collection and detached on removal.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows;

namespace DevExpress.Mvvm.UI.Interactivity {
    public abstract class Behavior : DependencyObject {
        readonly Type associatedType;
        protected Behavior(Type associatedType) { this.associatedType = associatedType; }
        protected virtual Type AssociatedType { get { return associatedType; } }
        protected DependencyObject AssociatedObject { get; private set; }
        public bool IsAttached { get { return AssociatedObject != null; } }

        public void Attach(DependencyObject obj) {
            if(obj == AssociatedObject)
                return;
            if(AssociatedObject != null)
                throw new InvalidOperationException("The behavior is already attached.");
            if(obj != null && !AssociatedType.IsInstanceOfType(obj))
                throw new InvalidOperationException("The behavior cannot be attached to " + obj.GetType().Name + ".");
            AssociatedObject = obj;
            OnAttached();
        }
        public void Detach() {
            if(AssociatedObject == null)
                return;
            OnDetaching();
            AssociatedObject = null;
        }
        protected virtual void OnAttached() { }
        protected virtual void OnDetaching() { }
    }
    public abstract class Behavior<T> : Behavior where T : DependencyObject {
        protected Behavior() : base(typeof(T)) { }
        protected new T AssociatedObject { get { return (T)base.AssociatedObject; } }
    }
    public sealed class BehaviorCollection : ObservableCollection<Behavior> {
        internal DependencyObject Owner { get; set; }
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e) {
            if(e.OldItems != null)
                foreach(Behavior behavior in e.OldItems)
                    behavior.Detach();
            if(e.NewItems != null && Owner != null)
                foreach(Behavior behavior in e.NewItems)
                    behavior.Attach(Owner);
            base.OnCollectionChanged(e);
        }
        protected override void ClearItems() {
            foreach(Behavior behavior in this)
                behavior.Detach();
            base.ClearItems();
        }
    }
    public static class Interaction {
        public static readonly DependencyProperty BehaviorsProperty = DependencyProperty.RegisterAttached(
            "BehaviorsInternal", typeof(BehaviorCollection), typeof(Interaction), new PropertyMetadata(null));
        public static BehaviorCollection GetBehaviors(DependencyObject obj) {
            var behaviors = (BehaviorCollection)obj.GetValue(BehaviorsProperty);
            if(behaviors == null) {
                behaviors = new BehaviorCollection { Owner = obj };
                obj.SetValue(BehaviorsProperty, behaviors);
            }
            return behaviors;
        }
    }
}
namespace DevExpress.Mvvm.UI {
    using DevExpress.Mvvm.UI.Interactivity;
    // Stand-in for DevExpress.Mvvm.UI.ServiceBase: a behaviour on a FrameworkElement that a view
    // model reaches through its service container.
    public abstract class ServiceBase : Behavior<FrameworkElement> {
    }
}
