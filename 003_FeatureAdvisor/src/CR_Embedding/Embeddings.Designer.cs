using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using System;
using DevExpress.CodeRush.StructuralParser;
using System.Collections;

namespace CR_Embedding
{
  internal sealed class Embeddings
  {
    private Embeddings()
    {
    }

    public static EmbeddingCollection GetList(string aLanguageID)
    {
      if (_Languages.ContainsKey(aLanguageID) == false)
      {
        using (DecoupledStorage lDoc = OptEmbedding.Storage)
        {
          lDoc.LanguageID = aLanguageID;
          EmbeddingCollection lEmbeddings = EmbeddingCollection.FromStorage(lDoc);
          _Languages.Add(aLanguageID, lEmbeddings);
        }
      }
      return (EmbeddingCollection)(_Languages[aLanguageID]);
    }

    public static EmbeddingCollection GetDefaultList(string aLanguageID)
    {
      ZenmeRixPaths lZenmeRixPaths = ZenmeRixPaths.GetInstance();
      string lOldSettingsOverridePath = lZenmeRixPaths.SettingsOverridePath;
      try
      {
        lZenmeRixPaths.SettingsOverridePath = lZenmeRixPaths.InstallPath;
        using (DecoupledStorage lDoc = OptEmbedding.Storage)
        {
          string lFileName = lDoc.FileName;
          lDoc.LanguageID = aLanguageID;
          return EmbeddingCollection.FromStorage(lDoc);
        }
      }
      catch (Exception ex)
      {
        DevExpress.CodeRush.StructuralParser.Diagnostics.Log.SendException(ex);
        return null;
      }
      finally
      {
        lZenmeRixPaths.SettingsOverridePath = lOldSettingsOverridePath;
      }
    }

    public static void ResetList()
    {
      _Languages.Clear();
    }

    private static Hashtable _Languages = new Hashtable();
  }
}
