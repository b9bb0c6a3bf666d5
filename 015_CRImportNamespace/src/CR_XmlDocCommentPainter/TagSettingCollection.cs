/*
 * A typed list of TagSetting items built on CollectionBase, which holds the items and casts them
 * back on read.
 */
using System.Collections;

namespace CR_XmlDocCommentPainter{
	public class TagSettingCollection : CollectionBase{
		public int Add(TagSetting tagSetting){
			return List.Add(tagSetting);
		}
		/// <summary>
		/// Scans linearly with the == operator and returns -1 when no item matches.
		/// </summary>
		public int IndexOf(TagSetting tagSetting){
			for(int index = 0;index < List.Count;index++){
				if(this[index] == tagSetting){
					return index;
				}
			}
			return -1;
		}
		public void Insert(int index, TagSetting tagSetting){
			List.Insert(index, tagSetting);
		}
		/// <summary>
		/// CollectionBase throws ArgumentException if the item isn't in the list.
		/// </summary>
		public void Remove(TagSetting tagSetting){
			List.Remove(tagSetting);
		}
		public TagSetting this[int index]{
			get{return (TagSetting)List[index];}
			set{List[index] = value;}
		}
	}
}
