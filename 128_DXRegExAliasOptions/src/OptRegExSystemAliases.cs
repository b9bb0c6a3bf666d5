/*
 * Options page for system regular expression aliases that reuses the base alias page and overrides
 * only its category, page name and title. The static GetCategory and GetPageName values feed both
 * the instance properties and Storage, so the page and its storage use the same key.
 */
using DevExpress.CodeRush.Core;

namespace DX_RegExAliasOptions
{
    [UserLevel(UserLevel.NewUser)]
    public class OptRegExSystemAliases : OptRegExAliases
    {
        public OptRegExSystemAliases()
            : base()
        {
        }
        public static string GetCategory()
        {
            return "Core\\Aliases\\Regular Expressions";
        }
        public static string GetPageName()
        {
            return "System";
        }
        public override string Category
        {
            get { return GetCategory(); }
        }
        public override string PageName
        {
            get { return GetPageName(); }
        }
        private void InitializeComponent()
        {
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            SuspendLayout();
            // 
            // OptRegExSystemAliases
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
            this.Name = "OptRegExSystemAliases";
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }

        protected override void SetProperties()
        {
            this.Name = "OptRegExSystemAliases";
            this.Title = "Regular Expression Aliases (System)";
        }
        
        /// <summary>
        /// Each read fetches storage from CodeRush.Options for this page's category and page name.
        /// </summary>
        public static DecoupledStorage Storage
        {
            get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
        }
    }
}
