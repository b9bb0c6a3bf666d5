using System;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls;
using DevExpress.ZenmeRix.Controls.Rallador.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.Data;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace CR_Templates
{
    public partial class optTemplateEditor : DevExpress.CodeRush.Core.OptionsPage
    {
        #region MENU item Click
        /// <summary>
        /// Inserts a linked-field marker. InsertText gets it as two separate parts: everything up
        /// to "Link(" and everything from ")" onwards.
        /// </summary>
        private void btnLinkedField_Click(object sender, EventArgs e)
        {
            InsertText(
                CodeRush.TextCommands.Format(CodeRush.TextCommands.FieldStart) +
                CodeRush.Constants.TextCommandBegin +
                "Link(", ")" +
                CodeRush.Constants.TextCommandEnd +
                CodeRush.TextCommands.Format(CodeRush.TextCommands.FieldEnd));
        }
        #endregion
        #region MENU Item для формирования шаблонов
        // ----- извечение шаблона ---------------------
        private void miExtractTemplate_Click(object sender, System.EventArgs e)
        {
            // The parent node is chosen first because the name prompt is given that node.
            TreeListNode parentNode= GetNewTemplateParent();            
            string TemplateName= GetNewTemplateName(parentNode, "Extract template:");
            // An empty name cancels the command before the editor or the template tree is changed.
            if (TemplateName == string.Empty)
                return;
            
            //  формируем текст для экспанданта
            string expansionText = edExpansion.Selection.Text;

            // вствляем назад в код шаблон в виде вызова экспанданта
            InsertText(CodeRush.Constants.TextCommandBegin + ":" + TemplateName + CodeRush.Constants.TextCommandEnd, false);

            // создаем новый элемент
            CreateNewTemplate(parentNode, expansionText, TemplateName);
        }
        #endregion
        #region MENU Item переименование имени шаблона
        private void miRename_Click(object sender, System.EventArgs e)
        {
        }
        #endregion
        #region Элементы для контроля над состоянием меню и кнопок инструментов
        /// <summary>
        /// The members have fixed numeric values rather than values from declaration order.
        /// </summary>
        public enum CheckOption{
            Selected    = 165,      //  все элементы (вложенные тоже) имеют это состояние
            Mixed       = 168,      //  есть как отмеченные, так и не отмеченные элементы
            Ignored     = 166       //  все элементы категории проигнорированы (но у них это не отображается) (опция для элементов вложенных категорий
                                    //      и шаблонов определяется типом текущего shortcut
        }
        /// <summary>
        /// None is 0, so an unset EnableState means no category or template is selected.
        /// </summary>
        enum EnableState {
            None = 0,
            Category = 1,
            Template = 2    // выделеный элемент может быть шаблоном или экспандантом (любой shortcut)
        }
        #endregion


    }
}
