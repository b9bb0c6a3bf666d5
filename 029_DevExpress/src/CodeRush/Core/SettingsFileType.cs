/*
 * Settings file formats, visible only inside this assembly: BIN, XML, SMARTXML.
 */
namespace DevExpress.CodeRush.Core {
	internal enum SettingsFileType {
		BIN, XML, SMARTXML
	}
}
