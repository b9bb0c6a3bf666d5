/*
 * Walks a token list with a cursor while macros are expanded, handing out tokens one at a time and
 * editing the list around the cursor. Consumed tokens are either skipped or removed, depending on
 * IsDeleteToken. Token-paste operators ## are stripped, and expansion results are inserted at the
 * cursor so they are read next. Edits are copy-on-write: the caller's NodeList is used as is until
 * the first change, when a deep copy replaces it. Clone shares the current list and copies the
 * cursor, which lets IsNextParenOpen expand a macro ahead without moving this cursor.
 */
using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using TelraTro.CppCompileUnit;
using TelraTro.CppParser;
using TelraTro.CppScanner;
using TelraTro.CppEditor;
namespace TelraTro.NewPreprocessor{
	public class MacroTokenProviderList{
		public bool IsDeleteToken;
		public Token FirstToken;
		public ArrayList HeadList;
		/// <summary>
		/// True once _NodeList is this instance's own deep copy. Until then the list belongs to the
		/// caller and is not modified.
		/// </summary>
		bool _NodeListWasCloned;
		NodeList _NodeList;
		int _Index;
		CompileUnit _CompileUnit;
		protected SourceRange _DefaultRange = new SourceRange (0, 0, 0, 0);

		public MacroTokenProviderList(NodeList nl,CompileUnit cm){
			_CompileUnit = cm;
			_Index=0;
			_NodeList=nl;
			_NodeListWasCloned = false;
		}

		public override string ToString (){
			// Concatenates the token values with no separators.
			if(_NodeList==null)return null;

			string res=string.Empty;
			for(int i=0;i<_NodeList.Count;i++){
				res+=((Token)_NodeList[i]).Value;
			}
			return res;			
		}
		private bool IsNextDoubleSharp(){			
			if(_Index >= _NodeList.Count) return false;
			Token token=_NodeList[_Index] as Token;
			// A ## is recognised either by its token type or by its trimmed text.
			if(token.Type == CppTokenType.PoundPound || token.Value.Trim() == "##")return true;
			return false;
		}
		public bool IsNextStringLiteral(){
			
			if(_Index >= _NodeList.Count) return false;
			Token token=_NodeList[_Index] as Token;
			if(token.Type == CppTokenType.StringLiteral)return true;
			return false;
		}
		public void IncrList(){
			_Index++;
		}
		public void DecrList(){
			_Index--;
		}		
		void RemoveTokenAtIndex(int index){
			// Deep-copies the list before the first removal so the caller's list stays untouched.
			CloneNodeListIfNecesary();
			_NodeList.RemoveAt(index);
		}
		private void CloneNodeListIfNecesary(){
			if (_NodeListWasCloned) 
				return;
			_NodeList = _NodeList.DeepClone();
			_NodeListWasCloned = true;
		}
		/// <summary>
		/// Removes consecutive ## tokens at the cursor. It returns true only if at least one was
		/// removed and the tokens now before and after the cursor are not delimiter operators. For
		/// example, with a ## b and the cursor on ##, the ## is removed; the result is true unless
		/// a or b is a delimiter.
		/// </summary>
		public bool DeleteDoubleSharp(MacroState ms){			
			bool withSharp=IsNextDoubleSharp();
			while(IsNextDoubleSharp()){
				RemoveTokenAtIndex(_Index);
				if(NextTokenIsNotJoin())return false;
			}
			if(PrevTokenIsNotJoin ())return false;
			return withSharp;
		}
		bool NextTokenIsNotJoin(){			
			if(_Index >= _NodeList.Count) return false;
			Token token=_NodeList[_Index]as Token;
			if(token == null) return false;
			return CppParserBase.IsDelimiterOperator (token.Type);
		}
		bool PrevTokenIsNotJoin(){
			int i = _Index - 1;
			if(i < 0 || i >= _NodeList.Count) return false;
			Token token=_NodeList[i]as Token;
			if(token == null) return false;			
			return CppParserBase.IsDelimiterOperator (token.Type);			
		}
		/// <summary>
		/// Past the end, returns CppToken(0) as an end marker. In delete mode the token is removed
		/// and the cursor stays put, so the following token moves into its slot.
		/// </summary>
		public Token ScannerWhichStep(MacroState ms){

			if(_Index >= _NodeList.Count)			
				return new CppToken (0);
			Token token=_NodeList[_Index] as Token;						

			if(IsDeleteToken){
				RemoveTokenAtIndex(_Index);
			}else{
				_Index++;
			}
			return token;
		}
		

		public void RemoveLastToken(MacroState ms){			
			if(_NodeList.Count == 0)return;
			// The cursor steps back onto the previous token first. At index 0, the first token is
			// removed instead.
			if(_Index != 0)_Index--;			
			RemoveTokenAtIndex(_Index);
		}
		public Token GetRemovingLastToken(MacroState ms){			
			RemoveLastToken(ms);
			if(_NodeList.Count <= _Index)return new CppToken (0);
			if(_NodeList.Count == 0)return new CppToken (0);
			// Example: with [a,b,c] and the cursor at 2, b is removed, leaving [a,c] with the
			// cursor at 1. The method then returns c and moves the cursor to 2.
			return _NodeList[_Index ++] as Token;			
		}		
		public SourcePoint GetBottom(){
			if(_NodeList == null || _NodeList.Count == 0)return new SourcePoint (0,0);
			int maxIndex = _NodeList.Count - 1;
			Token token=_NodeList[maxIndex] as Token;
			if(token == null) return new SourcePoint (0,0);
			return token.Range.Bottom;
		}

		public void InsertList(ArrayList al){			
			CloneNodeListIfNecesary();
			// Inserted at the cursor without advancing it, so the inserted tokens are read next.
			_NodeList.InsertRange(_Index,al.GetRange(0,al.Count));
		}
		public void InsertLastToken(Token token){
			CloneNodeListIfNecesary();
			_NodeList.Insert(_Index, token);
		}
		public MacroTokenProviderList Clone(){

			int count = 0;	
			if(_NodeList != null)
				count = _NodeList.Count;

			MacroTokenProviderList newInst = new MacroTokenProviderList(_NodeList, _CompileUnit);
			newInst._Index = this._Index;
			return newInst;
		}
		public bool IsNextParenOpen(bool setMacroRanges){									

			if(_Index >= _NodeList.Count) return false;
			Token token=_NodeList[_Index] as Token;	
			// Either a literal ( follows, or the token is expanded on a clone to see whether its
			// expansion begins with (.
			if(token.Type == CppTokenType.LeftParen)return true;//Paren without macro

			MacroTokenProviderList msToken=  Clone();
			if(_Index != 0)msToken._Index= _Index;
			MacroHelper msHelper = new MacroHelper (_CompileUnit);
			msHelper.SetMacroRanges = setMacroRanges;
			MacroState msState = new MacroState();

			Token prevToken=msToken._NodeList[_Index] as Token;
			// The clone moves past the candidate macro name so the helper reads any arguments from
			// the following tokens. This instance's cursor is unchanged.
			msToken._Index ++;
			ArrayList macroList =  msHelper.GetTokensFromMacro(prevToken, msToken, msState); 			
			if(macroList != null && macroList.Count != 0){
				token = macroList[0] as Token;
				if(token.Type == CppTokenType.LeftParen)return true;//String Macro
			}			
			return false;
		}
		public int Index{
			get{return _Index;}
			set{
				_Index = value;
			}
		}
	}
}
