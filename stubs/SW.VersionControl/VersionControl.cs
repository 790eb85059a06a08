// Stand-in for the SW.VersionControl library: notOpen_openByCtrl and notOpen_noBom import its namespace
// (using SW.VersionControl) but call none of its members, so this only makes the namespace exist.
namespace SW.VersionControl
{
    internal static class Namespace
    {
    }
}
