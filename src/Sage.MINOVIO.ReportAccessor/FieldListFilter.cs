/*
 * Builds two fixed lists that name, for many record types of several modules, the column holding a
 * job or a vendor, for use in job or vendor filters. Each derived class fills its list entirely in
 * its constructor by calling the inherited AddField once per record type, passing a record
 * identifier and a field identifier. The DescriptionModeEnum argument picks, on every call alike,
 * between terse code names and readable names, so one instance holds a single naming style. Each
 * class carries its own private copy of the same name-choosing helper.
 */
using Sage.Data;

namespace Sage.MINOVIO.ReportAccessor
{
	#region FieldList
	/// <summary>
	/// Job list: every entry's second argument names a job field, either a code such as ODJCJOB or
	/// a readable name that is Job for all entries but two, which use JC_Job and New_JC_Job.
	/// </summary>
	internal class FieldListForJobFilter : FieldListForFilter
	{
		/// <summary>
		/// The prefix before each record name is concatenated outside the helper, so it is the same
		/// in both modes; only the record and field parts switch between code and readable form.
		/// </summary>
		public FieldListForJobFilter(DescriptionModeEnum descMode)
		{
			// Worked example: with DescriptionModeEnum.Code this adds the pair API_RECORD_2 and
			// ODJCJOB; with any other mode it adds API_DISTRIBUTION and Job.
			AddField("API_"		+ GetFieldDescription(descMode, "RECORD_2", "DISTRIBUTION")  ,			GetFieldDescription(descMode, "ODJCJOB", "Job")		);
			AddField("API_"		+ GetFieldDescription(descMode, "RECORD_13", "INVOICE_LW_QUICK_RECEIVE") ,			GetFieldDescription(descMode, "QRJOB", "Job")		);
		
			AddField("APL_"		+ GetFieldDescription(descMode, "RECORD_1", "LIEN_WAIVER")  ,			GetFieldDescription(descMode, "LJOB", "Job")			);
			// Same record and field names as the API_ distribution entry above, under a different
			// prefix, so the two stay distinct in either naming mode.
			AddField("APM_"		+ GetFieldDescription(descMode, "RECORD_2", "DISTRIBUTION")  ,			GetFieldDescription(descMode, "ODJCJOB", "Job")		);
			// One prefix can contribute several entries, one per record, and the record numbers
			// are not contiguous: ARA_ uses 1 to 3, while JCM_ uses 1 to 5, 9 to 15, 20 to 24 and
			// 30 to 32. A record number missing here has no job entry in this list.
			AddField("ARA_"		+ GetFieldDescription(descMode, "RECORD_1", "STATUS")  ,			GetFieldDescription(descMode, "SCJOB", "Job")			);
			AddField("ARA_"		+ GetFieldDescription(descMode, "RECORD_2", "ACTIVITY")  ,			GetFieldDescription(descMode, "AJOB", "Job")			);
			AddField("ARA_"		+ GetFieldDescription(descMode, "RECORD_3", "DISTRIBUTION")  ,			GetFieldDescription(descMode, "RJOB", "Job")			);
			AddField("ARM_"		+ GetFieldDescription(descMode, "RECORD_5", "CORRESPONDENCE")  ,			GetFieldDescription(descMode, "CCJOB", "Job")			);
			AddField("ART_"		+ GetFieldDescription(descMode, "RECORD_1", "TRANSACTION")  ,			GetFieldDescription(descMode, "TJOB", "Job")			);
			AddField("BLI_"		+ GetFieldDescription(descMode, "RECORD_8", "ITEM")  ,			GetFieldDescription(descMode, "IIJOB", "Job")			);
			AddField("BLI_"		+ GetFieldDescription(descMode, "RECORD_9", "QB_SALES_TAX")  ,			GetFieldDescription(descMode, "QBTJOB", "Job")		);
			AddField("BLS_"		+ GetFieldDescription(descMode, "RECORD_3", "RATE_TABLE_DETAIL")  ,			GetFieldDescription(descMode, "RDJOB", "Job")			);
			AddField("BLT_"		+ GetFieldDescription(descMode, "RECORD_1", "TRANSACTION")  ,			GetFieldDescription(descMode, "TJOB", "Job")			);
			AddField("BLW_"		+ GetFieldDescription(descMode, "RECORD_1", "WORKINPROGRESS")  ,			GetFieldDescription(descMode, "WJOB", "Job")			);
			AddField("CNC_"		+ GetFieldDescription(descMode, "RECORD_10", "CONTRACT_ITEM") ,			GetFieldDescription(descMode, "IIJOB", "Job")			);
			AddField("CNT_"		+ GetFieldDescription(descMode, "RECORD_2", "TRANSACTION")  ,			GetFieldDescription(descMode, "TJOB", "Job")			);
			AddField("EQM_"		+ GetFieldDescription(descMode, "RECORD_1", "EQUIPMENT")  ,			GetFieldDescription(descMode, "EJOB", "Job")			);
			// EQS_ appears twice, with different record numbers and different field codes (RREJOB
			// and CREJOB).
			AddField("EQS_"		+ GetFieldDescription(descMode, "RECORD_5", "REVENUE_RATE_ENTRY")  ,			GetFieldDescription(descMode, "RREJOB", "Job")		);
			AddField("EQS_"		+ GetFieldDescription(descMode, "RECORD_7", "COST_RATE_ENTRY")  ,			GetFieldDescription(descMode, "CREJOB", "Job")		);
			AddField("EQT_"		+ GetFieldDescription(descMode, "RECORD_1", "TRANSACTION")  ,			GetFieldDescription(descMode, "TJCJOB", "Job")		);
			AddField("GLT_"		+ GetFieldDescription(descMode, "RECORD_1", "TRANSACTION")  ,			GetFieldDescription(descMode, "TJOB", "Job")			);
			// The readable field name here is JC_Job rather than Job, so code matching on readable
			// names must not assume Job for every entry.
			AddField("IAI_"		+ GetFieldDescription(descMode, "RECORD_1", "ISSUE")  ,			GetFieldDescription(descMode, "JCJOB", "JC_Job")			);
			// Code and readable field names differ here only in case, JOB against Job.
			AddField("JCM_"		+ GetFieldDescription(descMode, "RECORD_1", "JOB")  ,			GetFieldDescription(descMode, "JOB", "Job")			);
			AddField("JCM_"		+ GetFieldDescription(descMode, "RECORD_2", "EXTRA")  ,			GetFieldDescription(descMode, "XJOB", "Job")			);
			AddField("JCM_"		+ GetFieldDescription(descMode, "RECORD_3", "COST_CODE")  ,			GetFieldDescription(descMode, "PJOB", "Job")			);
			AddField("JCM_"		+ GetFieldDescription(descMode, "RECORD_4", "CATEGORY")  ,			GetFieldDescription(descMode, "CJOB", "Job")			);
			AddField("JCM_"		+ GetFieldDescription(descMode, "RECORD_5", "DRAW")  ,			GetFieldDescription(descMode, "RJOB", "Job")			);
			AddField("JCM_"		+ GetFieldDescription(descMode, "RECORD_9", "CHANGE_ORDER")  ,			GetFieldDescription(descMode, "OJOB", "Job")			);
			AddField("JCM_"		+ GetFieldDescription(descMode, "RECORD_10", "CHANGE_ORDER_ITEM") ,			GetFieldDescription(descMode, "OIJOB", "Job")			);
			AddField("JCM_"		+ GetFieldDescription(descMode, "RECORD_11", "CHANGE_ORDER_ITEM_DETAIL") ,			GetFieldDescription(descMode, "ODJOB", "Job")			);
			AddField("JCM_"		+ GetFieldDescription(descMode, "RECORD_12", "COMMITMENT") ,			GetFieldDescription(descMode, "SJOB", "Job")			);
			AddField("JCM_"		+ GetFieldDescription(descMode, "RECORD_13", "COMMITMENT_ITEM") ,			GetFieldDescription(descMode, "IJOB", "Job")			);
			AddField("JCM_"		+ GetFieldDescription(descMode, "RECORD_14", "COMMITMENT_CO") ,			GetFieldDescription(descMode, "UJOB", "Job")			);
			AddField("JCM_"		+ GetFieldDescription(descMode, "RECORD_15", "COMMITMENT_CO_ITEM") ,			GetFieldDescription(descMode, "UIJOB", "Job")			);
			AddField("JCM_"		+ GetFieldDescription(descMode, "RECORD_20", "JOB_CUSTOM_FIELDS") ,			GetFieldDescription(descMode, "JUJOB", "Job")			);
			AddField("JCM_"		+ GetFieldDescription(descMode, "RECORD_21", "EXTRA_CUSTOM_FIELDS") ,			GetFieldDescription(descMode, "XUJOB", "Job")			);
			AddField("JCM_"		+ GetFieldDescription(descMode, "RECORD_22", "COST_CODE_CUSTOM_FIELDS") ,			GetFieldDescription(descMode, "PUJOB", "Job")			);
			AddField("JCM_"		+ GetFieldDescription(descMode, "RECORD_23", "CATEGORY_CUSTOM_FIELDS") ,			GetFieldDescription(descMode, "CUJOB", "Job")			);
			AddField("JCM_"		+ GetFieldDescription(descMode, "RECORD_24", "CHANGE_ORDER_CUSTOM_FIELDS") ,			GetFieldDescription(descMode, "OUJOB", "Job")			);
			AddField("JCM_"		+ GetFieldDescription(descMode, "RECORD_30", "LIEN_WAIVER") ,			GetFieldDescription(descMode, "LWJOB", "Job")			);
			AddField("JCM_"		+ GetFieldDescription(descMode, "RECORD_31", "CERTIFIED_REPORT") ,			GetFieldDescription(descMode, "CRJOB", "Job")			);
			AddField("JCM_"		+ GetFieldDescription(descMode, "RECORD_32", "JOB_MISC_COMPLIANCE") ,			GetFieldDescription(descMode, "MCJOB", "Job")			);
			AddField("JCT_"		+ GetFieldDescription(descMode, "RECORD_1", "TRANSACTION")  ,			GetFieldDescription(descMode, "TJOB", "Job")			);
			// The JCZ_ entries reuse the field codes of the JCM_ job, extra, cost code, category,
			// draw and change order records (JOB, XJOB, PJOB, CJOB, RJOB, OJOB, OIJOB), but the
			// last two carry record numbers 6 and 7 here against 9 and 10 under JCM_.
			AddField("JCZ_"		+ GetFieldDescription(descMode, "RECORD_1", "JOB_ISSUE")  ,			GetFieldDescription(descMode, "JOB", "Job")			);
			AddField("JCZ_"		+ GetFieldDescription(descMode, "RECORD_2", "EXTRA_ISSUE")  ,			GetFieldDescription(descMode, "XJOB", "Job")			);
			AddField("JCZ_"		+ GetFieldDescription(descMode, "RECORD_3", "COST_CODE_ISSUE")  ,			GetFieldDescription(descMode, "PJOB", "Job")			);
			AddField("JCZ_"		+ GetFieldDescription(descMode, "RECORD_4", "CATEGORY_ISSUE")  ,			GetFieldDescription(descMode, "CJOB", "Job")			);
			AddField("JCZ_"		+ GetFieldDescription(descMode, "RECORD_5", "DRAW_ISSUE")  ,			GetFieldDescription(descMode, "RJOB", "Job")			);
			AddField("JCZ_"		+ GetFieldDescription(descMode, "RECORD_6", "CHANGE_ORDER_ISSUE")  ,			GetFieldDescription(descMode, "OJOB", "Job")			);
			AddField("JCZ_"		+ GetFieldDescription(descMode, "RECORD_7", "CHANGE_ORDER_ITEM_ISSUE")  ,			GetFieldDescription(descMode, "OIJOB", "Job")			);
			AddField("PJD_"		+ GetFieldDescription(descMode, "RECORD_18", "CHANGE_REQUEST") ,			GetFieldDescription(descMode, "CEJOB", "Job")			);
			AddField("PJD_"		+ GetFieldDescription(descMode, "RECORD_19", "CHANGE_REQUEST_DETAIL") ,			GetFieldDescription(descMode, "CDJOB", "Job")			);
			AddField("PJD_"		+ GetFieldDescription(descMode, "RECORD_20", "ADDON") ,			GetFieldDescription(descMode, "AJOB", "Job")			);
			AddField("PJD_"		+ GetFieldDescription(descMode, "RECORD_22", "CHANGE_ORDER") ,			GetFieldDescription(descMode, "COJOB", "Job")			);
			// The field code here is CCJOBID, which differs in form from the other codes, so field
			// codes cannot be derived from the record name and must be kept exactly as written.
			AddField("PJD_"		+ GetFieldDescription(descMode, "RECORD_24", "COMMITMENT_CO") ,			GetFieldDescription(descMode, "CCJOBID", "Job")		);
			AddField("PJD_"		+ GetFieldDescription(descMode, "RECORD_25", "COMMITMENT_CO_DETAIL") ,			GetFieldDescription(descMode, "CCDJOB", "Job")		);
			AddField("PJF_"		+ GetFieldDescription(descMode, "RECORD_1", "FIELD_REPORT")  ,			GetFieldDescription(descMode, "FRJOB", "Job")			);
			// The code-mode field name JNUM does not contain JOB; in readable mode this entry
			// still gives PJM_JOB and Job.
			AddField("PJM_"		+ GetFieldDescription(descMode, "RECORD_1", "JOB")  ,			GetFieldDescription(descMode, "JNUM", "Job")			);
			AddField("PRM_"		+ GetFieldDescription(descMode, "RECORD_1", "EMPLOYEE")  ,			GetFieldDescription(descMode, "EJOB", "Job")			);
			AddField("PRS_"		+ GetFieldDescription(descMode, "RECORD_12", "PAY_RATE_TABLE") ,			GetFieldDescription(descMode, "RTJOB", "Job")			);
			AddField("PRS_"		+ GetFieldDescription(descMode, "RECORD_14", "JOB_LOCAL") ,			GetFieldDescription(descMode, "JLJOB", "Job")			);
			AddField("PRS_"		+ GetFieldDescription(descMode, "RECORD_19", "AUTO_OT_TABLE") ,			GetFieldDescription(descMode, "AOTJOB", "Job")		);
			AddField("PRT_"		+ GetFieldDescription(descMode, "RECORD_1", "TIME")  ,			GetFieldDescription(descMode, "TJOB", "Job")			);
			AddField("PRT_"		+ GetFieldDescription(descMode, "RECORD_9", "DAILY_DIST")  ,			GetFieldDescription(descMode, "DDJOB", "Job")			);
			AddField("PRT_"		+ GetFieldDescription(descMode, "RECORD_11", "BURDEN_DETAIL") ,			GetFieldDescription(descMode, "BJOB", "Job")			);
			AddField("PRT_"		+ GetFieldDescription(descMode, "RECORD_12", "EQ_DETAIL") ,			GetFieldDescription(descMode, "MJOB", "Job")			);
			// The last job entry's readable field name is New_JC_Job, the second exception to the
			// usual Job.
			AddField("TCM_"		+ GetFieldDescription(descMode, "RECORD_3", "TABLE_FIELDS")  ,			GetFieldDescription(descMode, "NEWJOB", "New_JC_Job")		);
		}

		/// <summary>
		/// Only DescriptionModeEnum.Code yields codeName; every other enum value, including any
		/// added later, falls through to descriptiveName. Since both arguments at each call site
		/// are literals, the result is never null, so the concatenation with the prefix always
		/// produces a full name.
		/// </summary>
		private static string GetFieldDescription(DescriptionModeEnum descMode, string codeName, string descriptiveName)
		{
			return descMode == DescriptionModeEnum.Code ? codeName : descriptiveName;
		}
	}
	#endregion

	#region VendorFilter
	/// <summary>
	/// Vendor list, built the same way as the job list but naming each record's vendor column; its
	/// readable field names vary more, using Vendor, Primary_Vendor, AP_Vendor and Summary_Vendor.
	/// </summary>
	internal class FieldListForVendorFilter : FieldListForFilter
	{
		public FieldListForVendorFilter(DescriptionModeEnum descMode)
		{
			// Worked example: in code mode this adds API_RECORD_1 with OIVND; in any other mode,
			// API_INVOICE with Vendor.
			AddField("API_" + GetFieldDescription(descMode, "RECORD_1", "INVOICE"),		GetFieldDescription(descMode, "OIVND", "Vendor"));
			AddField("API_" + GetFieldDescription(descMode, "RECORD_2", "DISTRIBUTION"),		GetFieldDescription(descMode, "ODVND", "Vendor"));
			AddField("API_" + GetFieldDescription(descMode, "RECORD_3", "TAX_DISTRIBUTION"),		GetFieldDescription(descMode, "OTVND", "Vendor"));
			AddField("API_" + GetFieldDescription(descMode, "RECORD_4", "CHECK"),		GetFieldDescription(descMode, "CVENDOR", "Vendor"));
			AddField("API_" + GetFieldDescription(descMode, "RECORD_5", "INVOICE_PAYMENT"),		GetFieldDescription(descMode, "PIVND", "Vendor"));
			AddField("API_" + GetFieldDescription(descMode, "RECORD_6", "DIST_PAYMENT"),		GetFieldDescription(descMode, "PDVND", "Vendor"));
			AddField("API_" + GetFieldDescription(descMode, "RECORD_7", "TAX_DIST_PAYMENT"),		GetFieldDescription(descMode, "PTVND", "Vendor"));
			AddField("API_" + GetFieldDescription(descMode, "RECORD_10", "CREDIT_CARD_PAYMENT"), 	GetFieldDescription(descMode, "CPVEND", "Vendor"));
			AddField("API_" + GetFieldDescription(descMode, "RECORD_11", "ELECTRONIC_PAYMENT"), 	GetFieldDescription(descMode, "EPVEND", "Vendor"));
			// Readable field name here is Primary_Vendor, unlike the Vendor used by the other API_
			// entries.
			AddField("API_" + GetFieldDescription(descMode, "RECORD_13", "INVOICE_LW_QUICK_RECEIVE"), 	GetFieldDescription(descMode, "QRVND", "Primary_Vendor"));
		
			AddField("APL_" + GetFieldDescription(descMode, "RECORD_1", "LIEN_WAIVER"),	GetFieldDescription(descMode, "LVENDOR", "Vendor"));
			// The APM_ records 1 to 7 repeat the API_ record and field names exactly and differ
			// only by prefix, but the later payment records are numbered differently: credit card
			// and electronic payment are RECORD_17 and RECORD_18 here against RECORD_10 and
			// RECORD_11 under API_. Both prefixes also have a RECORD_13, with different record
			// names.
			AddField("APM_" + GetFieldDescription(descMode, "RECORD_1", "INVOICE"), 	GetFieldDescription(descMode, "OIVND", "Vendor"));
			AddField("APM_" + GetFieldDescription(descMode, "RECORD_2", "DISTRIBUTION"), 	GetFieldDescription(descMode, "ODVND", "Vendor"));
			AddField("APM_" + GetFieldDescription(descMode, "RECORD_3", "TAX_DISTRIBUTION"), 	GetFieldDescription(descMode, "OTVND", "Vendor"));
			AddField("APM_" + GetFieldDescription(descMode, "RECORD_4", "CHECK"), 	GetFieldDescription(descMode, "CVENDOR", "Vendor"));
			AddField("APM_" + GetFieldDescription(descMode, "RECORD_5", "INVOICE_PAYMENT"), 	GetFieldDescription(descMode, "PIVND", "Vendor"));
			AddField("APM_" + GetFieldDescription(descMode, "RECORD_6", "DIST_PAYMENT"), 	GetFieldDescription(descMode, "PDVND", "Vendor"));
			AddField("APM_" + GetFieldDescription(descMode, "RECORD_7", "TAX_DIST_PAYMENT"), 	GetFieldDescription(descMode, "PTVND", "Vendor"));
			// For this record, code and readable field names differ only in case, giving
			// APM_RECORD_9 with VENDOR in code mode and APM_VENDOR with Vendor otherwise.
			AddField("APM_" + GetFieldDescription(descMode, "RECORD_9", "VENDOR"), 	GetFieldDescription(descMode, "VENDOR", "Vendor"));
			AddField("APM_" + GetFieldDescription(descMode, "RECORD_10", "PREFIX_TOTAL"), 	GetFieldDescription(descMode, "FVENDOR", "Vendor"));
			AddField("APM_" + GetFieldDescription(descMode, "RECORD_13", "VENDOR_CUSTOM_FIELDS"), 	GetFieldDescription(descMode, "UVENDOR", "Vendor"));
			AddField("APM_" + GetFieldDescription(descMode, "RECORD_17", "CREDIT_CARD_PAYMENT"), 	GetFieldDescription(descMode, "CPVEND", "Vendor"));
			AddField("APM_" + GetFieldDescription(descMode, "RECORD_18", "ELECTRONIC_PAYMENT"), 	GetFieldDescription(descMode, "EPVEND", "Vendor"));
			AddField("APM_" + GetFieldDescription(descMode, "RECORD_19", "CREDIT_CARD"), 	GetFieldDescription(descMode, "CCVNDR", "Vendor"));
			AddField("APM_" + GetFieldDescription(descMode, "RECORD_22", "VENDOR_MISC_COMPLIANCE"), 	GetFieldDescription(descMode, "VMVEND", "Vendor"));
		
			AddField("APT_" + GetFieldDescription(descMode, "RECORD_1", "TRANSACTION"),	GetFieldDescription(descMode, "TVND", "Vendor"));
		
			// The APZ_ entries reuse the field codes of APM_ records 1 and 9 (OIVND and VENDOR)
			// while their own record numbers are 1 and 3.
			AddField("APZ_" + GetFieldDescription(descMode, "RECORD_1", "INVOICE_ISSUE"), 	GetFieldDescription(descMode, "OIVND", "Vendor"));
			AddField("APZ_" + GetFieldDescription(descMode, "RECORD_3", "VENDOR_ISSUE"), 	GetFieldDescription(descMode, "VENDOR", "Vendor"));
		
			AddField("BLS_" + GetFieldDescription(descMode, "RECORD_3", "RATE_TABLE_DETAIL"),	GetFieldDescription(descMode, "RDVEND", "Vendor"));
			AddField("BLT_" + GetFieldDescription(descMode, "RECORD_1", "TRANSACTION"), 	GetFieldDescription(descMode, "TVENDOR", "Vendor"));
			AddField("BLW_" + GetFieldDescription(descMode, "RECORD_1", "WORKINPROGRESS"), 	GetFieldDescription(descMode, "WVENDOR", "Vendor"));
		
			AddField("EQT_" + GetFieldDescription(descMode, "RECORD_1", "TRANSACTION"),	GetFieldDescription(descMode, "TAPVND", "Vendor"));
		
			AddField("GLT_" + GetFieldDescription(descMode, "RECORD_1", "TRANSACTION"),	GetFieldDescription(descMode, "TVENDOR", "Vendor"));
			// AP_Vendor is the readable name here and in the PML_, PMS_ and PMT_ entries below,
			// while their codes all differ (APVND, BCAPV, MDAPV, CFAPVND, FPAPV).
			AddField("IAI_" + GetFieldDescription(descMode, "RECORD_1", "ISSUE"),	GetFieldDescription(descMode, "APVND", "AP_Vendor"));
		
			// Within JCM_, records 12 and 32 use the readable name Vendor, while 30, 31 and 33 use
			// Primary_Vendor.
			AddField("JCM_" + GetFieldDescription(descMode, "RECORD_12", "COMMITMENT"), GetFieldDescription(descMode, "SVENDOR", "Vendor"));
			AddField("JCM_" + GetFieldDescription(descMode, "RECORD_30", "LIEN_WAIVER"),	GetFieldDescription(descMode, "LWVEND", "Primary_Vendor"));
			AddField("JCM_" + GetFieldDescription(descMode, "RECORD_31", "CERTIFIED_REPORT"),	GetFieldDescription(descMode, "CRVEND", "Primary_Vendor"));
			AddField("JCM_" + GetFieldDescription(descMode, "RECORD_32", "JOB_MISC_COMPLIANCE"),	GetFieldDescription(descMode, "MCVEND", "Vendor"));
			AddField("JCM_" + GetFieldDescription(descMode, "RECORD_33", "SECONDARY_VENDOR"),	GetFieldDescription(descMode, "SVPVID", "Primary_Vendor"));
		
			AddField("JCT_" + GetFieldDescription(descMode, "RECORD_1", "TRANSACTION"),	GetFieldDescription(descMode, "TVENDOR", "Vendor"));
		
			AddField("PJD_" + GetFieldDescription(descMode, "RECORD_19", "CHANGE_REQUEST_DETAIL"),	GetFieldDescription(descMode, "CDVEND", "Vendor"));
			AddField("PJD_" + GetFieldDescription(descMode, "RECORD_24", "COMMITMENT_CO"),	GetFieldDescription(descMode, "CCCVEND", "Vendor"));
		
			AddField("PML_" + GetFieldDescription(descMode, "RECORD_19", "LEASE_BROKER_COM_CONTROLS"),		GetFieldDescription(descMode, "BCAPV", "AP_Vendor"));
		
			// The only entry whose readable field name is Summary_Vendor.
			AddField("PMP_" + GetFieldDescription(descMode, "RECORD_1", "PROPERTY"),	GetFieldDescription(descMode, "PSUMVND", "Summary_Vendor"));
		
			AddField("PMS_" + GetFieldDescription(descMode, "RECORD_4", "MANAGER_BROKER"),	GetFieldDescription(descMode, "MDAPV", "AP_Vendor"));
		
			AddField("PMT_" + GetFieldDescription(descMode, "RECORD_4", "TRANSACTION"),	GetFieldDescription(descMode, "CFAPVND", "AP_Vendor"));
			AddField("PMT_" + GetFieldDescription(descMode, "RECORD_8", "FEE_PAYMENT_TRANSACTION"),	GetFieldDescription(descMode, "FPAPV", "AP_Vendor"));
		}

		/// <summary>
		/// Same rule as the job list's helper: Code selects codeName, anything else selects
		/// descriptiveName. A change to this rule must be made in both copies to keep the two lists
		/// in the same naming style.
		/// </summary>
		private static string GetFieldDescription(DescriptionModeEnum descMode, string codeName, string descriptiveName)
		{
			return descMode == DescriptionModeEnum.Code ? codeName : descriptiveName;
		}
	}
	#endregion
}
