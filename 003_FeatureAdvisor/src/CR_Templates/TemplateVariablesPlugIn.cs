using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;

namespace CR_Templates
{
    /// <summary>
    /// The template variables' string providers, which the template engine («Set» of the template's name), the
    /// dynamic matches of template names («Set» of each list variable) and the contexts («Get») call:
    /// «Set(Name,Value)» keeps a value under a name (and gives no text), «Get(Name)» gives the value kept under it.
    /// </summary>
    public class TemplateVariablesPlugIn : StandardPlugIn
    {
        IContainer components;
        StringProvider spSet;
        StringProvider spGet;

        public TemplateVariablesPlugIn() => InitializeComponent();

        private void InitializeComponent()
        {
            components = new Container();
            spSet = new StringProvider(components);
            spGet = new StringProvider(components);
            ((ISupportInitialize)(spSet)).BeginInit();
            ((ISupportInitialize)(spGet)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            spSet.ProviderName = "Set";
            spSet.Description = "Keeps a value under a template variable's name.";
            spSet.Parameters.Add(NewParameter("Name", "The variable's name."));
            spSet.Parameters.Add(NewParameter("Value", "The value to keep."));
            spSet.Register = true;
            spSet.GetString += spSet_GetString;
            spGet.ProviderName = "Get";
            spGet.Description = "The value kept under a template variable's name.";
            spGet.Parameters.Add(NewParameter("Name", "The variable's name."));
            spGet.Register = true;
            spGet.GetString += spGet_GetString;
            ((ISupportInitialize)(spSet)).EndInit();
            ((ISupportInitialize)(spGet)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }

        static Parameter NewParameter(string name, string description)
        {
            Parameter parameter = new Parameter(new StringParameterType());
            parameter.Name = name;
            parameter.Description = description;
            parameter.DefaultValue = "";
            return parameter;
        }

        void spSet_GetString(GetStringEventArgs ea)
        {
            string name = ea.Parameters["Name"].ValueAsStr;
            if (!string.IsNullOrEmpty(name))
                CodeRush.TextExpansions.Variables.Set(name, ea.Parameters["Value"].ValueAsStr ?? string.Empty);
            ea.Value = string.Empty;
        }

        void spGet_GetString(GetStringEventArgs ea)
        {
            string name = ea.Parameters["Name"].ValueAsStr;
            ea.Value = string.IsNullOrEmpty(name) ? string.Empty : CodeRush.TextExpansions.Variables.Get(name) ?? string.Empty;
        }
    }
}
