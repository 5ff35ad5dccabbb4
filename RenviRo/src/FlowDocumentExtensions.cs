/*
 * Measures a FlowDocument's text by joining every paragraph's inlines into one FormattedText, then
 * reapplying each inline's font family, size, weight and style over its own character span, so the
 * width reflects mixed fonts. Blocks other than Paragraph are skipped.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Media;

namespace RenviRo
{
    /// <summary>
    /// FlowDocument 的文本排版(用于按文本宽度设置文本框宽度)
    /// </summary>
    public static class FlowDocumentExtensions
    {
        /// <summary>
        /// 文档全部文字按各自字体排版，段落之间换行；宽度为最长一行
        /// </summary>
        public static FormattedText GetFormattedText(this FlowDocument doc)
        {
            List<KeyValuePair<Inline, string>> runs = new List<KeyValuePair<Inline, string>>();
            foreach (Paragraph paragraph in doc.Blocks.OfType<Paragraph>())
            {
                // The separator is added only once some run exists, so paragraphs with no inlines
                // at the start add no line break.
                if (runs.Count > 0)
                    runs.Add(new KeyValuePair<Inline, string>(null, "\n"));
                foreach (Inline inline in paragraph.Inlines)
                    runs.Add(new KeyValuePair<Inline, string>(inline, new TextRange(inline.ContentStart, inline.ContentEnd).Text));
            }
            FormattedText output = new FormattedText(string.Concat(runs.Select(r => r.Value)), CultureInfo.CurrentCulture, doc.FlowDirection,
                new Typeface(doc.FontFamily, doc.FontStyle, doc.FontWeight, doc.FontStretch), doc.FontSize, doc.Foreground, 1.0);
            // offset counts separators too: paragraphs "ab" and "c" give "ab\nc", and the run "c"
            // is styled from offset 3.
            int offset = 0;
            foreach (KeyValuePair<Inline, string> run in runs)
            {
                // Separator entries and empty runs keep the document-wide defaults passed to the
                // constructor.
                if (run.Key != null && run.Value.Length > 0)
                {
                    output.SetFontFamily(run.Key.FontFamily, offset, run.Value.Length);
                    output.SetFontSize(run.Key.FontSize, offset, run.Value.Length);
                    output.SetFontWeight(run.Key.FontWeight, offset, run.Value.Length);
                    output.SetFontStyle(run.Key.FontStyle, offset, run.Value.Length);
                }
                offset += run.Value.Length;
            }
            return output;
        }
    }
}
