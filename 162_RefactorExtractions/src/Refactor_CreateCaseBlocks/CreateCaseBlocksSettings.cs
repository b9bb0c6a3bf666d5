/*
 * Holds a single option, whether a default case is generated, with false as its default. The
 * option is a boolean stored under key GenerateDefaultBlock in section General of a
 * DecoupledStorage. LoadFrom creates an instance at its defaults and then reads from storage, and
 * Save writes the current value back.
 */
using DevExpress.CodeRush.Core;

namespace Refactor_CreateCaseBlocks
{
    internal class CreateCaseBlocksSettings
    {
        const string STR_GeneralSection = "General";
        const string STR_GenerateDefaultBlock = "GenerateDefaultBlock";
        const bool DEFAULT_GenerateDefaultBlock = false;

        #region ctor
        public CreateCaseBlocksSettings()
        {
            _GenerateDefaultBlock = CreateCaseBlocksSettings.DEFAULT_GenerateDefaultBlock;
        }
        #endregion ctor
        #region vars
        private bool _GenerateDefaultBlock;
        #endregion vars

        #region properties
        public bool GenerateDefaultBlock
        {
            get { return _GenerateDefaultBlock; }
            set { _GenerateDefaultBlock = value; }
        }
        #endregion properties

        internal static CreateCaseBlocksSettings LoadFrom(DecoupledStorage storage)
        {
            CreateCaseBlocksSettings settings = new CreateCaseBlocksSettings();
            settings.Load(storage);
            return settings;
        }

        internal void Load(DecoupledStorage storage)
        {
            // The third argument is the value used when storage has no entry, so a missing entry
            // keeps false.
            GenerateDefaultBlock = storage.ReadBoolean(STR_GeneralSection, STR_GenerateDefaultBlock, DEFAULT_GenerateDefaultBlock);
        }

        internal void Save(DecoupledStorage storage)
        {
            storage.WriteBoolean(STR_GeneralSection, STR_GenerateDefaultBlock, GenerateDefaultBlock);
        }

        internal static CreateCaseBlocksSettings GetDefault()
        {
            return new CreateCaseBlocksSettings();
        }
    }
}
