using System;
using DevExpress.CodeRush.StructuralParser;

namespace BradaLor {
    public class AspHelper {
        private const string STR_WebHandler_Directive_Name = "WebHandler";

        private static bool IsWebHandlerDirective(LanguageElement element) {
            return element is AspDirective && String.Compare(element.Name, STR_WebHandler_Directive_Name, true) == 0;
        }

        /// <summary>
        /// A web handler (.ashx) is a file whose page-level directive is &lt;%@ WebHandler %&gt;;
        /// the code that follows it is the handler's class, in the directive's language.
        /// </summary>
        public static bool IsWebHandlerFile(SourceFile fileNode) {
            if(fileNode == null)
                return false;
            foreach(LanguageElement node in fileNode.Nodes) {
                if(IsWebHandlerDirective(node))
                    return true;
            }
            return false;
        }
    }
}
