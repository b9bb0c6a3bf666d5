/*
 * Lists the installed NuGet packages, for the whole solution or for one project, by forwarding to
 * a static INuGetEngine that every instance shares.
 */
using EnvDTE;
using System.Collections.Generic;
using System.Drawing.Design;
namespace DevExpress.CodeRush.Core.NuGet {
    public class NuGetServices : Service, INuGetEngine {
        protected internal override string Name {
            get {
                return "NuGet";
            }
        }

        public IEnumerable<IPackageMetadata> GetInstalledPackages() {
            // With no engine assigned it returns an empty array instead of null, so callers can
            // enumerate the result without a null check.
            if(Engine == null)
                return new IPackageMetadata[0];
            return Engine.GetInstalledPackages();
        }
        public IEnumerable<IPackageMetadata> GetInstalledPackages(EnvDTE.Project project) {
            if(Engine == null)
                return new IPackageMetadata[0];
            return Engine.GetInstalledPackages(project);
        }

        public static INuGetEngine Engine { get; set; }
    }
}
