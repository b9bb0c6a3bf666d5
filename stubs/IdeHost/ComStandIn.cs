// Stand-in for the IDE's COM objects (the IDE can't run here): an object of one of the IDE SDK's
// interfaces whose calls go to the same-named public members of a plain class of this program.
// Only the members the package and the core call are written; a call to any other member throws,
// naming it, so the stand-in never answers what it doesn't hold. The add_X/remove_X calls of an event
// interface whose target is an EventSource keep the handlers there.
using System;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace IdeHost
{
	class ComStandIn : RealProxy, IRemotingTypeInfo
	{
		readonly object _Target;
		readonly Type[] _Interfaces;

		ComStandIn(Type interfaceType, object target, Type[] otherInterfaces) : base(interfaceType)
		{
			_Interfaces = new Type[otherInterfaces.Length + 1];
			_Interfaces[0] = interfaceType;
			otherInterfaces.CopyTo(_Interfaces, 1);
			_Target = target;
		}

		/// <summary>The target as an object of the interface T and of the other interfaces given.</summary>
		public static T Create<T>(object target, params Type[] otherInterfaces) where T : class
		{
			return (T)new ComStandIn(typeof(T), target, otherInterfaces).GetTransparentProxy();
		}

		public string TypeName { get; set; }

		public bool CanCastTo(Type fromType, object o)
		{
			// As a COM object answers QueryInterface by the interface's id, a caller's embedded copy of an interop
			// interface (same GUID, no type equivalence under Mono) is answered too.
			foreach (Type type in _Interfaces)
				if (fromType.IsAssignableFrom(type) || (fromType.IsInterface && fromType.GUID == type.GUID))
					return true;
			return false;
		}

		public override IMessage Invoke(IMessage message)
		{
			IMethodCallMessage call = (IMethodCallMessage)message;
			MethodInfo called = (MethodInfo)call.MethodBase;
			MethodInfo method = FindMethod(called);
			object[] args = call.Args;
			// A COM object is one object however often it is handed out: two of its references are equal.
			if (called.Name == "Equals" && called.DeclaringType == typeof(object))
			{
				ComStandIn other = args[0] != null && RemotingServices.IsTransparentProxy(args[0]) ? RemotingServices.GetRealProxy(args[0]) as ComStandIn : null;
				return new ReturnMessage(other != null && other._Target == _Target, args, args.Length, call.LogicalCallContext, call);
			}
			EventSource events = _Target as EventSource;
			if (method == null && events != null && args.Length == 1 && (called.Name.StartsWith("add_") || called.Name.StartsWith("remove_")))
			{
				string name = called.Name.Substring(called.Name.IndexOf('_') + 1);
				if (called.Name.StartsWith("add_"))
					events.Add(name, (Delegate)args[0]);
				else
					events.Remove(name, (Delegate)args[0]);
				return new ReturnMessage(null, args, args.Length, call.LogicalCallContext, call);
			}
			if (method == null)
				return new ReturnMessage(new NotImplementedException(string.Format("The IDE stand-in has no {0}.{1}.", called.DeclaringType.Name, called.Name)), call);
			try
			{
				object result = method.Invoke(_Target, args);
				return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
			}
			catch (TargetInvocationException e)
			{
				return new ReturnMessage(e.InnerException, call);
			}
		}

		/// <summary>
		/// The target as an object of a class that implements the interface T and the other
		/// interfaces, for an object the code asks for by COM interface pointer (QueryInterface
		/// through the pointer finds only the interfaces a class implements).
		/// </summary>
		public static T CreateComObject<T>(object target, params Type[] otherInterfaces) where T : class
		{
			return (T)_Generator.CreateInterfaceProxyWithoutTarget(typeof(T), otherInterfaces, new Interceptor(target));
		}

		static readonly Castle.DynamicProxy.ProxyGenerator _Generator = new Castle.DynamicProxy.ProxyGenerator();

		class Interceptor : Castle.DynamicProxy.IInterceptor
		{
			readonly object _Target;

			public Interceptor(object target) { _Target = target; }

			public void Intercept(Castle.DynamicProxy.IInvocation invocation)
			{
				MethodInfo method = FindMethod(_Target, invocation.Method);
				if (method == null)
					throw new NotImplementedException(string.Format("The IDE stand-in has no {0}.{1}.", invocation.Method.DeclaringType.Name, invocation.Method.Name));
				try
				{
					invocation.ReturnValue = method.Invoke(_Target, invocation.Arguments);
				}
				catch (TargetInvocationException e)
				{
					throw e.InnerException;
				}
			}
		}

		MethodInfo FindMethod(MethodInfo called)
		{
			return FindMethod(_Target, called);
		}

		static MethodInfo FindMethod(object target, MethodInfo called)
		{
			ParameterInfo[] parameters = called.GetParameters();
			foreach (MethodInfo candidate in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
			{
				if (candidate.Name != called.Name)
					continue;
				ParameterInfo[] candidateParameters = candidate.GetParameters();
				if (candidateParameters.Length != parameters.Length)
					continue;
				bool same = true;
				for (int i = 0; i < parameters.Length && same; i++)
					same = candidateParameters[i].ParameterType == parameters[i].ParameterType;
				if (same && candidate.IsGenericMethodDefinition != called.IsGenericMethod)
					continue;
				if (same)
					return candidate.IsGenericMethodDefinition ? candidate.MakeGenericMethod(called.GetGenericArguments()) : candidate;
			}
			return null;
		}
	}
}
