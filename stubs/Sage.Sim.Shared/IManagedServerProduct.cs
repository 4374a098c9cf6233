// Stand-in for the launcher SDK's product interfaces (Sage.Sim.Shared): the members part 006 implements.
namespace Sage.Sim.Shared.ManagedServerProducts
{
    public interface IProduct
    {
        string ProductId { get; }
        string FriendlyName { get; }
    }

    public interface IManagedServerProduct : IProduct
    {
        string SupportedClientVersion { get; }
        string CustomerId { get; }
        string RegistrationNumber { get; }
        string BaseVersion { get; }
        string InstalledVersion { get; }
    }
}
