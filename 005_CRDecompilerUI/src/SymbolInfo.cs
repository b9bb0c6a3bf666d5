/*
 * Search result entry that wraps one metadata descriptor and its AssemblyItem and derives names,
 * icons and the parent location from them on demand. Icon indexes, the location and the metadata
 * info are looked up once and then cached. AssemblyItem and Descriptor must both be set before
 * other members are read, since every other getter apart from MatchColl reaches through them.
 */
namespace CR_DecompilerUI
{
    using DevExpress.ZenmeRix.MetaData;
    using System.Text.RegularExpressions;

    public class SymbolInfo
    {
        private AssemblyItem _AssemblyItem;
        private IMetaDataDescriptor _Descriptor;
        private IDescriptor _Location;
        private int? _ImageIndex;
        private int? _LocationImageIndex;
        private IMetaDataInfo _MetadataInfo;
        private MatchCollection _MatchColl;

        public string AssemblyFullName
        {
            get
            {
                return this._AssemblyItem.AssemblyFullName;
            }
        }

        public AssemblyItem AssemblyItem
        {
            get
            {
                return this._AssemblyItem;
            }
            set
            {
                this._AssemblyItem = value;
            }
        }

        public IMetaDataDescriptor Descriptor
        {
            get
            {
                return this._Descriptor;
            }
            set
            {
                this._Descriptor = value;
            }
        }

        public string DisplayName
        {
            get
            {
                IMetaDataInfo metaDataInfo = this.GetMetaDataInfo();
                // Falls back to the plain Name when no metadata info is found for the token.
                if (metaDataInfo != null)
                {
                    return metaDataInfo.GetDisplayText(DisplayTextOptions.NameOnly | DisplayTextOptions.TypeParameters | DisplayTextOptions.Parameters);
                }
                return this.Name;
            }
        }

        public string FullName
        {
            get
            {
                // Example: qualifier "A.B" and name "Foo" give "A.B.Foo".
                return string.Format("{0}.{1}", this.NameQualifier, this.Name);
            }
        }

        public int ImageIndex
        {
            get
            {
                if (_ImageIndex.HasValue && _ImageIndex.HasValue)
                {
                    return _ImageIndex.Value;
                }
                // Computed on the first read and cached; replacing Descriptor later keeps the old
                // icon.
                _ImageIndex = IconHelper.GetIconIndex(_AssemblyItem, _Descriptor);
                return _ImageIndex.Value;
            }
        }

        public IDescriptor Location
        {
            get
            {
                // A null parent descriptor isn't cached, so it is looked up again on each read.
                return this._Location ?? (_Location = this._AssemblyItem.GetParentDescriptor(this._Descriptor));
            }
        }

        public int LocationImageIndex
        {
            get
            {
                if (_LocationImageIndex.HasValue && _LocationImageIndex.HasValue)
                {
                    return _LocationImageIndex.Value;
                }
                _LocationImageIndex = IconHelper.GetIconIndex(_AssemblyItem, Location);
                return _LocationImageIndex.Value;
            }
        }

        /// <summary>
        /// Holds a regex match set for this symbol, such as the one CStringFilter.IsFiltered
        /// outputs; it is assigned from outside.
        /// </summary>
        public MatchCollection MatchColl
        {
            get
            {
                return this._MatchColl;
            }
            set
            {
                this._MatchColl = value;
            }
        }

        public string Name
        {
            get
            {
                return this._Descriptor.Name;
            }
        }

        public string NameQualifier
        {
            get
            {
                return this._AssemblyItem.GetNameQualifier(this._Descriptor);
            }
        }

        public IMetaDataInfo GetMetaDataInfo()
        {
            if (this._MetadataInfo != null)
            {
                return this._MetadataInfo;
            }
            // The scope is the descriptor's parent token; reading it on a property or event
            // descriptor can start that descriptor's own parent lookup.
            int metadataScope = 0;
            if (this._Descriptor != null)
            {
                metadataScope = this._Descriptor.ParentToken;
            }
            else if (this._Location != null)
            {
                metadataScope = this._Location.Token;
            }
            // A null result isn't cached, so a failed lookup is retried on the next call.
            this._MetadataInfo = this._AssemblyItem.Assembly.FindInfoByToken(this._Descriptor.Token, null, metadataScope);
            return this._MetadataInfo;
        }
    }
}
