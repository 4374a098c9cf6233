// Stand-in for the factory-manager COM interfaces: the members the posting code calls (part 009).
namespace Interop.tsFactoryManager
{
  public interface IObjectInitializer { }

  public interface IFactoryManager
  {
    void AddInitializer(string progId, IObjectInitializer initializer);
  }
}
