/*
 * Builds a two-statement paging text. The first statement assigns @RowCount the count of rows in
 * Tables that match Filter. The second numbers the matching rows with ROW_NUMBER over Sort and
 * keeps one page. The text does not declare @RowCount, so the command must carry it as a
 * parameter.
 */
namespace NetLibrary.Data
{
    /// <summary>
    /// 分页查询: sets @RowCount to the matching rows and returns page PageIndex (from 1) of them.
    /// </summary>
    public class QueryService
    {
        public string Fields { get; set; }
        public string Tables { get; set; }
        public string Filter { get; set; }
        public int PageIndex { get; set; }
        public int PageSize { get; set; }
        public string Sort { get; set; }
        public string KeyName { get; set; }

        public string GetText()
        {
            string filter = string.IsNullOrEmpty(Filter) ? "1=1" : Filter;
            string sort = string.IsNullOrEmpty(Sort) ? KeyName + " desc" : Sort;
            // Page 3 with a size of 20 gives first=40, which keeps RowNumber 41 to 60. A PageIndex
            // below 1 is treated as page 1.
            int first = (PageIndex < 1 ? 0 : PageIndex - 1) * PageSize;
            return "select @RowCount=count(*) from " + Tables + " where " + filter + "\r\n"
                + "select * from (select RowNumber=ROW_NUMBER() OVER(ORDER BY " + sort + "),t.* from (select " + Fields + " from " + Tables + " where " + filter + ") t) p"
                + " where RowNumber>" + first + " and RowNumber<=" + (first + PageSize) + " order by RowNumber";
        }
    }
}
