using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;

namespace Sage.Data.CRE
{
  /// <summary>
  /// Caches RPCPreview output.
  /// A single instance of this object may be used by multiple StoredProcedureFactory threads simultaneously.
  /// This object is the first in our lowest-level cache chain.
  /// This cache does not need to be cleared after dictionary updates, since the SQL never changes
  /// for any business object.
  /// </summary>
  internal sealed class GeneratedStoredProcedureCache
  {
    static readonly int _cacheLimit = 64;
    
    static GeneratedStoredProcedureCache()
    {
      // if the cacheLimit wasn't explicitly defined, the default will be used
      if ( ConfigurationManager.AppSettings[ "GeneratedStoredProcedureCache-CacheLimit" ] != null )
      {
        // if the value is not parseable, throw an exception
        _cacheLimit = Convert.ToInt32( ConfigurationManager.AppSettings[ "GeneratedStoredProcedureCache-CacheLimit" ],
                                       CultureInfo.InvariantCulture );
      }
    }
    
    Dictionary< String, GeneratedStoredProcedure > _storedProcedures = new Dictionary< string, GeneratedStoredProcedure >();

    private struct GeneratedStoredProcedure
    {
      public DateTime _lastAccessed;
      public string spName;
      public object spContainer;
    }

    /// <summary>
    /// Saves a stored procedure to cache. Removes LRU elements if capacity is exceeded.
    /// </summary>
    /// <param name="storedProcedureText">The text key the generated sp is hashed by.</param>
    /// <param name="name">The name of the generated sp.</param>
    public void Add( String storedProcedureText, String name, object container )
    {
      lock ( this )
      {
        if ( _storedProcedures.Count == _cacheLimit )
        {
          RemoveLeastUsedSP();
        }

        GeneratedStoredProcedure sp = new GeneratedStoredProcedure();
        sp.spName = name;
        sp.spContainer = container;
        sp._lastAccessed = DateTime.Now;

        _storedProcedures[ storedProcedureText ] = sp;
      }
    }

    /// <summary>
    /// Checks if the specified stored procedure is generated
    /// </summary>
    /// <param name="storedProcedureText">The stored procedure to check</param>
    /// <returns>True if found in cache</returns>
    public Boolean HasStoredProcedure( String storedProcedureText )
    {
      lock ( this )
      {
        return _storedProcedures.ContainsKey( storedProcedureText );
      }
    }

    /// <summary>
    /// Retrieves the name of a generated sp
    /// </summary>
    /// <param name="storedProcedureText">The text the sp is keyed by</param>
    /// <returns>The name, not including the package path, of the generated sp</returns>
    public String GetStoredProcedureName( String storedProcedureText )
    {
      lock ( this )
      {
        return _storedProcedures[ storedProcedureText ].spName;
      }
    }

    /// <summary>
    /// Retrieves the container object of a generated sp
    /// </summary>
    /// <param name="storedProcedureText">The text the sp is keyed by</param>
    /// <returns>The container object of the generated sp</returns>
    public Object GetStoredProcedureContainer( String storedProcedureText )
    {
      lock ( this )
      {
        GeneratedStoredProcedure sp = _storedProcedures[ storedProcedureText ];
        sp._lastAccessed = DateTime.Now;
        _storedProcedures[ storedProcedureText ] = sp;
        return sp.spContainer;
      }
    }

    /// <summary>
    /// Removes the least recently used sp from memory. No locks should be needed since 
    /// this is an internal method called only where we already have a lock.
    /// </summary>
    private void RemoveLeastUsedSP()
    {
      DateTime earliestTime = DateTime.MaxValue;
      String keyToRemove = "";
      
      DateTime currentTime = new DateTime();
      foreach ( String key in _storedProcedures.Keys )
      {
        currentTime = _storedProcedures[ key ]._lastAccessed;
        if ( currentTime < earliestTime )
        {
          earliestTime = currentTime;
          keyToRemove = key;
        }
      }
      _storedProcedures.Remove( keyToRemove );
    }
  }
}
