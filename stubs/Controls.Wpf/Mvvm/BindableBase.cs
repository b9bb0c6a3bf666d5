// Stand-in for DevExpress.Mvvm.BindableBase of the maker's MVVM suite (not served by any registry):
// INotifyPropertyChanged with SetProperty/GetProperty helpers that raise PropertyChanged on a change.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace DevExpress.Mvvm {
    public abstract class BindableBase : INotifyPropertyChanged {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public event PropertyChangedEventHandler PropertyChanged;

        public static string GetPropertyName<T>(Expression<Func<T>> expression) {
            Expression body = expression.Body;
            if(body is UnaryExpression unary)
                body = unary.Operand;
            if(body is MemberExpression member)
                return member.Member.Name;
            throw new ArgumentException("The expression must name a property.", nameof(expression));
        }

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null) {
            return SetProperty(ref storage, value, propertyName, null);
        }
        protected bool SetProperty<T>(ref T storage, T value, string propertyName, Action changedCallback) {
            if(EqualityComparer<T>.Default.Equals(storage, value))
                return false;
            storage = value;
            RaisePropertyChanged(propertyName);
            changedCallback?.Invoke();
            return true;
        }
        protected bool SetProperty<T>(ref T storage, T value, Expression<Func<T>> expression) {
            return SetProperty(ref storage, value, GetPropertyName(expression), null);
        }
        protected bool SetProperty<T>(ref T storage, T value, Expression<Func<T>> expression, Action changedCallback) {
            return SetProperty(ref storage, value, GetPropertyName(expression), changedCallback);
        }
        // Property-bag form: the value is kept under the property's name.
        protected T GetProperty<T>(Expression<Func<T>> expression) {
            return values.TryGetValue(GetPropertyName(expression), out object value) ? (T)value : default(T);
        }
        protected bool SetProperty<T>(Expression<Func<T>> expression, T value) {
            return SetProperty(expression, value, (Action)null);
        }
        protected bool SetProperty<T>(Expression<Func<T>> expression, T value, Action changedCallback) {
            string name = GetPropertyName(expression);
            T storage = values.TryGetValue(name, out object old) ? (T)old : default(T);
            if(!SetProperty(ref storage, value, name, null))
                return false;
            values[name] = value;
            changedCallback?.Invoke();
            return true;
        }

        protected void RaisePropertyChanged([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        protected void RaisePropertyChanged<T>(Expression<Func<T>> expression) {
            RaisePropertyChanged(GetPropertyName(expression));
        }
        protected void RaisePropertiesChanged(params string[] propertyNames) {
            foreach(string name in propertyNames)
                RaisePropertyChanged(name);
        }
    }
}
