namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// A code issue as it is stored: its name; CodeIssueInfo adds the ranges it covers and writes
    /// both as an "Issue" element with a "Name" attribute.
    /// </summary>
    public abstract class CodeIssueInfoBase
    {
        protected const string STR_Issue = "Issue";
        protected const string STR_Name = "Name";

        public string Name { get; set; }

        public override string ToString()
        {
            return Name;
        }
    }
}
