// Stand-in for the TCWebFileClass library: the msDoc pages (openMsDoc, readOnlyDoc, editMsDoc, saveInfo)
// import its namespace (using TCWebFileClass) but call none of its members, so this only makes the namespace exist.
namespace TCWebFileClass
{
    internal static class Namespace
    {
    }
}
