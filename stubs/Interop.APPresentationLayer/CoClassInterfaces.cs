// Stand-in for the rest of the AP presentation-layer type library: the event and coclass interfaces that
// part 010's classes implement. There is no COM server here; their members are not known.
namespace Interop.APPresentationLayer
{
  public interface _IVendorCategorizeEvents { }
  public interface _IVendorCategorizeEvents_Event { }
  public interface APAttachmentsAndCustomFields : IAPAttachmentsAndCustomFields { }
  public interface CreditCardComUtility : ITaskComUtility { }
  public interface SubComplianceComUtility : ISubComplianceComUtility { }
  public interface VerifyStatementBalanceComUtility : IVerifyStatementBalanceComUtility { }
  public interface VendorCategorize : Interop.ABExtensionInterfaces.ICategorizeContact { }
}
