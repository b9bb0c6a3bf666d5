namespace DevExpress.ZenmeRix.Interop
{
    using System;

    using Microsoft.VisualStudio.Shell.Interop;

    using DevExpress.CodeRush.Win32;

    /// <summary>
    /// Provides standard Visual Studio command constants.
    /// </summary>
    public static partial class VisualStudioCommands
    {
        #region Command Groups
        /// <summary>
        /// The GUID as a string ("{5EFC7975-14BC-11CF-9B2B-00AA00573819}") for the standard VS menu and toolbar commands.
        /// </summary>
        public const string StandardCommandSet97 = "{5EFC7975-14BC-11CF-9B2B-00AA00573819}";
        /// <summary>
        /// The GUID as a string ("{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}") for the standard Visual Studio 2000 menu and toolbar commands.
        /// </summary>
        public const string StandardCommandSet2K = "{1496A755-94DE-11D0-8C3F-00C04FC2AAE2}";
        /// <summary>
        /// The GUID as a string ("60481700-78b0-11d1-aaf8-00a0c9505a90") for commands with keyboard input focus that are filtered based on the selection made within a UI hierarchy item.
        /// </summary>
        public const string VsUIHierarchyWindowCmds = "60481700-78b0-11d1-aaf8-00a0c9505a90";
        /// <summary>
        /// The GUID as a string ("{5d7e7f65-a63f-46ee-84f1-990b2cab23f9}") for the context menus of the code editor.
        /// </summary>
        public const string EditorContextMenusCmds = "{5d7e7f65-a63f-46ee-84f1-990b2cab23f9}";
        /// <summary>
        /// The GUID as a string ("{C9DD4A59-47FB-11d2-83E7-00C04F9902C1}") for the Visual Studio debug Commands.
        /// </summary>
        public const string VsDebugCommandSet = "{C9DD4A59-47FB-11d2-83E7-00C04F9902C1}";
        #endregion

        #region StandardCommandSet97 Command IDs
        public const int cmdidCopy                      = 0x000F;
        public const int cmdidCut                       = 0x0010;
        public const int cmdidPaste                     = 0x001A;
        public const int cmdidRedo                      = 0x001D;
        public const int cmdidMultiLevelRedo            = 0x001E;
        public const int cmdidUndo                      = 0x002B;
        public const int cmdidMultiLevelUndo            = 0x002C;
        public const int cmdidStop                      = 0x00B3;
        public const int cmdidStepInto                  = 0x00F8;
        public const int cmdidStepOver                  = 0x00F9;
        public const int cmdidStepOut                   = 0x00FA;
        public const int cmdidRunToCursor               = 0x00FB;
        public const int cmdidAddWatch                  = 0x00FC;
        public const int cmdidEditWatch                 = 0x00FD;
        public const int cmdidQuickWatch                = 0x00FE;
        public const int cmdidToggleBreakpoint          = 0x00FF;
        public const int cmdidClearBreakpoints          = 0x0100;
        public const int cmdidShowBreakpoints           = 0x0101;
        public const int cmdidSetNextStatement          = 0x0102;
        public const int cmdidShowNextStatement         = 0x0103;
        public const int cmdidEditBreakpoint            = 0x0104;
        public const int cmdidDetachDebugger            = 0x0106;
        public const int cmdidSplit                     = 0x010A;
        public const int cmdidStart                     = 0x0127;
        public const int cmdidRestart                   = 0x0128;
        public const int cmdidSearchCombo               = 0x0151;
        public const int cmdidPasteNextTBXCBItem        = 0x028F;
        public const int cmdidSolutionCfg               = 0x02AC;
        public const int cmdidEditorWidgetClick         = 0x0301;
        #endregion

        #region StandardCommandSet2K Command IDs
        public const int ECMD_TYPECHAR                  = 1;
        public const int ECMD_BACKSPACE                 = 2;
        public const int ECMD_RETURN                    = 3;
        public const int ECMD_TAB                       = 4;
        public const int ECMD_BACKTAB                   = 5;
        public const int ECMD_DELETE                    = 6;
        public const int ECMD_LEFT                      = 7;
        public const int ECMD_LEFT_EXT                  = 8;
        public const int ECMD_RIGHT                     = 9;
        public const int ECMD_RIGHT_EXT                 = 10;
        public const int ECMD_UP                        = 11;
        public const int ECMD_UP_EXT                    = 12;
        public const int ECMD_DOWN                      = 13;
        public const int ECMD_DOWN_EXT                  = 14;
        public const int ECMD_HOME                      = 15;
        public const int ECMD_HOME_EXT                  = 16;
        public const int ECMD_END                       = 17;
        public const int ECMD_END_EXT                   = 18;
        public const int ECMD_BOL                       = 19;
        public const int ECMD_BOL_EXT                   = 20;
        public const int ECMD_FIRSTCHAR                 = 21;
        public const int ECMD_FIRSTCHAR_EXT             = 22;
        public const int ECMD_EOL                       = 23;
        public const int ECMD_EOL_EXT                   = 24;
        public const int ECMD_LASTCHAR                  = 25;
        public const int ECMD_LASTCHAR_EXT              = 26;
        public const int ECMD_PAGEUP                    = 27;
        public const int ECMD_PAGEUP_EXT                = 28;
        public const int ECMD_PAGEDN                    = 29;
        public const int ECMD_PAGEDN_EXT                = 30;
        public const int ECMD_TOPLINE                   = 31;
        public const int ECMD_TOPLINE_EXT               = 32;
        public const int ECMD_BOTTOMLINE                = 33;
        public const int ECMD_BOTTOMLINE_EXT            = 34;
        public const int ECMD_SCROLLUP                  = 35;
        public const int ECMD_SCROLLDN                  = 36;
        public const int ECMD_SCROLLPAGEUP              = 37;
        public const int ECMD_SCROLLPAGEDN              = 38;
        public const int ECMD_SCROLLLEFT                = 39;
        public const int ECMD_SCROLLRIGHT               = 40;
        public const int ECMD_SCROLLBOTTOM              = 41;
        public const int ECMD_SCROLLCENTER              = 42;
        public const int ECMD_SCROLLTOP                 = 43;
        public const int ECMD_SELECTALL                 = 44;
        public const int ECMD_SELTABIFY                 = 45;
        public const int ECMD_SELUNTABIFY               = 46;
        public const int ECMD_SELLOWCASE                = 47;
        public const int ECMD_SELUPCASE                 = 48;
        public const int ECMD_SELTOGGLECASE             = 49;
        public const int ECMD_SELTITLECASE              = 50;
        public const int ECMD_SELSWAPANCHOR             = 51;
        public const int ECMD_GOTOLINE                  = 52;
        public const int ECMD_GOTOBRACE                 = 53;
        public const int ECMD_GOTOBRACE_EXT             = 54;
        public const int ECMD_GOBACK                    = 55;
        public const int ECMD_SELECTMODE                = 56;
        public const int ECMD_TOGGLE_OVERTYPE_MODE      = 57;
        public const int ECMD_CUT                       = 58; 
        public const int ECMD_COPY                      = 59; 
        public const int ECMD_PASTE                     = 60; 
        public const int ECMD_CUTLINE                   = 61;
        public const int ECMD_DELETELINE                = 62;
        public const int ECMD_DELETEBLANKLINES          = 63;
        public const int ECMD_DELETEWHITESPACE          = 64;
        public const int ECMD_DELETETOEOL               = 65;
        public const int ECMD_DELETETOBOL               = 66;
        public const int ECMD_OPENLINEABOVE             = 67;
        public const int ECMD_OPENLINEBELOW             = 68;
        public const int ECMD_INDENT                    = 69;
        public const int ECMD_UNINDENT                  = 70;
        public const int ECMD_UNDO                      = 71;
        public const int ECMD_UNDONOMOVE                = 72;
        public const int ECMD_REDO                      = 73;
        public const int ECMD_REDONOMOVE                = 74;
        public const int ECMD_DELETEALLTEMPBOOKMARKS    = 75;
        public const int ECMD_TOGGLETEMPBOOKMARK        = 76;
        public const int ECMD_GOTONEXTBOOKMARK          = 77;
        public const int ECMD_GOTOPREVBOOKMARK          = 78;
        public const int ECMD_FIND                      = 79;
        public const int ECMD_REPLACE                   = 80;
        public const int ECMD_REPLACE_ALL               = 81;
        public const int ECMD_FINDNEXT                  = 82;
        public const int ECMD_FINDNEXTWORD              = 83;
        public const int ECMD_FINDPREV                  = 84;
        public const int ECMD_FINDPREVWORD              = 85;
        public const int ECMD_FINDAGAIN                 = 86;
        public const int ECMD_TRANSPOSECHAR             = 87;
        public const int ECMD_TRANSPOSEWORD             = 88;
        public const int ECMD_TRANSPOSELINE             = 89;
        public const int ECMD_SELECTCURRENTWORD         = 90;
        public const int ECMD_DELETEWORDRIGHT           = 91;
        public const int ECMD_DELETEWORDLEFT            = 92;
        public const int ECMD_WORDPREV                  = 93;
        public const int ECMD_WORDPREV_EXT              = 94;
        public const int ECMD_WORDNEXT                  = 96;
        public const int ECMD_WORDNEXT_EXT              = 97;
        public const int ECMD_COMMENTBLOCK              = 98;
        public const int ECMD_UNCOMMENTBLOCK            = 99;
        public const int ECMD_SETREPEATCOUNT            = 100;
        public const int ECMD_WIDGETMARGIN_LBTNDOWN     = 101;
        public const int ECMD_SHOWCONTEXTMENU           = 102;
        public const int ECMD_CANCEL                    = 103;
        public const int ECMD_PARAMINFO                 = 104;
        public const int ECMD_TOGGLEVISSPACE            = 105;
        public const int ECMD_TOGGLECARETPASTEPOS       = 106;
        public const int ECMD_COMPLETEWORD              = 107;
        public const int ECMD_SHOWMEMBERLIST            = 108;
        public const int ECMD_FIRSTNONWHITEPREV         = 109;
        public const int ECMD_FIRSTNONWHITENEXT         = 110;
        public const int ECMD_HELPKEYWORD               = 111;
        public const int ECMD_FORMATSELECTION           = 112;
        public const int ECMD_OPENURL                   = 113;
        public const int ECMD_INSERTFILE                = 114;
        public const int ECMD_TOGGLESHORTCUT            = 115;
        public const int ECMD_QUICKINFO                 = 116;
        public const int ECMD_LEFT_EXT_COL              = 117;
        public const int ECMD_RIGHT_EXT_COL             = 118;
        public const int ECMD_UP_EXT_COL                = 119;
        public const int ECMD_DOWN_EXT_COL              = 120;
        public const int ECMD_TOGGLEWORDWRAP            = 121;
        public const int ECMD_ISEARCH	                = 122;
        public const int ECMD_ISEARCHBACK               = 123; 	
        public const int ECMD_BOL_EXT_COL               = 124; 	
        public const int ECMD_EOL_EXT_COL               = 125; 	
        public const int ECMD_WORDPREV_EXT_COL          = 126; 	
        public const int ECMD_WORDNEXT_EXT_COL          = 127; 	

        public const int ECMD_OUTLN_HIDE_SELECTION      = 128;
        public const int ECMD_OUTLN_TOGGLE_CURRENT      = 129;
        public const int ECMD_OUTLN_TOGGLE_ALL          = 130;
        public const int ECMD_OUTLN_STOP_HIDING_ALL     = 131;
        public const int ECMD_OUTLN_STOP_HIDING_CURRENT= 132;
        public const int ECMD_OUTLN_COLLAPSE_TO_DEF     = 133;
        
        public const int ECMD_DOUBLECLICK                   =  134; 
        public const int ECMD_EXTERNALLY_HANDLED_WIDGET_CLICK=  135; 
        public const int ECMD_COMMENT_BLOCK                 =  136; 
        public const int ECMD_UNCOMMENT_BLOCK               =  137; 
        public const int ECMD_OPENFILE                      =  138; 
        public const int ECMD_NAVIGATETOURL                 =  139; 
        public const int ECMD_HANDLEIMEMESSAGE              =  140; 
        public const int ECMD_SELTOGOBACK                   =141; 
        public const int ECMD_COMPLETION_HIDE_ADVANCED      = 142;
        public const int ECMD_FORMATDOCUMENT            =   143;
        public const int ECMD_OUTLN_START_AUTOHIDING    = 144; 
        public const int ECMD_FINAL    =              145; 

        public const int ECMD_STOP                      =  220;    
        public const int ECMD_REVERSECANCEL             =  221;
        public const int ECMD_SLNREFRESH                =  222;
        public const int ECMD_SAVECOPYOFITEMAS          =  223;
        public const int ECMD_NEWELEMENT                =  224;
        public const int ECMD_NEWATTRIBUTE              =  225;
        public const int ECMD_NEWCOMPLEXTYPE            =  226;
        public const int ECMD_NEWSIMPLETYPE             =  227;
        public const int ECMD_NEWGROUP                  =  228;
        public const int ECMD_NEWATTRIBUTEGROUP         =  229;
        public const int ECMD_NEWKEY                    =  230;
        public const int ECMD_NEWRELATION               =  231;
        public const int ECMD_EDITKEY                   =  232;
        public const int ECMD_EDITRELATION              =  233;
        public const int ECMD_MAKETYPEGLOBAL            =  234;
        public const int ECMD_PREVIEWDATASET            =  235;
        public const int ECMD_GENERATEDATASET           =  236;
        public const int ECMD_CREATESCHEMA              =  237;
        public const int ECMD_LAYOUTINDENT              =  238;
        public const int ECMD_LAYOUTUNINDENT            =  239;
        public const int ECMD_REMOVEHANDLER             =  240;
        public const int ECMD_EDITHANDLER               =  241;
        public const int ECMD_ADDHANDLER                =  242;
        public const int ECMD_STYLE                     =  243;
        public const int ECMD_STYLEGETLIST              =  244;
        public const int ECMD_FONTSTYLE                 =  245;
        public const int ECMD_FONTSTYLEGETLIST          =  246;
        public const int ECMD_PASTEASHTML               =  247;
        public const int ECMD_VIEWBORDERS               =  248;
        public const int ECMD_VIEWDETAILS               =  249;
        public const int ECMD_EXPANDCONTROLS            =  250;
        public const int ECMD_COLLAPSECONTROLS          =  251;
        public const int ECMD_SHOWSCRIPTONLY            =  252;
        public const int ECMD_INSERTTABLE               =  253;
        public const int ECMD_INSERTCOLLEFT             =  254;
        public const int ECMD_INSERTCOLRIGHT            =  255;
        public const int ECMD_INSERTROWABOVE            =  256;
        public const int ECMD_INSERTROWBELOW            =  257;
        public const int ECMD_DELETETABLE               =  258;
        public const int ECMD_DELETECOLS                =  259;
        public const int ECMD_DELETEROWS                =  260;
        public const int ECMD_SELECTTABLE               =  261;
        public const int ECMD_SELECTTABLECOL            =  262;
        public const int ECMD_SELECTTABLEROW            =  263;
        public const int ECMD_SELECTTABLECELL           =  264;
        public const int ECMD_MERGECELLS                =  265;
        public const int ECMD_SPLITCELL                 =  266;
        public const int ECMD_INSERTCELL                =  267;
        public const int ECMD_DELETECELLS               =  268;
        public const int ECMD_SEAMLESSFRAME             =  269;
        public const int ECMD_VIEWFRAME                 =  270;
        public const int ECMD_DELETEFRAME               =  271;
        public const int ECMD_SETFRAMESOURCE            =  272;
        public const int ECMD_NEWLEFTFRAME              =  273;
        public const int ECMD_NEWRIGHTFRAME             =  274;
        public const int ECMD_NEWTOPFRAME               =  275;
        public const int ECMD_NEWBOTTOMFRAME            =  276;
        public const int ECMD_SHOWGRID                  =  277;
        public const int ECMD_SNAPTOGRID                =  278;
        public const int ECMD_BOOKMARK                  =  279;
        public const int ECMD_HYPERLINK                 =  280;
        public const int ECMD_IMAGE                     =  281;
        public const int ECMD_INSERTFORM                =  282;
        public const int ECMD_INSERTSPAN                =  283;
        public const int ECMD_DIV                       =  284;
        public const int ECMD_HTMLCLIENTSCRIPTBLOCK     =  285;
        public const int ECMD_HTMLSERVERSCRIPTBLOCK     =  286;
        public const int ECMD_BULLETEDLIST              =  287;
        public const int ECMD_NUMBEREDLIST              =  288;
        public const int ECMD_EDITSCRIPT                =  289;
        public const int ECMD_EDITCODEBEHIND            =  290;
        public const int ECMD_DOCOUTLINEHTML            =  291;
        public const int ECMD_DOCOUTLINESCRIPT          =  292;
        public const int ECMD_RUNATSERVER               =  293;
        public const int ECMD_WEBFORMSVERBS             =  294;
        public const int ECMD_WEBFORMSTEMPLATES         =  295;
        public const int ECMD_ENDTEMPLATE               =  296;
        public const int ECMD_EDITDEFAULTEVENT          =  297;
        public const int ECMD_SUPERSCRIPT               =  298;
        public const int ECMD_SUBSCRIPT                 =  299;
        public const int ECMD_EDITSTYLE                 =  300;
        public const int ECMD_ADDIMAGEHEIGHTWIDTH       =  301;
        public const int ECMD_REMOVEIMAGEHEIGHTWIDTH    =  302;
        public const int ECMD_LOCKELEMENT               =  303;
        public const int ECMD_VIEWSTYLEORGANIZER        =  304; 	
        public const int ECMD_AUTOCLOSEOVERRIDE         =  305; 	
        public const int ECMD_NEWANY                    =  306;
        public const int ECMD_NEWANYATTRIBUTE           =  307;
        public const int ECMD_DELETEKEY                 =  308;
        public const int ECMD_AUTOARRANGE               =  309;
        public const int ECMD_VALIDATESCHEMA            =  310;
        public const int ECMD_NEWFACET                  =  311;
        public const int ECMD_VALIDATEXMLDATA           =  312;
        public const int ECMD_DOCOUTLINETOGGLE          =  313;
        public const int ECMD_VALIDATEHTMLDATA          =  314;
        public const int ECMD_VIEWXMLSCHEMAOVERVIEW     =  315; 	
        public const int ECMD_SHOWDEFAULTVIEW = 316;
        public const int ECMD_EXPAND_CHILDREN = 317;	
        public const int ECMD_COLLAPSE_CHILDREN = 318; 	
        public const int ECMD_PRETTY_FORMAT_HTML_EXTERNAL = 319; 	
        #endregion

        #region Context Menu Command IDs
        /// <summary>
        /// Right-click command
        /// </summary>
        public const int UIHWCMDID_RightClick   = 0x01;
        public const int UIHWCMDID_DoubleClick  = 0x02;
        public const int UIHWCMDID_EnterKey     = 0x03;
        public const int UIHWCMDID_StartLabelEdit = 0x04;
        public const int UIHWCMDID_CommitLabelEdit = 0x05;
        public const int UIHWCMDID_CancelLabelEdit = 0x06;
        #endregion

        #region Editor Context Menus Command IDs
        public const int ECMD_RENAME                            = (1550);
        public const int ECMD_EXTRACTMETHOD                     = (1551);
        public const int ECMD_ENCAPSULATEFIELD                  = (1552);
        public const int ECMD_EXTRACTINTERFACE                  = (1553);
        public const int ECMD_PROMOTELOCAL                      = (1554);
        public const int ECMD_REMOVEPARAMETERS                  = (1555);
        public const int ECMD_REORDERPARAMETERS                 = (1556);
        public const int ECMD_GENERATEMETHODSTUB                = (1557);
        public const int ECMD_IMPLEMENTINTERFACEIMPLICIT        = (1558);
        public const int ECMD_IMPLEMENTINTERFACEEXPLICIT        = (1559);
        public const int ECMD_IMPLEMENTABSTRACTCLASS            = (1560);
        public const int ECMD_SURROUNDWITH                      = (1561);
        #endregion

        #region Output Window Command IDs
        public const int cmdidOutputPaneCombo                   = (0x065B);
        #endregion

        #region Extender Command IDs
        public const int cmdidImplementInterface = 0x1901;
        public const int cmdidImplementInterfaceExplicitly = 0x1902;
        public const int cmdidOrganizeUsings_RemoveUnusedUsings = 0x1911;
        public const int cmdidOrganizeUsings_SortUsings = 0x1912;
        public const int cmdidOrganizeUsings_RemoveAndSort = 0x1913;
        #endregion

        #region VS 2010 Debugger Command IDs
        public const int cmdidStepIntoCurrentProcess            = (0x0156);
        public const int cmdidStepOverCurrentProcess            = (0x0157);
        public const int cmdidStepOutCurrentProcess             = (0x0158);
        public const int cmdidStepIntoSpecific                  = (0x015F);
        public const int cmdidRunFlaggedThreadsToCursor         = (0x0174);
        public const int cmdidStepIntoSpecificCodePath          = (0x7200);

        // Command GUIDs - these come from vsshlids.h
        public static readonly Guid CMDSETID_StandardCommandSet97 = new Guid(StandardCommandSet97);
        public static readonly Guid CMDSETID_StandardCommandSet2K = new Guid(StandardCommandSet2K);
        public static readonly Guid GUID_VsUIHierarchyWindowCmds   = new Guid(VsUIHierarchyWindowCmds);
        public static readonly Guid GUID_EditorContextMenusCmds    = new Guid(EditorContextMenusCmds);
        public static readonly Guid GUID_VsDebugCommandSet         = new Guid(VsDebugCommandSet);
        #endregion

        /// <summary>
        /// Maps a command group and id to its canonical name through the IDE's name-mapping service;
        /// returns an empty string, never null, when the name-mapping service is absent or the
        /// lookup fails.
        /// </summary>
        public static string GetCommandName(Guid commandGroup, uint commandId)
        {
            IVsCmdNameMapping nameMapping = VisualStudioServices.VsCmdNameMapping;
            if (nameMapping == null)
                return string.Empty;
            string name;
            // CNO_GETENU asks for the bare canonical (English) command name.
            if (HResult.Succeeded(nameMapping.MapGUIDIDToName(ref commandGroup, commandId, VSCMDNAMEOPTS.CNO_GETENU, out name)))
                return name;
            return string.Empty;
        }
    }
}
