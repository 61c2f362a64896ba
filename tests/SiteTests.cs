/*
 * Checks the served test page over HTTP: the first response, a sort postback and its reversal, and
 * the client script the grid references. Postbacks are built by hand from the hidden
 * double-underscore fields of the last response plus __EVENTTARGET and __EVENTARGUMENT, so each
 * step carries the page state the previous response returned. Role names are scraped from the grid
 * rows with a regular expression.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace ec_tests
{
    /// <summary>
    /// The page Test/Test01.aspx over HTTP, as ./site.sh start serves it
    /// </summary>
    public class SiteTests
    {
        private const string Url = "http://127.0.0.1:8080/Test/Test01.aspx";

        #region Helpers
        /// <summary>
        /// The role names of the grid's rows, in the order shown
        /// </summary>
        private static string Names(string _html)
        {
            List<string> _names = new List<string>();
            // Matches a cell ending in a span, then the numeric id cell, and captures the next
            // cell's name; the names come out in page order.
            foreach (Match _match in Regex.Matches(_html, "</span></td><td>\\d+</td><td>([^<]*)</td>"))
            {
                _names.Add(_match.Groups[1].Value);
            }
            return string.Join(",", _names);
        }

        /// <summary>
        /// Posts the page back as its header link Sort$_field does
        /// </summary>
        private static string PostSort(WebClient _client, string _html, string _field)
        {
            NameValueCollection _form = new NameValueCollection();
            // Copies every hidden field whose name starts with two underscores, such as
            // __VIEWSTATE, so the server restores the grid's sort state.
            foreach (Match _match in Regex.Matches(_html, "name=\"(__\\w+)\" id=\"__\\w+\" value=\"([^\"]*)\""))
            {
                _form[_match.Groups[1].Value] = _match.Groups[2].Value;
            }
            // gv_main is the grid's id on the page, and the argument matches what the header link
            // posts.
            _form["__EVENTTARGET"] = "gv_main";
            _form["__EVENTARGUMENT"] = "Sort$" + _field;
            // UploadValues posts the form url-encoded and returns bytes, decoded here as UTF-8.
            return Encoding.UTF8.GetString(_client.UploadValues(Url, _form));
        }
        #endregion

        [Fact]
        public void FirstLoadListsTheRolesByIdDescending()
        {
            string _html = new WebClient().DownloadString(Url);
            // The first load sorts by role_id descending, ids 4,3,2,1.
            Assert.Equal("Auditor,Guest,Editor,Administrator", Names(_html));
            // The sorted column shows arrow_down and the other arrow_updn, and the first header
            // cell holds the select-all checkbox.
            Assert.Contains("Sort$role_id&#39;)\">role_id</a><img src=\"images/arrow_down.gif\" />", _html);
            Assert.Contains("Sort$role_name&#39;)\">role_name</a><img src=\"images/arrow_updn.gif\" />", _html);
            Assert.Contains("<th scope=\"col\"><input name=\"gv_main$ctl01$FarGV_ColumnSelectorAll\"", _html);
        }

        [Fact]
        public void SortPostBackOrdersByTheColumnThenReverses()
        {
            WebClient _client = new WebClient();
            // The first sort on role_name is ascending with arrow_up; posting that response back
            // sorts again and reverses to descending with arrow_down.
            string _html = PostSort(_client, _client.DownloadString(Url), "role_name");
            Assert.Equal("Administrator,Auditor,Editor,Guest", Names(_html));
            Assert.Contains("role_name</a><img src=\"images/arrow_up.gif\" />", _html);
            _html = PostSort(_client, _html, "role_name");
            Assert.Equal("Guest,Editor,Auditor,Administrator", Names(_html));
            Assert.Contains("role_name</a><img src=\"images/arrow_down.gif\" />", _html);
        }

        [Fact]
        public void SelectAllScriptIsServed()
        {
            WebClient _client = new WebClient();
            string _html = _client.DownloadString(Url);
            // The src inside the attribute is HTML-encoded, so it is decoded before the request.
            string _src = Regex.Match(_html, "<script src=\"(/WebResource.axd[^\"]+)\"").Groups[1].Value;
            string _script = _client.DownloadString("http://127.0.0.1:8080" + WebUtility.HtmlDecode(_src));
            // The script is the embedded resource registered through the WebResource attributes.
            Assert.Contains("function FarGridView_ColumnSelectorAll()", _script);
        }
    }
}
