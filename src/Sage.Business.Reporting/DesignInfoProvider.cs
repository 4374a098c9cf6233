/*
 * Reads design choice summary files into design collections. The base class supplies the common
 * steps: seeding and locating an application's user file through NewFile, and listing installed
 * applications. Subclasses read their own file type in DesignsFromFileAndPath. DesignInfo wraps
 * one design record and trims its fixed character fields. The design list, the file header and the
 * task base id are held by DesignInfoCollection, and AppDesignInfoCollection pairs that collection
 * with an application's abbreviation and name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Runtime.InteropServices;
using Sage.Data.CRE;

namespace Sage.Business.Reporting
{
	/// <summary>
	/// The designs of the applications' design choice summary files (.mnu or .inq): the user file of
	/// an application, seeded from its default file, or any file by path. The installed applications
	/// are those of the applications table with EIS designs, less those added by AddNoEISApp.
	/// </summary>
	[ComVisible(false)]
	public abstract class DesignInfoProvider : IDesignInfoProvider
	{
		/// <summary>
		/// Passed to each collection built afterwards as its TaskBaseId.
		/// </summary>
		private int m_taskOffset;
		/// <summary>
		/// Matched with case-sensitive string equality. Duplicates are harmless.
		/// </summary>
		private List<string> m_noEISApps = new List<string>();

		/// <summary>
		/// Subclasses return their file type. It is used only for user-file checks and names, not
		/// for reading designs.
		/// </summary>
		internal abstract tsInqMnuFile NewFile();

		public abstract IDesignInfoCollection DesignsFromFileAndPath(string fullPathAndFile);

		public int TaskOffset
		{
			get { return this.m_taskOffset; }
			set { this.m_taskOffset = value; }
		}

		public void AddNoEISApp(string appAbbrev)
		{
			this.m_noEISApps.Add(appAbbrev);
		}

		public bool UserFileExists(string appAbbrev)
		{
			return this.NewFile().UserFileExists(appAbbrev);
		}

		public IDesignInfoCollection DesignsFromAppAbbreviation(string appAbbrev)
		{
			tsInqMnuFile file = this.NewFile();
			// Seeds the user file from the default before checking for it; the result is null only
			// if the user file still does not exist.
			file.CreateUserFileFromDefault(appAbbrev);
			if (!file.UserFileExists(appAbbrev))
				return null;
			return this.DesignsFromFileAndPath(file.GetUserFileName(appAbbrev));
		}

		public IAppDesignInfoCollection[] InstalledDesigns()
		{
			List<IAppDesignInfoCollection> installed = new List<IAppDesignInfoCollection>();
			using (tsDbConnection connection = new tsDbConnection())
			{
				// Reads the applications table from the system files, not from the company data
				// folder.
				connection.ConnectionString = "provider=System;dbq=local;uid=;pwd=";
				connection.Open();
				DataTable apps = connection.DataBridge.ExecuteScan("APL_TS_APPLICATIONS", "", null, null, null, null, LockAction.None, "");
				foreach (DataRow app in apps.Rows)
				{
					string abbrev = (string)app["APPL_ABBR"];
					// Skips applications whose EIS flag is false and any abbreviation passed to
					// AddNoEISApp.
					if (!(bool)app["EIS"] || this.m_noEISApps.Contains(abbrev))
						continue;
					IDesignInfoCollection designs = this.DesignsFromAppAbbreviation(abbrev);
					// Applications without a readable design file give null and are left out of
					// the result.
					if (designs != null)
						installed.Add(new AppDesignInfoCollection(abbrev, (string)app["APPL_NAME"], designs));
				}
			}
			return installed.ToArray();
		}
	}

	/// <summary>The report designs of .mnu files.</summary>
	[ComVisible(false)]
	public class MnuDesignProvider : DesignInfoProvider
	{
		internal override tsInqMnuFile NewFile()
		{
			return new tsMnuFile();
		}

		public override IDesignInfoCollection DesignsFromFileAndPath(string fullPathAndFile)
		{
			tsMnuFile file = new tsMnuFile(fullPathAndFile);
			file.OpenReadClose();
			// A file with no report list gives null, while an empty list gives an empty
			// collection.
			if (file.Reports == null)
				return null;
			DesignInfoCollection designs = new DesignInfoCollection(fullPathAndFile, file.HdrDef, this.TaskOffset);
			foreach (report_dir_def report in file.Reports)
				designs.Add(new DesignInfo(report.d_dir, new string(report.path_name).Trim()));
			return designs;
		}
	}

	/// <summary>The inquiry designs of .inq files.</summary>
	[ComVisible(false)]
	public class InqDesignProvider : DesignInfoProvider
	{
		internal override tsInqMnuFile NewFile()
		{
			return new tsInqFile();
		}

		public override IDesignInfoCollection DesignsFromFileAndPath(string fullPathAndFile)
		{
			tsInqFile file = new tsInqFile(fullPathAndFile);
			file.OpenReadClose();
			// Inquiry designs carry no report path, so each gets "".
			if (file.Designs == null)
				return null;
			DesignInfoCollection designs = new DesignInfoCollection(fullPathAndFile, file.HdrDef, this.TaskOffset);
			foreach (design_dir_def design in file.Designs)
				designs.Add(new DesignInfo(design, ""));
			return designs;
		}
	}

	/// <summary>
	/// Read-only view of one design record. Character-array fields are turned into trimmed strings
	/// on every read.
	/// </summary>
	[ComVisible(false)]
	internal class DesignInfo : IDesignInfo
	{
		private design_dir_def m_design;
		private string m_path;

		public DesignInfo(design_dir_def design, string path)
		{
			this.m_design = design;
			this.m_path = path;
		}

		public string Title { get { return new string(this.m_design.title).Trim(); } }
		public int TitleAcceleratorPosition { get { return this.m_design.accel_pos; } }
		public string SubMenu { get { return new string(this.m_design.sub_menu).Trim(); } }
		public int SubMenuAcceleratorPosition { get { return this.m_design.sub_accel_pos; } }
		public string BitmapText { get { return new string(this.m_design.bitmap_text).Trim(); } }
		public int ReportType { get { return this.m_design.report_type; } }
		public string ReportPath { get { return this.m_path; } }
	}

	/// <summary>
	/// The designs in file order, with the header's version and flags and the task base id.
	/// </summary>
	[ComVisible(false)]
	internal class DesignInfoCollection : IDesignInfoCollection
	{
		private List<IDesignInfo> m_designs = new List<IDesignInfo>();
		private string m_fileNameAndPath;
		private hdr_def m_hdr;
		private int m_taskBaseId;

		public DesignInfoCollection(string fileNameAndPath, hdr_def hdr, int taskBaseId)
		{
			this.m_fileNameAndPath = fileNameAndPath;
			this.m_hdr = hdr;
			this.m_taskBaseId = taskBaseId;
		}

		public void Add(IDesignInfo design)
		{
			this.m_designs.Add(design);
		}

		public int Count { get { return this.m_designs.Count; } }
		public IDesignInfo DesignInfo(int index) { return this.m_designs[index]; }
		public IDesignInfo this[int index] { get { return this.m_designs[index]; } }
		public int TaskBaseId { get { return this.m_taskBaseId; } }
		public string FileNameAndPath { get { return this.m_fileNameAndPath; } }
		public string Version { get { return new string(this.m_hdr.version).Trim(); } }
		/// <summary>
		/// Any nonzero header flag reads as true.
		/// </summary>
		public bool ReadOnly { get { return this.m_hdr.read_only != 0; } }
		public bool Processed { get { return this.m_hdr.processed != 0; } }

		public bool Find(string submenu, string title, out IDesignInfo info)
		{
			// Returns the first design whose submenu and title both match exactly, comparing
			// case-sensitively. When none matches, info is null and the result is false.
			info = this.m_designs.Find(delegate(IDesignInfo d) { return d.SubMenu == submenu && d.Title == title; });
			return info != null;
		}

		public IEnumerator GetEnumerator()
		{
			return this.m_designs.GetEnumerator();
		}
	}

	/// <summary>
	/// Binds an application's abbreviation and display name to its designs.
	/// </summary>
	[ComVisible(false)]
	internal class AppDesignInfoCollection : IAppDesignInfoCollection
	{
		private string m_appAbbrev;
		private string m_displayName;
		private IDesignInfoCollection m_designs;

		public AppDesignInfoCollection(string appAbbrev, string displayName, IDesignInfoCollection designs)
		{
			this.m_appAbbrev = appAbbrev;
			this.m_displayName = displayName;
			this.m_designs = designs;
		}

		public string AppAbbrev { get { return this.m_appAbbrev; } }
		public string DisplayName { get { return this.m_displayName; } }
		public IDesignInfoCollection DesignInfoCollection { get { return this.m_designs; } }
	}
}
