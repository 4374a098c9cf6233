// Stand-in for Sage.Data.DescriptionModeEnum, how a report design names its tables' records and fields: by their
// codes (RECORD_2, ODJCJOB; the callers name this mode both Code and Record), or by their descriptions
// (DISTRIBUTION, Job) in a design that reads the data folder's database (the cloud modes).
namespace Sage.Data
{
    public enum DescriptionModeEnum
    {
        Code = 0,
        Record = Code,
        CloudLabel = 1,
        CloudReference = 2
    }
}
