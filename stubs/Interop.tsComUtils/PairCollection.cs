// Stand-in for the COM utility collections: the members the parts call.
namespace Interop.tsComUtils
{
  public interface PairCollection { }
}
