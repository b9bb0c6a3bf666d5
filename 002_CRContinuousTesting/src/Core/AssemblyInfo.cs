using System.Collections.Generic;
using System.Linq;

namespace CR_ContinuousTesting.Core
{
    /// <summary>
    /// The methods discovered in one project's assembly; each gets the ID the profiler reports it
    /// by when its body is compiled (SetMethodID).
    /// </summary>
    public class AssemblyInfo
    {
        List<IMethodInfo> methods = new List<IMethodInfo>();

        public IEnumerable<IMethodInfo> Methods { get { return methods; } }

        /// <summary>Replaces the methods with those of a new discovery.</summary>
        public void SetMethods(IEnumerable<IMethodInfo> newMethods)
        {
            methods = newMethods == null ? new List<IMethodInfo>() : newMethods.ToList();
        }

        public IMethodInfo GetMethodByID(int id)
        {
            return methods.FirstOrDefault(m => m.ID == id);
        }

        /// <summary>Gives the method with the metadata token the ID; null when no method has the token.</summary>
        public IMethodInfo SetMethodID(int token, int id)
        {
            IMethodInfo method = methods.FirstOrDefault(m => m.Token == token);
            if (method != null)
                method.SetID(id);
            return method;
        }
    }
}
