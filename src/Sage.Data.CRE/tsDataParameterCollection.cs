using System;
using System.ComponentModel;
using System.Data;


namespace Sage.Data.CRE
{
	/// <summary>
	///	This class is a typed implementation of the Collections.CollectionBase class.
	///	It is used to carry out metadata manipulation of Estimating database objects, such as
	///	tables and fields.
	/// </summary>
	/// <remarks></remarks>
	[ListBindable(false)]
    public class tsDataParameterCollection : System.Data.IDataParameterCollection
    {
        private System.Collections.ArrayList _values = new System.Collections.ArrayList();

		#region IDataParameterCollection
		/// <summary>
		/// Retrieves the tsDbDataParameter located with the supplied name.
		/// </summary>
		/// <remarks></remarks>
		object System.Data.IDataParameterCollection.this[string parameterName]
		{
			get
			{
				int index				= GetIndex(parameterName);
				return this._values[index];
			}

			set
			{
				int idx					= GetIndex(parameterName);
				if (idx == -1)
				{
					this._values.Add(value);
				}
				else
				{
					this._values[idx]	= value;
				}
			}
		}

		/// <summary>
		/// Makes a paremeter name the selected parameter and then removes it.
		/// </summary>
        /// <param name="parameterName"></param>
		/// <remarks>Internal</remarks>
		void System.Data.IDataParameterCollection.RemoveAt(string parameterName)
		{
			int index                   = this.GetIndex(parameterName);
			this._values.RemoveAt(index);
		}

		/// <summary>
		/// Determines if the selected parameter name exists.
		/// </summary>
        /// <param name="parameterName"></param>
        /// <returns></returns>
		/// <remarks></remarks>
		bool System.Data.IDataParameterCollection.Contains(string parameterName)
		{
			int idx					= this.GetIndex(parameterName);
			return (idx != -1);
		}
		
		/// <summary>
		/// Returns the index associated with the selected parameter name.
		/// </summary>
        /// <param name="parameterName"></param>
        /// <returns></returns>
		/// <remarks></remarks>
		int System.Data.IDataParameterCollection.IndexOf(string parameterName)
		{
			return this.GetIndex(parameterName);
		}
		#endregion // IDataParameterCollection
		
		
		/// <summary>
		/// 
		/// </summary>
		/// <remarks></remarks>
		protected System.Collections.ArrayList List
		{
			get
			{
				return this._values;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <remarks></remarks>
		public void Clear()
		{
			this._values.Clear();
		}

		/// <summary>
		/// Adds a new parameter 
		/// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
		/// <remarks></remarks>
		public tsDbDataParameter Add(tsDbDataParameter param)
		{
			this._values.Add(param);
			return param;
		}

		/// <summary>
		/// Adds a range of parameters to the collection. Useful for cloning or copying parameters.
		/// </summary>
        /// <param name="parameters"></param>
		/// <remarks></remarks>
		public void AddRange(tsDbDataParameter[] parameters)
		{
			foreach(tsDbDataParameter param in parameters)
			{ 
				this._values.Add(param);
			}
		}

       	/// <summary>
		/// Retrieves the tsDbDataParameter with the supplied name.
		/// </summary>
		/// <remarks></remarks>
		public tsDbDataParameter this[string parameterName]
		{
			get
			{
				int index						= this.GetIndex(parameterName);
				if (index == -1)
				{
					throw new tsDbDataParameterException(string.Format(
						"{0} not found.  Did you forget the @?", parameterName));
				}
				return (tsDbDataParameter)this._values[index];
			}
			set
			{
				int idx							= this.GetIndex(parameterName);
				if (idx == -1)
				{
					this._values.Add(value);
				}
				else
				{
					this._values[idx]			= value;
				}
			}
		}

		#region IList
		bool System.Collections.IList.IsReadOnly
		{
			get
			{
				return false;
			}
		}

		object System.Collections.IList.this[int index]
		{
			get
			{
				// If the index is valid return the element, otherwise return null.
				if (index < 0 || index >= this._values.Count)
				{
					return null;
				}
				else
				{
					return this._values[index];
				}
			}
			set
			{
				// If the index is valid, replace that value,
				// otherwise ignore the assignment.
				if (index < 0 || index >= this._values.Count)
				{
					return;
				}
				else
				{
					this._values[index]		= value;
				}
			}
		}

		void System.Collections.IList.RemoveAt(int index)
		{
			// If the index is valid, remove the item, otherwise
			// ignore the request.
			if (index < 0 || index >= this._values.Count)
			{
				return;
			}
			else
			{
				this._values.RemoveAt(index);
			}
		}

		void System.Collections.IList.Insert(int index, object value)
		{
			this._values.Insert(index, value);
		}

		void System.Collections.IList.Remove(object value)
		{
			this._values.Remove(value);
		}

		bool System.Collections.IList.Contains(object value)
		{
			return this._values.Contains(value);
		}

		void System.Collections.IList.Clear()
		{
			this._values.Clear();
		}

		int System.Collections.IList.IndexOf(object value)
		{
			return this._values.IndexOf(value);
		}

		int System.Collections.IList.Add(object value)
		{
			return this._values.Add(value);
		}

		bool System.Collections.IList.IsFixedSize
		{
			get
			{
				return false;
			}
		}


		#endregion // IList

		#region ICollection

		/// <summary>
		/// 
		/// </summary>
		/// <remarks></remarks>
		public bool IsSynchronized
		{
			get
			{
				return this._values.IsSynchronized;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <remarks></remarks>
		public int Count
		{
			get
			{
				return this._values.Count;
			}
		}

		/// <summary>
		/// 
		/// </summary>
		/// <remarks></remarks>
		public void CopyTo(Array array, int index)
		{
			_values.CopyTo(array, index);
		}

		/// <summary>
		/// 
		/// </summary>
		/// <remarks></remarks>
		public object SyncRoot
		{
			get
			{
				return this._values.SyncRoot;
			}
		}
		#endregion // ICollection

		#region IEnumerable
		/// <summary>
		/// 
		/// </summary>
		/// <remarks></remarks>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return this._values.GetEnumerator();
		}
		#endregion // IEnumerable

		#region Helper Methods

		/// <summary>
		/// 
		/// </summary>
        /// <param name="parameterName"></param>
        /// <returns></returns>
		/// <remarks></remarks>
		private int GetIndex(string parameterName)
		{
			// We have to use the .NET ArrayList because I don't know the type at design-time
			// since types here don't map directly to true SQL types.
			for(int i = 0; i < this._values.Count; i++)
			{
				// Find parameter where names match
				IDataParameter param		= (IDataParameter)this._values[i];
				if (param.ParameterName == parameterName)
				{
					return i;
				}
			}
			// Not found condition
			return -1;
		}
		#endregion Helper Methods
	}
}
