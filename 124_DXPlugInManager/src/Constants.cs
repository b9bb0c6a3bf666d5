/*
 * Holds string constants, each equal to the name of a GridIBindingListRecord property, so those
 * properties can be referred to by name without repeating the literal text.
 */
namespace DX_PlugInManager
{
    public class Constants
    {
        public const string STR_AssemblyType = "AssemblyType";
        public const string STR_Name = "Name";
        public const string STR_State = "State";
        public const string STR_LoadTime = "LoadTime";
        public const string STR_LoadType = "LoadType";
        public const string STR_LoadDisable = "LoadDisable";
        public const string STR_LoadDisableAfterRestart = "LoadDisableAfterRestart";
        public const string STR_EvalStatus = "EvalStatus";
        public const string STR_AssemblyVersion = "AssemblyVersion";
        public const string STR_Community = "Community";
	}
}
