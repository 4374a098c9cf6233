namespace Sage.Data.CRE.Transactional
{
    /// <summary>
    /// Standard const values for certain keywords and similar
    /// </summary>
    public sealed class StandardConsts
    {
        /// <summary>
        /// Constructor. Do nothing.
        /// </summary>
        public StandardConsts()
        { }


        /// <summary>
        /// Standard index constants
        /// </summary>
        public sealed class Indexes
        {
            /// <summary>
            /// NoKey index name
            /// </summary>
            public const string NoKey_Name = "NoKey";
            /// <summary>
            /// NoKey index number
            /// </summary>
            public const int NoKey_Num = -1;
            /// <summary>
            /// PrimaryKey index name
            /// </summary>
            public const string PrimaryKey_Name = "PrimaryKey";
            /// <summary>
            /// PrimaryKey index number
            /// </summary>
            public const int PrimaryKey_Num = 0;
        }
    }
}
