// Stand-in for the transaction-manager COM interface of the business layers (part 009 calls it).
namespace Interop.TSTRANSMGRINTERFACESLib
{
  public interface ITransactionManager
  {
    void ReserveResources();
    void ReleaseResources();
    void OpenBatch(string application, string batch, string task);
    void CloseBatch();
    void ProcessTransaction(object data, out Interop.tsComUtils.StringCollection messages);
  }
}
