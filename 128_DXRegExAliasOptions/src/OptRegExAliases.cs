using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace DX_RegExAliasOptions
{
    /// <summary>
    /// The options page of the user's regular expression aliases (Core\Aliases\Regular
    /// Expressions\User). It lists the aliases of the page's language, one row each (name, value,
    /// description), and stores the rows back when the options dialog commits. The system page
    /// derives from it and only names another page.
    /// </summary>
    [UserLevel(UserLevel.NewUser)]
    public class OptRegExAliases : OptionsPage
    {
        DataGridView grdAliases;
        RegExAliasLanguages _Languages;

        public OptRegExAliases()
        {
            grdAliases = new DataGridView();
            grdAliases.Dock = DockStyle.Fill;
            grdAliases.Name = "grdAliases";
            grdAliases.Columns.Add("colName", "Name");
            grdAliases.Columns.Add("colValue", "Value");
            grdAliases.Columns.Add("colDescription", "Description");
            Controls.Add(grdAliases);
            SetProperties();
        }
        public static string GetCategory()
        {
            return "Core\\Aliases\\Regular Expressions";
        }
        public static string GetPageName()
        {
            return "User";
        }
        public override string Category
        {
            get { return GetCategory(); }
        }
        public override string PageName
        {
            get { return GetPageName(); }
        }
        protected virtual void SetProperties()
        {
            this.Name = "OptRegExAliases";
            this.Title = "Regular Expression Aliases";
        }
        public static DecoupledStorage Storage
        {
            get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); }
        }

        AliasCollection Aliases
        {
            get { return _Languages[LanguageID]; }
        }
        public override void OnPreparePage(string languageID)
        {
            base.OnPreparePage(languageID);
            _Languages = new RegExAliasLanguages(this);
            grdAliases.Rows.Clear();
            AliasCollection aliases = Aliases;
            for (int i = 0; i < aliases.Count; i++)
                grdAliases.Rows.Add(aliases[i].Name, aliases[i].Value, aliases[i].Description);
        }
        public override void OnCommitChanges(ref bool closeAfterCommitChanges)
        {
            if (_Languages != null)
            {
                AliasCollection aliases = Aliases;
                aliases.Clear();
                foreach (DataGridViewRow row in grdAliases.Rows)
                {
                    string name = row.Cells[0].Value as string;
                    if (!row.IsNewRow && !string.IsNullOrEmpty(name))
                        aliases.Add(name, row.Cells[1].Value as string ?? string.Empty, row.Cells[2].Value as string ?? string.Empty);
                }
                _Languages.Store();
            }
            base.OnCommitChanges(ref closeAfterCommitChanges);
        }
    }
}
