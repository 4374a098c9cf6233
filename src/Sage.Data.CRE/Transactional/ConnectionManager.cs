/*
 * Keeps a process-wide registry of data connections, grouped by upper-cased database qualifier, so
 * that one connection can ask all others on the same database to reset their caches. Each
 * operation locks the shared table before touching it, and null connections are ignored.
 */
using System;
using System.Collections;

namespace Sage.Data.CRE.Transactional
{
	public class ConnectionManager
	{
		static Hashtable _connections = new Hashtable();

		public static void AddConnection( IDataConnection conn )
		{
			if ( conn != null )
			{
				string qualifier = conn.DatabaseQualifier.ToUpper();
				lock( _connections )
				{
					ArrayList conns = _connections[qualifier] as ArrayList;
					if ( conns == null )
					{
						conns = new ArrayList();
						_connections.Add( qualifier, conns );
					}
					// A connection is kept at most once per qualifier, so adding it again changes
					// nothing.
					if ( !conns.Contains( conn ) )
					{
						conns.Add( conn );
					}
				}
			}

		}

        public static void RemoveConnection(IDataConnection conn)
        {
            if ( conn != null )
            {
                string qualifier = conn.DatabaseQualifier.ToUpper();
                lock( _connections )
                {
                    ArrayList conns = _connections[qualifier] as ArrayList;
                    // Removing leaves the qualifier's list registered, even when it becomes empty.
                    if ( conns != null && conns.Contains(conn) )
                    {
                        conns.Remove(conn);
                    }
                }
            }
        }

		public static void ResetRelatedConnections( IDataConnection conn )
		{
			if( conn != null )
			{
				string qualifier = conn.DatabaseQualifier.ToUpper();
				lock(_connections)
				{
					ArrayList conns = _connections[qualifier] as ArrayList;
					if ( conns != null )
					{
						foreach( IDataConnection c in conns )
						{
							// The calling connection is skipped, and connections lacking
							// ICacheCoherencyControl are left alone.
							if ( ( c is ICacheCoherencyControl ) && ( c != conn ) )
								( c as ICacheCoherencyControl ).Reset();
						}
					}
				}
			}
		}
	}
}
