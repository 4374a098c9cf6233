// Stand-in for the Sage.LS1.Logging namespace: PervasiveFileOpener names it in a using and takes nothing from it.
namespace Sage.LS1.Logging
{
}
