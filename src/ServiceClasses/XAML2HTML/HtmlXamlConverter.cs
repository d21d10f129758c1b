// Stand-in for an HTML-to-XAML converter: no served package does this and a full converter would
// outgrow its one caller (XamlTextHelper.HtmlToFlowXaml). It keeps the HTML's text, one paragraph
// per block, and drops its formatting.
using System.Net;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;

namespace Simulator.ServiceClasses.XAML2HTML
{
    public static class HtmlXamlConverter
    {
        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>
        /// The HTML's text as FlowDocument XAML, or as Section XAML when asFlowDocument is false.
        /// </summary>
        public static string ConvertHtmlToXaml(string html, bool asFlowDocument)
        {
            string root = asFlowDocument ? "FlowDocument" : "Section";
            StringBuilder xaml = new StringBuilder("<" + root + " xmlns=\"" + XamlNamespace + "\">");
            string text = Regex.Replace(html ?? "", @"<\s*(br|/p|/div|/li|/tr|/h[1-6])\b[^>]*>", "\n", RegexOptions.IgnoreCase);
            text = WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", ""));
            foreach (string block in text.Split('\n'))
                if (block.Trim().Length > 0)
                    xaml.Append("<Paragraph>").Append(SecurityElement.Escape(block.Trim())).Append("</Paragraph>");
            return xaml.Append("</" + root + ">").ToString();
        }
    }
}
