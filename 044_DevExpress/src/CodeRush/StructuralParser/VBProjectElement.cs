/*
 * Visual Basic project element whose default symbols come from parsing a fixed piece of VB source.
 * That source declares stubs for a Value extension over XElement sequences, two If overloads, and
 * the My namespace with its Application, Computer, Forms, User and WebServices members.
 * GetDefaultProjectSymbols parses the text with the parser registered for "Basic", attaches the
 * result to this project and returns its top-level nodes in a new collection on each call.
 */
using EnvDTE;
using System;
using System.Collections.Generic;
using VSLangProj;


namespace DevExpress.CodeRush.StructuralParser {
    public class VBProjectElement : ProjectElement {
        private const string STR_Basic = "Basic";
        /// <summary>
        /// Option Strict starts Off for every new element.
        /// </summary>
        public VBProjectElement(string name): base(name) {
            this.OptionStrict = OptionStrict.Off;
        }
        private void AddSymbols(LanguageElementCollection symbols, string code) {
            SourceFile fileNode = GetFileNode(code);
            AddSymbols(symbols, fileNode);
        }
        /// <summary>
        /// Only the file's top-level nodes are added, here the module and the My namespace; their
        /// members stay nested inside them.
        /// </summary>
        private void AddSymbols(LanguageElementCollection symbols, SourceFile fileNode) {
            if(symbols == null || fileNode == null)
                return;
            foreach(LanguageElement node in fileNode.Nodes) {
                symbols.Add(node);
            }
        }
        /// <summary>
        /// Returns null when the code is null, no parser is registered for Basic, or the parse
        /// result is not a SourceFile. In each of these cases AddSymbols adds nothing, and the
        /// returned symbols collection stays empty.
        /// </summary>
        private SourceFile GetFileNode(string code) {
            if(code == null)
                return null;
            ILanguageService service = ParserServices.LanguageService;
            ParserBase parser = service.GetParserFromLanguageID(VBProjectElement.STR_Basic);
            if(parser == null)
                return null;
            SourceFile fileNode = parser.ParseString(code) as SourceFile;
            if(fileNode == null)
                return null;
            // Attaches the parsed file to this project before its nodes are handed out.
            fileNode.AssignProject(this);
            return fileNode;
        }
        private void AddInternalModule(LanguageElementCollection symbols) {
            string code = @"
Module InternalModule
  <System.Runtime.CompilerServices.Extension()> _
  Public Function Value(ByVal source As System.Collections.Generic.IEnumerable(Of System.Xml.Linq.XElement)) As String
    Return Nothing
  End Function

	Public Function If(ByVal testExpression As System.Object, ByVal falsePart As System.Object) As System.Object
    Return Nothing
  End Function

	Public Function If(ByVal testExpression As System.Boolean, ByVal truePart As System.Object, ByVal falsePart As System.Object) As System.Object
    Return Nothing
  End Function
End Module

Namespace My
  Friend Module MyProject
    Friend ReadOnly Property Application As MyApplication
      Get
      End Get
    End Property
    Friend ReadOnly Property Computer As MyComputer
      Get
      End Get
    End Property
    Friend ReadOnly Property Forms As MyForms
      Get
      End Get
    End Property
    Friend ReadOnly Property User As Microsoft.VisualBasic.ApplicationServices.User
      Get
      End Get
    End Property
    Friend ReadOnly Property WebServices As MyWebServices
      Get
      End Get
    End Property

    Friend Class MyForms
    End Class

    Friend Class MyWebServices
    End Class

		Friend Class ThreadSafeObjectProvider(Of T)
			Friend ReadOnly Property GetInstance As T
				Get
					Return Nothing
				End Get
			End Property			
		End Class

  End Module

  Friend Class MyApplication
    Inherits Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase
  End Class

  Friend Class MyComputer
    Inherits Microsoft.VisualBasic.Devices.Computer
  End Class

End Namespace
";
            AddSymbols(symbols, code);
        }
        public override LanguageElementCollection GetDefaultProjectSymbols() {
            LanguageElementCollection symbols = new LanguageElementCollection();
            AddInternalModule(symbols);
            return symbols;
        }
    }
}
