/*
 * Replaces the provider's description, display name and action hint with the texts from
 * DevExpress.Refactor.Core.UI.RemoveTag. The constructor calls this after InitializeComponent, so
 * these values override the designer's.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using System.ComponentModel;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using Refactor_Tags;
using DevExpress.CodeRush.Menus;
using DevExpress.Refactor.Core.ASP;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.ZenmeRix.Utils;

namespace Refactor_RemoveTag
{
    partial class RemoveTagPlugIn
    {
        private void LoadUserInterfaceText()
        {
            rpRemoveTag.Description = DevExpress.Refactor.Core.UI.RemoveTag.Description;
            rpRemoveTag.DisplayName = DevExpress.Refactor.Core.UI.RemoveTag.Name;
            rpRemoveTag.ActionHintText = DevExpress.Refactor.Core.UI.RemoveTag.Name;
        }
    }
}
