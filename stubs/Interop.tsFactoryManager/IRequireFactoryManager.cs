// Stand-in for the factory-manager COM interfaces: the members the parts call.
namespace Interop.tsFactoryManager
{
  public interface IRequireFactoryManager
  {
    void SetFactoryManager(Interop.tsObjectFactory.Factory pFactoryManager);
  }
}
