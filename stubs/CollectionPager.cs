// Stand-in for SiteUtils.CollectionPager, a third-party pager control that no registry serves:
// only the members the site uses. It pages a collection and renders links ?page=N for the other pages.
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SiteUtils
{
    public class CollectionPager : Control
    {
        int pageSize = 10;

        public int PageSize
        {
            get { return pageSize; }
            set { pageSize = value; }
        }

        public ICollection DataSource { get; set; }

        int PageCount
        {
            get { return DataSource == null ? 0 : (DataSource.Count + PageSize - 1) / PageSize; }
        }

        int CurrentPage
        {
            get
            {
                int page;
                if (!int.TryParse(Page.Request.QueryString["page"], out page) || page < 1)
                {
                    page = 1;
                }
                return PageCount > 0 && page > PageCount ? PageCount : page;
            }
        }

        public PagedDataSource DataSourcePaged
        {
            get
            {
                PagedDataSource paged = new PagedDataSource();
                paged.DataSource = DataSource;
                paged.AllowPaging = true;
                paged.PageSize = PageSize;
                paged.CurrentPageIndex = CurrentPage - 1;
                return paged;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (PageCount < 2)
            {
                return;
            }
            for (int i = 1; i <= PageCount; i++)
            {
                if (i == CurrentPage)
                {
                    writer.Write("<span class=\"pager-current\">" + i + "</span> ");
                    continue;
                }
                var query = HttpUtility.ParseQueryString(Page.Request.Url.Query);
                query["page"] = i.ToString();
                writer.Write("<a class=\"pager\" href=\"" + HttpUtility.HtmlAttributeEncode(Page.Request.Path + "?" + query) + "\">" + i + "</a> ");
            }
        }
    }
}
