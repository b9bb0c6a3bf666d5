/*
 * For each product, reads that product's documentation XML file into a TreeList, or writes the
 * tree's nodes for that product back into the file. The per-product Load and Save store the tree,
 * root folder and product in static fields through BeginSaveOrLoad and clear them in
 * EndSaveOrLoad. Every helper reads these fields through the private properties, so helpers work
 * only between those two calls. Loading walks nested topic elements recursively and tags each new
 * tree node with a UserGuideWrapper; saving turns nodes back into topic elements the same way.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Web;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace BriteLio {
  /// <summary>
  /// Read/Wtire user guide entries from/to the files
  /// </summary>
  public class UserGuideStorage {

    // xml tags
    const string STR_Documentation = "documentation";
    const string STR_Topic = "topic";
    const string STR_Name = "name";
    const string STR_File = "file";
    const string STR_Order = "order";
    const string STR_Path = "path";
    const string STR_Hint = "hint";

    private UserGuideStorage() {
		}

    #region Members
    /// <summary>
    /// Shared state set per product by BeginSaveOrLoad and reset to null by EndSaveOrLoad. Outside
    /// that window the properties below return null.
    /// </summary>
    static string _RootFolder;
    static TreeList _UserGuideUI = null;
    static ZenmeRixProduct _Product = null;
    #endregion Members

    #region Save/Load Xml

    #region Load
    /// <summary>
    /// Load a topic information from the xml document.
    /// </summary>
    /// <param name="node"> Xml node where topic definition is located.</param>
    static void LoadTopic(XmlNode node) {
      LoadTopic(node, null);
    }

    /// <summary>
    /// Elements other than topic, and non-element nodes such as comments, are skipped silently. A
    /// missing name or file attribute throws; LoadFrom(string) catches and logs it, so the rest of
    /// that file is not loaded, while nodes already appended stay in the tree.
    /// </summary>
    static void LoadTopic(XmlNode node, TreeListNode parent) {
      if (node == null)
        return;
      if (node.Name != STR_Topic)
        return;

      // Name
      XmlNode nameNode = node.Attributes.GetNamedItem(STR_Name);
      if (nameNode == null)
        throw new Exception(string.Format("Error loading {0}, name attribute is not found.", node.Value));

      // File
      XmlNode fileNode = node.Attributes.GetNamedItem(STR_File);
      if (fileNode == null)
        throw new Exception(string.Format("Error loading {0}, file attribute is not found.", node.Value));

      // Order
      XmlNode orderNode = node.Attributes.GetNamedItem(STR_Order);
      // Hint
      XmlNode hintNode = node.Attributes.GetNamedItem(STR_Hint);
      // Path
      XmlNode pathNode = node.Attributes.GetNamedItem(STR_Path);

      UserGuideEntry entry = null;
      TreeListNode newNode = null;

      // create a new node entry
      if (pathNode == null) {
        entry = new UserGuideEntry(nameNode.Value, fileNode.Value, Product.Name);
        newNode = UserGuideUI.AppendNode(new object[] {nameNode.Value}, parent);
      } else {
        string path = pathNode.Value;
        TreeListNode pathNewParent = TreeListUtils.FindNodeByTreePath(UserGuideUI, path);
        if (pathNewParent == null) {
          LogBase<Log>.SendError("Error loading {0} topic. The specified path {1} is invalid.", nameNode.Value, path);
          return;
        }
        // get product from real parent
        string productRealOwner = Product.Name;
        if (parent != null)
          productRealOwner = TreeListUtils.GetProduct(parent);
        entry = new UserGuideEntry(nameNode.Value, fileNode.Value, productRealOwner);
        newNode = UserGuideUI.AppendNode(new object[] { nameNode.Value }, pathNewParent);
      }
      UserGuideWrapper newWrapper = null;
      // order
      if (orderNode == null)
        newWrapper = new UserGuideWrapper(entry);
      else {
        // A non-numeric order value throws here and, like a missing attribute, ends loading of
        // this file.
        newWrapper = new UserGuideWrapper(entry, System.Convert.ToInt32(orderNode.Value));
      }
      // hint
      if (hintNode != null)
        newWrapper.Hint = hintNode.Value;
      newNode.Tag = newWrapper;

      // Child topic elements are loaded beneath the node just created, so XML nesting becomes tree
      // nesting.
      LoadTopics(node, newNode);
    }

    static void LoadTopics(XmlNode node) {
      LoadTopics(node, null);
    }

    static void LoadTopics(XmlNode node, TreeListNode parent) {
      if (node == null)
        return;
      if (!node.HasChildNodes)
        return;
      XmlNodeList children = node.ChildNodes;
      foreach (XmlNode child in children)
        LoadTopic(child, parent);
    }

    /// <summary>
    /// Accepts only a document with exactly two top-level nodes where the second is the
    /// documentation element, i.e. an XML declaration followed by the root. A file without a
    /// declaration, or with an extra top-level comment or doctype, yields null, and
    /// LoadFrom(XmlDocument) then throws.
    /// </summary>
    static XmlNode FindDocumentationNode(XmlDocument doc) {
      if (doc == null)
        return null;
      if (!doc.HasChildNodes)
        return null;
      if (doc.ChildNodes.Count != 2)
        return null;	// the first one entry is a Xml header
      XmlNode docNode = doc.ChildNodes[1];
      if (docNode == null)
        return null;
      if (docNode.Name != STR_Documentation)
        return null;
      return docNode;
    }

    static void LoadFrom(XmlDocument doc) {
      if (doc == null)
        return;
      if (!doc.HasChildNodes)
        return;
      XmlNode docNode = FindDocumentationNode(doc);
      if (docNode == null)
        throw new Exception(string.Format("Documentation is not found inside {0}", doc.Name));
      LoadTopics(docNode);
    }

    static void LoadFrom(string path) {
      if (path == null || path.Length == 0)
        return;
      // DTDs are ignored and no resolver is set, so the reader fetches no external resources while
      // parsing. The finally block closes the reader whether parsing succeeds or fails.
      XmlTextReader reader = new XmlTextReader(path);
      reader.DtdProcessing = DtdProcessing.Ignore;
      reader.XmlResolver = null;
      try {
        XmlDocument doc = new XmlDocument();
        doc.Load(reader);
        LoadFrom(doc);
      } catch(Exception e) {
        LogBase<Log>.SendException(
          string.Format("Exception has occured when loading documentation from {0}", path), e);
      } finally {
        reader.Close();
      }
    }
    #endregion Load

    #region Store
    /// <summary>
    /// Returns null, which leaves the node out, when it carries no wrapper or when it is a path
    /// topic whose entry belongs to another product. The name comes from the node's first column.
    /// An order attribute is written only for root nodes, from the node's current index, and a hint
    /// only when non-empty; LoadTopic likewise treats both as optional.
    /// </summary>
    static XmlNode ConvertNodeToXml(XmlDocument doc, TreeListNode node) {
      if (doc == null || node == null)
        return null;
      UserGuideWrapper wrapper = TreeListUtils.ToWrapper(node);
      if (wrapper == null)
        return null;
      string name = (string)node.GetValue(0);
      string file = wrapper.HtmlFile;
      XmlNode topicNode = doc.CreateElement(STR_Topic);
      // name
      XmlAttribute nameAttrib = doc.CreateAttribute(STR_Name);
      nameAttrib.Value = name;
      topicNode.Attributes.Append(nameAttrib);
      // file
      XmlAttribute fileAttrib = doc.CreateAttribute(STR_File);
      fileAttrib.Value = file;
      topicNode.Attributes.Append(fileAttrib);
      // topic does not belong to its own product
      if (TreeListUtils.IsPathTopic(node)) {
        if (wrapper.Entry.Product != Product.Name)
          return null;
        // path
        XmlAttribute pathAttrib = doc.CreateAttribute(STR_Path);
        pathAttrib.Value = TreeListUtils.NodeToPath(node.ParentNode);
        topicNode.Attributes.Append(pathAttrib);
      }
      // order
      // save order only for root nodes
      if (node.ParentNode == null)
      {
        XmlAttribute orderAttrib = doc.CreateAttribute(STR_Order);
        orderAttrib.Value = TreeListUtils.GetNodeIndex(node).ToString();
        topicNode.Attributes.Append(orderAttrib);
      }
      // hint
      if (wrapper.Hint != null && wrapper.Hint.Length > 0) {
        XmlAttribute hintAttrib = doc.CreateAttribute(STR_Hint);
        hintAttrib.Value = wrapper.Hint;
        topicNode.Attributes.Append(hintAttrib);
      }
      return topicNode;
    }

    static void SaveTopics(XmlDocument doc, XmlNode parent, ArrayList nodes) {
      if (doc == null || parent == null || nodes == null)
        return;
      for (int i = 0, count = nodes.Count; i < count; i++) {
        TreeListNode node = (TreeListNode)nodes[i];
        // When a node is skipped, the recursive call below receives a null parent and returns at
        // once, so the skipped node's descendants are not saved either.
        XmlNode oxmlNode = ConvertNodeToXml(doc, node);
        if (oxmlNode != null)
          parent.AppendChild(oxmlNode);
        ArrayList nextNodes = new ArrayList(node.Nodes);
        SaveTopics(doc, oxmlNode, nextNodes);
      }
    }

    static void SaveTopics(XmlDocument doc, ArrayList nodes) {
      if (doc == null || nodes == null)
        return;
      XmlNode documentation = doc.CreateElement(STR_Documentation);
      doc.AppendChild(documentation);
      SaveTopics(doc, documentation, nodes);
    }

    static void SaveTo(string path) {
      // The tree is serialized into memory first, and the file is overwritten only once that
      // has succeeded.
      MemoryStream ms = new MemoryStream();
      StreamWriter sw = new StreamWriter(ms);
      XmlTextWriter wr = new XmlTextWriter(sw);
      wr.Formatting = Formatting.Indented;
      try {
        // The saved set is this product's root nodes plus the path topics TreeListUtils reports
        // for it, which ConvertNodeToXml writes with a path attribute.
        ArrayList rootedNodes = TreeListUtils.GetRootNodesByProduct(UserGuideUI, Product.Name);
        rootedNodes.AddRange(TreeListUtils.GetPathNodesByProduct(UserGuideUI, Product.Name));
        XmlDocument doc = new XmlDocument();
        SaveTopics(doc, rootedNodes);
        doc.Save(wr);
        wr.Flush();
        File.WriteAllBytes(path, ms.ToArray());
      } catch(Exception e) {
        LogBase<Log>.SendException(
            string.Format("Exception has occured when saving user guide structure to file {0}.", path), e);
      } finally {
        sw.Close();
        wr.Close();
      }
    }

    #endregion Store

    #endregion Save/Load Xml 

    #region Save/Load Tree

    /// <summary>
    /// A missing documentation file is logged and skipped; the finally block still clears the
    /// shared state.
    /// </summary>
    static void Load(TreeList userGuideUI, string rootFolder, ZenmeRixProduct product) {
      BeginSaveOrLoad(userGuideUI, rootFolder, product);
      try {
        string docFile = UserGuidePaths.GetProductDocumentationFile(rootFolder, product);
        if (!File.Exists(docFile)) {
          LogBase<Log>.SendError("{0} documentation is not found.", product.Name);
          return;
        }
        LoadFrom(docFile);
      } catch (Exception e) {
        LogBase<Log>.SendException(
            string.Format("Exception has occured when loading {0} documentation", product.Name), e);
      } finally {
        EndSaveOrLoad();
      }
    }

    /// <summary>
    /// Saving requires the documentation file to exist already. For a product without one, nothing
    /// is written and an error is logged instead of a new file being created.
    /// </summary>
    static void Save(TreeList userGuideUI, string rootFolder, ZenmeRixProduct product) {
      BeginSaveOrLoad(userGuideUI, rootFolder, product);
      try {
        string docFile = UserGuidePaths.GetProductDocumentationFile(rootFolder, product);
        if (!File.Exists(docFile)) {
          LogBase<Log>.SendError("{0} documentation is not found.", product.Name);
          return;
        }
        SaveTo(docFile);
      } catch (Exception e) {
        LogBase<Log>.SendException(
            string.Format("Exception has occured when saving {0} documentation", product.Name), e);
      } finally {
        EndSaveOrLoad();
      }    
    }

    static void BeginSaveOrLoad(TreeList userGuideUI, string rootFolder, ZenmeRixProduct product) {
      _UserGuideUI = userGuideUI;
      _RootFolder = rootFolder;
      _Product = product;
    }

    static void EndSaveOrLoad() {
      _UserGuideUI = null;
      _RootFolder = null;
      _Product=  null;
    }

    #endregion Save/Load Tree

    #region Properties

    static TreeList UserGuideUI {
      get { return _UserGuideUI; }
  }

    static string RootFolder {
      get { return _RootFolder; }
    }

    static ZenmeRixProduct Product {
      get { return _Product; }
    }

    #endregion Properties

    #region Static Load public functions

    /// <summary>
    /// Null or empty arguments, or no products, do nothing. Products load in ProductManager's
    /// order, which matters because a topic with a path can attach only to nodes that earlier
    /// products have already added.
    /// </summary>
    public static void Load(TreeList userGuideUI, string rootFolder) {
      if (userGuideUI == null || rootFolder == null || rootFolder.Length == 0)
        return;
      ZenmeRixProduct[] products = ProductManager.Products;
      if (products == null || products.Length == 0)
        return;
      for (int i = 0, count = products.Length; i < count; i++)
        Load(userGuideUI, rootFolder, products[i]);
    }

    /// <summary>
    /// Writes one file per product in the same order; each file receives only the nodes selected
    /// for its product.
    /// </summary>
    public static void Save(TreeList userGuideUI, string rootFolder) {
      if (userGuideUI == null || rootFolder == null || rootFolder.Length == 0)
        return;
      ZenmeRixProduct[] products = ProductManager.Products;
      if (products == null || products.Length == 0)
        return;
      for (int i = 0, count = products.Length; i < count; i++)
        Save(userGuideUI, rootFolder, products[i]);
    }
    
    #endregion Static Load /Save public functions
  }
}
