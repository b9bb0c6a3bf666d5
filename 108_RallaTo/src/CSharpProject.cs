/*
 * Project element type that represents a loaded C# project.
 */
using DevExpress.CodeRush.StructuralParser;

namespace RallaTo
{
    public class CSharpProject : ProjectElement
    {
        public CSharpProject(string name)
            : base(name)
        {
        }
    }
}
