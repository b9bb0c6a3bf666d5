/*
 * Defines three typed collections: categories of templates, templates, and template declarations.
 * A category collection accepts only exact TemplateCategory objects and can merge imported
 * categories into itself by name. Merging copies the imported settings onto the matching category,
 * replaces its same-named templates and then merges subcategories recursively. When a category is
 * inserted, each of its templates is pointed back at it. A template collection loads from and
 * saves to a file and finds templates by name, and a declaration collection re-sorts itself on
 * every add.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization.Formatters.Soap;
using System.Collections;

namespace DevExpress.CodeRush.Core
{
    #region TemplateCategoryCollection
    [Serializable]
    [XmlRoot("Templates")]
	[System.ComponentModel.EditorBrowsable (System.ComponentModel.EditorBrowsableState.Never)]
	public class TemplateCategoryCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// CollectionBase runs this check before List-based Add, Insert, Remove and set calls. The
        /// exact type comparison rejects subclasses of TemplateCategory as well as null.
        /// </summary>
        protected override void OnValidate(Object value)
        {
            if (value == null)
                throw new ArgumentNullException("value");

            if (value.GetType() != typeof(TemplateCategory))
                throw new ArgumentException(string.Format("value must be of type \"{0}\"", typeof(TemplateCategory).FullName), "value");
        }
        public int Add(TemplateCategory value)
        {
            return List.Add(value);
        }
        public bool Contains(TemplateCategory value)
        {
            return List.Contains(value);
        }
        public int IndexOf(TemplateCategory value)
        {
            return List.IndexOf(value);
        }
        public void Insert(int index, TemplateCategory value)
        {
            List.Insert(index, value);
        }
        public void Remove(TemplateCategory value)
        {
            List.Remove(value);
        }

        public TemplateCategory this[int index]
        {
            get
            {
                return (TemplateCategory)(List[index]);
            }
        }

        /// <summary>
        /// Walks only the top level here and lets each category collapse its own contents.
        /// </summary>
        public void CollapseAll()
        {
            foreach (TemplateCategory category in this)
                category.CollapseAll();
        }
        /// <summary>
        /// Uses ordinal, case-sensitive string equality, returns the first match in list order, and
        /// returns null when nothing matches or the collection is empty.
        /// </summary>
        public TemplateCategory FindCategory(string name)
        {
            foreach (TemplateCategory category in this)
                if (category.Name == name)
                    return category;
            return null;
        }
        public void ImportCategories(TemplateCategoryCollection importCollection)
        {
            foreach (TemplateCategory category in importCollection)
                ImportCategory(category);
        }
        /// <summary>
        /// A category with a new name is collapsed and added as the same object, so the caller's
        /// instance becomes part of this collection. A matching category keeps its identity and
        /// takes the imported values instead.
        /// </summary>
        public void ImportCategory(TemplateCategory importCategory)
        {
            TemplateCategory existingCategory = FindCategory(importCategory.Name);
            if (existingCategory == null)
            {
                importCategory.CollapseAll();
                this.Add(importCategory);
            }
            else
            {
                existingCategory.ActionHint = importCategory.ActionHint;
                existingCategory.ActionHintColor = importCategory.ActionHintColor;
                existingCategory.Comments = importCategory.Comments;
                existingCategory.Enabled = importCategory.Enabled;
                // Example: if the existing templates are A and B and the import holds B' and C, B
                // is removed and B' and C are appended. The result is A, B', C, and both imported
                // templates now point at the existing category.
                TemplateCollection templates = existingCategory.Templates;
                foreach (Template template in importCategory.Templates)
                {
                    Template existingTemplate = templates.Find(template.Name);
                    if (existingTemplate != null)
                        templates.Remove(existingTemplate);
                    templates.Add(template);
                    template.Category = existingCategory;
                }
                // Recursion merges nested categories by the same name rule, one level at a time.
                existingCategory.Categories.ImportCategories(importCategory.Categories);
            }
        }
        /// <summary>
        /// The cast cannot yield null here, because OnValidate has already limited values to
        /// TemplateCategory.
        /// </summary>
        protected override void OnInsertComplete(int index, object value)
        {
            base.OnInsert(index, value);
            TemplateCategory category = value as TemplateCategory;
            // Re-links every template to its new owner, so a template's Category always matches
            // the category that holds it after insertion.
            foreach (Template template in category.Templates)
                template.Category = category;
        }
    }
    #endregion
    #region TemplateCollection
    /// <summary>
    /// Holds a collection of templates
    /// </summary>
    [Serializable]
	[System.ComponentModel.EditorBrowsable (System.ComponentModel.EditorBrowsableState.Never)]
	public class TemplateCollection : System.Collections.CollectionBase
	{
		public TemplateCollection() : base()
		{
		}

		/// <summary>
		/// A null result from SmartLoad, such as when nothing could be loaded, gives an empty
		/// collection. Any other loaded object is cast, and an object of another type throws
		/// InvalidCastException.
		/// </summary>
		public static TemplateCollection CreateFromFile(string aFileName) 
		{
			Object TemplateCollection = CodeRush.Serialization.SmartLoad(aFileName);			
			if (TemplateCollection == null ) 
			{
				TemplateCollection = new TemplateCollection();
			}
			return (TemplateCollection)TemplateCollection;
		}
		public void SaveToFile(string aFileName) 
		{
			CodeRush.Serialization.SmartSave(this, aFileName);
		}
		
		/// <summary>
		/// Adding and removing go through InnerList, so the CollectionBase validation and insert
		/// hooks do not run for templates.
		/// </summary>
		public void Add( Template aTemplate )
		{
			InnerList.Add( aTemplate );
		}

		public void Remove( Template aTemplate )
		{
			InnerList.Remove( aTemplate );
		}

		/// <summary>
		/// The index advances only on a miss, so the loop stops at the first template that matches
		/// both the name and the trigger kind. It returns null if none match.
		/// </summary>
		public Template Find( string aTemplateName, bool aIsSecondaryTrigger )
		{
			Template foundTemplate = null;
			int i = 0;
			while (foundTemplate == null && i < this.Count) 
			{ 
				Template currentTemplate = this[i];
				if ( currentTemplate.NameMatches( aTemplateName ) && currentTemplate.TriggerMatches( aIsSecondaryTrigger ) ) 
                {
					foundTemplate = currentTemplate;
				}
				else 
                {
					i++;
				}
			}
			return foundTemplate;
		}

        /// <summary>
        /// Same scan as the overload above but ignores the trigger kind. ImportCategory relies on
        /// this to find the template it replaces.
        /// </summary>
        public Template Find(string aTemplateName)
        {
            Template foundTemplate = null;
            int i = 0;
            while (foundTemplate == null && i < this.Count)
            {
                Template currentTemplate = this[i];
                if (currentTemplate.NameMatches(aTemplateName))
                {
                    foundTemplate = currentTemplate;
                }
                else
                {
                    i++;
                }
            }
            return foundTemplate;
        }

        public Template this[int aIndex] 
		{
			get 
			{
				return (Template) InnerList[aIndex];
			}
		}
	}
    #endregion
    #region TemplateDataCollection
    /// <summary>
    /// Holds a collection of template declarations
    /// </summary>
    [Serializable]
    [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
    public class TemplateDataCollection : System.Collections.CollectionBase
    {
        /// <summary>
        /// Sorting after every add keeps the list ordered. ArrayList.Sort uses each item's
        /// IComparable implementation, so items that cannot be compared make Add throw.
        /// </summary>
        public void Add(TemplateData aTemplateData)
        {
            InnerList.Add(aTemplateData);
            this.Resort();
        }
        public void Remove(TemplateData aTemplateData)
        {
            InnerList.Remove(aTemplateData);
        }
        /// <summary>
        /// Compares items with ==, so a hit returns the argument itself. An absent item or an empty
        /// list gives null.
        /// </summary>
        public TemplateData Find(TemplateData aTemplateData)
        {
            foreach (TemplateData itemTemplateData in this)
            {
                if (itemTemplateData == aTemplateData)
                {
                    return itemTemplateData;
                }
            }
            return null;
        }
        public bool Contains(TemplateData aTemplateData)
        {
            return (Find(aTemplateData) != null);
        }
        /// <summary>
        /// ArrayList.IndexOf compares with Equals and returns -1 when absent. The position can
        /// change after the next Add re-sorts the list.
        /// </summary>
        public int IndexOf(TemplateData aTemplateData)
        {
            return InnerList.IndexOf(aTemplateData);
        }
        public void Resort()
        {
            InnerList.Sort();
        }
        public TemplateData this[int aIndex]
        {
            get
            {
                return (TemplateData)InnerList[aIndex];
            }
        }
    }
    #endregion
}
