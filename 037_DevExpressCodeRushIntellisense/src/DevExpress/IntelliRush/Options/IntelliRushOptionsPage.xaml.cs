/*
 * Provides the code-behind for the IntelliRush page in the Editor options category. The page sets
 * its description and help address, then loads its XAML. LoadOptions supplies an
 * IntelliRushOptions container, and the Options property exposes it with its concrete type.
 */
using DevExpress.CodeRush.Foundation.Options;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Options;
using Microsoft.VisualStudio.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace DevExpress.IntelliRush.Options
{
    /// <summary>
    /// Interaction logic for IntelliRushOptionsPage.xaml
    /// </summary>
    [RegisterOptionsPage("Editor", "Auto Completion (IntelliRush)")]
    [LanguageSupport(new string[] { "All Languages" })]
    public partial class IntelliRushOptionsPage : OptionsPage
    {
        // The content type registry is supplied by MEF import, not through the constructor.
        [Import]
        internal IContentTypeRegistryService ContentTypeRegistryService { get; set; }

        // Evaluates to null if the page's container is not an IntelliRushOptions.
        internal IntelliRushOptions Options { get { return OptionsContainer as IntelliRushOptions; } }

        public IntelliRushOptionsPage():base()
        {
            this.Description = "The CodeRush for Roslyn extension includes the Visual Studio IntelliSense add-on called IntelliRush. This add-on introduces a number of helpful modifications to the IntelliSense's Members List menu. You can configure various IntelliRush options on this page.";
            this.Uri = new Uri("https://docs.example/#CodeRushForRoslyn/CustomDocument115841");
            // The description and help address are set before InitializeComponent loads the XAML.
            InitializeComponent();
        }
        protected override OptionsContainer LoadOptions()
        {
            // Loads through the base class's generic loader, so the page works on
            // IntelliRushOptions.
            return base.LoadOptions<IntelliRushOptions>();
        }
    }
}
