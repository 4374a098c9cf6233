using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;
namespace Sage.Business.Reporting
{
	/// <summary>
	/// Summary description for tsMnuFile.
	/// </summary>
	/// <remarks>
	/// 	<para><c>Comments:</c></para> 
	/// 	<para>This class is Business-Logic COM Abstraction for Access to .MNU Files that
	/// 		are the Custom Application Reports and Inquiries.  These reside in
	/// 		.../Accounting/Report and .../Payroll/Report etc. (pre-2000)
	/// 	</para> 
	///		<para><c>Created:</c> 1/20/2004 11:12:30 AM</para> 
	/// </remarks>
	[ComVisible(false)]
	internal class tsMnuFile:tsInqMnuFile
	{
		protected report_dir_def[] m_rpts;

		public report_dir_def[] Reports
		{
			get { return this.m_rpts; }
		}

		protected override string GetFolderString()
		{
			return "Accounting\\Report";
		}

		protected override string GetFileExtension()
		{
			return ".mnu";
		}

		public tsMnuFile()
		{

		}

		public tsMnuFile(string strFileName)
		{
			this.m_strFileName = strFileName;
		}

		/// <summary>
		/// Summary description for OpenCleanClose.
		/// </summary>
		/// <remarks>
		/// This function will open a file and, for APUSER.MNU, PMUSER.MNU and PRUSER.MNU, keep only the
		/// standard form designs (1099s and lien waivers, 1099-INT, government reporting forms) and write
		/// the file out to an alternate name.
		/// Once the entire file is read, closed and the file handle released, it will replace the original
		/// file with the contents from the alternate name.
		/// </remarks>
		public bool OpenCleanClose(string fileNameAndPath, string menuFileName)
		{
			bool opened = false;
			bool modified = false;
			string newFileNameAndPath = fileNameAndPath.Insert(fileNameAndPath.LastIndexOf("."),"Save");
			for(int i=0;i<5 && !opened;i++)
			{
				try
				{
                    // Make sure everything is clear for editing
                    FileAttributes fileAttributes = File.GetAttributes(fileNameAndPath);

                    // Does the file have the ReadOnly attribute set? If yes, then clear it
                    if ((fileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        // Clear the ReadOnly bit
                        File.SetAttributes(fileNameAndPath, fileAttributes & ~FileAttributes.ReadOnly);
                    }

								using (BinaryReader br = new BinaryReader(new FileStream(fileNameAndPath, FileMode.Open, FileAccess.ReadWrite)))
								{
									using (BinaryWriter bw = new BinaryWriter(new FileStream(newFileNameAndPath,FileMode.Create, FileAccess.Write)))
									{
										hdr_def hdr = new hdr_def(br.ReadBytes(hdr_def.ByteSize));
										br.BaseStream.Seek(hdr_def.ByteSize,SeekOrigin.Begin);
										//heavy logic clean up
										bool[] removeIndex = new bool[hdr.num_designs];
										short intremainder = 0;
										for(int j=0;j<hdr.num_designs;j++)
										{
											report_dir_def rdd = new report_dir_def(br.ReadBytes(report_dir_def.ByteSize));
											string menu = new string(rdd.d_dir.sub_menu).Trim();
											string title = new string(rdd.d_dir.title).Trim();
											if (
												((menuFileName=="APUSER.MNU") && !( (menu == "Forms") && (  (title == "1099s")|| (title == "Lien Waivers") || (title == "Lien Waivers with Detail")   ) ) ) ||
												((menuFileName=="PMUSER.MNU") && !( (menu == "Forms") && (  (title == "1099-INT")  ) ) ) ||
												((menuFileName=="PRUSER.MNU") && !((menu == "Government Reporting") &&  (  (title == "Form 941") || (title == "Form 941 - Schedule B") || (title == "HI Quarterly Form UC-B6A") || (title == "ME Quarterly Form 941 C1-ME") || (title == "OK Quarterly Form OES-3A") || (title == "TX Quarterly Form C-4") || (title == "UT Quarterly Form 3H") || (title == "WA Quarterly Wage Detail 5208B") || (title == "WI Quarterly Form UC-7823"))))
											)
											{
												removeIndex[j] = true;
												intremainder++;
											}
										}

										//if there are items in there that need to be removed, write them back
										if (intremainder < hdr.num_designs)
										{
											short oldnum_designs = hdr.num_designs;
											hdr.num_designs = intremainder;
											int diff = (oldnum_designs-intremainder)*report_dir_def.ByteSize;
											hdr.design_start_byte-=diff;
											hdr.view_start_byte-=diff;

											bw.Write(hdr.HeaderByteArray());
											br.BaseStream.Seek(hdr_def.ByteSize,SeekOrigin.Begin);
											for(int j=0;j<oldnum_designs;j++)
											{
												byte[] theTemp = br.ReadBytes(report_dir_def.ByteSize);
												if (removeIndex[j])
												{
													bw.Write(theTemp);
												}
											}
											bw.Write(br.ReadBytes((int)(br.BaseStream.Length - br.BaseStream.Position)));
											bw.Flush();
											modified = true;
										}
										opened = true;
									}
								}
				}
				catch (IOException)
				{
					//retry 5 times every 500 milliseconds, for a total of 2.5 seconds
					Thread.Sleep(500);
				}
			}

			if (modified)
			{
				System.IO.File.Delete(fileNameAndPath);
				System.IO.File.Move(newFileNameAndPath,fileNameAndPath);
			}
			else
			{
				System.IO.File.Delete(newFileNameAndPath);
			}

			return opened;
		}

		public bool OpenReadClose()
		{
			bool opened = false;
			bool read = false;
			for(int i=0;i<5 && !read;i++)
			{
				try
				{
					if (!opened)
					{
						this.Open(FileMode.Open, FileAccess.Read);
						opened = true;
					}
					this.Read();
					read = true;
				}
				catch (IOException)
				{
					//retry 5 times every 500 milliseconds, for a total of 2.5 seconds
					Thread.Sleep(500);
				}
				catch
				{
					if (opened)
					{
						this.Close();
					}
					throw;
				}
			}
			
			if (opened)
			{
				this.Close();
			}
			return read;
		}

		public void Open(FileMode mode, FileAccess access)
		{
			this.m_fs = new FileStream(this.m_strFileName, mode, access, FileShare.ReadWrite);
		}

		public void Close()
		{
			this.m_fs.Close();
		}

		public void Read()
		{
			BinaryReader br = new BinaryReader(this.m_fs);
			this.m_hdr = new hdr_def(br.ReadBytes(hdr_def.ByteSize));
			br.BaseStream.Seek(hdr_def.ByteSize, SeekOrigin.Begin);
			this.m_rpts = new report_dir_def[this.m_hdr.num_designs];
			for (int i=0; i<this.m_hdr.num_designs; i++)
			{
				report_dir_def rdd = new report_dir_def(br.ReadBytes(report_dir_def.ByteSize));
				this.m_rpts[i]=rdd;
			}
			br.Close();
		}
	}
}
