/*
 * Abstract base for loaders that turn a ProjectInfo into a ProjectElement. Its four Load overloads
 * can add a configuration and platform pair, a progress callback, or both, beside a projects
 * table.
 */
using System.Collections;
using DevExpress.CodeRush.StructuralParser;
namespace DevExpress.ZenmeRix.StandAlone {
    public abstract class FileProjectLoaderBase {
        protected FileProjectLoaderBase() { }
        public abstract ProjectElement Load(ProjectInfo info, Hashtable projects);
        public abstract ProjectElement Load(ProjectInfo info, Hashtable projects, IProgressCallback progress);
        public abstract ProjectElement Load(ProjectInfo info, Hashtable projects, string configuration, string platform);
        public abstract ProjectElement Load(ProjectInfo info, Hashtable projects, string configuration, string platform, IProgressCallback progress);
   }
}
