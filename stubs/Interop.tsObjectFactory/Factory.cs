// Stand-in for the object-factory COM interfaces: the members the parts call.
namespace Interop.tsObjectFactory
{
  public interface Factory { }
}
