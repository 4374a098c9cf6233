// Stand-in for the security COM interfaces: the members the parts call.
namespace Interop.tsAuthInterfaces
{
  public interface ISecurity { }

  public interface IRequireSecurity
  {
    void SetSecurityManager(ISecurity pSecurityManager);
  }
}
