/*
 * Holds the single IsModal option, which defaults to true, and moves it to and from option storage
 * under the Global section. Read opens and disposes its own storage, while Write disposes the
 * storage it is handed.
 */
using DevExpress.CodeRush.Core;

namespace ValbeTix
{
	public class OptOptionsSettings
	{
		public OptOptionsSettings()
		{
			ResetToDefaults();
		}

		public void ResetToDefaults()
		{
			IsModal = BOOL_DefaultIsModal;
		}
		public void Read()
		{
			using (DecoupledStorage storage = OptOptionsDialog.Storage)
			{
				IsModal = storage.ReadBoolean(STR_Global, STR_IsModal, BOOL_DefaultIsModal);
			}
		}

		public void Write(DecoupledStorage storage)
		{
			using (storage)
			{
				storage.WriteBoolean(STR_Global, STR_IsModal, IsModal);
			}
		}

		#region Constants

		const string STR_Global = "Global";
		const string STR_IsModal = "IsModal";

		const bool BOOL_DefaultIsModal = true;
		#endregion
		public bool IsModal { get; set; }
	}
}
