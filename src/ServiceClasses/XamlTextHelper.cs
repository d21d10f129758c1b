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
        public static RichDocumentHolder LoadDocumentFromXaml(string sCode, string saveFormat = null)
        {
            saveFormat = saveFormat ?? DataFormats.XamlPackage;
            RichTextBox richTextBox = new RichTextBox();
            // The throwaway RichTextBox exists only to parse the text into a FlowDocument.
            LoadXamlInto(richTextBox, sCode, saveFormat);
            RichDocumentHolder lobjFlowDocumentObject = new RichDocumentHolder();
            lobjFlowDocumentObject.SetDocument(richTextBox.Document);
            ApplyInlineImages(lobjFlowDocumentObject.GetDocument());
            ProcessHyperlinks(lobjFlowDocumentObject.GetDocument());
            return lobjFlowDocumentObject;
        }

        /// <summary>
        /// Same as LoadDocumentFromXaml but without hyperlink processing.
        /// </summary>
        public static RichDocumentHolder LoadDocumentLite(string sCode, string saveFormat = null)
        {
            saveFormat = saveFormat ?? DataFormats.XamlPackage;
            RichTextBox richTextBox = new RichTextBox();
            LoadXamlInto(richTextBox, sCode, saveFormat);
            RichDocumentHolder lobjFlowDocumentObject = new RichDocumentHolder();
            lobjFlowDocumentObject.SetDocument(richTextBox.Document);
            ApplyInlineImages(lobjFlowDocumentObject.GetDocument());
            return lobjFlowDocumentObject;
        }

        public static void LoadXamlInto(RichTextBox richTxtboxObj, string sCode, string saveFormat = null)
        {
            richTxtboxObj.Document.Blocks.Clear();
            // Only the exact empty string skips loading; a load failure reaches the caller.
            if ("" == sCode) return;
            saveFormat = saveFormat ?? DataFormats.XamlPackage;
            // The binary package is read back byte for byte (Latin-1), as SaveXaml writes it;
            // text formats are UTF-8.
            using (MemoryStream objMemoryStream = new MemoryStream((saveFormat == DataFormats.XamlPackage ? Encoding.Latin1 : UnicodeEncoding.UTF8).GetBytes(sCode)))
            {
                richTxtboxObj.Selection.Load(objMemoryStream, saveFormat);
            }
        }

        public static string HtmlToFlowXaml(string HtmlStr)
        {
            string lsCleanString = Simulator.ServiceClasses.XAML2HTML.HtmlXamlConverter.ConvertHtmlToXaml(HtmlStr, true);
            if (0 <= lsCleanString.IndexOf(StringHelpers.DecryptAes("423u1bFgWjhG1qS+g26nPQ==")))
            {
                lsCleanString = lsCleanString.Substring(lsCleanString.IndexOf(StringHelpers.DecryptAes("423u1bFgWjhG1qS+g26nPQ==")));
                lsCleanString = lsCleanString.Substring(0, lsCleanString.IndexOf(StringHelpers.DecryptAes("HjBHbJwljaMEpnh4E0Pfcg==")) + StringHelpers.DecryptAes("HjBHbJwljaMEpnh4E0Pfcg==").Length);
                return lsCleanString.Replace(StringHelpers.DecryptAes("423u1bFgWjhG1qS+g26nPQ=="), StringHelpers.DecryptAes("61Oz2m0icW/K0zaHfGQf+HTB+C0x5hwmxOj42zCHZPQ=") + "\"" + StringHelpers.DecryptAes("Qu1LvvaTZxQ/9eg9786vkvC3QTwjB9T0eyXFN0H/6xhipNSRTpakqcxdLF/FmvRPYp+fesBfnIO+HAc+aaF5Dw==") + "\"" + StringHelpers.DecryptAes("FFqkF4MNnTVYCl/BBW/pQQ==") + "\"" + StringHelpers.DecryptAes("FpLuYGZECN6NLSCZqCx0Ow==") + "\" ");
            }
            else
            {
                // With no match on the marker, the root is renamed so the result can be embedded
                // as a Section.
                var xaml = lsCleanString.Replace("<FlowDocument", "<Section").Replace("FlowDocument>", "Section>");
                return xaml;
            }
        }
        public static string SaveXaml(RichTextBox richTxtboxObj, string saveFormat = null)
        {
            saveFormat = saveFormat ?? DataFormats.XamlPackage;
            TextRange range = new TextRange(richTxtboxObj.Document.ContentStart, richTxtboxObj.Document.ContentEnd);
            using (MemoryStream objMemoryStream = new MemoryStream())
            {
                range.Save(objMemoryStream, saveFormat);
                // The output is a string even for the binary XamlPackage format, so its bytes are
                // kept one character each (Latin-1), which LoadXamlInto reads back unchanged.
                return (saveFormat == DataFormats.XamlPackage ? Encoding.Latin1 : Encoding.Default).GetString(objMemoryStream.ToArray());
            }
        }

        public static void ApplyInlineImages(FlowDocument flowDocument)
        {
            RichTextBox richTextBox = new RichTextBox();
            richTextBox.Document = flowDocument;
            foreach (ImageAsset resourceFileItem in ImageStore.listOfResources)
            {
                string imgCode = "[@_img_" + resourceFileItem.Id.ToString() + "_@]";
                // The range restarts for each resource, so every image id scans the whole
                // document.
                TextRange range = new TextRange(richTextBox.Document.ContentStart, richTextBox.Document.ContentEnd);
                TextPointer pointerBegin = range.Start.GetInsertionPosition(LogicalDirection.Forward);
                while (pointerBegin != null)
                {
                    string textInRun = pointerBegin.GetTextInRun(LogicalDirection.Forward);
                    if (!string.IsNullOrWhiteSpace(textInRun))
                    {
                        // Only the first marker in each run is handled per pass; the walk then
                        // moves to the next context position.
                        int index = textInRun.IndexOf(imgCode);
                        if (-1 != index)
                        {
                            TextPointer pointerStart = pointerBegin.GetPositionAtOffset(index, LogicalDirection.Forward);
                            TextPointer pointerEnd = pointerStart.GetPositionAtOffset(imgCode.Length, LogicalDirection.Forward);

                            TextRange tr = new TextRange(pointerStart, pointerEnd);
                            // The marker text is removed first so the image container is inserted
                            // where it stood.
                            tr.Text = "";

                            Border border = new Border()
                            {
                                Background = new SolidColorBrush(Colors.White),
                                HorizontalAlignment = HorizontalAlignment.Left,
                                VerticalAlignment = VerticalAlignment.Top,
                            };
                            Image image = new Image()
                            {
                                Source = resourceFileItem.Picture,
                                HorizontalAlignment = HorizontalAlignment.Left,
                                VerticalAlignment = VerticalAlignment.Top,
                                Tag = resourceFileItem.Id,
                                Stretch = System.Windows.Media.Stretch.UniformToFill,
                                StretchDirection = StretchDirection.DownOnly
                            };
                            border.Child = image;

                            // Tagging both the image and the container with the Id lets later code
                            // map a picture back to its resource.
                            InlineUIContainer container = new InlineUIContainer(border, tr.Start);
                            container.Tag = resourceFileItem.Id;

                            tr.ApplyPropertyValue(TextElement.FontWeightProperty, FontWeights.Bold);
                            richTextBox.Selection.Select(tr.Start, tr.End);
                            richTextBox.Focus();

                        }

                    }
                    pointerBegin = pointerBegin.GetNextContextPosition(LogicalDirection.Forward);
                }
            }
            // Raises the font size twice for the whole document after images are placed.
            richTextBox.SelectAll();
            EditingCommands.IncreaseFontSize.Execute(null, richTextBox);
            EditingCommands.IncreaseFontSize.Execute(null, richTextBox);
            // Detaches the document so it can be hosted by another control; a FlowDocument can
            // have only one parent.
            richTextBox.Document = new FlowDocument();
        }
    }
}
