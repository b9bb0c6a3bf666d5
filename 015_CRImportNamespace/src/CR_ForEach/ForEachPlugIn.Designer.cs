namespace CR_ForEach {
   partial class ForEachPlugIn {
      private System.ComponentModel.IContainer components;

      #region Component Designer generated code
      /// <summary>
      /// Required method for ZenmeRix Plug-in.
      /// WARNING: Do not modify the content of this method with the code editor.
      /// </summary>
      private void InitializeComponent() {
         this.components = new System.ComponentModel.Container();
         DevExpress.CodeRush.Core.Parameter param1 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
         DevExpress.CodeRush.Core.Parameter param2 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
         DevExpress.CodeRush.Core.Parameter param3 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
         DevExpress.CodeRush.Core.Parameter param4 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
         DevExpress.CodeRush.Core.Parameter param5 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
         this.txtCmdForEach = new DevExpress.CodeRush.Core.TextCommand(this.components);
         this.strDeclareOverrideItem = new DevExpress.CodeRush.Extensions.StringProvider(this.components);
         ((System.ComponentModel.ISupportInitialize)(this.txtCmdForEach)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this.strDeclareOverrideItem)).BeginInit();
         ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
         // 
         // txtCmdForEach
         // 
         this.txtCmdForEach.CommandName = "ForEach";
         this.txtCmdForEach.Description = "Iterates through LanguageElements in the active or specified scope (Me, this, ba" +
"se, inherited, method, property, ClipType, ClipClass, File, or block) calling th" +
"e specified template once for each item found. Elements that can be iterated inc" +
"lude Field, Parameter, Property, Member, Method, Event, Class, etc. Members can " +
"be preceded by a visibility filter (e.g,. \"public\", \"private\", etc.). Inside the" +
" template you\'re calling, use «?Get(itemName)» and «?Get(itemType)» to get the nam" +
"e and type of each item iterated.";
         param1.DefaultValue = "Public Member";
         param1.Description = "The elements to iterate through. Elements that can be iterated include Field, Param" +
"eter, Property, Member, Method, Event, Class, etc. Elements can include a visibil" +
"ity prefix, such as public, protected, private, internal, abstract, or MustInher" +
"it. For example, \"public property in base\" would iterate through each public prop" +
"erty in the ancestor class.";
         param1.Name = "iterationBounds";
         param1.Optional = false;
         param2.DefaultValue = "";
         param2.Description = "The template to call for each item found. Inside this template you can use «?Get(it" +
"emName)» and «?Get(itemType)» to get the name and type of each item iterated.";
         param2.Name = "template";
         param2.Optional = false;
         param3.DefaultValue = "";
         param3.Description = "The first template to call before the main template";
         param3.Name = "firstTemplate";
         param3.Optional = true;
         param4.DefaultValue = "";
         param4.Description = "The template to call between each call to the main template. This template will on" +
"ly be called if there are two or more elements iterated over.";
         param4.Name = "betweenTemplate";
         param4.Optional = true;
         param5.DefaultValue = "";
         param5.Description = "The last template to call after the main template";
         param5.Name = "lastTemplate";
         param5.Optional = true;
         this.txtCmdForEach.Parameters.Add(param1);
         this.txtCmdForEach.Parameters.Add(param2);
         this.txtCmdForEach.Parameters.Add(param3);
         this.txtCmdForEach.Parameters.Add(param4);
         this.txtCmdForEach.Parameters.Add(param5);
         this.txtCmdForEach.Execute += new DevExpress.CodeRush.Core.ExecuteEventHandler(this.txtCmdForEach_Execute);
         // 
         // strDeclareOverrideItem
         // 
         this.strDeclareOverrideItem.Description = "Returns a member override declaration for the abstract ForEach item. You can use " +
"the ForEach TextCommand like this: \r\n\r\n«ForEach(abstact method in base,TemplateT" +
"oExpand)»\r\n\r\nThen inside your TemplateToExpand template, reference this Declar" +
"eOverrideItem StringProvider. This will create overrides for each abstract metho" +
"d found in the ancestor classes.\r\n\r\n";
         this.strDeclareOverrideItem.DisplayName = "DeclareOverrideItem";
         this.strDeclareOverrideItem.ProviderName = "DeclareOverrideItem";
         this.strDeclareOverrideItem.Register = true;
         this.strDeclareOverrideItem.GetString += new DevExpress.CodeRush.Core.GetStringEventHandler(this.strDeclareOverrideItem_GetString);
         ((System.ComponentModel.ISupportInitialize)(this.txtCmdForEach)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this.strDeclareOverrideItem)).EndInit();
         ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
      }

      #endregion

      private DevExpress.CodeRush.Core.TextCommand txtCmdForEach;
      private DevExpress.CodeRush.Extensions.StringProvider strDeclareOverrideItem;
   }
}
