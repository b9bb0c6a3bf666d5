using System;
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;

namespace CR_MemberMover {
    // Summary: A custom MenuItem used to move a member to another region.
    public class MemberMenuItem : MenuItem {

        // Summary: Constants for various text items we use.
        const String STR_NewTitle = "New: {0}";

        LanguageElement _Member;
        RegionDirective _TargetRegion;
        String _NewRegionName;
        
        /// <summary>
        /// Menu text is the indent prefix plus the region name; NewRegionName stays null for these
        /// items.
        /// </summary>
        public MemberMenuItem(LanguageElement member, String prefix, RegionDirective targetRegion) : base(prefix + targetRegion.Name) { 
            _Member = member;
            _TargetRegion = targetRegion;
        }

        // Summary: Create new menu item for creating a new region
        // Parameters:
        //  string newRegionName
        public MemberMenuItem(LanguageElement member, String newRegionName) : base(String.Format(STR_NewTitle, newRegionName)) { 
            // Items for new regions have no target region; MoveToNewRegion_Click reads
            // NewRegionName instead.
            _Member = member;
            _NewRegionName = newRegionName;
            _TargetRegion = null;
        }

        // Summary: Returns the member this item is attached to
        public LanguageElement Member { 
            get{return _Member;}
        }
        // Summary: Returns the new region name for this item.
        public String NewRegionName { 
            get{return _NewRegionName;}
        }
        // Summary: Returns the region this item represents.
        public RegionDirective TargetRegion{ 
            get{return _TargetRegion;}
        }
    }
}
