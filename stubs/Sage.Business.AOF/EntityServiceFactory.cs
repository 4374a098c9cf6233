// Stand-in for the business-object framework's entity-service factory (Sage.Business.AOF): hands out an
// entity service bound to the session given.
using Sage.Data.CRE;

namespace Sage.Business.AOF
{
    public interface IEntityService
    {
    }

    public static class EntityServiceFactory
    {
        class SessionEntityService : IEntityService
        {
            public CRESession Session;
        }

        public static IEntityService Create(CRESession session) { return new SessionEntityService { Session = session }; }
    }
}
