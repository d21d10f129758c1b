/*
 * Turns question HTML into a WPF FlowDocument and makes its links live. HtmlToDocument converts
 * the HTML to flow XAML and loads it. ProcessHyperlinks then walks every paragraph, including
 * those nested in sections and list items (found through Descendants). It splits each plain run
 * around the web addresses it contains, turning each address into a Hyperlink. Finally it attaches
 * a handler to each of the paragraph's hyperlinks that passes the target address to
 * DialogService.OpenUrl.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Documents;

namespace Simulator.ServiceClasses
{
    public partial class XamlTextHelper
    {
        /// <summary>
        /// Matches http or https addresses, ignoring case, up to the first whitespace, angle
        /// bracket or double quote.
        /// </summary>
        private static readonly Regex WebAddress = new Regex(@"\bhttps?://[^\s<>""]+", RegexOptions.IgnoreCase);

        /// <summary>
        /// The HTML of a question, option, explanation or description as a document, with its
        /// images and links.
        /// </summary>
        public static FlowDocument HtmlToDocument(string html)
        {
            // A null input is treated as empty HTML, so callers always get a document back.
            return LoadDocumentFromXaml(HtmlToFlowXaml(html ?? ""), System.Windows.DataFormats.Xaml).GetDocument();
        }

        /// <summary>
        /// Makes the document's links clickable: its hyperlinks, and the web addresses in its text,
        /// open in the browser.
        /// </summary>
        public static void ProcessHyperlinks(FlowDocument document)
        {
            if (document == null) return;
            foreach (Paragraph paragraph in Descendants(document.Blocks).OfType<Paragraph>().ToList())
            {
                // The runs are copied to a list because the loop below inserts into and removes
                // from this same paragraph's inlines while iterating.
                foreach (Run run in paragraph.Inlines.OfType<Run>().ToList())
                {
                    MatchCollection matches = WebAddress.Matches(run.Text);
                    if (matches.Count == 0) continue;
                    int position = 0;
                    foreach (Match match in matches)
                    {
                        paragraph.Inlines.InsertBefore(run, new Run(run.Text.Substring(position, match.Index - position)));
                        paragraph.Inlines.InsertBefore(run, new Hyperlink(new Run(match.Value)) { NavigateUri = new Uri(match.Value) });
                        position = match.Index + match.Length;
                    }
                    paragraph.Inlines.InsertBefore(run, new Run(run.Text.Substring(position)));
                    // The pieces were all inserted before the original run, so removing it last
                    // keeps the text in order.
                    paragraph.Inlines.Remove(run);
                }
                // Only hyperlinks directly in the paragraph's inlines get the handler: both the
                // ones produced from the HTML and the ones just created.
                foreach (Hyperlink link in paragraph.Inlines.OfType<Hyperlink>())
                    link.RequestNavigate += (sender, e) => DialogService.OpenUrl(e.Uri.AbsoluteUri);
            }
        }

        /// <summary>
        /// Walks blocks depth-first, yielding each block before its children. Only sections and
        /// list items are descended into; any other container's inner blocks are not visited.
        /// </summary>
        private static IEnumerable<Block> Descendants(IEnumerable<Block> blocks)
        {
            foreach (Block block in blocks)
            {
                yield return block;
                if (block is Section section)
                    foreach (Block inner in Descendants(section.Blocks)) yield return inner;
                else if (block is List list)
                    foreach (ListItem item in list.ListItems)
                        foreach (Block inner in Descendants(item.Blocks)) yield return inner;
            }
        }
    }
}
