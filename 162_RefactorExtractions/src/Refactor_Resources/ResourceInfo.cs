/*
 * Holds the path of a resource file and flags telling whether the resource file and its designer
 * file were added.
 */
namespace Refactor_Resources {
  class ResourceInfo {
    private string _ResourceFilePath;
    private bool _DesignerFileAdded;
    private bool _ResourceFileAdded;


    public bool DesignerFileAdded {
      get { return _DesignerFileAdded; }
      set { _DesignerFileAdded = value; }
    }

    public string ResourceFilePath {
      get { return _ResourceFilePath; }
      set { _ResourceFilePath = value; }
    }

    public bool ResourceFileAdded {
      get { return _ResourceFileAdded; }
      set { _ResourceFileAdded = value; }
    }
  }
}
