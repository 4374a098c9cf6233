namespace Sage.Data.CRE.Transactional {
	/// <summary>
	/// Class that represents the overall CRE dictionary/directory file.
	/// </summary>
	/// <remarks>
	/// The CRE does not actually use this file and there is no read/write access to it.
	/// This class is simply here for completeness, should a need ever arise to need access to it.
	/// </remarks>
	internal class DirFile {
		#region Constructor
		public DirFile() {
		}
		#endregion
		#region Public Methods
		#endregion
	}
}
