/*
 * An exception tied to one DecoupledStorage: each constructor records the storage's DisplayName as
 * Name. The serialization constructor and GetObjectData store and restore that name under the key
 * "Name", so it survives serialization.
 */
namespace DevExpress.CodeRush.Core {
  using System;
  using System.Runtime.Serialization;
  using DevExpress.CodeRush.Common;

  [Serializable]
  public class DecoupledStorageException : ZenmeRixException, ISerializable
  {
    private const string STR_Name = "Name";
    private string _Name;

    /// <summary>
    /// storage must not be null; DisplayName is read here, so later changes to the storage's folder
    /// or language leave Name unchanged.
    /// </summary>
    public DecoupledStorageException(DecoupledStorage storage) {
      _Name = storage.DisplayName;
    }

    public DecoupledStorageException(DecoupledStorage storage, string message) : base(message) {
      _Name = storage.DisplayName;
    }

    public DecoupledStorageException(DecoupledStorage storage, string message, params object[] args) : base(String.Format(message, args))
    {
      _Name = storage.DisplayName;
    }

    public DecoupledStorageException(DecoupledStorage storage, string message, Exception innerException)
      : base(message, innerException) {
      _Name = storage.DisplayName;
    }

    public string Name {
      get { return _Name; }
    }

    protected DecoupledStorageException(SerializationInfo info, StreamingContext context) : base(info, context) {
      _Name = info.GetString(STR_Name);
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context) {
      info.AddValue(STR_Name, _Name);
      base.GetObjectData(info, context);
    }
  }
} 
