/*
 * NUnit tests for RandomAccessRecordStorage of TestRecord, using a fixed file name, version and
 * storage name in the test directory. The fixture's helpers put record work inside the storage's
 * Begin/End pairs: writes between BeginWrite and EndWrite, reads between BeginRead and EndRead.
 * The End call sits in finally, so a failing add or assertion still ends access. The tests check
 * when opening a file counts as initialized, that operations outside these pairs throw
 * InvalidOperationException, and that records and size totals survive reopening the file.
 */
using System;
using System.IO;
using CR_ImportNamespace.Caching;
using NUnit.Framework;

namespace CR_ImportNamespace.Testing.RandomAccessStorage
{
  public class RandomAccessRecordStorageTestFixture : ImportNamespaceTestFixture
  {
    protected const string STR_DefaultStorageName = "TestStorage";
    protected const string STR_DefaultStorageFileExt = ".cache";
    protected const string STR_DefaultStorageFile = STR_DefaultStorageName + STR_DefaultStorageFileExt;
    protected const int I_DefaultStorageVersion = 1234;

    /// <summary>
    /// Each call creates a new storage over the given file; the caller owns it and disposes it with
    /// using.
    /// </summary>
    protected IRecordStorage<TestRecord> RequestStorage(string path, int verion, string name)
    {
      return new RandomAccessRecordStorage<TestRecord>(path, verion, name);
    }

    protected IRecordStorage<TestRecord> RequestDefaultStorage()
    {
      // Gives TestStorage.cache in the test directory, with version 1234 and storage name
      // TestStorage.
      string fileName = Path.Combine(TestDirectory, STR_DefaultStorageFile);
      return RequestStorage(fileName, I_DefaultStorageVersion, STR_DefaultStorageName);
    }

    /// <summary>
    /// With count zero nothing is added, but BeginWrite and EndWrite still run as a pair.
    /// </summary>
    protected void AddRandomRecords(int count, IRecordStorage<TestRecord> storage)
    {
      try
      {
        storage.BeginWrite();
        for (int i = 0; i < count; i++)
          storage.AddNewRecord(TestRecord.Random());
      }
      finally
      {
        storage.EndWrite();
      }
    }

    /// <summary>
    /// Returns the instance that was written, so tests can later pass it to RemoveRecord or
    /// UpdateRecord; finally runs EndWrite before the value is returned.
    /// </summary>
    protected TestRecord AddRandomRecord(IRecordStorage<TestRecord> storage)
    {
      try
      {
        storage.BeginWrite();
        TestRecord newRandomRecord = TestRecord.Random();
        storage.AddNewRecord(newRandomRecord);
        return newRandomRecord;
      }
      finally
      {
        storage.EndWrite();
      }
    }

    /// <summary>
    /// Exceptions are swallowed so that a storage that fails to initialize can still be checked
    /// through Initialized. If BeginRead throws, BeginWrite is never tried, and no End call is made
    /// here.
    /// </summary>
    protected void BeginReadWrite(IRecordStorage storage)
    {
      // we need to request obtain all possible locks to the storage. See RandomAccessRecordStorage->InitializeStorage to understand why it so important
      try
      {
        storage.BeginRead();
        storage.BeginWrite();
      }
      catch
      {
      }
    }

    /// <summary>
    /// Enumerates GetRecords(false) fully inside the read pair. The assertion runs before EndRead,
    /// and finally still calls EndRead if it fails.
    /// </summary>
    protected void AssertRecordsCount(int expectedCount, IRecordStorage<TestRecord> storage)
    {
      try
      {
        storage.BeginRead();
        int count = 0;
        foreach (TestRecord record in storage.GetRecords(false))
        {
          count++;
        }
        Assert.AreEqual(expectedCount, count);
      }
      finally
      {
        storage.EndRead();
      }
    }
  }
  
  public class RandomAccessRecordStorageTests : RandomAccessRecordStorageTestFixture
  {
    [Test]
    public void RequestNewStorageFileIsNotExist()
    {
      using(RandomAccessRecordStorage<TestRecord> storage = new RandomAccessRecordStorage<TestRecord>(Path.Combine(TestDirectory, STR_DefaultStorageFile), I_DefaultStorageVersion, STR_DefaultStorageName))
      {
        // calling Begin* functions will produce storage initialization
        storage.RequestEmptyStorageImmediately = false;
        BeginReadWrite(storage);
 
        // Expects that, with RequestEmptyStorageImmediately off, a missing file leaves the storage
        // uninitialized.
        Assert.IsFalse(storage.Initialized);
      }
    }

    [Test]
    public void RequestEmptyStorageFileIsNotExist()
    {
      string fileName = Path.Combine(TestDirectory, STR_DefaultStorageFile);
      using (RandomAccessRecordStorage<TestRecord> storage = new RandomAccessRecordStorage<TestRecord>(fileName, I_DefaultStorageVersion, STR_DefaultStorageName))
      {
        // calling Begin* functions will produce storage initialization
        storage.RequestEmptyStorageImmediately = false;
        bool invalidated = false;
        // Attached before InitializeEmptyStorage so the flag shows that building an empty storage
        // raises StorageInvalidated.
        storage.StorageInvalidated += sender => invalidated = true;

        BeginReadWrite(storage);

        Assert.IsFalse(storage.Initialized);
        // Builds the empty storage explicitly with the same file, version and name, after the
        // Begin calls left it uninitialized.
        storage.InitializeEmptyStorage(fileName, I_DefaultStorageVersion, STR_DefaultStorageName);
        Assert.IsTrue(storage.Initialized);
        Assert.IsTrue(invalidated);
      }
    }

    [Test]
    public void RequestStorageFileExistHeaderIsBroken()
    {
      string fileName = Path.Combine(TestDirectory, STR_DefaultStorageFile);

      // File.Create makes a zero-length file, and the empty using closes its handle at once so the
      // storage can open the file and find no valid header.
      using (File.Create(fileName)) { }
      using (RandomAccessRecordStorage<TestRecord> storage = new RandomAccessRecordStorage<TestRecord>(fileName, I_DefaultStorageVersion, STR_DefaultStorageName))
      {
        // calling Begin* functions will produce storage initialization
        storage.RequestEmptyStorageImmediately = false;
        BeginReadWrite(storage);

        Assert.IsFalse(storage.Initialized);

        bool invalidated = false;
        // Subscribed only after the failed open, so the flag reflects InitializeEmptyStorage
        // alone.
        storage.StorageInvalidated += sender => invalidated = true;        
        storage.InitializeEmptyStorage(fileName, I_DefaultStorageVersion, STR_DefaultStorageName);
        Assert.IsTrue(storage.Initialized);

        Assert.IsTrue(invalidated);
      }
    }

    [Test]
    public void RequestStorageFileExist()
    {
      // prepare storage: first record
      using (IRecordStorage<TestRecord> storage = RequestDefaultStorage())
      {
        // With default settings this block is expected to leave behind a file with the default
        // version and name, which the second block reopens.
        BeginReadWrite(storage);
      }

      using (RandomAccessRecordStorage<TestRecord> storage = new RandomAccessRecordStorage<TestRecord>(Path.Combine(TestDirectory, STR_DefaultStorageFile), I_DefaultStorageVersion, STR_DefaultStorageName))
      {
        // calling Begin* functions will produce storage initialization
        storage.RequestEmptyStorageImmediately = false;
        BeginReadWrite(storage);

        Assert.IsTrue(storage.Initialized);
      }
    }

    [Test]
    public void RequestStorageFileExistCheckVersion()
    {
      // prepare storage: first record
      using (IRecordStorage<TestRecord> storage = RequestDefaultStorage())
      {
        BeginReadWrite(storage);
      }

      // Same file and name but version 1235 instead of 1234, so the header written above no longer
      // matches.
      using (RandomAccessRecordStorage<TestRecord> storage = new RandomAccessRecordStorage<TestRecord>(Path.Combine(TestDirectory, STR_DefaultStorageFile), I_DefaultStorageVersion + 1, STR_DefaultStorageName))
      {
        // calling Begin* functions will produce storage initialization
        storage.RequestEmptyStorageImmediately = false;
        BeginReadWrite(storage);

        Assert.IsFalse(storage.Initialized);
      }
    }

    [Test]
    public void RequestStorageFileExistCheckStorageName()
    {
      // prepare storage: first record
      using (IRecordStorage<TestRecord> storage = RequestDefaultStorage())
      {
        BeginReadWrite(storage);
      }

      // Same file and version but storage name StorageName instead of TestStorage.
      using (RandomAccessRecordStorage<TestRecord> storage = new RandomAccessRecordStorage<TestRecord>(Path.Combine(TestDirectory, STR_DefaultStorageFile), I_DefaultStorageVersion, "StorageName"))
      {
        // calling Begin* functions will produce storage initialization
        storage.RequestEmptyStorageImmediately = false;
        BeginReadWrite(storage);

        Assert.IsFalse(storage.Initialized);
      }
    }

    [Test]
    public void TestAddRecordWithoutBeginWrite()
    {
      using (IRecordStorage<TestRecord> storage = RequestDefaultStorage())
      {
        try
        {
          // Called with no BeginWrite open. Returning from the catch still disposes the storage
          // through using; only running on past the block reaches Assert.Fail.
          storage.AddNewRecord(TestRecord.Random());
        }
        catch (InvalidOperationException)
        {
          return;
        }
      }
      Assert.Fail();
    }

    [Test]
    public void TestRemoveRecordWithoutBeginWrite()
    {
      using (IRecordStorage<TestRecord> storage = RequestDefaultStorage())
      {
        // AddRandomRecord ends its own write, so the RemoveRecord below runs with no write open.
        var record = AddRandomRecord(storage);
        try
        {
          storage.RemoveRecord(record);
        }
        catch (InvalidOperationException)
        {
          return;
        }
      }
      Assert.Fail();
    }

    [Test]
    public void TestUpdateRecordWithoutBeginWrite()
    {
      using (IRecordStorage<TestRecord> storage = RequestDefaultStorage())
      {
        var record = AddRandomRecord(storage);
        try
        {
          storage.UpdateRecord(record);
        }
        catch (InvalidOperationException)
        {
          return;
        }
      }
      Assert.Fail();
    }

    [Test]
    public void TestGetRecordsWithoutBeginRead()
    {
      using (IRecordStorage<TestRecord> storage = RequestDefaultStorage())
      {
        AddRandomRecord(storage);
        try
        {
          // The foreach forces enumeration, so the access check fires inside the try even if
          // GetRecords only checks once iteration starts.
          foreach (var record in storage.GetRecords(true))
          {
          }
        }
        catch (InvalidOperationException)
        {
          return;
        }
      }
      Assert.Fail();
    }    

    [Test]
    public void TestReadWriteRecordWithoutClosing()
    {
      using (IRecordStorage<TestRecord> storage = RequestDefaultStorage())
      {
        // All 100 adds happen in one write pair and are counted through the same open storage.
        AddRandomRecords(100, storage);
        AssertRecordsCount(100, storage);
      }
    }

    [Test]
    public void TestReadWriteRecordWithClosing()
    {
      using (IRecordStorage<TestRecord> storage = RequestDefaultStorage())
      {
        AddRandomRecords(100, storage);
      }

      // A new storage over the same file must read back the 100 records written before the first
      // storage was disposed.
      using (IRecordStorage<TestRecord> storage = RequestDefaultStorage())
      {
        AssertRecordsCount(100, storage);
      }
    }
    
    [Test]
    public void TestUpdateRecord()
    {
      using (IRecordStorage<TestRecord> storage = RequestDefaultStorage())
      {
        try
        {
          // The test relies on write access still being held after AddRandomRecord's own
          // BeginWrite/EndWrite pair, since UpdateRecord follows inside this outer pair.
          storage.BeginWrite();
          var record = AddRandomRecord(storage);
          record.Text = "UpdatedRecord";
          storage.UpdateRecord(record);
        }
        finally
        {
          storage.EndWrite();
        }
        // The text grows from a three-letter month to the 13-character "UpdatedRecord", 10
        // characters more, which is the gap between the expected 27 and 17.
        Assert.AreEqual(17L, storage.TotalInvalidatedSize, "storage.TotalInvalidatedSize");
        Assert.AreEqual(27L, storage.TotalRecordSize, "storage.TotalRecordSize");
      }

      using (IRecordStorage<TestRecord> storage = RequestDefaultStorage())
      {
        try
        {
          storage.BeginRead();
          foreach (var record in storage.GetRecords(true))
          {
            // The storage starts with this single record, so every record read back must carry key
            // 0 and the updated text.
            Assert.AreEqual(0L, record.Key);
            Assert.AreEqual("UpdatedRecord", record.Text);
          }
        }
        finally
        {
          storage.EndRead();
        }
        // The same totals are expected after reopening, so they must be restored from the file.
        Assert.AreEqual(17L, storage.TotalInvalidatedSize, "storage.TotalInvalidatedSize");
        Assert.AreEqual(27L, storage.TotalRecordSize, "storage.TotalRecordSize");
      }
    }
  }  
}
