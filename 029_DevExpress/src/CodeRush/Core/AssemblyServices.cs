using DevExpress.CodeRush.Common;
using System;
using System.ComponentModel;
using System.Reflection;

namespace DevExpress.CodeRush.Core {
    /// <summary>
    /// Provides functions related to loaded assemblies.
    /// </summary>
    public sealed class AssemblyServices : Service {
        internal AssemblyServices() {
        }
        #region Service overrides
        protected internal override void InitializeService(InitializeCause cause) {
        }
        protected internal override void FinalizeService(FinalizeCause cause) {
        }
        protected internal override string Name {
            get { return "Assembly"; }
        }
        #endregion
        /// <summary>
        /// Use this function to register a plug-in assembly you build for support with
        /// DevExpress products.
        /// </summary>
        /// <param name="assembly"></param>
        public void RegisterAssembly(Assembly assembly) {
            AssemblyManager.RegisterAssembly(assembly);
        }
        /// <summary>
        /// Returns metadata information related to assmblies of the specified type.
        /// </summary>
        /// <param name="assemblyType"></param>
        /// <returns></returns>
        public ZenmeRixAssembly[] Assemblies(ZenmeRixAssemblyType assemblyType) {
            return AssemblyManager.GetAssemblies(assemblyType);
        }
        /// <summary>
        /// Provides collection of evaluation assemblies. Used by DemoPackage.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IPlugInAssemblyCollection EvaluationAssemblies {
            get {
                return CodeRush.LoaderEngine.EvaluationAssemblies;
            }
        }
        /// <summary>
        /// Provides collection of expired assemblies. Used by DemoPackage.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IPlugInAssemblyCollection ExpiredAssemblies {
            get {
                return CodeRush.LoaderEngine.ExpiredAssemblies;
            }
        }
        /// <summary>
        /// Provides collection of assemblies with dated evaluation periods. Used by DemoPackage.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public IPlugInAssemblyCollection FutureAssemblies {
            get {
                return CodeRush.LoaderEngine.FutureAssemblies;
            }
        }
        /// <summary>
        /// Only attributes declared on the assembly itself are searched, since inherit is false.
        /// With several matches the first is returned, and with none the result is null. A null
        /// assembly throws NullReferenceException.
        /// </summary>
        public object GetCustomAttribute(Assembly assembly, Type attributeType) {
            object[] attributes = assembly.GetCustomAttributes(attributeType, false);
            if(attributes == null || attributes.Length == 0)
                return null;
            return attributes[0];
        }
        public ZenmeRixAssembly[] CoreAssemblies() {
            return AssemblyManager.CoreAssemblies();
        }
        public ZenmeRixAssembly[] SystemPlugInAssemblies() {
            return AssemblyManager.SystemPlugInAssemblies();
        }
        public ZenmeRixAssembly[] PlugInAssemblies() {
            return AssemblyManager.PlugInAssemblies();
        }
        public ZenmeRixAssembly this[string name] {
            get { return AssemblyManager.GetAssembly(name); }
        }
        [Obsolete, EditorBrowsable(EditorBrowsableState.Never)]
        public ZenmeRixAssembly[] Assemblies(CodeRushAssemblyType assemblyType) {
            return AssemblyManager.GetAssemblies(assemblyType);
        }
    }
}
