// Stand-in for the Windows Forms control suite that can't be had: the registry of editor kinds, by name.
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Registrator {
	/// <summary>The editor kinds registered by name (an editor's EditorTypeName).</summary>
	public class EditorRegistrationInfo {
		public static EditorRegistrationInfo Default { get; } = new EditorRegistrationInfo();
		public List<EditorClassInfo> Editors { get; } = new List<EditorClassInfo>();
	}

	/// <summary>One editor kind: its editor, repository item, view info and painter.</summary>
	public class EditorClassInfo {
		public EditorClassInfo(string name, Type editorType, Type propertiesType, Type viewInfoType, ButtonEditPainter painter, bool designTimeVisible, Image image) {
			Name = name; EditorType = editorType; PropertiesType = propertiesType; ViewInfoType = viewInfoType;
			Painter = painter; DesignTimeVisible = designTimeVisible; Image = image;
		}
		public string Name { get; private set; }
		public Type EditorType { get; private set; }
		public Type PropertiesType { get; private set; }
		public Type ViewInfoType { get; private set; }
		public ButtonEditPainter Painter { get; private set; }
		public bool DesignTimeVisible { get; private set; }
		public Image Image { get; private set; }
	}
}
