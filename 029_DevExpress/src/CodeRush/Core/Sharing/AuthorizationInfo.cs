/*
 * Base for authorization data held as named string parameters. Derived types decide validity and
 * how parameters are set and listed. GetParamNames copies the keys of GetParameters into an array.
 */
using System.Collections.Generic;
namespace DevExpress.CodeRush.Core.Sharing
{
    public abstract class AuthorizationInfo
    {
        public abstract bool IsValid
        {
            get;
        }

        public abstract void AssignParameter(string name,string value);
        public abstract Dictionary<string, string> GetParameters();

        /// <summary>
        /// GetParameters must not return null, because its Keys are read directly.
        /// </summary>
        public string[] GetParamNames()
        {
            var result = new List<string>();
            Dictionary<string,string> parameters = GetParameters();
            foreach(string key in parameters.Keys)
                result.Add(key);
            return result.ToArray();
        }
    }
}
