// Stand-in for DevExpress.Mvvm.POCO (ViewModelSource, IPOCOViewModel, POCOViewModelExtensions) and
// DevExpress.Mvvm.DataAnnotations.BindablePropertyAttribute of the maker's MVVM suite. The runtime
// subclass is built with Castle DynamicProxy: setting a virtual property raises PropertyChanged when
// the value changes, and the object gets a parent view model.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using Castle.DynamicProxy;
using DevExpress.Mvvm.DataAnnotations;

namespace DevExpress.Mvvm.DataAnnotations {
    [AttributeUsage(AttributeTargets.Property)]
    public class BindablePropertyAttribute : Attribute {
        public BindablePropertyAttribute() : this(true) { }
        public BindablePropertyAttribute(bool isBindable) { IsBindable = isBindable; }
        public bool IsBindable { get; }
    }
}
namespace DevExpress.Mvvm.POCO {
    public interface IPOCOViewModel {
        void RaisePropertyChanged(string propertyName);
    }
    public static class ViewModelSource {
        static readonly ProxyGenerator generator = new ProxyGenerator();
        static readonly Type[] extraInterfaces = { typeof(INotifyPropertyChanged), typeof(ISupportParentViewModel), typeof(IPOCOViewModel) };

        public static T Create<T>() where T : class {
            return (T)generator.CreateClassProxy(typeof(T), extraInterfaces, new PocoInterceptor());
        }
        // Only a constructor call is accepted; its arguments are evaluated and handed to the subclass.
        public static T Create<T>(Expression<Func<T>> constructorExpression) where T : class {
            if(!(constructorExpression.Body is NewExpression newExpression))
                throw new ArgumentException("The expression must call a constructor.", nameof(constructorExpression));
            object[] args = newExpression.Arguments.Select(a => Expression.Lambda(a).Compile().DynamicInvoke()).ToArray();
            return (T)generator.CreateClassProxy(typeof(T), extraInterfaces, ProxyGenerationOptions.Default, args, new PocoInterceptor());
        }
    }
    class PocoInterceptor : IInterceptor {
        PropertyChangedEventHandler propertyChanged;
        object parentViewModel;

        public void Intercept(IInvocation invocation) {
            MethodInfo method = invocation.Method;
            if(method.DeclaringType == typeof(INotifyPropertyChanged)) {
                var handler = (PropertyChangedEventHandler)invocation.Arguments[0];
                if(method.Name.StartsWith("add_"))
                    propertyChanged += handler;
                else
                    propertyChanged -= handler;
            } else if(method.DeclaringType == typeof(ISupportParentViewModel)) {
                if(method.Name.StartsWith("get_"))
                    invocation.ReturnValue = parentViewModel;
                else
                    parentViewModel = invocation.Arguments[0];
            } else if(method.DeclaringType == typeof(IPOCOViewModel)) {
                Raise(invocation.Proxy, (string)invocation.Arguments[0]);
            } else if(method.IsSpecialName && method.Name.StartsWith("set_") && IsBindable(method)) {
                PropertyInfo property = method.DeclaringType.GetProperty(method.Name.Substring(4), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                object oldValue = property != null && property.CanRead ? property.GetValue(invocation.Proxy) : null;
                invocation.Proceed();
                if(property == null || !property.CanRead || !Equals(oldValue, property.GetValue(invocation.Proxy)))
                    Raise(invocation.Proxy, method.Name.Substring(4));
            } else {
                invocation.Proceed();
            }
        }
        static bool IsBindable(MethodInfo setter) {
            PropertyInfo property = setter.DeclaringType.GetProperty(setter.Name.Substring(4), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            var attribute = property?.GetCustomAttribute<BindablePropertyAttribute>(true);
            return attribute == null || attribute.IsBindable;
        }
        void Raise(object sender, string propertyName) {
            propertyChanged?.Invoke(sender, new PropertyChangedEventArgs(propertyName));
        }
    }
    public static class POCOViewModelExtensions {
        public static void SetParentViewModel(this object viewModel, object parentViewModel) {
            ((ISupportParentViewModel)viewModel).ParentViewModel = parentViewModel;
        }
        public static T GetParentViewModel<T>(this object viewModel) where T : class {
            return (viewModel as ISupportParentViewModel)?.ParentViewModel as T;
        }
    }
}
