/*
 * Converts rich text between serialized strings and WPF FlowDocuments. LoadXamlInto parses a
 * string into a RichTextBox and SaveXaml serializes one back, both defaulting to the XamlPackage
 * format. LoadDocumentFromXaml and LoadDocumentLite wrap the parsed document in a
 * RichDocumentHolder and replace image tokens with pictures; only LoadDocumentFromXaml also runs
 * ProcessHyperlinks. HtmlToFlowXaml turns HTML into a XAML fragment. ApplyInlineImages walks the
 * document's text once for each registered image.
 */
using Simulator.DataClasses;
using Simulator.ServiceClasses.XAML2HTML;
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;

namespace Simulator.ServiceClasses
{
    public partial class XamlTextHelper
    {
        public static RichDocumentHolder LoadDocumentFromXaml(string xaml, string saveFormat = null)
        {
            saveFormat = saveFormat ?? DataFormats.XamlPackage;
            RichTextBox richTextBox = new RichTextBox();
            // The RichTextBox here only hosts the parse; its Document is what the holder keeps.
            LoadXamlInto(richTextBox, xaml, saveFormat);
            RichDocumentHolder documentHolder = new RichDocumentHolder();
            documentHolder.SetDocument(richTextBox.Document);
            // Images and hyperlinks are processed on the document obtained back from the holder,
            // after SetDocument.
            ApplyInlineImages(documentHolder.GetDocument());
            ProcessHyperlinks(documentHolder.GetDocument());
            return documentHolder;
        }

        public static RichDocumentHolder LoadDocumentLite(string xaml, string saveFormat = null)
        {
            saveFormat = saveFormat ?? DataFormats.XamlPackage;
            RichTextBox richTextBox = new RichTextBox();
            LoadXamlInto(richTextBox, xaml, saveFormat);
            RichDocumentHolder documentHolder = new RichDocumentHolder();
            documentHolder.SetDocument(richTextBox.Document);
            ApplyInlineImages(documentHolder.GetDocument());
            return documentHolder;
        }

        public static void LoadXamlInto(RichTextBox richTextBox, string xaml, string saveFormat = null)
        {
            // Clearing first means an empty string leaves an empty document rather than the box's
            // earlier content.
            richTextBox.Document.Blocks.Clear();
            // Only the exact empty string skips loading; a load failure reaches the caller.
            if ("" == xaml) return;
            saveFormat = saveFormat ?? DataFormats.XamlPackage;
            // The binary package is read back byte for byte (Latin-1), as SaveXaml writes it;
            // text formats are UTF-8.
            using (MemoryStream stream = new MemoryStream((saveFormat == DataFormats.XamlPackage ? Encoding.Latin1 : Encoding.UTF8).GetBytes(xaml)))
            {
                richTextBox.Selection.Load(stream, saveFormat);
            }
        }

        public static string HtmlToFlowXaml(string html)
        {
            // When the converter's output contains the first decrypted marker, the fragment from
            // that marker through the end of the first closing marker is kept. The opening marker
            // is then replaced with a longer tag built from several decrypted parts and quoted
            // values.
            string cleanXaml = HtmlXamlConverter.ConvertHtmlToXaml(html, true);
            if (0 <= cleanXaml.IndexOf(StringHelpers.DecryptAes("423u1bFgWjhG1qS+g26nPQ==")))
            {
                cleanXaml = cleanXaml.Substring(cleanXaml.IndexOf(StringHelpers.DecryptAes("423u1bFgWjhG1qS+g26nPQ==")));
                cleanXaml = cleanXaml.Substring(0, cleanXaml.IndexOf(StringHelpers.DecryptAes("HjBHbJwljaMEpnh4E0Pfcg==")) + StringHelpers.DecryptAes("HjBHbJwljaMEpnh4E0Pfcg==").Length);
                return cleanXaml.Replace(StringHelpers.DecryptAes("423u1bFgWjhG1qS+g26nPQ=="), StringHelpers.DecryptAes("61Oz2m0icW/K0zaHfGQf+HTB+C0x5hwmxOj42zCHZPQ=") + "\"" + StringHelpers.DecryptAes("Qu1LvvaTZxQ/9eg9786vkvC3QTwjB9T0eyXFN0H/6xhipNSRTpakqcxdLF/FmvRPYp+fesBfnIO+HAc+aaF5Dw==") + "\"" + StringHelpers.DecryptAes("FFqkF4MNnTVYCl/BBW/pQQ==") + "\"" + StringHelpers.DecryptAes("FpLuYGZECN6NLSCZqCx0Ow==") + "\" ");
            }
            else
            {
                // Otherwise only the root element is renamed, for example "<FlowDocument
                // ...>…</FlowDocument>" becomes "<Section ...>…</Section>". The second Replace
                // matches the text of the closing tag.
                return cleanXaml.Replace("<FlowDocument", "<Section").Replace("FlowDocument>", "Section>");
            }
        }
        public static string SaveXaml(RichTextBox richTextBox, string saveFormat = null)
        {
            saveFormat = saveFormat ?? DataFormats.XamlPackage;
            // The range spans the whole document, not the current selection.
            TextRange range = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
            using (MemoryStream stream = new MemoryStream())
            {
                range.Save(stream, saveFormat);
                // The output is a string even for the binary XamlPackage format, so its bytes are
                // kept one character each (Latin-1), which LoadXamlInto reads back unchanged.
                return (saveFormat == DataFormats.XamlPackage ? Encoding.Latin1 : Encoding.Default).GetString(stream.ToArray());
            }
        }

        public static void ApplyInlineImages(FlowDocument flowDocument)
        {
            RichTextBox richTextBox = new RichTextBox();
            richTextBox.Document = flowDocument;
            // Each image has its own text token; an asset with Id 7 is looked for as
            // "[@_img_7_@]".
            foreach (ImageAsset imageAsset in ImageStore.listOfResources)
            {
                string imgCode = "[@_img_" + imageAsset.Id.ToString() + "_@]";
                TextRange range = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                TextPointer pointerBegin = range.Start.GetInsertionPosition(LogicalDirection.Forward);
                while (pointerBegin != null)
                {
                    // The text is read only up to the next element boundary, so a token broken by
                    // a formatting change inside it is not matched.
                    string textInRun = pointerBegin.GetTextInRun(LogicalDirection.Forward);
                    if (!string.IsNullOrWhiteSpace(textInRun))
                    {
                        int index = textInRun.IndexOf(imgCode);
                        if (-1 != index)
                        {
                            TextPointer pointerStart = pointerBegin.GetPositionAtOffset(index, LogicalDirection.Forward);
                            TextPointer pointerEnd = pointerStart.GetPositionAtOffset(imgCode.Length, LogicalDirection.Forward);

                            TextRange tr = new TextRange(pointerStart, pointerEnd);
                            // The token text is removed first so that the image takes its place at
                            // tr.Start.
                            tr.Text = "";

                            Border border = new Border()
                            {
                                Background = new SolidColorBrush(Colors.White),
                                HorizontalAlignment = HorizontalAlignment.Left,
                                VerticalAlignment = VerticalAlignment.Top,
                            };
                            Image image = new Image()
                            {
                                Source = imageAsset.Picture,
                                HorizontalAlignment = HorizontalAlignment.Left,
                                VerticalAlignment = VerticalAlignment.Top,
                                Tag = imageAsset.Id,
                                Stretch = System.Windows.Media.Stretch.UniformToFill,
                                StretchDirection = StretchDirection.DownOnly
                            };
                            border.Child = image;

                            // This constructor inserts the container at the given position. Both
                            // the container and the image carry the asset Id in Tag.
                            InlineUIContainer container = new InlineUIContainer(border, tr.Start);
                            container.Tag = imageAsset.Id;

                            tr.ApplyPropertyValue(TextElement.FontWeightProperty, FontWeights.Bold);
                            richTextBox.Selection.Select(tr.Start, tr.End);
                            richTextBox.Focus();

                        }

                    }
                    // The walk moves from one element boundary to the next until it reaches the
                    // end of the document, where the call returns null.
                    pointerBegin = pointerBegin.GetNextContextPosition(LogicalDirection.Forward);
                }
            }
            // After all tokens are handled, all text is enlarged by two IncreaseFontSize steps.
            richTextBox.SelectAll();
            EditingCommands.IncreaseFontSize.Execute(null, richTextBox);
            EditingCommands.IncreaseFontSize.Execute(null, richTextBox);
            // Gives the temporary box a new empty document, detaching flowDocument from it.
            richTextBox.Document = new FlowDocument();
        }
    }
}
