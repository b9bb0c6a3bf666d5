/*
 * Finds colors written in C#/Basic code, XAML/HTML markup and CSS in the active document, draws a
 * colored bar under each one, and lets the user change a color through ColorChooseDialog. Painting
 * starts when InitializePlugIn subscribes to DecorateLanguageElement. ehDecorateLanguageElement
 * passes the element to PaintElement, which gates the file with CheckFileNode and then walks the
 * tree with PaintColorOnNode. Per-kind GetColorFrom* parsers turn matching nodes into a Color, and
 * AddColorBarAdornments attaches a ColorBarDocAdornment for each hit. Left-clicking a bar, or
 * running ColorEdit at the caret, reopens the dialog. The ColorAdd action and the GetColor string
 * provider show the picker directly. Settings load lazily, are reloaded when the options page
 * changes, and are saved in FinalizePlugIn; _UniqueColorsCache is non-null only while
 * GetColorsUsedInActiveDocument runs.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.CodeRush.Menus;
using DevExpress.CodeRush.Diagnostics;
using CodeRush = DevExpress.CodeRush.Core.CodeRush;
using System.Windows.Forms;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.ZenmeRix.Adornments;
using HtmlElement = DevExpress.CodeRush.StructuralParser.HtmlElement;

namespace CR_ShowColor
{

  /// <summary>
  /// Implements IGetDocColors so that ShowColorPicker can pass this instance to ColorChooseDialog
  /// as its source of colors already used in the active document.
  /// </summary>
  public class ShowColorPlugIn : StandardPlugIn, IGetDocColors
  {
    #region Fields
    /// <summary>
    /// Null until Settings is first read. LoadSettings replaces it when the options page changes,
    /// and FinalizePlugIn clears it after saving.
    /// </summary>
    ShowColorSettings _Settings = null;
    /// <summary>
    /// Name table for Microsoft.Xna.Framework.Color members, which are resolved here instead of
    /// through ColorConverter.
    /// </summary>
    MSXNAFrameworkColors _XNAColors = new MSXNAFrameworkColors();
    private DevExpress.CodeRush.Extensions.StringProvider spGetColor;
    private System.ComponentModel.IContainer components;
    private DevExpress.CodeRush.Core.Action actColorAdd;
    private DevExpress.CodeRush.Core.Action actColorEdit;
    private DevExpress.CodeRush.Extensions.ContextProvider ctxColorIsActive;
    #endregion

    public ShowColorPlugIn()
    {
      // The Dev Express PlugIn framework requires a constructor that can be called with zero arguments.
      InitializeComponent();
    }

    // ZenmeRix-generated code...
    #region InitializePlugIn
    public override void InitializePlugIn()
    {
      // The base initialization runs before the subscription so the plugin is fully set up before
      // any decoration event can reach ehDecorateLanguageElement.
      base.InitializePlugIn();

      // This subscription is the only entry point for painting color bars; nothing is painted
      // until it is made.
      EventNexus.DecorateLanguageElement += new DecorateLanguageElementEventHandler(ehDecorateLanguageElement);
    }
    #endregion

    #region FinalizePlugIn
    public override void FinalizePlugIn()
    {
      // A new delegate for the same instance method and target compares equal to the subscribed
      // one, so this removes the handler added in InitializePlugIn.
      EventNexus.DecorateLanguageElement -= new DecorateLanguageElementEventHandler(ehDecorateLanguageElement);
      // Must run before _Settings is cleared, because SaveSettings does nothing when _Settings is
      // null.
      SaveSettings();
      _Settings = null;
      base.FinalizePlugIn();
    }
    #endregion

    #region InitializeComponent
    /// <summary>
    /// Builds the GetColor string provider, the ColorAdd and ColorEdit actions and the
    /// ColorIsActive context, and wires their handlers plus the options-changed and tile-click
    /// events. BeginInit/EndInit bracket the property assignments so each component applies them
    /// together. GetColor and ColorAdd both declare Color, ActivePage and Language parameters,
    /// which ShowColorPicker reads by name.
    /// </summary>
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      DevExpress.CodeRush.Core.Parameter getColorColorParameter = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      DevExpress.CodeRush.Core.Parameter getColorActivePageParameter = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      DevExpress.CodeRush.Core.Parameter getColorLanguageParameter = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShowColorPlugIn));
      DevExpress.CodeRush.Core.Parameter colorAddColorParameter = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      DevExpress.CodeRush.Core.Parameter colorAddActivePageParameter = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      DevExpress.CodeRush.Core.Parameter colorAddLanguageParameter = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
      this.spGetColor = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
      this.actColorAdd = new DevExpress.CodeRush.Core.Action(this.components);
      this.actColorEdit = new DevExpress.CodeRush.Core.Action(this.components);
      this.ctxColorIsActive = new DevExpress.CodeRush.Extensions.ContextProvider(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.spGetColor)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actColorAdd)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.actColorEdit)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.ctxColorIsActive)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
      // 
      // spGetColor
      // 
      this.spGetColor.Description = " Presents the CodeRush Color Picker and returns the text of the color.";
      getColorColorParameter.DefaultValue = "";
      getColorColorParameter.Description = "The initial color for the dialog. Note: you can pass in four ints instead of a color string if you want for ARGB.";
      getColorColorParameter.Name = "Color";
      getColorColorParameter.Optional = true;
      getColorActivePageParameter.DefaultValue = "";
      getColorActivePageParameter.Description = "The active page to start on. Can be one of \"Picker\", \"Web\", \"Named\", \"System\", \"Document\", \"Favorites\".";
      getColorActivePageParameter.Name = "ActivePage";
      getColorActivePageParameter.Optional = true;
      getColorLanguageParameter.DefaultValue = "";
      getColorLanguageParameter.Description = "The language to generate the code. Can be one of \"Basic\", \"CSharp\", \"HTML\", \"XAML\", \"CSS\", \"WPF\".";
      getColorLanguageParameter.Name = "Language";
      getColorLanguageParameter.Optional = true;
      this.spGetColor.Parameters.Add(getColorColorParameter);
      this.spGetColor.Parameters.Add(getColorActivePageParameter);
      this.spGetColor.Parameters.Add(getColorLanguageParameter);
      this.spGetColor.ProviderName = "GetColor";
      this.spGetColor.Register = true;
      this.spGetColor.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.spGetColor_GetString);
      // 
      // actColorAdd
      // 
      this.actColorAdd.ActionName = "ColorAdd";
      this.actColorAdd.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
      this.actColorAdd.Description = "Presents the CodeRush color picker and inserts code for the selected color at the caret position.";
      this.actColorAdd.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
      colorAddColorParameter.DefaultValue = "";
      colorAddColorParameter.Description = "The initial color for the dialog. Note: you can pass in four ints instead of a color string if you want for ARGB.";
      colorAddColorParameter.Name = "Color";
      colorAddColorParameter.Optional = true;
      colorAddActivePageParameter.DefaultValue = "";
      colorAddActivePageParameter.Description = "The active page to start on. Can be one of \"Picker\", \"Web\", \"Named\", \"System\", \"Document\", \"Favorites\".";
      colorAddActivePageParameter.Name = "ActivePage";
      colorAddActivePageParameter.Optional = true;
      colorAddLanguageParameter.DefaultValue = "";
      colorAddLanguageParameter.Description = "The language to generate the code. Can be one of \"Basic\", \"CSharp\", \"HTML\", \"XAML\", \"CSS\", \"WPF\".";
      colorAddLanguageParameter.Name = "Language";
      colorAddLanguageParameter.Optional = true;
      this.actColorAdd.Parameters.Add(colorAddColorParameter);
      this.actColorAdd.Parameters.Add(colorAddActivePageParameter);
      this.actColorAdd.Parameters.Add(colorAddLanguageParameter);
      this.actColorAdd.ToolbarItem.ButtonIsPressed = false;
      this.actColorAdd.ToolbarItem.Caption = null;
      this.actColorAdd.ToolbarItem.Image = null;
      this.actColorAdd.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actColorAdd_Execute);
      // 
      // actColorEdit
      // 
      this.actColorEdit.ActionName = "ColorEdit";
      this.actColorEdit.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
      this.actColorEdit.Description = "Edits the color at the caret using the CodeRush color picker.";
      this.actColorEdit.Image = ((System.Drawing.Bitmap)(resources.GetObject("actColorEdit.Image")));
      this.actColorEdit.ImageBackColor = System.Drawing.Color.FromArgb(0, 254, 0);
      this.actColorEdit.ToolbarItem.ButtonIsPressed = false;
      this.actColorEdit.ToolbarItem.Caption = null;
      this.actColorEdit.ToolbarItem.Image = null;
      this.actColorEdit.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actColorEdit_Execute);
      // 
      // ctxColorIsActive
      // 
      this.ctxColorIsActive.Description = "Satisfied if the caret is inside an editable color declaration. ";
      this.ctxColorIsActive.ProviderName = "Editor\\Code\\ColorIsActive";
      this.ctxColorIsActive.Register = true;
      this.ctxColorIsActive.ContextSatisfied += new DevExpress.CodeRush.Core.ContextSatisfiedEventHandler(this.ctxColorIsActive_ContextSatisfied);
      // 
      // ShowColorPlugIn
      // 
      this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.ShowColorPlugIn_OptionsChanged);
      this.TileVisualMouseDown += new DevExpress.CodeRush.Core.TileVisualMouseEventHandler(this.ehTileVisualMouseDown);
      ((System.ComponentModel.ISupportInitialize)(this.spGetColor)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actColorAdd)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.actColorEdit)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.ctxColorIsActive)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
    }
    #endregion

    /// <summary>
    /// Converts a color name to a Color by stripping an optional "Color." prefix and an optional
    /// "Color" suffix, then calling ColorConverter. For example, "Color.Red" becomes "Red", and a
    /// WPF "ControlColor" becomes "Control", a known system color. Returns false with Color.Empty
    /// on any exception or null result.
    /// </summary>
    private bool GetColorValue(string colorName, out System.Drawing.Color newColor) {
      try {
        if (colorName.StartsWith("Color.")) {
          colorName = colorName.Substring("Color.".Length);
        }
        // The suffix is removed from any name ending in "Color", not only from members such as
        // SystemColors.*Color.
        if (colorName.EndsWith("Color")) {
          colorName = colorName.Substring(0, colorName.Length - 5);
        }

        // Values beginning with a brace, such as XAML markup-extension text, are rejected before
        // ColorConverter sees them.
        if (colorName.Trim().StartsWith("{")) {
          newColor = Color.Empty;
          return false;
        }
        ColorConverter converter = new ColorConverter();
        object converted = converter.ConvertFromInvariantString(colorName);
        if (converted == null) {
          newColor = Color.Empty;
          return false;
        }
        newColor = (Color)converted;
        return true;
      }
      catch {
        newColor = Color.Empty;
        return false;
      }
    }

    /// <summary>
    /// Parses a source literal as an int. Input is uppercased and the Basic prefix "&amp;H" is
    /// rewritten to "0X". Any text containing X is then parsed as base 16, which accepts the 0X
    /// prefix: "&amp;HFF" becomes "0XFF" and then 255, while "128" stays decimal 128. A literal
    /// with a type suffix or a fraction fails and yields false with 0.
    /// </summary>
    private bool GetIntValue(string strValue, out int newValue) {
      try {
        strValue = strValue.ToUpper();
        if (strValue.IndexOf("&H") >= 0) {
          strValue = strValue.Replace("&H", "0X");
        }
        // Assume hex if startes with 'x'...
        if (strValue.IndexOf("X") >= 0) {
          newValue = System.Convert.ToInt32(strValue, 16); // Assume Hex...
        }
        else {
          newValue = System.Convert.ToInt32(strValue);
        }
        return true;
      }
      catch {
        newValue = 0;
        return false;
      }
    }

    /// <summary>
    /// Succeeds only when the list has exactly as many elements as there are types and each
    /// element's ElementType equals the type at the same position. A null list always fails.
    /// </summary>
    private bool ElementsMatchTypes(NodeList elements, params LanguageElementType[] elementTypes) {
      if (elements == null) {
        return false;
      }
      if (elements.Count != elementTypes.Length) {
        return false;
      }
      for (int i = 0; i < elements.Count; i++) {
        if (((LanguageElement)elements[i]).ElementType != elementTypes[i]) {
          return false;
        }
      }
      return true;
    }

    /// <summary>
    /// Positional type match over the element's child Nodes. A null element fails.
    /// </summary>
    private bool HasMatchingChildren(LanguageElement element, params LanguageElementType[] elementTypes) {
      if (element == null) {
        return false;
      }
      return ElementsMatchTypes(element.Nodes, elementTypes);
    }

    /// <summary>
    /// Same as HasMatchingChildren but checks DetailNodes, which is where the shown callers look
    /// for a call's arguments.
    /// </summary>
    private bool HasMatchingDetailNodes(LanguageElement element, params LanguageElementType[] elementTypes) {
      if (element == null) {
        return false;
      }
      return ElementsMatchTypes(element.DetailNodes, elementTypes);
    }

    /// <summary>
    /// Maps 1 to 4 arguments onto the matching Color.FromArgb overload. With two arguments, the
    /// second is read as a color name, as in FromArgb(128, Color.Red). All other arguments must
    /// parse with GetIntValue, so (255, 0, 0) becomes opaque red. Any unparsable argument, or a
    /// count of 0 or more than 4, returns false with Color.Empty. Both C# FromArgb/FromRgb calls
    /// and CSS rgb() parameters come through here.
    /// </summary>
    private bool GetColorFromArgb(NodeList arguments, out System.Drawing.Color newColor)
    {
      newColor = Color.Empty;
      if(arguments == null)
      {
        return false;
      }
      var argCount = arguments.Count;
      if(argCount == 0 || argCount > 4)
      {
        return false;
      }
      object[] convertedArgs = new object[argCount];
      for(int i = 0; i < argCount; i++)
      {
        // The two-argument overload is (alpha, baseColor), so only its second argument goes
        // through the name parser.
        if(argCount == 2 && i == 1)
        {
          Color c;
          if(!GetColorValue(arguments[i].ToString(), out c))
          {
            return false;
          }
          convertedArgs[i] = c;
        }
        else
        {
          int value;
          if(!GetIntValue(arguments[i].ToString(), out value))
          {
            return false;
          }
          convertedArgs[i] = value;
        }
      }
      switch(argCount)
      {
        case 1:
          newColor = Color.FromArgb((int)convertedArgs[0]);
          return true;
        case 2:
          newColor = Color.FromArgb((int)convertedArgs[0], (Color)convertedArgs[1]);
          return true;
        case 3:
          newColor = Color.FromArgb((int)convertedArgs[0], (int)convertedArgs[1], (int)convertedArgs[2]);
          return true;
        case 4:
          newColor = Color.FromArgb((int)convertedArgs[0], (int)convertedArgs[1], (int)convertedArgs[2], (int)convertedArgs[3]);
          return true;
      }
      return false;
    }

    /// <summary>
    /// Accepts FromKnownColor(X.Y) only when the call has exactly one detail node. That node must
    /// be a reference whose single child qualifier ends in the System.Drawing.KnownColor path, e.g.
    /// KnownColor.Red or System.Drawing.KnownColor.Red. The member name is then resolved with
    /// GetColorValue.
    /// </summary>
    private bool GetColorFromKnownColor(MethodCallExpression methodCall, out System.Drawing.Color newColor)
    {
      if (HasMatchingDetailNodes(
        methodCall,
        LanguageElementType.ElementReferenceExpression
      ))
      {
        ElementReferenceExpression detailRef = (ElementReferenceExpression)methodCall.DetailNodes[0];
        if (HasMatchingChildren(
          detailRef,
          LanguageElementType.ElementReferenceExpression
        ))
        {
          ElementReferenceExpression child = (ElementReferenceExpression)detailRef.Nodes[0];
          if (
            NodeMatchesIdentifierPath(child, "System", "Drawing", "KnownColor") &&
            GetColorValue(detailRef.Name, out newColor)
          )
          {
            return true;
          }
        }
      }

      newColor = Color.Empty;
      return false;
    }

    /// <summary>
    /// Accepts FromName only with one primitive argument whose text is wrapped in double quotes.
    /// The quotes are trimmed before lookup, so "\"Red\"" gives Red. A literal not starting and
    /// ending with a quote character fails.
    /// </summary>
    private bool GetColorFromName(MethodCallExpression methodCall, out System.Drawing.Color newColor)
    {
      if (HasMatchingDetailNodes(
        methodCall,
        LanguageElementType.PrimitiveExpression
      ))
      {
        PrimitiveExpression primitive = (PrimitiveExpression)methodCall.DetailNodes[0];
        string primitiveString = primitive.Name;
        if (primitiveString.StartsWith("\"") && primitiveString.EndsWith("\""))
        {
          string colorString = primitiveString.Substring(1, primitiveString.Length - 2);
          if (GetColorValue(colorString, out newColor))
          {
            return true;
          }
        }
      }
      newColor = Color.Empty;
      return false;
    }
    /// <summary>
    /// Only DecorateLanguageElementEventArgs can take adornments, so a bar requested with any other
    /// event args is dropped.
    /// </summary>
    private void AddColorBar(EventArgs args, ColorBarData colorBarData)
    {
      DecorateLanguageElementEventArgs dle = args as DecorateLanguageElementEventArgs;
      if (dle == null)
        return;
      AddColorBarAdornments(dle, colorBarData);
    }

    /// <summary>
    /// Descends through single-child chains from element until a node with the given name is found.
    /// It returns null when a node has zero or several children. The element passed in must be
    /// non-null, because its Name is read before the loop. The painters use the found node's
    /// NameRange to place the bar under that identifier.
    /// </summary>
    private LanguageElement GetIdentifierNode(LanguageElement element, string identifierName)
    {
      if (element.Name == identifierName)
      {
        // degenerate case
        return element;
      }
      while (true)
      {
        if (element == null)
        {
          return null;
        }
        if (element.NodeCount != 1)
        {
          return null;
        }
        element = (LanguageElement)element.Nodes[0];
        if (element.Name == identifierName)
        {
          return element;
        }
      }
    }

    /// <summary>
    /// Same descent as GetIdentifierNode but through DetailNodes.
    /// </summary>
    private LanguageElement GetIdentifierDetailNode(LanguageElement element, string identifierName)
    {
      if (element.Name == identifierName)
      {
        // degenerate case
        return element;
      }
      while (true)
      {
        if (element == null)
        {
          return null;
        }
        if (element.DetailNodeCount != 1)
        {
          return null;
        }
        element = element.DetailNodes[0] as LanguageElement;
        if (element.Name == identifierName)
        {
          return element;
        }
      }
    }

    /// <summary>
    /// Compares the qualifier chain right to left. A FunctionCall is first replaced by its single
    /// FunctionName child. Each step then requires an exact name match and at most one child. If a
    /// node has no children before the path is used up, the chain is treated as a shortened
    /// qualification and the result is !fullPathTraceMustExist. For example, "Color" with no
    /// qualifier matches ("System","Drawing","Color"), while "Foo.Color" fails on "Foo". Qualifiers
    /// above the first path entry are not checked.
    /// </summary>
    private bool NodeMatchesIdentifierPath(LanguageElement element, bool fullPathTraceMustExist, params string[] identifierPath)
    {
      if (identifierPath.Length == 0)
      {
        return false;
      }
      if(element == null)
      {
        return false;
      }
      if(element.ElementType == LanguageElementType.FunctionCall)
      {
        if(element.NodeCount != 1)
        {
          return false;
        }
        element = (LanguageElement)element.Nodes[0];
        if(element == null)
        {
          return false;
        }
        if(element.ElementType != LanguageElementType.FunctionName)
        {
          return false;
        }
      }
      for (int x = identifierPath.Length - 1; x >= 0; x--)
      {
        if (element == null)
        {
          return false;
        }
        if (identifierPath[x] != element.Name)
        {
          return false;
        }
        var count = element.NodeCount;
        if(count == 0)
        {
          return !fullPathTraceMustExist;
        }
        if(count != 1)
        {
          return false;
        }
        element = (LanguageElement)element.Nodes[0];
      }
      return true;
    }

    /// <summary>
    /// The default form accepts partially qualified chains, so an unqualified "Color" matches every
    /// path ending in Color, including the WPF and XNA ones.
    /// </summary>
    private bool NodeMatchesIdentifierPath(LanguageElement element, params string[] identifierPath)
    {
      return NodeMatchesIdentifierPath(element, false, identifierPath);
    }

    /// <summary>
    /// Dispatches on the factory method's qualified name to the parser for its argument shape.
    /// Because partial qualification matches, "Color.FromArgb(...)" is caught by the first
    /// System.Drawing test whatever the actual type. WPF FromRgb(r, g, b) also works through
    /// GetColorFromArgb's three-argument FromArgb. Unrecognized methods return false.
    /// </summary>
    private bool GetColorFromMethodCallExpression(MethodCallExpression methodCallExpression, out System.Drawing.Color resultColor)
    {
      resultColor = Color.Empty;
      if (
        NodeMatchesIdentifierPath(methodCallExpression, "System", "Drawing", "Color", "FromArgb")
        || NodeMatchesIdentifierPath(methodCallExpression, "System", "Drawing", "Color", "FromRgb")
        || NodeMatchesIdentifierPath(methodCallExpression, "System", "Windows", "Media", "Color", "FromArgb")
        || NodeMatchesIdentifierPath(methodCallExpression, "System", "Windows", "Media", "Color", "FromRgb")
      )
      {
        if (!GetColorFromArgb(methodCallExpression.Arguments, out resultColor))
        {
          return false;
        }
      }
      else if (
        NodeMatchesIdentifierPath(methodCallExpression, "System", "Drawing", "Color", "FromKnownColor")
      )
      {
        if (!GetColorFromKnownColor(methodCallExpression, out resultColor))
        {
          return false;
        }
      }
      else if (
        NodeMatchesIdentifierPath(methodCallExpression, "System", "Drawing", "Color", "FromName")
      )
      {
        if (!GetColorFromName(methodCallExpression, out resultColor))
        {
          return false;
        }
      }
      else if (
        NodeMatchesIdentifierPath(methodCallExpression, "Microsoft", "Xna", "Framework", "Color", "FromNonPremultiplied")
      )
      {
        if (!GetColorFromXNAFromNonPremultipliedCall(methodCallExpression.Arguments, out resultColor))
        {
          return false;
        }
      }
      else
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// XNA FromNonPremultiplied takes (r, g, b, a), so the values are reordered into FromArgb(a, r,
    /// g, b). For example, (255, 0, 0, 128) becomes A=128, R=255. Exactly four integer arguments
    /// are required, so float arguments fail GetIntValue.
    /// </summary>
    private bool GetColorFromXNAFromNonPremultipliedCall(ExpressionCollection expressionCollection, out Color resultColor)
    {
      resultColor = Color.Empty;

      if (expressionCollection == null)
      {
        return false;
      }

      if (expressionCollection.Count != 4)
      {
        return false;
      }
      int[] values = new int[4];
      for (int i = 0; i < expressionCollection.Count; i++)
      {
        int value;
        if (!GetIntValue(expressionCollection[i].ToString(), out value))
        {
          return false;
        }
        values[i] = value;
      }

      resultColor = Color.FromArgb(values[3], values[0], values[1], values[2]);
      return true;
    }

    /// <summary>
    /// Paints calls that GetColorFromMethodCallExpression recognizes. checkChildren stays true, so
    /// PaintColorOnNode still walks the arguments; FromArgb(128, Color.Red) also paints the nested
    /// Color.Red.
    /// </summary>
    private void PaintColorOnMethodCallExpression(MethodCallExpression methodCallExpression, EventArgs paintArgs, ref bool checkChildren)
    {
      Color resultColor;
      if (!GetColorFromMethodCallExpression(methodCallExpression, out resultColor))
      {
        return;
      }
      // The bar is anchored under the "Color" qualifier found by walking down from the call. When
      // no such single-child chain leads to "Color", nothing is painted even though a color was
      // parsed.
      LanguageElement identifierNode = GetIdentifierNode(methodCallExpression, "Color");
      if (identifierNode == null)
      {
        return;
      }
      int line = identifierNode.NameRange.End.Line;
      int startOffset = identifierNode.NameRange.Start.Offset;
      // The underline count is one less than the name range width: "Color" spans 5 offsets, so 4
      // is stored and AddColorBarAdornments ends the bar at startOffset + 4.
      int basicNameLength = identifierNode.NameRange.End.Offset - startOffset - 1;
      var barData = new ColorBarData(methodCallExpression, resultColor, line, startOffset, basicNameLength);
      AddColorBar(paintArgs, barData);
    }

    /// <summary>
    /// Resolves member references such as Color.Red, Colors.Red, Brushes.Red,
    /// SystemColors.ControlText or KnownColor.Red by checking the single qualifier child against
    /// known type paths. The member name is then converted with GetColorValue. matchingIdentifier
    /// returns the type name the caller should underline.
    /// </summary>
    private bool GetColorFromElementReferenceExpression(ElementReferenceExpression expression, out System.Drawing.Color resultColor, out string matchingIdentifier)
    {
      resultColor = Color.Empty;
      matchingIdentifier = string.Empty;

      if (!HasMatchingChildren(
        expression,
        LanguageElementType.ElementReferenceExpression
      ))
      {
        return false;
      }
      var child = (ElementReferenceExpression)expression.Nodes[0];
      matchingIdentifier = "";
      if (NodeMatchesIdentifierPath(child, "System", "Drawing", "KnownColor"))
      {
        matchingIdentifier = "KnownColor";
      }
      else if (NodeMatchesIdentifierPath(child, "System", "Drawing", "Color"))
      {
        matchingIdentifier = "Color";
      }
      else if (NodeMatchesIdentifierPath(child, "System", "Windows", "Media", "Colors"))
      {
        matchingIdentifier = "Colors";
      }
      else if (NodeMatchesIdentifierPath(child, "System", "Windows", "Media", "Brushes"))
      {
        matchingIdentifier = "Brushes";
      }
      else if (NodeMatchesIdentifierPath(child, "System", "Drawing", "SystemColors"))
      {
        matchingIdentifier = "SystemColors";
      }
      else if(NodeMatchesIdentifierPath(child, "Microsoft", "Xna", "Framework", "Color"))
      {
        matchingIdentifier = "Color";
        // Only a reference fully qualified enough to fail the System.Drawing check reaches here,
        // and it returns the XNA table's own result.
        return _XNAColors.GetColorValue(expression.Name, out resultColor);
      }
      else if(NodeMatchesIdentifierPath(child, "Windows", "UI", "Colors"))
      {
        matchingIdentifier = "Colors";
      }
      else 
      {
        return false;
      }

      return GetColorValue(expression.Name, out resultColor);
    }

    /// <summary>
    /// Paints a recognized member reference with the bar under its type qualifier. For
    /// System.Drawing.Color.Red, the child is the "Color" node itself and GetIdentifierNode returns
    /// it at once.
    /// </summary>
    private void PaintColorOnElementReferenceExpression(ElementReferenceExpression expression, EventArgs paintArgs, ref bool checkChildren)
    {
      Color resultColor;
      string matchingIdentifier;
      if (!GetColorFromElementReferenceExpression(expression, out resultColor, out matchingIdentifier))
      {
        return;
      }
      // The successful GetColorFromElementReferenceExpression call has already verified exactly
      // one ElementReferenceExpression child.
      ElementReferenceExpression child = (ElementReferenceExpression)expression.Nodes[0];
      LanguageElement identifierNode = GetIdentifierNode(child, matchingIdentifier);
      if (identifierNode == null)
      {
        return;
      }
      int line = identifierNode.NameRange.End.Line;
      int startOffset = identifierNode.NameRange.Start.Offset;
      int basicNameLength = identifierNode.NameRange.End.Offset - startOffset - 1;
      var barData = new ColorBarData(expression, resultColor, line, startOffset, basicNameLength);
      AddColorBar(paintArgs, barData);
    }

    /// <summary>
    /// An attribute qualifies when its lowercased name is in the list below, or when it is the
    /// Value of a XAML Setter for Background or Foreground.
    /// </summary>
    private bool CanPaintColorOnHtmlAttribute(HtmlAttribute htmlAttribute)
    {
      if (htmlAttribute == null)
      {
        return false;
      }
      string name = htmlAttribute.Name.ToLower();
      if (
        name == "background"
        || name == "foreground"
        || name == "color"
        || name == "borderbrush"
        || name == "forecolor"
        || name == "backcolor"
        || name == "stroke" // SVG
        || name == "fill"   // SVG
        || name == "border-bordercolor" // imageToggle
        || name == "glowbrushon"
        || name == "glowbrushoff"
        || name == "bgcolor"
      )
      {
        return true;
      }

      if (IsInsideXAMLStyleProperty(htmlAttribute))
      {
        return true;
      }

      return false;
    }

    /// <summary>
    /// Qualifies element text only in XAML files, and only when the parent element's resolved
    /// declaration is System.Windows.Media.Color, as in &lt;Color&gt;#FF0000&lt;/Color&gt;.
    /// </summary>
    private bool CanPaintColorOnHtmlText(HtmlText htmlText)
    {
      if (htmlText == null)
      {
        return false;
      }
      if (!SourceModelUtils.IsXamlFile(htmlText.FileNode))
      {
        return false;
      }
      IHtmlElement parentElement = htmlText.Parent as IHtmlElement;
      IElement parentDeclaration = (parentElement != null ? parentElement.GetDeclaration(false) : null);
      if ((parentDeclaration == null) || (parentDeclaration.FullName != "System.Windows.Media.Color"))
        return false;
      return true;
    } // CanPaintColorOnHtmlText

    /// <summary>
    /// Recognizes &lt;Setter Property="Background" Value="..."/&gt;: the attribute must be "value"
    /// on a "setter" element, compared case-insensitively, whose property attribute names a color
    /// property.
    /// </summary>
    private bool IsInsideXAMLStyleProperty(HtmlAttribute htmlAttribute)
    {
      if (htmlAttribute == null)
      {
        return false;
      }
      if (htmlAttribute.Name.ToLower() != "value")
      {
        return false;
      }

      HtmlElement htmlElement = htmlAttribute.Parent as HtmlElement;
      if (htmlElement == null)
      {
        return false;
      }

      if (string.Compare(htmlElement.Name, "setter", true) != 0)
      {
        return false;
      }

      HtmlAttribute propertyAttribute = htmlElement.Attributes["property"];
      if (propertyAttribute == null)
      {
        return false;
      }

      if(!IsXAMLColorProperty(propertyAttribute))
      {
        return false;
      }

      return true;
    }

    /// <summary>
    /// Only Background and Foreground count, compared lowercased, so a qualified value such as
    /// "Control.Background" is not matched.
    /// </summary>
    private bool IsXAMLColorProperty(HtmlAttribute htmlAttribute)
    {
      if (htmlAttribute == null)
      {
        return false;
      }
      if(string.IsNullOrEmpty(htmlAttribute.Value))
      {
        return false;
      }

      var lowerCaseValue = htmlAttribute.Value.ToLower();
      if(
        lowerCaseValue == "background" ||
        lowerCaseValue == "foreground"
      )
      {
        return true;
      }
      return false;
    }

    /// <summary>
    /// A leading "#" is parsed as hex by ColorHelper. Anything else goes through ColorConverter and
    /// must not be an unnamed all-zero color. Hex values skip that test, so "#00000000" can still
    /// be painted.
    /// </summary>
    private bool GetColorValueFromHtmlFormat(string colorValue, out System.Drawing.Color resultColor)
    {
      if (colorValue.StartsWith("#"))
      {
        if (!ColorHelper.GetColorValueHex(colorValue, out resultColor))
          return false;
      }
      else
      {
        if (!GetColorValue(colorValue, out resultColor))
          return false;
        if (IsEmptyColor(resultColor))
          return false;
      }
      return true;
    }
    /// <summary>
    /// Rejects a null attribute, an empty name or value, or a non-color attribute before parsing
    /// the value.
    /// </summary>
    private bool GetColorFromHtmlAttribute(HtmlAttribute htmlAttribute, out System.Drawing.Color resultColor)
    {
      resultColor = Color.Empty;
      if (htmlAttribute == null || string.IsNullOrEmpty(htmlAttribute.Value) || string.IsNullOrEmpty(htmlAttribute.Name))
        return false;
      if (!CanPaintColorOnHtmlAttribute(htmlAttribute))
        return false;
      if (GetColorValueFromHtmlFormat(htmlAttribute.Value, out resultColor))
        return true;
      return false;
    }

    /// <summary>
    /// Rejects null or empty text, or text outside a XAML Color element, before parsing it.
    /// </summary>
    private bool GetColorFromHtmlText(HtmlText htmlText, out System.Drawing.Color resultColor)
    {
      resultColor = Color.Empty;
      if (htmlText == null || string.IsNullOrEmpty(htmlText.Text))
        return false;
      if (!CanPaintColorOnHtmlText(htmlText))
        return false;
      if (GetColorValueFromHtmlFormat(htmlText.Text, out resultColor))
        return true;
      return false;
    }

    /// <summary>
    /// True for Color.Empty or any unnamed color with all four channels zero. Color.Black has A=255
    /// and named Transparent is a known color, so neither counts as empty.
    /// </summary>
    private bool IsEmptyColor(Color resultColor)
    {
      return
        !resultColor.IsKnownColor &&
        !resultColor.IsSystemColor &&
        resultColor.R == 0 &&
        resultColor.G == 0 &&
        resultColor.B == 0 &&
        resultColor.A == 0;
    }

    /// <summary>
    /// The bar covers the attribute value, measured back from the attribute's end. For Value "Red",
    /// barLength is 2 and startOffset is EndOffset - 4. The extra 2 steps back over the closing
    /// quote. Children are never walked below an attribute.
    /// </summary>
    private void PaintColorOnHtmlAttribute(HtmlAttribute htmlAttribute, EventArgs paintArgs, ref bool shouldCheckChildren)
    {
      shouldCheckChildren = false;
      Color resultColor;
      if (!GetColorFromHtmlAttribute(htmlAttribute, out resultColor))
        return;
      int line, startOffset;
      int barLength = htmlAttribute.Value.Length - 1;
      line = htmlAttribute.EndLine;
      startOffset = htmlAttribute.EndOffset - barLength - 2;

      ColorBarData barData = new ColorBarData(htmlAttribute, resultColor, line, startOffset, barLength);
      AddColorBar(paintArgs, barData);
    } // PaintColorOnHtmlAttribute

    /// <summary>
    /// For Text "#FF0000" (7 characters), the bar starts at EndOffset - 7 and the count drops to 6,
    /// matching the minus-one convention of the other painters.
    /// </summary>
    private void PaintColorOnHtmlText(HtmlText htmlText, EventArgs paintArgs, ref bool shouldCheckChildren)
    {
      shouldCheckChildren = false;
      Color resultColor;
      if (!GetColorFromHtmlText(htmlText, out resultColor))
        return;
      int line, startOffset;
      int barLength = htmlText.Text.Length;
      line = htmlText.EndLine;
      startOffset = htmlText.EndOffset - barLength;
      barLength--;
      ColorBarData barData = new ColorBarData(htmlText, resultColor, line, startOffset, barLength);
      AddColorBar(paintArgs, barData);
    } // PaintColorOnHtmlText

    /// <summary>
    /// Only hash-prefixed CSS values, such as #fff or #ff0000, are handled; ColorHelper does the
    /// hex parsing.
    /// </summary>
    private bool GetColorFromCssColorReference(CssColorReference cssColorReference, out Color resultColor)
    {
      resultColor = Color.Empty;
      string value = cssColorReference.Name;
      if (!value.StartsWith("#"))
        return false;

      if (!ColorHelper.GetColorValueHex(value, out resultColor))
        return false;

      return true;
    }

    /// <summary>
    /// Only rgb(...), matched case-insensitively, is handled, and its parameters go through
    /// GetColorFromArgb. Three integer parameters give FromArgb(r, g, b). Percentages or rgba fail.
    /// </summary>
    private bool GetColorFromCssFunctionReference(CssFunctionReference cssFunctionReference, out Color resultColor)
    {
      resultColor = Color.Empty;
      if (string.Compare(cssFunctionReference.Name, "rgb", true) != 0)
        return false;
      if (!GetColorFromArgb(cssFunctionReference.Parameters, out resultColor))
        return false;
      return true;
    }

    private void PaintColorOnCssColorReference(CssColorReference cssColorReference, EventArgs paintArgs, ref bool shouldCheckChildren)
    {
      shouldCheckChildren = false;
      Color resultColor;
      if (!GetColorFromCssColorReference(cssColorReference, out resultColor))
        return;
      // For "#fff", barLength is 3 and startOffset is EndOffset - 4, so the bar starts at the
      // hash.
      int barLength = cssColorReference.Name.Length - 1;
      int line = cssColorReference.EndLine;
      int startOffset = cssColorReference.EndOffset - barLength - 1;
      ColorBarData barData = new ColorBarData(cssColorReference, resultColor, line, startOffset, barLength);
      AddColorBar(paintArgs, barData);
    }

    private void PaintColorOnCssFunctionReference(CssFunctionReference cssFunctionReference, EventArgs paintArgs, ref bool shouldCheckChildren)
    {
      shouldCheckChildren = false;
      Color resultColor;
      if (!GetColorFromCssFunctionReference(cssFunctionReference, out resultColor))
        return;
      int line = cssFunctionReference.StartLine;
      int startOffset = cssFunctionReference.StartOffset;
      // The bar spans the whole function text on its start line: "rgb(1,2,3)" is 10 wide, giving
      // 9.
      int barLength = cssFunctionReference.EndOffset - startOffset - 1;
      ColorBarData barData = new ColorBarData(cssFunctionReference, resultColor, line, startOffset, barLength);
      AddColorBar(paintArgs, barData);
    }

    /// <summary>
    /// Paints bare CSS color keywords such as red in "color: red". Names that ColorConverter
    /// rejects, or that give an empty color, are skipped.
    /// </summary>
    private void PaintColorOnCssIdentifierColorReference(CssIdentifierReference cssIdentifierReference, EventArgs paintArgs, ref bool shouldCheckChildren)
    {
      shouldCheckChildren = false;
      Color resultColor;
      string value = cssIdentifierReference.Name;
      if (!GetColorValue(value, out resultColor))
        return;
      if (IsEmptyColor(resultColor))
        return;
      int barLength = value.Length - 1;
      int line = cssIdentifierReference.StartLine;
      int startOffset = cssIdentifierReference.StartOffset;
      ColorBarData barData = new ColorBarData(cssIdentifierReference, resultColor, line, startOffset, barLength);
      AddColorBar(paintArgs, barData);
    }

    /// <summary>
    /// Depth-first walk that tries each node against the color recognizers by ElementType. The HTML
    /// and CSS painters set shouldCheckChildren to false, so their subtrees stop there. Call and
    /// reference painters leave it true, so colors nested in arguments are found. Detail nodes are
    /// visited before child nodes.
    /// </summary>
    private void PaintColorOnNode(LanguageElement element, EventArgs paintArgs)
    { 
      // Recursively walk tree, and look for hits...
      bool shouldCheckChildren = true;
      if (element.ElementType == LanguageElementType.FunctionCall)
        PaintColorOnMethodCallExpression(element as MethodCallExpression, paintArgs, ref shouldCheckChildren);
      else if (element.ElementType == LanguageElementType.ElementReferenceExpression)
        PaintColorOnElementReferenceExpression(element as ElementReferenceExpression, paintArgs, ref shouldCheckChildren);
      else if ( element.ElementType == LanguageElementType.XmlAttribute )
        PaintColorOnHtmlAttribute(element as HtmlAttribute, paintArgs, ref shouldCheckChildren);
      else if (element.ElementType == LanguageElementType.XmlText)
        PaintColorOnHtmlText(element as HtmlText, paintArgs, ref shouldCheckChildren);
      else if (element.ElementType == LanguageElementType.CssColorReference)
        PaintColorOnCssColorReference(element as CssColorReference, paintArgs, ref shouldCheckChildren);
      else if (element.ElementType == LanguageElementType.CssFunctionReference)
        PaintColorOnCssFunctionReference(element as CssFunctionReference, paintArgs, ref shouldCheckChildren);
      else if (IsCssNamedColorElement(element))
        PaintColorOnCssIdentifierColorReference(element as CssIdentifierReference, paintArgs, ref shouldCheckChildren);
      
      if (!shouldCheckChildren)
        return;

      if (element.DetailNodeCount > 0)
      {
        foreach (LanguageElement detailElement in element.DetailNodes)
          PaintColorOnNode(detailElement, paintArgs);
      }

      if (element.NodeCount > 0)
      {
        foreach (LanguageElement element2 in element.Nodes)
          PaintColorOnNode(element2, paintArgs);
      }
    }

    /// <summary>
    /// A CSS identifier counts as a named color only directly under a property declaration whose
    /// name is one of those below, matched case-sensitively. In "border: 1px solid red", red then
    /// passes the later GetColorValue test while 1px and solid fail it.
    /// </summary>
    private bool IsCssNamedColorElement(LanguageElement element)
    {
      if (element == null || element.ElementType != LanguageElementType.CssIdentifierReference)
        return false;
      if (!(element is CssIdentifierReference))
        return false;
      CssPropertyDeclaration parent = element.Parent as CssPropertyDeclaration;
      if (parent == null)
        return false;
      string name = parent.Name;
      return name == "color"
        || name == "background" 
        || name == "background-color"
        || name == "border"
        || name == "border-color"
        || name == "border-bottom-color"
        || name == "border-left-color"
        || name == "border-right-color"
        || name == "border-top-color"
        || name == "outline"
        || name == "outline-color";
    }

    /// <summary>
    /// The last file examined and its verdict, so that repeated decoration events for one file skip
    /// the language and reference checks.
    /// </summary>
    private string _LastFilePath;
    private bool _LastCheckFileNodeResult;
    /// <summary>
    /// Decides whether a file may be painted. Falls back to the event's FileNode when no source
    /// file is given, and returns false when neither is available. Files that are not C# or Basic,
    /// such as XAML, HTML and CSS, always pass. C# and Basic files pass only when their project
    /// references System.Drawing, PresentationCore or System.Runtime.WindowsRuntime. A file without
    /// a project element fails.
    /// </summary>
    private bool CheckFileNode(EventArgs ea, SourceFile fileNode)
    {
      if (fileNode == null)
      {
        DecorateLanguageElementEventArgs dea = ea as DecorateLanguageElementEventArgs;
        fileNode = dea != null ? dea.FileNode as SourceFile : null;
        if (fileNode == null)
          return false;
      }
      if (_LastFilePath == fileNode.Name)
      {
        return _LastCheckFileNodeResult;
      }
      _LastFilePath = fileNode.FilePath;
      string lang = CodeRush.Language.GetLanguageID(fileNode);
      if (lang != "CSharp" && lang != "Basic")
      {
        return _LastCheckFileNodeResult = true;
      }
      ProjectElement project = fileNode.Project as ProjectElement;
      if (project == null)
      {
        return _LastCheckFileNodeResult = false;
      }
      foreach (IAssemblyReference reference in project.AssemblyReferences)
      {
        string referenceName = reference.Name;
        if (
          referenceName == "System.Drawing" ||
          referenceName == "PresentationCore" ||
          referenceName == "System.Runtime.WindowsRuntime"
        )
        {
          return _LastCheckFileNodeResult = true;
        }
      }
      return _LastCheckFileNodeResult = false;
    }

    /// <summary>
    /// Scans an element's detail nodes, plus its child nodes only when it is an HTML element, after
    /// CheckFileNode accepts the file.
    /// </summary>
    private void PaintElement(EventArgs ea, LanguageElement languageElement)
    {
      if (!CheckFileNode(ea, languageElement as SourceFile))
        return;

      // CodeRush calls these events during its GetParseTree event... Do NOT perform queries here.
      // CodeRush.Documents.ActiveElement can cause us to reenter GetParseTree and cause a blowup.

      LanguageElement currentNode = languageElement;
      if (currentNode == null)
        return;

      if (currentNode.DetailNodeCount != 0)
      {
        foreach (LanguageElement detailNode in currentNode.DetailNodes)
          PaintColorOnNode(detailNode, ea);
      }
      if (currentNode is IHtmlElement && currentNode.NodeCount != 0)
      {
        foreach (LanguageElement node in currentNode.Nodes)
          PaintColorOnNode(node, ea);
      }
    } // PaintElement

    /// <summary>
    /// Bars are single-line: the end point is on StartLine, NumCharactersUnderlined offsets after
    /// the start.
    /// </summary>
    private void AddColorBarAdornments(DecorateLanguageElementEventArgs ea, ColorBarData colorBarData)
    {
      DocPoint location = new DocPoint(colorBarData.StartLine, colorBarData.StartOffset);
      DocPoint endLocation = new DocPoint(colorBarData.StartLine, colorBarData.StartOffset + colorBarData.NumCharactersUnderlined);
      ColorBarDocAdornment docAdornment = new ColorBarDocAdornment(location, endLocation, this, colorBarData);
      ea.AddAdornment(docAdornment);
    } // AddColorBarAdornments

    /// <summary>
    /// Applies the same recognizers as PaintColorOnNode for calls, references, attributes and CSS
    /// nodes, but only returns the color, with no placement. Unmatched nodes yield false and
    /// Color.Empty.
    /// </summary>
    private bool AddColorFromLanguageElement(LanguageElement node, out System.Drawing.Color barColor)
    {
      if (node.ElementType == LanguageElementType.FunctionCall)
      {
        if (GetColorFromMethodCallExpression(node as MethodCallExpression, out barColor))
        {
          return true;
        }
      }
      else if (node.ElementType == LanguageElementType.ElementReferenceExpression)
      {
        string matchingIdentifier;
        if (GetColorFromElementReferenceExpression(node as ElementReferenceExpression, out barColor, out matchingIdentifier))
        {
          return true;
        }
      }
      else if (node.ElementType == LanguageElementType.XmlAttribute)
      {
        if (GetColorFromHtmlAttribute(node as HtmlAttribute, out barColor))
        {
          return true;
        }
      }
      else if (node.ElementType == LanguageElementType.CssColorReference)
      {
        if (GetColorFromCssColorReference(node as CssColorReference, out barColor))
        {
          return true;
        }
      }
      else if (node.ElementType == LanguageElementType.CssFunctionReference)
      {
        if (GetColorFromCssFunctionReference(node as CssFunctionReference, out barColor))
        {
          return true;
        }
      }
      else if (IsCssNamedColorElement(node))
      {
        if (GetColorValue(node.Name, out barColor) && !IsEmptyColor(barColor))
        {
          return true;
        }
      }
      barColor = Color.Empty;
      return false;
    }

    #region IGetDocColors Implementation
    /// <summary>
    /// The dedupe dictionary exists only for this call. finally clears it even if the walk throws,
    /// so direct calls to GetAllUsedColors keep duplicates. Color equality includes name and
    /// known-color state, so Color.Red and FromArgb(255, 0, 0) are kept as separate entries.
    /// </summary>
    public List<System.Drawing.Color> GetColorsUsedInActiveDocument()
    {
      try
      {
        _UniqueColorsCache = new Dictionary<System.Drawing.Color, byte>();
        return GetAllUsedColors(CodeRush.Documents.ActiveTextDocument);
      }
      finally
      {
        _UniqueColorsCache = null;
      }

    }

    public List<System.Drawing.Color> GetAllUsedColors(TextDocument doc)
    {
      return GetAllUsedColors(doc.FileNode);
    }

    /// <summary>
    /// Recursive collection. Once a node yields a color, its children are not searched, so
    /// FromArgb(128, Color.Red) contributes only the outer color, unlike painting.
    /// </summary>
    public List<System.Drawing.Color> GetAllUsedColors(LanguageElement scope)
    {
      List<System.Drawing.Color> results = new List<System.Drawing.Color>();

      Color color;
      if (AddColorFromLanguageElement(scope, out color))
      {
        if (_UniqueColorsCache != null)
        {
          if (!_UniqueColorsCache.ContainsKey(color))
          {
            results.Add(color);
            _UniqueColorsCache.Add(color, 0);
          }
        }
        else
        {
          results.Add(color);
        }
        return results;
      }

      if (scope.DetailNodeCount > 0)
      {
        foreach (LanguageElement childNode in scope.DetailNodes)
          results.AddRange(GetAllUsedColors(childNode));
      }

      if (scope.NodeCount > 0)
      {
        foreach (LanguageElement childNode in scope.Nodes)
          results.AddRange(GetAllUsedColors(childNode));
      }

      return results;
    }

    /// <summary>
    /// Used as a set (byte values are placeholders) and non-null only inside
    /// GetColorsUsedInActiveDocument.
    /// </summary>
    private Dictionary<Color, byte> _UniqueColorsCache = null;

    #endregion

    /// <summary>
    /// Reading Settings here triggers the lazy load on the first event. Decorations for documents
    /// other than the active one are ignored.
    /// </summary>
    private void ehDecorateLanguageElement(object sender, DecorateLanguageElementEventArgs args)
    {
      if (!Settings.Enabled)
        return;
      if (args.TextDocument != CodeRush.Documents.ActiveTextDocument)
        return;
      PaintElement(args, args.LanguageElement);
    } // ehDecorateLanguageElement

    /// <summary>
    /// Lazy accessor: the first read calls LoadSettings, so later reads share one instance until it
    /// is cleared or reloaded.
    /// </summary>
    private ShowColorSettings Settings
    {
      get { 
        if (_Settings == null)
          LoadSettings();
        return _Settings;
      }
    }

    /// <summary>
    /// Loads stored options and pushes the remembered palette, sort and edit choices into
    /// ColorChooseDialog's static state. SaveSettings copies them back.
    /// </summary>
    private void LoadSettings()
    {
      _Settings = new ShowColorSettings();
      _Settings.Load(OptShowColor.Storage);
      ColorChooseDialog.LastPaletteSelected = _Settings.LastPaletteSelected;
      ColorChooseDialog.LastDocColorSortOption = _Settings.LastDocColorSortOption;
      ColorChooseDialog.LastFaveColorSortOption = _Settings.LastFaveColorSortOption;
      ColorChooseDialog.LastNamedColorSortOption = _Settings.LastNamedColorSortOption;
      ColorChooseDialog.SelectedColorEditOption = _Settings.SelectedColorEditOption;
    }

    /// <summary>
    /// Does nothing if settings were never loaded; otherwise it first copies the dialog's current
    /// choices back before storing them.
    /// </summary>
    private void SaveSettings()
    {
      if (_Settings != null)
      {
        _Settings.LastPaletteSelected = ColorChooseDialog.LastPaletteSelected;
        _Settings.LastDocColorSortOption = ColorChooseDialog.LastDocColorSortOption;
        _Settings.LastFaveColorSortOption = ColorChooseDialog.LastFaveColorSortOption;
        _Settings.LastNamedColorSortOption = ColorChooseDialog.LastNamedColorSortOption;
        _Settings.SelectedColorEditOption = ColorChooseDialog.SelectedColorEditOption;
        _Settings.Save(OptShowColor.Storage);
      }
    }

    /// <summary>
    /// Handles only left-button presses on tiles that TileVisualIsOurs accepts. It marks the mouse
    /// event cancelled, then opens the color dialog for that bar.
    /// </summary>
    private void ehTileVisualMouseDown(object sender, TileVisualMouseEventArgs ea)
    {
      EditorMouseEventArgs mouseArgs = ea.MouseArgs;
      if (mouseArgs == null || mouseArgs.Button != MouseButtons.Left)
      {
        return; // only handle single left click
      }
      TileVisual tile = ea.Tile;
      if (tile == null || !TileVisualIsOurs(tile))
      {
        return; // only handle our tiles
      }
      mouseArgs.Cancel = true;
      ChangeColorForTheTile(ea.MouseArgs.TextView, tile);
    }

    /// <summary>
    /// Only tiles carrying ColorBarData are editable. The target element is selected before the
    /// dialog opens, and the tile's view is repainted when ChangeColor reports a change.
    /// </summary>
    void ChangeColorForTheTile(TextView activeView, TileVisual tile)
    {
      ColorBarData barData = tile.Object as ColorBarData;
      if (barData == null)
      { // Not a usage color...
        return;
      }
      barData.TargetElement.SelectCode(true);
      if (ColorChooseDialog.ChangeColor(barData, this))
      { // need to invalidate the view
        TextView textView = tile.TextView;
        if (textView != null)
        {
          textView.Invalidate();
        }
      }
    }

    #region OptionsChanged 
    /// <summary>
    /// Reloads only when this plugin's options page is among the changed pages.
    /// </summary>
    private void ShowColorPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
    {
      if (!ea.OptionsPages.Contains(typeof(OptShowColor)))
        return;
      LoadSettings();
    } // ShowColorPlugIn_OptionsChanged
    #endregion

    /// <summary>
    /// doReplace is false, so the picked color text goes back as the provider's value, or an empty
    /// string when the picker returns false.
    /// </summary>
    private void spGetColor_GetString(GetStringEventArgs ea)
    {
      string result = ShowColorPicker(ea.Parameters, false);
      ea.Value = result;
    }

    /// <summary>
    /// Presents the normal CodeRush color picker dialog.
    /// </summary>
    private void actColorAdd_Execute(ExecuteEventArgs ea)
    {
      // doReplace is true here, and the returned string is not used.
      ShowColorPicker(ea.Action.Parameters, true);
    }

    /// <summary>
    /// Edits the color to the right of the caret.
    /// </summary>
    private void actColorEdit_Execute(ExecuteEventArgs ea)
    {
      // Needs an active view and a plugin color bar under the caret; otherwise it does nothing.
      TextView activeView = CodeRush.TextViews.Active;
      if (activeView == null) { return; }

      TileVisual tile = GetTileVisualAtCaret();
      if (tile == null) { return; }

      ChangeColorForTheTile(activeView, tile);
    }

    private void ctxColorIsActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
    {
      // Satisfied only when the caret is over one of this plugin's tiles whose object is
      // ColorBarData.
      TileVisual tile = GetTileVisualAtCaret();
      ea.Satisfied = tile != null && tile.Object is ColorBarData;
    } // ctxColorIsActive_ContextSatisfied

    /// <summary>
    /// Reads the Language, ActivePage and Color parameters. A missing language is taken from the
    /// active source element. The initial color is built with GetBarColorFromString, and the dialog
    /// receives this instance as its document color source. Returns the picked color text, or an
    /// empty string when the dialog returns false.
    /// </summary>
    string ShowColorPicker(ParameterCollection parameters, bool doReplace)
    {
      // Parse inputs...
      string language = parameters["Language"].ValueAsStr;
      string activePage = parameters["ActivePage"].ValueAsStr;
      string colorStr = parameters["Color"].ValueAsStr;

      if (string.IsNullOrEmpty(language))
        language = ColorBarData.GetLanguageFromLanguageElement(CodeRush.Source.Active).ToString();
      string pickedColor;
      if (ColorChooseDialog.ShowColorPicker(new ColorBarData(GetBarColorFromString(colorStr), language, activePage, doReplace), (IGetDocColors)this, out pickedColor))
      {
        return pickedColor;
      }

      return string.Empty;
    }

    /// <summary>
    /// Four space-separated parts are read as A R G B, so "128 255 0 0" is half-transparent red;
    /// non-numeric parts become 0 through ParseInt. Any other string is tried as a name, then as
    /// "#" hex, then as hex with an "FF" alpha prefix. A warning is logged only when the last
    /// attempted parse fails. Null or empty input gives Color.Empty.
    /// </summary>
    private Color GetBarColorFromString(string color)
    {
      Color barColor = Color.Empty;
      if (string.IsNullOrEmpty(color))
        return barColor;
      string[] split = color.Split(' ');
      if (split.Length == 4)
      {
        barColor = Color.FromArgb(ParseInt(split[0]), ParseInt(split[1]), ParseInt(split[2]), ParseInt(split[3]));
      }
      else
      {
        bool result = GetColorValue(color, out barColor); // 'Blue'
        if (IsEmptyColor(barColor))
          result = ColorHelper.GetColorValueHex(color, out barColor); // '#0000ff'
        if (IsEmptyColor(barColor))
          result = ColorHelper.GetColorValueHex("FF", color, out barColor); // 'FF0000ff' (ARGB)
        if(!result)
        {
          Log.SendWarning("Could not parse color value: " + color);
        }
      }
      return barColor;
    }

    /// <summary>
    /// Any parse failure, including null or non-numeric text, becomes 0.
    /// </summary>
    private int ParseInt(string str)
    {
      try
      {
        return int.Parse(str);
      }
      catch { return 0; }
    }
    /// <summary>
    /// Returns the color bar if found, null otherwise.
    /// </summary>
    private TileVisual GetTileVisualAtCaret()
    {
      // Returns null without an active view or when the tile at the caret is not one of this
      // plugin's.
      TextView activeView = CodeRush.TextViews.Active;
      if (activeView == null)
      {
        return null;
      }
      SourcePoint point = CodeRush.Caret.SourcePoint;
      TileVisual tile = GetTileVisualAt(activeView, point);
      if (tile == null || !TileVisualIsOurs(tile))
      {
        return null; // not one of ours...
      }
      return tile;
    }

    /// <summary>
    /// Converts the caret's line and offset to a screen point, then moves it down by LineHeight - 3
    /// pixels so the probe lands near the bottom of the caret's line. The point is converted to
    /// client coordinates for the hit test. Returns null when the position has no screen point.
    /// </summary>
    private TileVisual GetTileVisualAt(TextView textView, SourcePoint point)
    {
      System.Drawing.Point screenPoint;
      if (textView.GetScreenPoint(point.Line, point.Offset, out screenPoint))
      {
        screenPoint.Y += textView.LineHeight - 3;
        Point clientPoint = textView.ToClientPoint(screenPoint);
        return textView.GetTileVisualAt(clientPoint.X, clientPoint.Y);
      }
      return null;
    }
  }
} // CR_ShowColor
