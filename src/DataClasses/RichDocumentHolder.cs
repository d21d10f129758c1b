/*
 * Keeps one FlowDocument that other documents are copied into.
 */
using System.IO;
using System.Windows.Documents;
using System.Windows;

namespace Simulator.DataClasses
{
    public class RichDocumentHolder
    {
        private FlowDocument document = new FlowDocument();

        public void SetDocument(FlowDocument value)
        {
            var textRange = new TextRange(value.ContentStart, value.ContentEnd);
            using (var stream = new MemoryStream())
            {
                // The whole of value is saved as a XamlPackage to memory, rewound, then loaded at
                // the end of the held document, so each call appends a copy rather than replacing
                // content.
                textRange.Save(stream, DataFormats.XamlPackage);
                stream.Seek(0, SeekOrigin.Begin);
                var range = new TextRange(document.ContentEnd, document.ContentEnd);
                range.Load(stream, DataFormats.XamlPackage);
            }
        }

        public FlowDocument GetDocument() => document;
    }
}
