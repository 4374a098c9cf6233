/*
 * Builds fixed lists of (file type, record type) pairs for each application code, with one class
 * for a job filter and one for a vendor filter, plus a base for a field dictionary. Each concrete
 * constructor passes its pairs to AddTable in a set order. The DescriptionModeEnum argument picks,
 * pair by pair, either a numbered RECORD_n name when it equals Record or a descriptive name for
 * any other value. Classes with a parameterless constructor add nothing, so their TableList is
 * empty. Callers read the result through TableList once construction has finished.
 */
using System.Collections.Generic;

using Sage.Data;

namespace Sage.MINOVIO.ReportAccessor
{
    /// <summary>
    /// Subclasses fill tableList from their constructor bodies, which run after this class's field
    /// initializer, so the list already exists when they call AddTable.
    /// </summary>
    internal abstract class TableListForFilter
    {
        #region Properties

        /// <summary>
        /// Returns the list instance held in the field, not a copy, so any change made through it
        /// is seen by every later reader.
        /// </summary>
        public List<KeyValuePair<string, string>> TableList
        {
            get { return tableList; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Appends without checking for duplicates and keeps insertion order. One file type often
        /// appears several times with different record types, and a dictionary keyed by file type
        /// could not hold those repeats.
        /// </summary>
        protected void AddTable(string fileType, string recordType)
        {
            tableList.Add(new KeyValuePair<string, string>(fileType, recordType));
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Created with the object, so it is never null and AddTable works from any derived
        /// constructor.
        /// </summary>
        protected List<KeyValuePair<string, string>> tableList = new List<KeyValuePair<string, string>>();

        #endregion
    }


    internal class APTableListForJobFilter : TableListForFilter
    {
        public APTableListForJobFilter(DescriptionModeEnum descMode)
            : base()
        {
            // Each mode maps to a fixed partner: Record yields ("API","RECORD_2") and any other
            // mode yields ("API","DISTRIBUTION"). The same RECORD_2/DISTRIBUTION pairing recurs
            // for APM below and in the vendor lists.
            AddTable("API", descMode == DescriptionModeEnum.Record ? "RECORD_2" : "DISTRIBUTION");
            AddTable("API", descMode == DescriptionModeEnum.Record ? "RECORD_13" : "INVOICE_LW_QUICK_RECEIVE");
            AddTable("APL", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "LIEN_WAIVER");
            AddTable("APM", descMode == DescriptionModeEnum.Record ? "RECORD_2" : "DISTRIBUTION");
        }
    }


    internal class ARTableListForJobFilter : TableListForFilter
    {
        public ARTableListForJobFilter(DescriptionModeEnum descMode)
            : base()
        {
            // ARA contributes three pairs and ARM and ART one each, five in all, in this order.
            AddTable("ARA", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "STATUS");
            AddTable("ARA", descMode == DescriptionModeEnum.Record ? "RECORD_2" : "ACTIVITY");
            AddTable("ARA", descMode == DescriptionModeEnum.Record ? "RECORD_3" : "DISTRIBUTION");
            AddTable("ARM", descMode == DescriptionModeEnum.Record ? "RECORD_5" : "CORRESPONDENCE");
            AddTable("ART", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "TRANSACTION");
        }
    }


    /// <summary>
    /// Takes no description mode because it adds no pairs, so TableList stays empty.
    /// </summary>
    internal class ABTableListForJobFilter : TableListForFilter
    {
        public ABTableListForJobFilter()
            : base()
        {
        }
    }


    internal class BLTableListForJobFilter : TableListForFilter
    {
        public BLTableListForJobFilter(DescriptionModeEnum descMode)
            : base()
        {
            // BLI appears twice with different record types; the last three pairs here are also
            // the whole BL vendor list.
            AddTable("BLI", descMode == DescriptionModeEnum.Record ? "RECORD_8" : "ITEM");
            AddTable("BLI", descMode == DescriptionModeEnum.Record ? "RECORD_9" : "QB_SALES_TAX");
            AddTable("BLS", descMode == DescriptionModeEnum.Record ? "RECORD_3" : "RATE_TABLE_DETAIL");
            AddTable("BLT", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "TRANSACTION");
            AddTable("BLW", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "WORKINPROGRESS");
        }
    }


    /// <summary>
    /// Adds no pairs, so TableList is empty.
    /// </summary>
    internal class CMTableListForJobFilter : TableListForFilter
    {
        public CMTableListForJobFilter()
            : base()
        {
        }
    }


    internal class CNTableListForJobFilter : TableListForFilter
    {
        public CNTableListForJobFilter(DescriptionModeEnum descMode)
            : base()
        {
            // Two pairs; the CN vendor class, by contrast, adds none.
            AddTable("CNC", descMode == DescriptionModeEnum.Record ? "RECORD_10" : "CONTRACT_ITEM");
            AddTable("CNT", descMode == DescriptionModeEnum.Record ? "RECORD_2" : "TRANSACTION");
        }
    }


    internal class EQTableListForJobFilter : TableListForFilter
    {
        public EQTableListForJobFilter(DescriptionModeEnum descMode)
            : base()
        {
            // EQS contributes two record types; EQT/TRANSACTION is the only pair the EQ vendor
            // list also holds.
            AddTable("EQM", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "EQUIPMENT");
            AddTable("EQS", descMode == DescriptionModeEnum.Record ? "RECORD_5" : "REVENUE_RATE_ENTRY");
            AddTable("EQS", descMode == DescriptionModeEnum.Record ? "RECORD_7" : "COST_RATE_ENTRY");
            AddTable("EQT", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "TRANSACTION");
        }
    }


    internal class GLTableListForJobFilter : TableListForFilter
    {
        public GLTableListForJobFilter(DescriptionModeEnum descMode)
            : base()
        {
            // A single pair; the GL vendor list adds the same one.
            AddTable("GLT", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "TRANSACTION");
        }
    }


    internal class IATableListForJobFilter : TableListForFilter
    {
        public IATableListForJobFilter(DescriptionModeEnum descMode)
            : base()
        {
            // One pair, identical to the IA vendor list's.
            AddTable("IAI", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "ISSUE");
        }
    }

    internal class JCTableListForJobFilter : TableListForFilter
    {
        public JCTableListForJobFilter(DescriptionModeEnum descMode)
            : base()
        {
            // JCM record numbers are not contiguous. With Record the sequence runs 1–5, 9–15,
            // 20–24 and 30–32, and each number is tied to the descriptive name beside it, so a
            // number and its name must be changed together.
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "JOB");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_2" : "EXTRA");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_3" : "COST_CODE");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_4" : "CATEGORY");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_5" : "DRAW");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_9" : "CHANGE_ORDER");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_10" : "CHANGE_ORDER_ITEM");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_11" : "CHANGE_ORDER_ITEM_DETAIL");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_12" : "COMMITMENT");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_13" : "COMMITMENT_ITEM");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_14" : "COMMITMENT_CO");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_15" : "COMMITMENT_CO_ITEM");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_20" : "JOB_CUSTOM_FIELDS");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_21" : "EXTRA_CUSTOM_FIELDS");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_22" : "COST_CODE_CUSTOM_FIELDS");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_23" : "CATEGORY_CUSTOM_FIELDS");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_24" : "CHANGE_ORDER_CUSTOM_FIELDS");
            // These three JCM pairs, RECORD_30 to RECORD_32, also appear in the JC vendor list.
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_30" : "LIEN_WAIVER");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_31" : "CERTIFIED_REPORT");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_32" : "JOB_MISC_COMPLIANCE");
            // JCT adds one pair after the JCM block, and JCZ then uses RECORD_1 through RECORD_7
            // with issue names.
            AddTable("JCT", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "TRANSACTION");
            AddTable("JCZ", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "JOB_ISSUE");
            AddTable("JCZ", descMode == DescriptionModeEnum.Record ? "RECORD_2" : "EXTRA_ISSUE");
            AddTable("JCZ", descMode == DescriptionModeEnum.Record ? "RECORD_3" : "COST_CODE_ISSUE");
            AddTable("JCZ", descMode == DescriptionModeEnum.Record ? "RECORD_4" : "CATEGORY_ISSUE");
            AddTable("JCZ", descMode == DescriptionModeEnum.Record ? "RECORD_5" : "DRAW_ISSUE");
            AddTable("JCZ", descMode == DescriptionModeEnum.Record ? "RECORD_6" : "CHANGE_ORDER_ISSUE");
            AddTable("JCZ", descMode == DescriptionModeEnum.Record ? "RECORD_7" : "CHANGE_ORDER_ITEM_ISSUE");
        }
    }


    internal class PJTableListForJobFilter : TableListForFilter
    {
        public PJTableListForJobFilter(DescriptionModeEnum descMode)
            : base()
        {
            // PJD record numbers skip 21 and 23; the RECORD_19 and RECORD_24 pairs are the two
            // that the PJ vendor list keeps.
            AddTable("PJD", descMode == DescriptionModeEnum.Record ? "RECORD_18" : "CHANGE_REQUEST");
            AddTable("PJD", descMode == DescriptionModeEnum.Record ? "RECORD_19" : "CHANGE_REQUEST_DETAIL");
            AddTable("PJD", descMode == DescriptionModeEnum.Record ? "RECORD_20" : "ADDON");
            AddTable("PJD", descMode == DescriptionModeEnum.Record ? "RECORD_22" : "CHANGE_ORDER");
            AddTable("PJD", descMode == DescriptionModeEnum.Record ? "RECORD_24" : "COMMITMENT_CO");
            AddTable("PJD", descMode == DescriptionModeEnum.Record ? "RECORD_25" : "COMMITMENT_CO_DETAIL");
            AddTable("PJF", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "FIELD_REPORT");
            AddTable("PJM", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "JOB");
        }
    }


    /// <summary>
    /// Empty here, while the PM vendor list has five pairs.
    /// </summary>
    internal class PMTableListForJobFilter : TableListForFilter
    {
        public PMTableListForJobFilter()
            : base()
        {
        }
    }


    internal class PRTableListForJobFilter : TableListForFilter
    {
        public PRTableListForJobFilter(DescriptionModeEnum descMode)
            : base()
        {
            // PRS and PRT each contribute several record types, eight pairs in total for this
            // class.
            AddTable("PRM", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "EMPLOYEE");
            AddTable("PRS", descMode == DescriptionModeEnum.Record ? "RECORD_12" : "PAY_RATE_TABLE");
            AddTable("PRS", descMode == DescriptionModeEnum.Record ? "RECORD_14" : "JOB_LOCAL");
            AddTable("PRS", descMode == DescriptionModeEnum.Record ? "RECORD_19" : "AUTO_OT_TABLE");
            AddTable("PRT", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "TIME");
            AddTable("PRT", descMode == DescriptionModeEnum.Record ? "RECORD_9" : "DAILY_DIST");
            AddTable("PRT", descMode == DescriptionModeEnum.Record ? "RECORD_11" : "BURDEN_DETAIL");
            AddTable("PRT", descMode == DescriptionModeEnum.Record ? "RECORD_12" : "EQ_DETAIL");
        }
    }


    /// <summary>
    /// Adds no pairs, so TableList is empty.
    /// </summary>
    internal class RTTableListForJobFilter : TableListForFilter
    {
        public RTTableListForJobFilter()
            : base()
        {
        }
    }


    internal class TCTableListForJobFilter : TableListForFilter
    {
        public TCTableListForJobFilter(DescriptionModeEnum descMode)
            : base()
        {
            // One TCM pair; the TC vendor list is empty.
            AddTable("TCM", descMode == DescriptionModeEnum.Record ? "RECORD_3" : "TABLE_FIELDS");
        }
    }


    /// <summary>
    /// Adds no pairs, so TableList is empty.
    /// </summary>
    internal class TXTableListForJobFilter : TableListForFilter
    {
        public TXTableListForJobFilter()
            : base()
        {
        }
    }

    internal class APTableListForVendorFilter : TableListForFilter
    {
        public APTableListForVendorFilter(DescriptionModeEnum descMode)
            : base()
        {
            // Much larger than the AP job list: ten API pairs, one APL, fourteen APM, one APT and
            // two APZ, 28 in all.
            AddTable("API", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "INVOICE");
            AddTable("API", descMode == DescriptionModeEnum.Record ? "RECORD_2" : "DISTRIBUTION");
            AddTable("API", descMode == DescriptionModeEnum.Record ? "RECORD_3" : "TAX_DISTRIBUTION");
            AddTable("API", descMode == DescriptionModeEnum.Record ? "RECORD_4" : "CHECK");
            AddTable("API", descMode == DescriptionModeEnum.Record ? "RECORD_5" : "INVOICE_PAYMENT");
            AddTable("API", descMode == DescriptionModeEnum.Record ? "RECORD_6" : "DIST_PAYMENT");
            AddTable("API", descMode == DescriptionModeEnum.Record ? "RECORD_7" : "TAX_DIST_PAYMENT");
            AddTable("API", descMode == DescriptionModeEnum.Record ? "RECORD_10" : "CREDIT_CARD_PAYMENT");
            AddTable("API", descMode == DescriptionModeEnum.Record ? "RECORD_11" : "ELECTRONIC_PAYMENT");
            AddTable("API", descMode == DescriptionModeEnum.Record ? "RECORD_13" : "INVOICE_LW_QUICK_RECEIVE");
            AddTable("APL", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "LIEN_WAIVER");
            // For RECORD_1 to RECORD_7, APM uses the same number-to-name pairs as API. A name can
            // still map to different numbers in different files: CREDIT_CARD_PAYMENT is RECORD_10
            // in API but RECORD_17 in APM, which is why the mode is resolved separately for each
            // pair.
            AddTable("APM", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "INVOICE");
            AddTable("APM", descMode == DescriptionModeEnum.Record ? "RECORD_2" : "DISTRIBUTION");
            AddTable("APM", descMode == DescriptionModeEnum.Record ? "RECORD_3" : "TAX_DISTRIBUTION");
            AddTable("APM", descMode == DescriptionModeEnum.Record ? "RECORD_4" : "CHECK");
            AddTable("APM", descMode == DescriptionModeEnum.Record ? "RECORD_5" : "INVOICE_PAYMENT");
            AddTable("APM", descMode == DescriptionModeEnum.Record ? "RECORD_6" : "DIST_PAYMENT");
            AddTable("APM", descMode == DescriptionModeEnum.Record ? "RECORD_7" : "TAX_DIST_PAYMENT");
            AddTable("APM", descMode == DescriptionModeEnum.Record ? "RECORD_9" : "VENDOR");
            AddTable("APM", descMode == DescriptionModeEnum.Record ? "RECORD_10" : "PREFIX_TOTAL");
            AddTable("APM", descMode == DescriptionModeEnum.Record ? "RECORD_13" : "VENDOR_CUSTOM_FIELDS");
            AddTable("APM", descMode == DescriptionModeEnum.Record ? "RECORD_17" : "CREDIT_CARD_PAYMENT");
            AddTable("APM", descMode == DescriptionModeEnum.Record ? "RECORD_18" : "ELECTRONIC_PAYMENT");
            AddTable("APM", descMode == DescriptionModeEnum.Record ? "RECORD_19" : "CREDIT_CARD");
            AddTable("APM", descMode == DescriptionModeEnum.Record ? "RECORD_22" : "VENDOR_MISC_COMPLIANCE");
            AddTable("APT", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "TRANSACTION");
            // APZ contributes RECORD_1 and RECORD_3 only, skipping RECORD_2.
            AddTable("APZ", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "INVOICE_ISSUE");
            AddTable("APZ", descMode == DescriptionModeEnum.Record ? "RECORD_3" : "VENDOR_ISSUE");
        }
    }

    /// <summary>
    /// Empty for vendors, although the AR job list has five pairs.
    /// </summary>
    internal class ARTableListForVendorFilter : TableListForFilter
    {
        public ARTableListForVendorFilter()
            : base()
        {
        }
    }


    /// <summary>
    /// Adds no pairs, so TableList is empty.
    /// </summary>
    internal class ABTableListForVendorFilter : TableListForFilter
    {
        public ABTableListForVendorFilter()
            : base()
        {
        }
    }


    internal class BLTableListForVendorFilter : TableListForFilter
    {
        public BLTableListForVendorFilter(DescriptionModeEnum descMode)
            : base()
        {
            // Exactly the last three pairs of the BL job list, in the same order.
            AddTable("BLS", descMode == DescriptionModeEnum.Record ? "RECORD_3" : "RATE_TABLE_DETAIL");
            AddTable("BLT", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "TRANSACTION");
            AddTable("BLW", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "WORKINPROGRESS");
        }
    }


    internal class CMTableListForVendorFilter : TableListForFilter
    {
        public CMTableListForVendorFilter()
            : base()
        {
        }
    }


    /// <summary>
    /// Empty for vendors, although the CN job list has two pairs.
    /// </summary>
    internal class CNTableListForVendorFilter : TableListForFilter
    {
        public CNTableListForVendorFilter()
            : base()
        {
        }
    }


    internal class EQTableListForVendorFilter : TableListForFilter
    {
        public EQTableListForVendorFilter(DescriptionModeEnum descMode)
            : base()
        {
            // The single EQT pair, also the last pair of the EQ job list.
            AddTable("EQT", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "TRANSACTION");
        }
    }


    internal class GLTableListForVendorFilter : TableListForFilter
    {
        public GLTableListForVendorFilter(DescriptionModeEnum descMode)
            : base()
        {
            // Same single GLT pair as the GL job list.
            AddTable("GLT", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "TRANSACTION");
        }
    }


    internal class IATableListForVendorFilter : TableListForFilter
    {
        public IATableListForVendorFilter(DescriptionModeEnum descMode)
            : base()
        {
            AddTable("IAI", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "ISSUE");
        }
    }

    internal class JCTableListForVendorFilter : TableListForFilter
    {
        public JCTableListForVendorFilter(DescriptionModeEnum descMode)
            : base()
        {
            // Five JCM pairs plus one JCT pair. RECORD_12, RECORD_30, RECORD_31 and RECORD_32
            // match the job list, while RECORD_33/SECONDARY_VENDOR appears only here.
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_12" : "COMMITMENT");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_30" : "LIEN_WAIVER");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_31" : "CERTIFIED_REPORT");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_32" : "JOB_MISC_COMPLIANCE");
            AddTable("JCM", descMode == DescriptionModeEnum.Record ? "RECORD_33" : "SECONDARY_VENDOR");
            AddTable("JCT", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "TRANSACTION");
        }
    }


    internal class PJTableListForVendorFilter : TableListForFilter
    {
        public PJTableListForVendorFilter(DescriptionModeEnum descMode)
            : base()
        {
            // Keeps two of the eight PJ job pairs, with identical numbers and names.
            AddTable("PJD", descMode == DescriptionModeEnum.Record ? "RECORD_19" : "CHANGE_REQUEST_DETAIL");
            AddTable("PJD", descMode == DescriptionModeEnum.Record ? "RECORD_24" : "COMMITMENT_CO");
        }
    }


    internal class PMTableListForVendorFilter : TableListForFilter
    {
        public PMTableListForVendorFilter(DescriptionModeEnum descMode)
            : base()
        {
            // PMT contributes two pairs and PML, PMP and PMS one each, five in all.
            AddTable("PML", descMode == DescriptionModeEnum.Record ? "RECORD_19" : "LEASE_BROKER_COM_CONTROLS");
            AddTable("PMP", descMode == DescriptionModeEnum.Record ? "RECORD_1" : "PROPERTY");
            AddTable("PMS", descMode == DescriptionModeEnum.Record ? "RECORD_4" : "MANAGER_BROKER");
            AddTable("PMT", descMode == DescriptionModeEnum.Record ? "RECORD_4" : "TRANSACTION");
            AddTable("PMT", descMode == DescriptionModeEnum.Record ? "RECORD_8" : "FEE_PAYMENT_TRANSACTION");
        }
    }


    /// <summary>
    /// Adds no pairs, so TableList is empty.
    /// </summary>
    internal class PRTableListForVendorFilter : TableListForFilter
    {
        public PRTableListForVendorFilter()
            : base()
        {
        }
    }


    internal class RTTableListForVendorFilter : TableListForFilter
    {
        public RTTableListForVendorFilter()
            : base()
        {
        }
    }


    internal class TCTableListForVendorFilter : TableListForFilter
    {
        public TCTableListForVendorFilter()
            : base()
        {
        }
    }


    internal class TXTableListForVendorFilter : TableListForFilter
    {
        public TXTableListForVendorFilter()
            : base()
        {
        }
    }

    /// <summary>
    /// Base for field lists: a dictionary from a combined file-and-record-type key to a field type.
    /// Unlike the table lists, each key may appear only once.
    /// </summary>
    internal abstract class FieldListForFilter
    {
        #region Properties

        /// <summary>
        /// Returns the live dictionary rather than a copy.
        /// </summary>
        public Dictionary<string, string> FieldList
        {
            get { return fieldList; }
        }

        #endregion

        #region Methods

        protected void AddField(string fileAndRecordType, string fieldType)
        {
            // Dictionary.Add throws ArgumentException when the key is already present and
            // ArgumentNullException for a null key, so each fileAndRecordType can be added only
            // once.
            fieldList.Add(fileAndRecordType, fieldType);
        }

        #endregion

        #region Attributes

        /// <summary>
        /// Initialized with the object, so FieldList is never null and starts empty.
        /// </summary>
        protected Dictionary<string, string> fieldList = new Dictionary<string, string>();

        #endregion
    }

}
