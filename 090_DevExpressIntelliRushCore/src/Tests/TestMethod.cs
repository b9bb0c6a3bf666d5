/*
 * Holds a method name and a growing parameter list for code that consumes IMethod; the other
 * members are plain settable properties.
 */
using System.Collections.Generic;
using Microsoft.VisualStudio.Language.Intellisense;

namespace DevExpress.IntelliRush.Core.Tests {
    class TestMethod : IMethod {
        public TestMethod(string name) {
            parameters = new List<IParameter>();
            Name = name;
        }
        #region IMethod Members
        public object Element { get; set; }
        public string Name { get; set; }
        public string ParentTypeName { get; set; }
        public bool IsExtensionMethod { get; set; }
        List<IParameter> parameters;
        public IEnumerable<IParameter> Parameters { get { return parameters; } }
        /// <summary>
        /// Null parameters are skipped. Parameters returns the list itself, so later additions show
        /// through earlier references.
        /// </summary>
        public void AddParameter(IParameter parameter) {
            if (parameter == null)
                return;
            parameters.Add(parameter);
        }
        #endregion
    }
}
