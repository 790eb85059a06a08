// Stand-in for Maticsoft.DBUtility (not served by any registry). myWorks/toApprove.aspx.cs
// imports this namespace but calls none of its members (it does its database work through
// SqlClient and LDBcon), so the namespace holds only its helper class, with no members.
namespace Maticsoft.DBUtility
{
    public abstract class DbHelperSQL
    {
    }
}
