/*
 * Serves as a fallback title reader. It takes a meta tag named "title", or else the first <title>
 * element, and collapses whitespace. It returns a record with only title, brand and description,
 * at 0.55 confidence, and all meta lookups reuse OpenGraphExtractor.MetaContent.
 */
using System.Text.RegularExpressions;

namespace NorveRia.Contracts.Extraction;

public sealed class MetaExtractor : IProductExtractor
{
    public string Name => "Meta";

    public ExtractedProduct? TryExtract(string html, string? url = null)
    {
        var title = OpenGraphExtractor.MetaContent(html, "title");
        if (title == null)
        {
            var m = Regex.Match(html, @"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
            // With no <title>, the group value is an empty string, which the blank check below
            // rejects.
            title = m.Groups[1].Value;
        }

        // For example, "  Phone\n  X " becomes "Phone X".
        title = Regex.Replace(title ?? "", @"\s+", " ").Trim();
        if (string.IsNullOrWhiteSpace(title))
        {
            return null;
        }

        return new ExtractedProduct(
            Title: title,
            Brand: OpenGraphExtractor.MetaContent(html, "brand"),
            Description: OpenGraphExtractor.MetaContent(html, "description"),
            ImageUrl: null,
            Price: null,
            Currency: "BRL",
            Ean: null,
            Sku: null,
            ExtractorUsed: "Meta",
            Confidence: 0.55);
    }
}
