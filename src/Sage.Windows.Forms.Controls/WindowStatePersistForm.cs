/*
 * Restores a form's saved location, and optionally its client size, when its window handle is
 * created, and saves them again when it closes, both through FormStatePersist. Saved values are
 * keyed by the form's Name plus the optional instance ID, so two instances of one form class with
 * different IDs keep separate positions. Subclasses can store their own string values under the
 * same key through the protected get and set helpers, each of which opens, uses and closes its own
 * StateSerializer.
 */
namespace Sage.Windows.Forms.Controls 
{
	using System;
	using System.Windows.Forms;

	/// <summary>
	/// Form that restores and saves its position and size in persistent storage.
	/// </summary>
	public class WindowStatePersistForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Default constructor.
		/// </summary>
		public WindowStatePersistForm()
		{
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
		}

		/// <summary> 
		/// Constructor.
		/// </summary>
		/// <param name="instanceId">The instance ID used to identify the serialized property store.</param>
		public WindowStatePersistForm(string instanceId) : this()
		{
			_instanceId = instanceId;
		}

		/// <summary>
		/// Initializes form position and size on window handle creation.
		/// </summary>
		/// <param name="e">EventArg</param>
		protected override void OnHandleCreated(System.EventArgs e)
		{
			// Runs before the window is first shown, so a restored location takes effect before
			// display; StoreSize must already be set by then to skip restoring the size.
			FormStatePersist.LoadWindowPosition(this, _instanceId, StoreSize);
			base.OnHandleCreated(e);
		}
		
		/// <summary>
		/// Saves form position and size on window close.
		/// </summary>
		/// <param name="e">EventArg</param>
		protected override void OnClosed(System.EventArgs e)
		{
			FormStatePersist.SaveWindowPosition(this, _instanceId, StoreSize);
			base.OnClosed(e);
		}

		/// <summary>
		/// Saves the property value to a persistent storage using StateSerializer class.
		/// </summary>
		/// <param name="propertyName">The name of the property to save its value.</param>
		/// <param name="val">The value to save.</param>
		protected virtual void SetPersistentProperty(string propertyName, string val)
		{
			// Uses the same Name and instance ID as the window position, so custom properties sit
			// in the same store as the position entries.
			StateSerializer serializer = new StateSerializer(this.Name, _instanceId);

			serializer.WriteProperty(propertyName, val);
			serializer.Save();

			serializer.Close();
		}

		/// <summary>
		/// Gets the value of the given property from persistent storage.
		/// </summary>
		/// <param name="propertyName">The name of the property to read.</param>
		/// <returns>The value of the property, or null if the property does not exist.</returns>
		protected virtual string GetPersistentProperty(string propertyName)
		{
			StateSerializer serializer = new StateSerializer(this.Name, _instanceId);

			string val = serializer.ReadProperty(propertyName);

			serializer.Close();

			return val;
		}

		#region Private data members

		private string _instanceId;
		private bool _storeSize = true;
        #endregion

        #region Public and Protected Properties

        protected bool StoreSize
		{
			get { return _storeSize; }
			set { _storeSize = value; }
		}
		
		#endregion
    }
}
