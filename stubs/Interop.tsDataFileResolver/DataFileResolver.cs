// Stand-in for the data-file resolver COM classes: the resolver the data file manager is handed, and its initializer.
namespace Interop.tsDataFileResolver
{
  public interface IDataFileResolverInitializer
  {
    Interop.tsDataFileManager.IDataFileResolver DataFileResolver { set; }
  }

  public class DataFileResolverClass : Interop.tsDataFileManager.IDataFileResolver { }

  public class DataFileResolverInitializerClass : IDataFileResolverInitializer, Interop.tsFactoryManager.IObjectInitializer
  {
    public Interop.tsDataFileManager.IDataFileResolver DataFileResolver { get; set; }
  }
}
