/*
 * A static access point to the one published engine: CodeRushEngine stores itself here when it
 * registers and clears the slot when it unregisters. The Package property and each service
 * property ask that engine and yield null while no engine is published, so callers must check for
 * null before use.
 */
using System;
using DevExpress.CodeRush.Foundation.Actions;
using DevExpress.CodeRush.Foundation.Options;
using DevExpress.CodeRush.Foundation.ToolWindows;

namespace DevExpress.CodeRush.Engine {
    public static class CodeRush {
        static ICodeRushEngine engine = null;

        #region Internal
        /// <summary>
        /// A second registration replaces the first without notice.
        /// </summary>
        internal static void RegisterEngine(ICodeRushEngine instance) {
            engine = instance;
        }
        internal static void UnRegisterEngine() {
            engine = null;
        }

        #endregion
        public static ICodeRushEngine Engine {
            get {
                return engine;
            }
        }

        /// <summary>
        /// Returns null before registration or after UnRegisterEngine, otherwise whatever the
        /// engine's GetService returns for the type.
        /// </summary>
        static TService GetEngineService<TService>() where TService : class, DevExpress.CodeRush.Platform.IService {
            if (engine == null)
                return null;
            return engine.GetService<TService>();
        }

        public static ICodeRushPackage Package {
            get {
                if (engine == null)
                    return null;
                return engine.Package;
            }
        }
        public static IVersionServices Version {
            get {
                return GetEngineService<IVersionServices>();
            }
        }

        public static IActionServices Actions {
            get {
                return GetEngineService<IActionServices>();
            }
        }

        public static IKeyboardServices Key {
            get {
                return GetEngineService<IKeyboardServices>();
            }
        }

        public static ICommandServices Command {
            get {
                return GetEngineService<ICommandServices>();
            }
        }

        public static IOptionServices Options {
            get {
                return GetEngineService<IOptionServices>();
            }
        }

        public static IToolWindowServices ToolWindows {
            get {
                return GetEngineService<IToolWindowServices>();
            }
        }

        public static IMenuServices Menus {
            get {
                return GetEngineService<IMenuServices>();
            }
        }
    }

}
