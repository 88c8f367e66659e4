// Stand-in for the AntiXSS HTML sanitization library (not served on NuGet): keeps the safe HTML of a fragment —
// harmless tags and attributes only, no scripts, event handlers, styles or script URLs — over HtmlAgilityPack.
using System;
using System.Collections.Generic;
using System.Linq;
using HtmlAgilityPack;

namespace HtmlSanitizationLibrary
{
    public static class Sanitizer
    {
        private static readonly HashSet<string> AllowedTags = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "a", "b", "i", "u", "em", "strong", "p", "br", "span", "div", "ul", "ol", "li", "table", "thead", "tbody",
            "tr", "td", "th", "h1", "h2", "h3", "h4", "h5", "h6", "blockquote", "pre", "code", "hr", "small", "sub", "sup"
        };

        private static readonly HashSet<string> DroppedWithContent = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "script", "style", "iframe", "object", "embed", "applet", "form", "input", "button", "textarea", "select",
            "link", "meta", "base", "frame", "frameset", "svg", "math"
        };

        private static readonly HashSet<string> AllowedAttributes = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "href", "title", "alt", "colspan", "rowspan", "align"
        };

        /// <summary>The fragment with only its safe HTML left.</summary>
        public static string GetSafeHtmlFragment(string input)
        {
            if (string.IsNullOrEmpty(input))
                return input;
            var document = new HtmlDocument();
            document.LoadHtml(input);
            Clean(document.DocumentNode);
            return document.DocumentNode.InnerHtml;
        }

        private static void Clean(HtmlNode node)
        {
            foreach (var child in node.ChildNodes.ToList())
            {
                if (child.NodeType == HtmlNodeType.Comment)
                {
                    child.Remove();
                    continue;
                }
                if (child.NodeType != HtmlNodeType.Element)
                    continue;
                if (DroppedWithContent.Contains(child.Name))
                {
                    child.Remove();
                    continue;
                }
                Clean(child);
                if (!AllowedTags.Contains(child.Name))
                {
                    // Keep the text of an unknown tag, not the tag.
                    foreach (var grandChild in child.ChildNodes.ToList())
                        node.InsertBefore(grandChild, child);
                    child.Remove();
                    continue;
                }
                foreach (var attribute in child.Attributes.ToList())
                {
                    var value = HtmlEntity.DeEntitize(attribute.Value ?? string.Empty).Trim().ToLowerInvariant();
                    if (!AllowedAttributes.Contains(attribute.Name)
                        || value.StartsWith("javascript:") || value.StartsWith("vbscript:") || value.StartsWith("data:"))
                        attribute.Remove();
                }
            }
        }
    }
}
