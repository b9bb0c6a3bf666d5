/*
 * Holds the string constants the loader shares: a default version and a category, the file names
 * of the plug-in profile files, and the XML element names used to write and read profile entries.
 * A writer and its reader take the same constant for each element, so a value changed here changes
 * both sides at once. Profile files already written under the old name will then no longer read
 * back.
 */
using System;

namespace DevExpress.ZenmeRix.Loader
{
	/// <summary>
	/// With no access modifier this top-level class is internal, so only this assembly can use
	/// these constants; being const, each value is compiled into the code that reads it.
	/// </summary>
	sealed class Constants
	{
		/// <summary>
		/// The file-name constants below form a single declaration that runs through both the
		/// COMMON and the COMMUNITY section comments; those markers only group the names and do not
		/// start new declarations.
		/// </summary>
		public const string DEFAULT_Version = "1.82", 
							STR_Category = "Loader";
		// ------------ COMMON FILE CONSTANTS -----------------------
		public const string FILE_SystemPlugInProfiles = "system-plugin-profiles.xml",
		// ------------ COMMUNITY FILE CONSTANTS --------------------
							FILE_PlugInProfiles = "plugin-profiles.xml",
							FILE_CommunityPlugInProfiles = "community-plugin-profiles.xml",
							FILE_CommunitySystemPlugInProfiles = "community-system-profiles.xml";
		// ---------------common xml constants-----------------------
		public const string XML_Plugins = "plugins",
				 			XML_Version = "version",
					        XML_SourcePath = "sourcepath",
					        XML_Plugin = "plugin",
					        XML_Filename = "file_name",
					        XML_FileLastWriteTime = "last_write_time",
					        XML_LoadTime = "load_time",
					        XML_Filesize = "file_size",
					        XML_EvaluationStatus = "evaluation_status",
					        XML_Name = "name",
					        XML_Updatelinktext = "update_link_text",
					        XML_Updatelinkurl = "update_link_url",
					        XML_Assemblytype = "assembly_type",
					        XML_Startdate = "start_date",
					        XML_Expirationdate = "expiration_date",
					        XML_DefaultLoadType = "default_load_type",
					        XML_LoadAbilityType = "load_ability_type",
					        XML_Assemblyname = "assembly_name",
					        XML_Assemblytitle = "assembly_title",
					        XML_Assemblydescription = "assembly_description",
					        XML_Assemblyproduct = "assembly_product",
					        XML_Assemblycompany = "assembly_company",
					        XML_Assemblycopyright = "assembly_copyright",
					        XML_Assemblytrademark = "assembly_trademark",
					        XML_Assemblyculture = "assembly_culture",
					        XML_Assemblyversion = "assembly_version",
					        XML_Loadtype = "load_type",
                            XML_Register_in_CR = "register_in_CR",
                            XML_Register_in_VS = "register_in_VS",
                            XML_Description = "description",
                            XML_Visible = "visible",
                            XML_Visible_To_Users = "visible_to_users",
                            XML_HasRestrictions = "has_restrictions",
                            XML_RegisterMenuButton = "register_menu_button",
                            XML_ProductModuleKey = "product_module_key",
                            XML_HasZenmeRixAssemblyAttribute = "has_zenmerix_attribute";
	    // ---------------Action constants-----------------------
		public const string XML_ActToolbarCaption = "action_toolbar_caption",
							XML_ActToolbarIndex = "action_toolbar_index",
							XML_ActToolbarBeginGroup = "action_toolbar_begingroup",
						    XML_ActToolbarPlace = "action_toolbar_place",
							XML_ActionToolbarImage = "action_toolbar_image",
							XML_ActionToolbarIsPressed = "action_toolbar_is_pressed";
		/// <summary>
		/// A private constructor on a sealed class means the type can never be created or derived
		/// from; every member is read through the type name, as Constants.XML_Plugin.
		/// </summary>
		private Constants()
		{
		}
	}
}
