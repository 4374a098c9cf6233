// Stand-in for the record engine's own namespaces that the data layer imports (marshalling, resources,
// exceptions, local calls); the stand-in engine needs no types in them.
namespace Sage.Data.CRE.Marshal.Routines { }
namespace Sage.Data.CRE.Resources { }
namespace Sage.Data.CRE.Exceptions { }
namespace Sage.Data.CRE.Transactional.LocalCall { }
