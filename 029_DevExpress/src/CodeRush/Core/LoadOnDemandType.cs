/*
 * Base for proxies that stand for a type until its package is loaded. RealType asks the loader to
 * demand the package, identified by the subclass's DemandType and UniqueID, when no type is known
 * yet. That demand must supply the type through SetRealType, since the field is checked again
 * right after the demand. If no type arrives, RealType throws DemandLoadException.
 * CallStaticMethod invokes, by reflection, a public static method declared directly on a given
 * type, after checking the argument count.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Text; using System.Reflection;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core
{
    public abstract class LoadOnDemandType
    {
        protected abstract string ClassName { get; }
        private Type _RealType;

        public LoadOnDemandType(Type type)
        {
            _RealType = type;
        }

        public LoadOnDemandType()
        {
        }

        protected abstract DemandType DemandType { get; }
        protected abstract string UniqueID { get; }
        protected object CallStaticMethod(Type type, string methodName)
        {
            return CallStaticMethod(type, methodName, null);
        }

        /// <summary>
        /// A null parameter array counts as zero arguments; any mismatch with the method's declared
        /// parameter count throws ArgumentException before invoking.
        /// </summary>
        protected object CallStaticMethod(Type type, string methodName, object[] parameters)
        {
            MethodInfo info = GetMethodInfo(type, methodName);
            int passed = 0;
            if (parameters != null)
                passed = parameters.Length;
            int expected = info.GetParameters().Length;
            if (passed != expected)
                throw new ArgumentException(string.Format("{0}.{1} method is expecting {2} parameters, however {3} arguments were passed.",
                    type.FullName, methodName, expected, passed), "type");
            return info.Invoke(null, parameters);
        }

        private MethodInfo GetMethodInfo(Type type, string methodName)
        {
            // DeclaredOnly excludes inherited static methods; overloaded names make GetMethod
            // throw AmbiguousMatchException.
            MethodInfo info = type.GetMethod(methodName, BindingFlags.DeclaredOnly | BindingFlags.Public | BindingFlags.Static);
            if (info == null)
                throw new ArgumentException(string.Format("parameter, \"type\" ({0}) does not provide a public, static \"{1}\" method.", type.FullName, methodName), "type");
            return info;
        }
        internal void SetRealType(Type type)
        {
            _RealType = type;
        }
        /// <summary>
        /// True until a real type has been supplied, either by the constructor or by SetRealType.
        /// </summary>
        internal bool IsProxy()
        {
            return _RealType == null;
        }
        public Type RealType
        {
            get
            {
                if (this._RealType == null)
                {
                    // Called again on each read while the type is still unknown; the field must be
                    // set by this call for the read to succeed.
                    CodeRush.LoaderEngine.Demand(DemandType, UniqueID);
                    if (this._RealType == null)
                        throw new DemandLoadException(String.Format("Demand-loaded {0} ({1}) was not found after associated package load.", ClassName, UniqueID));
                }
                return _RealType;
            }
        }
    }
}
