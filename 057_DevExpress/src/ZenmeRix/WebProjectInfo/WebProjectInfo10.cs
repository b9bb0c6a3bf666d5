/*
 * Lists a web site project's assembly references as ReferenceInfo records, converting each one
 * through WebSiteReferenceHelper, in place of the base class's reference list.
 */
using System;
using System.Collections;
using EnvDTE;
using DevExpress.ZenmeRix.Projects;
using VsWebSite;
using EnvDTE80;

namespace DevExpress.ZenmeRix.WebProjectInfo {
    public class WebProjectInfo10 : ProjectInfo {

        public WebProjectInfo10(Project project)
            : base(project) {
        }
        /// <summary>
        /// The references collection is indexed from 1, so the loop runs from 1 to Count and skips
        /// entries that are not AssemblyReference. Any exception discards the partial list and
        /// yields an empty array, as does a project whose Object is not a VSWebSite.
        /// </summary>
        ReferenceInfo[] GetWebSiteAssemblyReferences() {
            ArrayList references = new ArrayList();
            try {
                VSWebSite website = Project.Object as VSWebSite;
                if (website != null) {
                    AssemblyReferences assemblyReferences = website.References;
                    int refCount = assemblyReferences.Count;
                    for (int i = 1; i <= refCount; i++) {
                        AssemblyReference assemblyReference = assemblyReferences.Item(i) as AssemblyReference;
                        if (assemblyReference != null) {
                            ReferenceInfo refInfo = WebSiteReferenceHelper.GetWebSiteReferenceInfo(assemblyReference);
                            references.Add(refInfo);
                        }
                    }
                }
            }
            catch (Exception) {            
                references = null;            
            }
                    
            if (references == null)
                return new ReferenceInfo[] { };
            return (ReferenceInfo[])references.ToArray(typeof(ReferenceInfo));
        }
        public override ReferenceInfo[] GetAssemblyReferences() {
            return GetWebSiteAssemblyReferences();
        }
    }
}
