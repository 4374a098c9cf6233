// Stand-in (until part 007's own FormattingService is in the build) for the description replacement the
// cloud plug-in calls: the "[nnI]" description codes go to the record engine's description lookup.
using Sage.Data.CRE.Transactional;

namespace Sage.Business.CRE
{
    public class FormattingService
    {
        public string ReplaceDescriptions(string text) { return new DataFolder().StandardDescription(text); }
    }
}
