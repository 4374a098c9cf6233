// Stand-in for the suite manager (object factory and factory manager of the accounting business layers). Objects
// asked for by ProgID (or by class id) are the stand-in classes of the business layers, working on the data folder
// of the suite manager's data connection. The developer-ID and library-key check stays in force: no ID and no key
// is accepted, so InitializeSecurity and SetLibraryKey always refuse. As the real one, it is a COM object (the callers
// release it with Marshal.FinalReleaseComObject): it derives from a [ComImport] class, and its static constructor gives
// that class an empty COM object in place of a registered one; the members below run as written.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Interop.tsDataConnection;
using Interop.tsFactoryManager;
using Interop.tsObjectFactory;

namespace Interop.tsGoldSuiteManager
{
  public interface IGoldSuiteManager
  {
    IFactoryManager FactoryManager { get; }
    IDataConnection DataConnection { get; set; }
    void InitializeSecurity();
  }

  [ComImport, Guid("6E1B3B40-2C57-4C2E-9B1D-0A8E2F6C7D04")]
  public class SuiteManager { }

  public class SuiteManagerClass : SuiteManager, IGoldSuiteManager, IObjectFactory, IFactoryManager
  {
    static SuiteManagerClass()
    {
      ExtensibleClassFactory.RegisterObjectCreationCallback(outer => Marshal.GetIUnknownForObject(new object()));
    }

    string _developerId;
    Dictionary<string, IObjectInitializer> _initializers = new Dictionary<string, IObjectInitializer>();

    public IFactoryManager FactoryManager { get { return this; } }

    public IDataConnection DataConnection { get; set; }

    public string DeveloperID { set { _developerId = value; } }

    /// <summary>The licence check: no developer ID is registered here.</summary>
    public void InitializeSecurity()
    {
      throw new COMException(string.Format("The developer ID '{0}' is not registered: the business layers refuse this caller.", _developerId));
    }

    /// <summary>The licence check of a library: no library key is accepted here.</summary>
    public void SetLibraryKey(string library, string key)
    {
      throw new COMException(string.Format("The library key given for {0} is not valid.", library));
    }

    public void AddInitializer(string progId, IObjectInitializer initializer)
    {
      _initializers[progId] = initializer;
    }

    /// <summary>The initializer registered under a ProgID (the objects made later take their data file manager
    /// and resolver from it).</summary>
    public IObjectInitializer GetInitializer(string progId)
    {
      IObjectInitializer initializer;
      if (!_initializers.TryGetValue(progId, out initializer))
        throw new COMException(progId + " has not been registered with the factory manager.");
      return initializer;
    }

    /// <summary>The folder of the data connection.</summary>
    public string DataFolder
    {
      get
      {
        Interop.tsGoldDataConnection.DataConnectionClass connection = DataConnection as Interop.tsGoldDataConnection.DataConnectionClass;
        if (connection == null || connection.Database == null)
          throw new COMException("The suite manager has no data connection.");
        return connection.Database;
      }
    }

    public object CreateObject(string progId)
    {
      switch (progId)
      {
        case "Solvinor.tsDataFileManager.DataFileManager": return new Interop.tsDataFileManager.DataFileManagerClass(this);
        case "Solvinor.tsDataFileManager.DataFileResource": return new Interop.tsDataFileManager.DataFileResourceClass();
        case "Solvinor.tsDataFileManager.DataFileManagerInitializer": return new Interop.tsDataFileManager.DataFileManagerInitializerClass();
        case "Solvinor.tsDataFileResolver.DataFileResolver": return new Interop.tsDataFileResolver.DataFileResolverClass();
        case "Solvinor.tsDataFileResolver.DataFileResolverInitializer": return new Interop.tsDataFileResolver.DataFileResolverInitializerClass();
        case "Solvinor.PRBusinessLayer.PRTransactionManager": return new Interop.PRBusinessLayer.PRTransactionManagerClass(this);
        case "Solvinor.PRBusinessLayer.PRTransactionData": return new Interop.PRBusinessLayer.PRTransactionDataClass();
        case "Solvinor.JobCost.JCTransactionManager": return new Interop.jcTransaction.JCTransactionManagerClass(this);
        case "Solvinor.JobCost.JCTransactionData": return new Interop.jcTransaction.JCTransactionDataClass();
        default: throw new COMException("Class not registered: " + progId);
      }
    }

    public object CreateObjectEx(Guid clsid, Guid iid)
    {
      if (clsid == typeof(Interop.tsGoldDataConnection.DataConnectionClass).GUID)
        return new Interop.tsGoldDataConnection.DataConnectionClass();
      if (clsid == typeof(Interop.JCCOMBusinessLayer.JCPostFromDesktopClass).GUID)
        throw new COMException("JCCOMBusinessLayer is licensed: no library key has been accepted for it.");
      throw new COMException("Class not registered: " + clsid);
    }
  }
}
