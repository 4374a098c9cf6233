/*
 * Parses and rebuilds the fixed 140-byte header record at the start of a menu file. The
 * constructor reads each field in a set order and width using a running offset, and
 * HeaderByteArray writes the same fields back in the same order, so any layout change must be made
 * in both. tsMnuFile reads ByteSize bytes into an instance, may change num_designs and the start
 * offsets, then writes HeaderByteArray ahead of the kept design records.
 */
using System;
using System.Runtime.InteropServices;

namespace Sage.Business.Reporting
{
	/// <summary>
	/// Summary description for hdr_def.
	/// </summary>
	/// <remarks>
	/// 	<para><c>Comments:</c></para> 
	/// 	<para>This class defines a C# encapsulation of the Header Structure used through out the
	/// 		CMod onion.  <em>If</em> you know the version of the structure, <em>then</em> this
	///			class should be used when reading from binary files.
	/// 	</para> 
	///		<para><c>Created:</c> 1/20/2004 11:40:32 AM</para> 
	/// </remarks>
	[ComVisible(false)]
	internal class hdr_def:binary_data_struct
	{
		private const int INQ_VER_SIZE = 5;
		private const int STD_APPL_NAME_SIZE = 20;
		private const int STD_APPL_VERSION_SIZE = 5;
		private const int STD_REGISTRATION_NAME_SIZE = 30;
		private const int INQ_NAME_SIZE = 30;

		public char[] version;
		private char[] application_name;
		private char[] application_version;
		private char[] registration_name;
		private char[] char_slop;
		private char pack_slop;
		public short num_designs;
		private short num_views;
		public long design_start_byte;
		public long view_start_byte;
		private long total_view_bytes;
		public short read_only;
		private short check_code;
		public short processed;
		private short[] slop;

		// Overloaded constructor.
		public hdr_def(byte[] data)
		{
			// Running byte offset; each field advances it by its own width.
			int i = 0;

			this.version = BytesToChars(data, i, INQ_VER_SIZE+1);
			i += INQ_VER_SIZE+1;
			this.application_name = BytesToChars(data, i, INQ_NAME_SIZE+1);
			i += INQ_NAME_SIZE+1;
			// The application version takes its size plus 3 bytes (8), while the other text fields
			// take their size plus 1.
			this.application_version = BytesToChars(data, i, STD_APPL_VERSION_SIZE+3);
			i += STD_APPL_VERSION_SIZE+3;
			this.registration_name = BytesToChars(data, i, STD_REGISTRATION_NAME_SIZE+1);
			i += STD_REGISTRATION_NAME_SIZE+1;
			this.char_slop = BytesToChars(data, i, INQ_NAME_SIZE+1);
			i += INQ_NAME_SIZE+1;

			// This one byte sits at offset 107, so the numeric fields begin at 108.
			this.pack_slop = Convert.ToChar(data[i]);
			i++;

			this.num_designs = BitConverter.ToInt16(data,i);
			i+=2;
			this.num_views = BitConverter.ToInt16(data,i);
			i+=2;

			// The offsets are held in long fields but stored as 4-byte integers, and
			// HeaderByteArray writes them back as 4 bytes.
			this.design_start_byte = BitConverter.ToInt32(data,i);
			i+=4;
			this.view_start_byte = BitConverter.ToInt32(data,i);
			i+=4;
			this.total_view_bytes = BitConverter.ToInt32(data,i);
			i+=4;

			this.read_only = BitConverter.ToInt16(data,i);
			i+=2;
			this.check_code = BitConverter.ToInt16(data,i);
			i+=2;
			// processed lands at offset 128 (108 + 2 + 2 + 4 + 4 + 4 + 2 + 2), which is the value
			// ProcessedFlagLocation returns.
			this.processed = BitConverter.ToInt16(data,i);
			i+=2;

			// Five trailing shorts fill bytes 130 to 139 and complete the 140-byte record.
			this.slop = new short[INQ_VER_SIZE];
			for (int a = 0;a<INQ_VER_SIZE;a++)
			{
				this.slop[a] = BitConverter.ToInt16(data,i);
				i+=2;
			}
		}

		public static int ByteSize 
		{
			get { return 140; }
		}

		public static int ProcessedFlagLocation
		{
			get { return 128; }
		}

		public byte[] ToByteArray()
		{
			byte[] theArray = new byte[ByteSize];

			return theArray;
		}

		/// <summary>
		/// Writes the fields in the constructor's exact layout, so changed counts and offsets are
		/// saved while every other field round-trips unchanged. It needs slop to be filled, which
		/// the constructor does.
		/// </summary>
		public byte[] HeaderByteArray()
		{
			byte[] theArray = new byte[ByteSize];

			int i = 0;
			StringToBytes(this.version, INQ_VER_SIZE+1, theArray, i);
			i += INQ_VER_SIZE+1;
			StringToBytes(this.application_name, INQ_NAME_SIZE+1, theArray, i);
			i += INQ_NAME_SIZE+1;
			StringToBytes(this.application_version, STD_APPL_VERSION_SIZE+3, theArray, i);
			i += STD_APPL_VERSION_SIZE+3;
			StringToBytes(this.registration_name, STD_REGISTRATION_NAME_SIZE+1, theArray, i);
			i += STD_REGISTRATION_NAME_SIZE+1;
			StringToBytes(this.char_slop, INQ_NAME_SIZE+1, theArray, i);
			i += INQ_NAME_SIZE+1;

			CharToBytes(this.pack_slop, theArray, i);
			i++;

			ShortToBytes(this.num_designs, theArray, i);
			i+=2;
			ShortToBytes(this.num_views, theArray, i);
			i+=2;

			LongToBytes(this.design_start_byte, theArray, i);
			i+=4;
			LongToBytes(this.view_start_byte, theArray, i);
			i+=4;
			LongToBytes(this.total_view_bytes, theArray, i);
			i+=4;

			ShortToBytes(this.read_only, theArray, i);
			i+=2;
			ShortToBytes(this.check_code, theArray, i);
			i+=2;
			ShortToBytes(this.processed, theArray, i);
			i+=2;
			for (int a = 0;a<INQ_VER_SIZE;a++)
			{
				ShortToBytes(this.slop[a], theArray, i);
				i+=2;
			}


			return theArray;
		}
	}
}
