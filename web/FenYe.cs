/*
 * Holds serializable paging state: page size, current page and total item count, from which the
 * total page count is derived on each read.
 */
using System;
using System.Web;

/// <summary>
///FenYe 的摘要说明
/// </summary>

[Serializable]
public class FenYe
{

    /// <summary>
    /// The argument order is size, total items (zy), then current page, which differs from the
    /// order of the assignments.
    /// </summary>
    public FenYe(int size, int zy, int curr)
    {
        this.Pagesize = size;
        this.Currentpage = curr;
        this.Ziyuan = zy;
    }
    private int pagesize;

    //---每页的数量X---
    public int Pagesize
    {
        get { return pagesize; }
        set { pagesize = value; }
    }

    //---当前页数x----
    private int currentpage;
    public int Currentpage
    {
        get { return currentpage; }
        set { currentpage = value; }
    }

    //---数据源y----
    private int ziyuan;
    public int Ziyuan
    {
        get { return ziyuan; }
        set { ziyuan = value; }
    }

    //---总页数----- 
    public int Pagecount
    {
        get
        {
            // Page count rounds up. For example, 25 items at 10 per page leaves remainder 5, so 2
            // + 1 = 3 pages. A Pagesize of 0 throws DivideByZeroException.
            if ((this.Ziyuan % this.Pagesize) == 0)
            {
                return ((this.Ziyuan / this.Pagesize));
            }
            else
            {
                return ((this.Ziyuan / this.Pagesize) + 1);
            }
        }
    }
}
