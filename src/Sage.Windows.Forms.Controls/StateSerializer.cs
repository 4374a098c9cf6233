/*
 * Wraps a NamedPropertyStorage for one store name and prefixes every property name with the
 * instance and scope IDs, so several instances can share a store without colliding. Callers create
 * one, read or write, call Save after writing, and call Close to dispose the storage.
 */
namespace Sage.Windows.Forms.Controls 
{
	using System.Diagnostics.CodeAnalysis;
	using Sage.IO;

	/// <summary>
	/// Defines mechanisms for serializing state properties.
	/// </summary>
	internal sealed class StateSerializer 
	{
		internal StateSerializer(string storeName) : this(storeName, null) {}
		internal StateSerializer(string storeName, string instanceId) : this(storeName, instanceId, null) {}
		internal StateSerializer(string storeName, string instanceId, string scopeId) 
		{
			_propertyPrefix = CreatePropertyPrefix(instanceId, scopeId);
			_storage = new NamedPropertyStorage(storeName, SavePolicy.Implicit);
		}

        internal void WriteProperty(string prop, string val) 
		{
            _storage.WriteProperty( BuildPropName(prop), val);
        }
        
        internal string ReadProperty(string prop) 
		{
            return _storage.ReadProperty(BuildPropName(prop));
        }
        
        internal void Save() 
		{
			_storage.Save();
        }

        internal void Close() 
		{
			_storage.Dispose();
        }

		#region Private methods
		private static string CreatePropertyPrefix(string instanceId, string scopeId)
		{
			string prefix = string.Empty;

			if (instanceId != null && instanceId.Length > 0)
				prefix = instanceId;
			
			if (scopeId != null && scopeId.Length > 0)
				prefix = (prefix.Length > 0) ? (prefix + ":" + scopeId) : scopeId;

			return prefix;
		}

		private string BuildPropName(string propName) 
		{
			if (_propertyPrefix.Length > 0) 
            {
				// For example, the prefix Main turns Location.X into Main:Location.X; with no
				// prefix, names pass through unchanged.
				return _propertyPrefix + ":" + propName;
			}
			return propName;
		}

		private string _propertyPrefix = string.Empty;
		#endregion

		#region Private data members
		private NamedPropertyStorage _storage = null;
		#endregion
    }
}
