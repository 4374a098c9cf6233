using System.Runtime.InteropServices;

namespace Sage.Business.Reporting
{
	/// <summary>
	/// Summary description for report_dir_def.
	/// </summary>
	/// <remarks>
	/// 	<para><c>Comments:</c></para> 
	/// 	<para>This class defines a C# encapsulation of the report_dir_def Structure used through out the
	/// 		CMod onion.  <em>If</em> you know the version of the structure, <em>then</em> this
	///			class should be used when reading from binary files.
	/// 	</para> 
	///		<para><c>Created:</c> 1/20/2004 11:39:18 AM</para> 
	/// </remarks>
	[ComVisible(false)]
	internal class report_dir_def:binary_data_struct
	{
		private const int INQ_FILENAME_MAX = 255;	/* maximum part of Path-Name */

		public design_dir_def d_dir;
		public char[] path_name;

		/// <summary>
		/// Overloaded constructor.
		/// </summary>
		/// <param name="data">A byte array representing the bytes that will be loaded into
		///		a instance of report_dir_def.</param>
		public report_dir_def(byte[] data)
		{
			this.d_dir = new design_dir_def(data);
			int i = design_dir_def.ByteSize;
			this.path_name = BytesToChars(data,i,INQ_FILENAME_MAX+1);		
			
		}

		public static int ByteSize 
		{
			get 
			{
				return design_dir_def.ByteSize+INQ_FILENAME_MAX+1; 
			}
		}

		public byte[] ReportByteArray()
		{
			byte[] theArray = new byte[256];

			int i = 0;

			StringToBytes(this.path_name, INQ_FILENAME_MAX+1, theArray, i);
		
			return theArray;
		}

	}
}
