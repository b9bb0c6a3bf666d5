/*
 * A list of templates tagged either with a partial name or with a loading flag, one per
 * constructor; the untagged value stays null or false.
 */
using System.Collections.Generic; 

namespace DevExpress.CodeRush.Core
{
    public class LiteTemplateList : List<Template>
    {
        private string _PartialName;
        private bool _IsLoading;

        public LiteTemplateList(string partialName)
        {
            _PartialName = partialName;
        }

        public LiteTemplateList(bool isLoading)
        {
            _IsLoading = isLoading;
        }

        public string PartialName
        {
            get { return _PartialName; }
        }

        public bool IsLoading
        {
            get { return _IsLoading; }
        }
    }
}
