/*
 * Converts the lines of the active editor selection from Delphi source into C# by tokenizing the
 * text, deleting the selection and then writing C# at the caret one piece at a time.
 * HandleDelphiToCS drives the work inside an undo context and hands the token list to
 * ProcessDelphiBlock. ProcessDelphiBlock calls ProcessDelphiStatement, which recognizes keywords
 * such as function, procedure, begin, if, while, for, inc and dec, and recurses into begin/end
 * bodies through ProcessDelphiBlock. ProcessParamList and ConvertType rewrite parameter lists and
 * type names, and MinX picks the nearest statement terminator. Everything is inserted straight at
 * the caret, so the order of the calls is the order of the output.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;
using EnvDTE;

namespace CR_SelectionInversion {
/// <summary>
/// Part of the SelectionInversion Plugin.  
/// This class contains the engine and routines for converting selected Delphi code back into
/// C#.
/// </summary>
/// 
public class DelphiToCSHandler {
  public DelphiToCSHandler() {
  }
  /// <summary>
  /// Returns the smallest argument that is not -1, or -1 when every argument is -1, so that "not
  /// found" results from IndexOf never win. For example, MinX(-1, 12, 8) takes 12 while the result
  /// is still -1 and then drops to 8.
  /// </summary>
  private int MinX(params int[] p) {
    LogBase<Log>.IncreaseLevel("PlugIn.MinX");
    int result = -1;
    for( int i = 0; i < p.Length; i++ ) {
      LogBase<Log>.SendMsg("result={0}, p[i]={1}", result, p[i] );
      if( result == -1 || ( result > -1 && p[i] > -1 && p[i] < result ) ) {
        LogBase<Log>.SendMsg("Setting result");
        result = p[i];
      }
    }

    LogBase<Log>.DecreaseLevel();
    return result;
  }
  /// <summary>
  /// Maps a Delphi type name to a C# one, ignoring case. Unknown names are returned unchanged, in
  /// their original case.
  /// </summary>
  private string ConvertType( string iType ) {
    switch( iType.ToLower() ) {
      case "boolean":
        return "bool";
      case "integer":
        return "int";
      case "single":
        return "float";
      case "string":
        return "String";
      case "char":
        return "char";
      default:
        return iType;
    }
  }
  /// <summary>
  /// Expects iStartAt at a "(" and returns the index just past its matching ")". Groups are split
  /// on ";", and each group's type is the token just before its ";" or ")". For example, "( a , b :
  /// integer ; var c : string )" produces "int a , int b , ref String c".
  /// </summary>
  private int ProcessParamList( TokenHelper iTokens, TokenHelper iPhrase, int iStartAt ) {
    LogBase<Log>.IncreaseLevel("PlugIn.ProcessParamList");
    int nextParen = iTokens.MatchingParenIndex( iStartAt );
    LogBase<Log>.SendMsg("next paren at {0}/{1}", nextParen, iTokens.Count );
    int nextIdx = iStartAt + 1;

    // EOL ends the current group. It is clamped to the closing paren so that a ";" after the list
    // is never taken as the end of a group.
    int EOL = iTokens.IndexOf(";",nextIdx);
    if( ( EOL == -1 ) || ( EOL > nextParen ) )
      EOL = nextParen;

    while( nextIdx < nextParen ) {
      string lType = ConvertType( iTokens[EOL-1]);
      string lLabel = iTokens[nextIdx].ToLower();
      bool byref = false;
      bool byout = false;
      // Both var and const become ref.
      if( ( lLabel == "var" ) || ( lLabel == "const" ) ) {
        byref = true;
        nextIdx++;
      }

      if( lLabel == "out" ) {
        byout = true;
        nextIdx++;
      }

      // More than three tokens before EOL means several names share one type. The names are then
      // taken two tokens apart, on the assumption that each is followed by a comma.
      if( EOL - nextIdx > 3 ) {
        // Case of compound param list
        do {
          if( byref )
            iPhrase.Add("ref",TokenHelper.ttKeyword);
          if( byout )
            iPhrase.Add("out",TokenHelper.ttKeyword);
          iPhrase.Add(lType,TokenHelper.ttKeyword);
          iPhrase.Add(iTokens[nextIdx]);
          iPhrase.Add(",",TokenHelper.ttKeyword);
          nextIdx += 2;
        } while( nextIdx < EOL - 2 );
      } else {
        if( byref )
          iPhrase.Add("ref",TokenHelper.ttKeyword);
        if( byout )
          iPhrase.Add("out",TokenHelper.ttKeyword);
        iPhrase.Add(lType,TokenHelper.ttKeyword);
        iPhrase.Add(iTokens[nextIdx]);
        iPhrase.Add(",",TokenHelper.ttKeyword);
      }

      nextIdx = EOL + 1;
      EOL = iTokens.IndexOf(";",nextIdx);
      if( ( EOL == -1 ) || ( EOL > nextParen ) )
        EOL = nextParen;
    }

    // Drops the comma left after the last parameter.
    if( iPhrase[iPhrase.Count-1] == "," )
      iPhrase.RemoveAt(iPhrase.Count-1);

    LogBase<Log>.DecreaseLevel();
    return nextParen + 1;
  }
  /// <summary>
  /// Despite its name, this method keeps converting until the end of the token list and returns an
  /// index at or past the end. Any construct it does not recognize falls through to the generic
  /// statement dump below.
  /// </summary>
  private int ProcessDelphiStatement( TokenHelper iTokens, int iStartAt ) {
    LogBase<Log>.IncreaseLevel("PlugIn.ProcessDelphiStatement");
    LogBase<Log>.SendInt("iTokens.count (incoming)",iTokens.Count);
    int i = iStartAt;

    int jThen;
    int lForNext;
    int lMaterial;
    TokenHelper lPhrase = new TokenHelper();

    while( i < iTokens.Count ) {
      LogBase<Log>.SendMsg("First token {0}",iTokens[i]);
      lPhrase.Clear();

      // Look for key context indicator such as block initializers and control flow indicator
      string lCheck = iTokens[i].ToLower();
      switch( lCheck ) {
        case "function":
          i++;
          lPhrase.Add("public",TokenHelper.ttKeyword);
          lPhrase.Add(iTokens[i]);
          lPhrase.Add("(");
          i++;

          if( iTokens[i] == "(" )
            i = ProcessParamList(iTokens,lPhrase,i);    // the param list

          lPhrase.Add(")");
          // After the parameter list, i points at ":", so i+1 is the return type. It is inserted
          // just after "public", and skipping three tokens passes over ":", the type and ";".
          lPhrase.Insert(1,ConvertType(iTokens[i+1]),TokenHelper.ttKeyword);
          i = i + 3;
          CodeRush.Caret.Insert(lPhrase.BuildLine());
          CodeRush.Caret.Insert("\r\n");
          continue;
        case "procedure":
          i++;
          lPhrase.Add("public",TokenHelper.ttKeyword);
          lPhrase.Add("void",TokenHelper.ttKeyword);
          lPhrase.Add(iTokens[i]);

          lPhrase.Add("(");
          i++;

          if( iTokens[i] == "(" )
            i = ProcessParamList(iTokens,lPhrase,i);    // the param list

          lPhrase.Add(")");
          // Skips the ";" that follows the procedure header.
          i++;
          CodeRush.Caret.Insert(lPhrase.BuildLine());
          CodeRush.Caret.Insert("\r\n");

          continue;
        case "begin":
          // Converts the body up to the matching end inside braces, then skips an optional ";"
          // after end.
          lMaterial = iTokens.MatchingCloseIndex(i,"begin","end");
          CodeRush.Caret.Insert("\r\n{\r\n");
          ProcessDelphiBlock(iTokens.SubList(i+1,lMaterial-1));
          CodeRush.Caret.Insert("\r\n}\r\n");
          i = lMaterial + 1;
          if( ( i < iTokens.Count ) && ( iTokens[i] == ";" ) )
            i++;
          continue;
        case "if":
          // Emits only the condition. The statement after "then" is converted on the next pass of
          // the loop. Without a "then", the tokens are dumped as a plain statement.
          jThen = iTokens.IndexOf("then",i);
          if( jThen != -1 ) {
            CodeRush.Caret.Insert("if (");
            CodeRush.Caret.Insert(iTokens.BuildSubString(i+1,jThen-1));
            CodeRush.Caret.Insert(") ");
            i = jThen + 1;
            continue;
          }
          break;
        case "else":
          CodeRush.Caret.Insert("else\r\n");
          i++;
          continue;
        case "while":
          lMaterial = iTokens.IndexOf("do",i);
          if( lMaterial != -1 ) {
            CodeRush.Caret.Insert("while (");
            CodeRush.Caret.Insert(iTokens.BuildSubString(i+1,lMaterial-1));
            CodeRush.Caret.Insert(")");
            i = lMaterial + 1;
            continue;
          }
          break;
        case "for":
          lForNext = iTokens.IndexOf("do",i);
          if( lForNext != -1 ) {
            CodeRush.Caret.Insert("for (");
            CodeRush.Caret.Insert(iTokens.BuildSubString(i+1,lForNext-1));
            CodeRush.Caret.Insert(")");
            i = lForNext + 1;
            continue;
          }
          break;
        case "inc":
          lForNext = iTokens.MatchingParenIndex(i+1);
          // "inc ( x )" closes its parenthesis three tokens on, which gives "x++". Otherwise the
          // form "inc ( x , n )" is assumed, which gives "x += n" and consumes six tokens
          // and a ';' after them.
          if( lForNext == i + 3 ) {
            CodeRush.Caret.Insert(iTokens[i+2] + "++;\r\n");
            i = i + 5;
          } else {
            CodeRush.Caret.Insert(iTokens[i+2] + " += " + iTokens[i+4] + ";\r\n");
            i = i + 6;
            if( ( i < iTokens.Count ) && ( iTokens[i] == ";" ) )
              i++;
          }
          continue;
        case "dec":
          lForNext = iTokens.MatchingParenIndex(i+1);
          if( lForNext == i + 3 ) {
            CodeRush.Caret.Insert(iTokens[i+2] + "--;\r\n");
            i = i + 5;
          } else {
            CodeRush.Caret.Insert(iTokens[i+2] + " -= " + iTokens[i+4] + ";\r\n");
            i = i + 6;
            if( ( i < iTokens.Count ) && ( iTokens[i] == ";" ) )
              i++;
          }
          continue;
        default:
          break;
      }

      // Comment tokens are copied through unchanged.
      if( iTokens[i].Length >= 2 )
        if( ( iTokens[i].Substring(0,2) == "//" ) ||
            ( iTokens[i].Substring(0,2) == "/*" ) ) {
          CodeRush.Caret.Insert(iTokens.BuildSubString(i,i));
          i++;
          continue;
        }

      LogBase<Log>.SendMsg("Dump current statment");
      // A plain statement ends at the nearest ";", "end" or "else", or at the last token if none
      // of these is found.
      jThen = MinX(iTokens.IndexOf(";",i),iTokens.IndexOf("end",i),iTokens.IndexOf("else",i));
      if( jThen == -1 )
        jThen = iTokens.Count - 1;
      LogBase<Log>.SendMsg("lEnd={0}",jThen);

      bool Sneakground = false;
      // Delphi allows the ";" to be left out before end or else. In that case the terminator is
      // excluded from the statement and a ";" is added. For example, "x := 1 end" emits "x := 1;".
      // The "end" then sits at i on the next pass, so the jThen == i branch skips it.
      if( ( iTokens[jThen] == "end" ) || ( iTokens[jThen] == "else" ) ) {
        if( jThen == i ) {
          i++;
          continue;
        }
        jThen--;
        Sneakground = true;
      }

      CodeRush.Caret.Insert(iTokens.BuildSubString(i,jThen));
      if( Sneakground )
        CodeRush.Caret.Insert(";\r\n");

      i = jThen + 1;
    }

    LogBase<Log>.DecreaseLevel();
    return i;
  }
  /// <summary>
  /// Converts a whole token list by calling ProcessDelphiStatement until the index reaches the end.
  /// </summary>
  private void ProcessDelphiBlock( TokenHelper iTokens ) {
    LogBase<Log>.IncreaseLevel("PlugIn.ProcessDelphiBlock");

    // Now we process statement by statment
    int i = 0;
    while( i < iTokens.Count ) {
      i = ProcessDelphiStatement(iTokens,i);
    }

    LogBase<Log>.DecreaseLevel();
  }
  public void HandleDelphiToCS() {
    try {
      // How to test to see if selection is active.
      TextViewSelection selection = CodeRush.TextViews.Active.Selection;

      // Does nothing when there is no active selection.
      if( selection == null || selection.Exists == false )
        return;

      bool OpenedContext = false;
      // Opens an undo context only when none is already open, and records whether it did, so that
      // only the context opened here is closed.
      if( !CodeRush.ApplicationObject.UndoContext.IsOpen ) {
        CodeRush.ApplicationObject.UndoContext.Open("Selection converted Delphi->C#",true);
        OpenedContext = true;
      }

      try {
        // Widens the selection to whole lines before reading it, so the tokenizer sees complete
        // Delphi lines.
        selection.ExtendToWholeLines();
        string lIncomingDelphi = selection.Text;
        TokenHelper lTokens = new TokenHelper();

        lTokens.TokenizeDelphiText(lIncomingDelphi);
        LogBase<Log>.SendInt("token count",lTokens.Count);
        lTokens.ConvertTokensToCS();
        // The selection is deleted before any output is written, so the generated C# lands where
        // the Delphi text was.
        selection.Delete();

        ProcessDelphiBlock(lTokens);

      } finally {
        if( OpenedContext )
          CodeRush.ApplicationObject.UndoContext.Close();
      }
    } catch( System.Exception e ) {
      // Exceptions are logged and not rethrown, so a failed conversion can leave partial output
      // inside the undo context.
      LogBase<Log>.SendException(e);
    }
  }
}

}
