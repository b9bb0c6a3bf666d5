/*
 * Exports the MEF implementation of ICodeRushEngine, tying the host engine's lifecycle to the
 * static CodeRush class. Start and Stop forward to the base StartEngine and StopEngine. The
 * overridden hooks keep the package and publish this instance to CodeRush, clear it again, and
 * register commands through CodeRush.Command, which is null, so nothing is registered, while no
 * engine is published.
 */
using System;
using DevExpress.CodeRush.Platform;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation;

namespace DevExpress.CodeRush.Engine {

    [Export(typeof(ICodeRushEngine))]
    public class CodeRushEngine : HostCodeRushEngine, ICodeRushEngine {
        ICodeRushPackage package = null;
        public CodeRushEngine() {
        }

        protected override void RegisterCommands() {
            if (CodeRush.Command != null)
                CodeRush.Command.RegisterCommands();
        }

        protected override void RegisterEngine(object package) {
            // A package object of another type is stored as null; the instance is published either
            // way.
            this.package = package as ICodeRushPackage;
            CodeRush.RegisterEngine(this);
        }

        protected override void UnRegisterEngine() {
            CodeRush.UnRegisterEngine();
        }

        public void Start(ICodeRushPackage package) {
            StartEngine(package);
        }

        public void Stop() {
            StopEngine();
        }

        /// <summary>
        /// Requires that registration kept an ICodeRushPackage, since the field is used without a
        /// null check; the same holds for GetCommandGroupGuid.
        /// </summary>
        public Guid GetPackageGuid() {
            return package.GetPackageGuid();
        }

        public Guid GetCommandGroupGuid() {
            return package.GetCommandGroupGuid();
        }

        public ICodeRushPackage Package {
            get {
                return package;
            }
        }

        /// <summary>
        /// Both explicit members forward to the base class's GetService and GetStartable.
        /// </summary>
        TService ICodeRushEngine.GetService<TService>() {
            return GetService<TService>();
        }

        IStartable ICodeRushEngine.GetStartable(Predicate<IStartable> predicate) {
            return GetStartable(predicate);
        }
    }

}
