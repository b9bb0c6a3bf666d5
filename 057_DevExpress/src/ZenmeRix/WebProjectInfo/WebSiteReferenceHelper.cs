/*
 * Copies an assembly reference's project links, name, path and strong name into a new
 * ReferenceInfo.
 */
using System;
using DevExpress.ZenmeRix.Projects;
using VsWebSite;

namespace DevExpress.ZenmeRix.WebProjectInfo {
    public static class WebSiteReferenceHelper {
        public static ReferenceInfo GetWebSiteReferenceInfo(AssemblyReference reference) {
            ReferenceInfo info = new ReferenceInfo();
            info.Project = reference.ContainingProject;
            info.ReferencedProject = reference.ReferencedProject;
            string strongName = string.Empty;
            try {
                strongName = reference.StrongName; //will throw exception for projects referenced in the same web site
            } catch (Exception) { }
            info.StrongName = strongName;
            info.Name = reference.Name;
            info.FullPath = reference.FullPath;
            return info;
        }
    }
}
