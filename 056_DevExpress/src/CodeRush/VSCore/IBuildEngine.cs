/*
 * Works on IBuildProject values: GetProject gets one from a project file name, file items are
 * added or removed, and BuildProject runs the given targets with a property dictionary and returns
 * a bool.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.VSCore
{
    public interface IBuildEngine
    {
        void AddFileItem(IBuildProject project, string fileName);
        bool BuildProject(IBuildProject project, Dictionary<string, string> properties, string[] buildTargets);
        IBuildProject GetProject(string projectFileName);
        void RemoveFileItem(IBuildProject project, string fileName);
    }
}
