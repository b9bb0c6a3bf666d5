/*
 * Holds three boolean flags, ExitMethod, ThrowExceptions and UseAssertions, and reads and writes
 * them under the "Flags" section of a DecoupledStorage. The constructor is private, so instances
 * come only from LoadFrom or Default, and both start from the same defaults: exit on, the other
 * two off. The setters do not keep the flags exclusive, so any combination can be saved.
 */
using System;
using DevExpress.CodeRush.Core;

namespace Refactor_CreateMethodContract
{
    public class MethodContractOptions
    {
        private bool _ExitMethod;
        private bool _ThrowExceptions;
        private bool _UseAssertions;

        /// <summary>
        /// These defaults match the fallbacks passed to ReadBoolean in Load, so missing keys give
        /// the same values as Default.
        /// </summary>
        private MethodContractOptions()
        {
            _ExitMethod = true;
            _ThrowExceptions = false;
            _UseAssertions = false;
        }

        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;

            storage.WriteBoolean("Flags", "ExitMethod", _ExitMethod);
            storage.WriteBoolean("Flags", "ThrowExceptions", _ThrowExceptions);
            storage.WriteBoolean("Flags", "UseAssertions", _UseAssertions);
        }

        public void Load(DecoupledStorage storage)
        {
            // A null storage leaves the current values unchanged, so LoadFrom(null) yields the
            // defaults.
            if (storage == null)
                return;
 
            _ExitMethod = storage.ReadBoolean("Flags", "ExitMethod", true);
            _ThrowExceptions = storage.ReadBoolean("Flags", "ThrowExceptions", false);
            _UseAssertions = storage.ReadBoolean("Flags", "UseAssertions", false);
        }

        static public MethodContractOptions LoadFrom(DecoupledStorage storage)
        {
            MethodContractOptions options = new MethodContractOptions();
            options.Load(storage);
            return options;
        }

        /// <summary>
        /// A fresh instance is built on every read, so changing one never affects a later Default.
        /// </summary>
        static public MethodContractOptions Default
        {
            get { return new MethodContractOptions(); }
        }

        public bool ExitMethod
        {
            get { return _ExitMethod; }
            set { _ExitMethod = value; }
        }

        public bool ThrowExceptions
        {
            get { return _ThrowExceptions; }
            set { _ThrowExceptions = value; }
        }

        public bool UseAssertions
        {
            get { return _UseAssertions; }
            set { _UseAssertions = value; }
        }
    }
}
