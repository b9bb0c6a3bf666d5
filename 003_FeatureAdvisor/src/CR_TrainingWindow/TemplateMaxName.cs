namespace CR_TrainingWindow {
    using System.Collections.Generic;
    using System.Text;
	/// <summary>
	/// Root keeps one node per first character; every other node holds a single child. When a
	/// second, different character reaches a node, or a name ends at it (EndName), it is locked and
	/// cut off, so the text under each root branch is the longest prefix shared by all names added
	/// there.
	/// </summary>
	public class TemplateMaxName {
        private Dictionary<char, TemplateMaxName> children;
        private bool wasLocked;
        private TemplateMaxName child;

        private char ch;

        public TemplateMaxName()
        {
            children = new Dictionary<char, TemplateMaxName>();
        }
        
        private TemplateMaxName(char ch)
        {
            this.ch = ch;
        }

        private bool IsRoot
        {
            get { return children != null; }
        }

        /// <summary>
        /// Returns null once the node is locked. A non-root node that meets a different character
        /// drops its child and locks, e.g. "for" then "foo" locks the 'o' node, and only "fo" is
        /// kept.
        /// </summary>
        public TemplateMaxName AddChild(char ch)
        {

            if (wasLocked)
                return null;

            if (IsRoot)
            {
                if (children.ContainsKey(ch))
                {
                    return children[ch];
                }


                TemplateMaxName newTemplateMaxName = new TemplateMaxName(ch);
                children.Add(ch, newTemplateMaxName);
                return newTemplateMaxName;
            }

            if (child == null)
            {
                TemplateMaxName newTemplateMaxName = new TemplateMaxName(ch);
                child = newTemplateMaxName;
                return newTemplateMaxName;
            }

            if (child.ch == ch)
                return child;

            child = null;
            wasLocked = true;
            return null;

        }


		public bool WasLocked {
			get { return wasLocked; }
		}

        /// <summary>
        /// Marks the end of an added name: the node drops its child and locks, so a longer name
        /// added before or after it carries no text past this node.
        /// </summary>
        public void EndName()
        {
            child = null;
            wasLocked = true;
        }

        /// <summary>
        /// Walks or extends the chain one character at a time; returns null if the name is empty or
        /// a node along the way locks.
        /// </summary>
        public TemplateMaxName AddTemplateName(string templateName)
        {
            if (string.IsNullOrEmpty(templateName) || WasLocked)
                return null;

            TemplateMaxName result = this;

            foreach (char c in templateName)
            {
                result = result.AddChild(c);
                if (result == null || result.WasLocked)
                    return null;
            }

            return result;

        }


        private void GetName(StringBuilder childResult)
        {
            childResult.Append(ch);
            if (child != null)
                child.GetName(childResult);
        }

        /// <summary>
        /// One string per root branch, each prefixed with name, e.g. name "x" with branches "fo"
        /// and "if" gives "xfo" and "xif". With no branches, name alone, or an empty list when name
        /// is empty.
        /// </summary>
        public List<string> GetMaxNames(string name)
        {
            List<string> result = new List<string>();

            if (children == null || children.Count == 0)
            {
                if (string.IsNullOrEmpty(name))
                    return result;
                result.Add(name);
                return result;
            }

            foreach (TemplateMaxName child in children.Values)
            {
                StringBuilder newName = new StringBuilder();
                if (!string.IsNullOrEmpty(name))
                    newName.Append(name);

                child.GetName(newName);
                result.Add(newName.ToString());

            }


            return result;

        }

        
    }
}
