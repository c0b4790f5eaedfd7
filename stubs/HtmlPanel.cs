// Stand-in for TheArtOfDev.HtmlRenderer.WPF.HtmlPanel (the HtmlRenderer.WPF library, not served here),
// which EULA_Window shows the licence agreement's HTML in. Only the member the program calls: Text.
// It lays the HTML out as wrapped WPF text: block tags break lines, headings and <b>/<strong> are bold,
// <i>/<em> italic, paragraphs apart, entities decoded, <head>, <script> and <style> left out.
using System.Net;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TheArtOfDev.HtmlRenderer.WPF
{
    /// <summary>
    /// Shows an HTML text.
    /// </summary>
    public class HtmlPanel : ContentControl
    {
        private static readonly Regex tagOrText = new Regex(@"<!--.*?-->|<(/?)([a-zA-Z0-9]+)[^>]*>|[^<]+|<", RegexOptions.Singleline);
        private static readonly Regex blockTag = new Regex(@"^(p|div|h[1-6]|li|ul|ol|tr|table|blockquote|pre|hr|title)$");
        private static readonly Regex boldTag = new Regex(@"^(b|strong|h[1-6]|th)$");
        /// <summary>
        /// The content of style is dropped here, so CSS in the HTML has no effect, unlike
        /// HtmlRenderer, which applies it.
        /// </summary>
        private static readonly Regex hiddenTag = new Regex(@"^(head|script|style)$");

        private string _text;

        /// <summary>
        /// The HTML shown.
        /// </summary>
        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                TextBlock textBlock = new TextBlock();
                textBlock.TextWrapping = TextWrapping.Wrap;
                AddHtml(textBlock.Inlines, value ?? "");
                // The stub shows one wrapping TextBlock without scrolling, unlike HtmlRenderer's
                // HtmlPanel, which scrolls long content.
                Content = textBlock;
            }
        }

        private static void AddHtml(InlineCollection inlines, string html)
        {
            int bold = 0, italic = 0, hidden = 0;
            bool lineStart = true;
            foreach (Match m in tagOrText.Matches(html))
            {
                string tag = m.Groups[2].Value.ToLowerInvariant();
                bool closing = m.Groups[1].Value == "/";
                if (tag == "")
                {
                    if (hidden > 0 || m.Value.StartsWith("<!--"))
                    {
                        continue;
                    }
                    string text = Regex.Replace(WebUtility.HtmlDecode(m.Value), @"\s+", " ");
                    if (lineStart)
                    {
                        text = text.TrimStart();
                    }
                    if (text.Length == 0)
                    {
                        continue;
                    }
                    Run run = new Run(text);
                    if (bold > 0)
                    {
                        run.FontWeight = FontWeights.Bold;
                    }
                    if (italic > 0)
                    {
                        run.FontStyle = FontStyles.Italic;
                    }
                    inlines.Add(run);
                    lineStart = false;
                }
                else if (hiddenTag.IsMatch(tag))
                {
                    hidden = closing ? System.Math.Max(0, hidden - 1) : hidden + 1;
                }
                else if (tag == "br")
                {
                    inlines.Add(new LineBreak());
                    lineStart = true;
                }
                else
                {
                    // Tags not listed, such as img, a and td, are ignored here, while HtmlRenderer
                    // draws images, links and table cells.
                    if (blockTag.IsMatch(tag) && !lineStart)
                    {
                        inlines.Add(new LineBreak());
                        if (closing && (tag == "p" || tag[0] == 'h'))
                        {
                            inlines.Add(new LineBreak());
                        }
                        lineStart = true;
                    }
                    if (boldTag.IsMatch(tag))
                    {
                        bold = closing ? System.Math.Max(0, bold - 1) : bold + 1;
                    }
                    else if (tag == "i" || tag == "em")
                    {
                        italic = closing ? System.Math.Max(0, italic - 1) : italic + 1;
                    }
                    if (tag == "li" && !closing)
                    {
                        inlines.Add(new Run("\u2022 "));
                        lineStart = false;
                    }
                }
            }
        }
    }
}
