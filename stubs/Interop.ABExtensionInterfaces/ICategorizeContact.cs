// Stand-in for the address-book extension COM interfaces: the members part 010 implements.
namespace Interop.ABExtensionInterfaces
{
  public interface ICategorizeContact
  {
    bool IsCategorized { get; }
    string Label { get; }
    void SetPrefill(Interop.tsComUtils.PairCollection pProperties);
    bool CanCategorize();
    bool DoCategorization();
  }
}
