using System;
using System.Runtime.InteropServices;

namespace Sage.Business.Reporting
{
	/// <summary>
	/// Summary description for design_dir_def.
	/// </summary>
	/// <remarks>
	/// 	<para><c>Comments:</c></para> 
	/// 	<para>This class defines a C# encapsulation of the design_dir_def Structure used through out the
	/// 		CMod onion.  <em>If</em> you know the version of the structure, <em>then</em> this
	///			class should be used when reading from binary files.
	/// 	</para> 
	///		<para><c>Created:</c> 1/20/2004 11:38:05 AM</para> 
	/// </remarks>
	[ComVisible(false)]
	internal class design_dir_def:binary_data_struct
	{
		private const int INQ_NAME_SIZE = 30;
		private const int SEC_OPER_SIZE = 8;

		public char[] title;
		public char[] sub_menu;
		public char[] bitmap_text;
		public char pack_slop;
		public short accel_pos;
		public short sub_accel_pos;
		public ushort generation;
		public long design_start;
		public long design_size;
		public short no_export;
		public short ts_original;
		public short report_type;
		public short default_tool_button;
		public short slop3;
		public short slop2;
		public short slop1;

		/// <summary>
		/// Overloaded constructor.
		/// </summary>
		/// <param name="data">A byte array representing the bytes that will be loaded into
		///		a instance of design_dir_def.</param>
		public design_dir_def(byte[] data)
		{
			int i = 0;

			this.title = BytesToChars(data,i,INQ_NAME_SIZE+1);
			i += INQ_NAME_SIZE+1;
			this.sub_menu = BytesToChars(data,i,INQ_NAME_SIZE+1);
			i += INQ_NAME_SIZE+1;
			this.bitmap_text = BytesToChars(data,i,SEC_OPER_SIZE+1);
			i += SEC_OPER_SIZE+1;
		
			this.pack_slop = Convert.ToChar(data[i]);
			i++;
		
			this.accel_pos = BitConverter.ToInt16(data,i);
			i+=2;
			this.sub_accel_pos = BitConverter.ToInt16(data,i);
			i+=2;
			this.generation =  BitConverter.ToUInt16(data,i);
			i+=2;
		
			this.design_start = BitConverter.ToInt32(data,i);
			i+=4;
			this.design_size = BitConverter.ToInt32(data,i);
			i+=4;
		
			this.no_export = BitConverter.ToInt16(data,i);
			i+=2;
			this.ts_original = BitConverter.ToInt16(data,i);
			i+=2;
			this.report_type = BitConverter.ToInt16(data,i);
			i+=2;
			this.default_tool_button = BitConverter.ToInt16(data, i);
			i+=2;
			this.slop3 = BitConverter.ToInt16(data,i);
			i+=2;
			this.slop2 = BitConverter.ToInt16(data,i);
			i+=2;
			this.slop1 = BitConverter.ToInt16(data,i);
			i+=2;
		}

		public static int ByteSize 
		{
			get { return 100; }
		}


		public byte[] DesignByteArray()
		{
			byte[] theArray = new byte[ByteSize];
			int i = 0;

			StringToBytes(this.title, INQ_NAME_SIZE+1, theArray, i);
			i += INQ_NAME_SIZE+1;
			StringToBytes(this.sub_menu, INQ_NAME_SIZE+1, theArray, i);
			i += INQ_NAME_SIZE+1;
			StringToBytes(this.bitmap_text, SEC_OPER_SIZE+1, theArray, i);
			i += SEC_OPER_SIZE+1;

			CharToBytes(this.pack_slop, theArray, i);
			i++;
		
			ShortToBytes(this.accel_pos, theArray, i);
			i+=2;
			ShortToBytes(this.sub_accel_pos, theArray, i);
			i+=2;
			ShortToBytes((short)this.generation, theArray, i);
			i+=2;
		
			LongToBytes(this.design_start, theArray, i);
			i+=4;
			LongToBytes(this.design_size, theArray, i);
			i+=4;

			ShortToBytes(this.no_export, theArray, i);
			i+=2;
			ShortToBytes(this.ts_original, theArray, i);
			i+=2;
			ShortToBytes(this.report_type, theArray, i);
			i+=2;
			ShortToBytes(this.default_tool_button, theArray, i);
			i+=2;
			ShortToBytes(this.slop3, theArray, i);
			i+=2;
			ShortToBytes(this.slop2, theArray, i);
			i+=2;
			ShortToBytes(this.slop1, theArray, i);
			i+=2;


			return theArray;
		}

	}
}
