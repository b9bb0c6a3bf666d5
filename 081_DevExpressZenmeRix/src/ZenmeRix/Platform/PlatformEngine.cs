using System;
using System.Collections.Generic;
using System.Reflection;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Platform {
	/// <summary>
	/// The meeting point of the platform-neutral drawing layer and the drawing platforms (GDI, WPF):
	/// each platform registers its drawing surfaces, visual object hosts, text measurer and the
	/// converters of its colors, points, rectangles, cursors and images here. Platform assemblies
	/// register themselves: every IPlatformEngineRegistration of a loaded assembly that references
	/// this one is run once, before the engine is next used.
	/// </summary>
	public static class PlatformEngine {
		static readonly object _Lock = new object();
		static readonly List<IDrawingSurfaceProvider> _SurfaceProviders = new List<IDrawingSurfaceProvider>();
		static readonly List<IVisualObjectHostProvider> _HostProviders = new List<IVisualObjectHostProvider>();
		static readonly List<IMeasureStringProvider> _MeasureStringProviders = new List<IMeasureStringProvider>();
		static readonly Dictionary<Type, IPropertyConverter> _Converters = new Dictionary<Type, IPropertyConverter>();
		static readonly HashSet<Assembly> _ScannedAssemblies = new HashSet<Assembly>();
		static bool _NeedsScan = true;
		static bool _Scanning;

		static PlatformEngine() {
			AppDomain.CurrentDomain.AssemblyLoad += delegate { _NeedsScan = true; };
		}

		#region Registration
		public static void RegisterSurfaceProvider(IDrawingSurfaceProvider provider) {
			lock (_Lock)
				if (provider != null && !_SurfaceProviders.Contains(provider))
					_SurfaceProviders.Add(provider);
		}
		public static void RegisterVisualObjectHostProvider(IVisualObjectHostProvider provider) {
			lock (_Lock)
				if (provider != null && !_HostProviders.Contains(provider))
					_HostProviders.Add(provider);
		}
		public static void RegisterMeasureStringProvider(IMeasureStringProvider provider) {
			lock (_Lock)
				if (provider != null && !_MeasureStringProviders.Contains(provider))
					_MeasureStringProviders.Add(provider);
		}
		public static void RegisterConverter<T>(IPropertyConverter converter) {
			RegisterConverter<T>(converter, true);
		}
		/// <summary>
		/// Registers the converter of platform type T; with replace false an earlier converter of
		/// the same type (another platform's) is kept.
		/// </summary>
		public static void RegisterConverter<T>(IPropertyConverter converter, bool replace) {
			if (converter == null)
				return;
			lock (_Lock) {
				if (!replace && _Converters.ContainsKey(typeof(T)))
					return;
				_Converters[typeof(T)] = converter;
			}
		}

		/// <summary>
		/// Runs the registrations of the platform assemblies loaded since the last look.
		/// </summary>
		static void EnsureRegistrations() {
			if (!_NeedsScan || _Scanning)
				return;
			lock (_Lock) {
				if (!_NeedsScan || _Scanning)
					return;
				_Scanning = true;
				try {
					_NeedsScan = false;
					string ownName = typeof(PlatformEngine).Assembly.GetName().Name;
					foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies()) {
						if (!_ScannedAssemblies.Add(assembly))
							continue;
						if (ReferencesAssembly(assembly, ownName))
							RunRegistrations(assembly);
					}
				}
				finally {
					_Scanning = false;
				}
			}
		}
		/// <summary>A type that can't load (one naming WPF's types where the runtime has no WPF) is no registration.</summary>
		static bool IsRegistration(Type type) {
			try {
				return typeof(IPlatformEngineRegistration).IsAssignableFrom(type);
			}
			catch (TypeLoadException) {
				return false;
			}
		}
		static bool ReferencesAssembly(Assembly assembly, string name) {
			if (assembly.IsDynamic)
				return false;
			try {
				foreach (AssemblyName reference in assembly.GetReferencedAssemblies())
					if (reference.Name == name)
						return true;
			}
			catch {
			}
			return false;
		}
		static void RunRegistrations(Assembly assembly) {
			Type[] types;
			try {
				types = assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException ex) {
				types = ex.Types;
			}
			foreach (Type type in types) {
				if (type == null || type.IsAbstract || type.IsInterface || !IsRegistration(type))
					continue;
				ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (constructor == null)
					continue;
				try {
					((IPlatformEngineRegistration)constructor.Invoke(null)).Register();
				}
				catch (Exception ex) {
					DevExpress.CodeRush.Diagnostics.General.Log.SendException(ex);
				}
			}
		}
		#endregion

		#region Creation
		/// <summary>
		/// The drawing surface of the first platform that can draw on the given context (a
		/// Graphics, a WPF visual), or null.
		/// </summary>
		public static IDrawingSurface CreateDrawingSurface<T>(T context) {
			foreach (IDrawingSurfaceProvider provider in Snapshot(_SurfaceProviders)) {
				IDrawingSurface surface = provider.CreateDrawingSurface(context);
				if (surface != null)
					return surface;
			}
			return null;
		}
		public static IVisualObjectHost CreateVisualObjectHost<T>(T context) {
			foreach (IVisualObjectHostProvider provider in Snapshot(_HostProviders)) {
				IVisualObjectHost host = provider.CreateVisualObjectHost(context);
				if (host != null)
					return host;
			}
			return null;
		}
		/// <summary>
		/// The size of the text as the platform of the context measures it; Size.Zero when no
		/// platform measures for that context.
		/// </summary>
		public static Size MeasureString<T>(T context, string text, string fontName, double fontSize, FontStyle fontStyle, bool useDisplayFormat) {
			foreach (IMeasureStringProvider provider in Snapshot(_MeasureStringProviders)) {
				Size size = provider.MeasureString(context, text, fontName, fontSize, fontStyle, useDisplayFormat);
				if (!size.IsZero)
					return size;
			}
			return Size.Zero;
		}
		static List<TItem> Snapshot<TItem>(List<TItem> list) {
			EnsureRegistrations();
			lock (_Lock)
				return new List<TItem>(list);
		}
		#endregion

		#region Conversion
		/// <summary>
		/// The converter of the type or of its nearest base type (a Bitmap is converted as an
		/// Image), or null.
		/// </summary>
		static IPropertyConverter FindConverter(Type type) {
			EnsureRegistrations();
			lock (_Lock) {
				for (Type current = type; current != null; current = current.BaseType) {
					IPropertyConverter converter;
					if (_Converters.TryGetValue(current, out converter))
						return converter;
				}
			}
			return null;
		}

		/// <summary>
		/// A platform value (a System.Drawing.Color, a WPF Point) as its platform-neutral value;
		/// a value of a type with no converter is returned as it is.
		/// </summary>
		public static object Convert<T>(T value) {
			if (value == null)
				return null;
			IPropertyConverter converter = FindConverter(typeof(T));
			if (converter == null && value.GetType() != typeof(T))
				converter = FindConverter(value.GetType());
			return converter == null ? value : converter.Convert(value);
		}

		/// <summary>
		/// Like Convert, picking the converter by the value's own type.
		/// </summary>
		public static object ConvertFromPlatform(object value) {
			if (value == null)
				return null;
			IPropertyConverter converter = FindConverter(value.GetType());
			return converter == null ? value : converter.Convert(value);
		}

		/// <summary>
		/// A platform-neutral value as the platform's type T. A value that already is a T is
		/// returned as it is; a reference type that no converter gives yields null.
		/// </summary>
		public static T ConvertBack<T>(object value) {
			if (value is T)
				return (T)value;
			if (value == null)
				return default(T);
			IPropertyConverter converter = FindConverter(typeof(T));
			object result = converter == null ? null : converter.ConvertBack(value);
			if (result is T)
				return (T)result;
			if (!typeof(T).IsValueType)
				return default(T);
			throw new InvalidCastException(string.Format("No drawing platform converts {0} to {1}.", value.GetType().FullName, typeof(T).FullName));
		}
		#endregion
	}
}
