using System;
using System.Linq;
using System.Web;
using System.Web.Mvc.Html;
using System.Web.Mvc;
using System.Linq.Expressions;
using System.Web.Routing;

namespace System.Web.Mvc
{
    public static class HtmlDropDownExtensions
    {
        /// <summary>
        /// http://stackoverflow.com/questions/569754/asp-net-mvc-generate-a-dropdownlist-with-all-items-selected-according-to-a-ref/569775#569775
        /// </summary>
        /// <typeparam name="TEnum">The enumeration type listed in the drop down</typeparam>
        /// <param name="htmlHelper">The HTML helper</param>
        /// <param name="name">The name of the drop down list</param>
        /// <param name="selectedValue">The value selected in the list</param>
        /// <returns>The drop down list markup</returns>
        public static MvcHtmlString EnumDropDownList<TEnum>(this HtmlHelper htmlHelper, string name, TEnum selectedValue)
        {
            var selectList = from e in Enum.GetValues(typeof(TEnum)).Cast<TEnum>().OrderBy(s => s.ToString(), StringComparer.CurrentCultureIgnoreCase)
                             select new SelectListItem
                             {
                                 Text = e.ToString(),
                                 Value = e.ToString(),
                                 Selected = e.Equals(selectedValue)
                             };

            return htmlHelper.DropDownList(name, selectList);
        }
    }
}
