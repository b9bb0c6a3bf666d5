/*
 * Flattens a template category tree into one bucket per top-level category name. Each enabled
 * top-level category gets a bucket. Templates from that category and from its enabled
 * subcategories, at any depth, are added to the bucket. Top-level categories with the same name
 * share one bucket. Templates in nested categories are skipped if they are disabled or their name
 * starts with '#' or '?'. Templates placed directly in a top-level category are added whenever
 * they are non-null.
 */
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix;

namespace DevExpress.CodeRush.Core
{
	public class TemplatesByRootCategory
	{
		private string _Category;
		/// <summary>
		/// Created on the first AddTemplate call, so Templates returns null for a bucket that never
		/// received a template.
		/// </summary>
		private List<Template> _Templates;

		public TemplatesByRootCategory(string category)
		{
			_Category = category;
		}

		public void AddTemplate(Template template)
		{
			if (template == null)
				return;
			if (_Templates == null)
				_Templates = new List<Template>();
			_Templates.Add(template);
		}

		public string Category
		{
			get { return _Category; }
		}

		public List<Template> Templates
		{
			get { return _Templates; }
		}
	}

	public class TemplatesByRootCategoryList : List<TemplatesByRootCategory>
	{
		/// <summary>
		/// True only after the parameterless constructor, and only until the first GetCategory call
		/// with a non-empty name. The constructor that takes a collection leaves it false.
		/// </summary>
		private bool _Loading;

		public bool Loading
		{
			get { return _Loading; }
		}
		public TemplatesByRootCategoryList()
		{
			_Loading = true;
		}
		public TemplatesByRootCategoryList(TemplateCategoryCollection templateCategory)
		{
			AddTemplatesCategory(templateCategory);
		}
		private TemplatesByRootCategory GetCategory(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;
			_Loading = false;
			TemplatesByRootCategory result = null;
			foreach (TemplatesByRootCategory category in this)
			{
				if (category.Category == name)
					return category;
			}
			result = new TemplatesByRootCategory(name);
			this.Add(result);
			return result;
		}

		public void AddTemplatesCategory(TemplateCategoryCollection templateCategory)
		{
			if (templateCategory == null)
				return;
			for (int i = 0; i < templateCategory.Count; i++)
			{
				TemplateCategory category = templateCategory[i];
				// A disabled top-level category is dropped together with its whole subtree,
				// because recursion only starts below this check.
				if (category == null || !category.Enabled)
					continue;
				TemplatesByRootCategory result = GetCategory(category.Name);
				// A null result means the category name was null or empty.
				if (result == null)
					continue;
				for (int j = 0; j < category.Templates.Count; j++)
				{
					Template template = category.Templates[j];
					if (template != null)
						result.AddTemplate(template);
				}
				AddTemplatesToRootCategory(category.Categories, result);
			}
		}

		private void AddTemplatesToRootCategory(TemplateCategoryCollection collection, TemplatesByRootCategory result)
		{
			if (collection == null || result == null)
				return;
			for (int i = 0; i < collection.Count; i++)
			{
				TemplateCategory category = collection[i];
				if (!category.Enabled)
					continue;
				for (int j = 0; j < category.Templates.Count; j++)
				{
					Template template = category.Templates[j];
					if (SkipTemplate(template))
						continue;
					result.AddTemplate(template);
				}
				// Recursion passes the same bucket down, so templates at every depth under one
				// top-level category end up in one flat list.
				AddTemplatesToRootCategory(category.Categories, result);
			}
		}

		private bool SkipTemplate(Template template)
		{
			if (template == null || !template.Enabled)
				return true;
			string name = template.Name;
			if (string.IsNullOrEmpty(name))
				return true;
			// For example, a template named "#x" or "?x" is skipped, while "x#" is kept.
			char firstChar = name[0];
			return firstChar == '#' || firstChar == '?';
		}
	}
}
