/*
 * Declares the contract a host works with. The host supplies IXamlPasteProjectServices for its
 * active project and gets IXamlPasteService through the MEF export below. XamlPasteServiceImpl
 * holds no state and forwards each call to the static XamlPaste methods. The boolean of
 * GetXamlFromWmfOnClipboard is passed on as the cleanUpNamespaces flag.
 */
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.XamlPaste
{
    public interface IXamlPasteProjectServices
    {
        string GetActiveProjectFullName();
        void AddFileToActiveProject(string imageFileName);
    }
    public interface IXamlPasteService
    {
        bool ClipboardHasWmf();
        string GetSvgFromWmfOnClipboard(IXamlPasteProjectServices services);
        string GetXamlFromWmfOnClipboard(IXamlPasteProjectServices services, bool pasteAsXaml);
    }
}
namespace DevExpress.CodeRush.XamlPaste.Service
{
    [Export(typeof(IXamlPasteService))]
    public class XamlPasteServiceImpl : IXamlPasteService
    {
        public bool ClipboardHasWmf()
        {
            return XamlPaste.ClipboardHasWmf();
        }
        public string GetSvgFromWmfOnClipboard(IXamlPasteProjectServices services)
        {
            return XamlPaste.GetSvgFromWmfOnClipboard(services);
        }
        public string GetXamlFromWmfOnClipboard(IXamlPasteProjectServices services, bool cleanUpNamespaces)
        {
            return XamlPaste.GetXamlFromWmfOnClipboard(services, cleanUpNamespaces);
        }
    }
}
