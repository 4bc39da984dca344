/*
 * Reads Open Graph and Twitter card meta tags into a product at 0.8 confidence, using og:title or
 * twitter:title as the required title. MetaContent, the shared regex lookup, also serves
 * MetaExtractor.
 */
using System.Text.RegularExpressions;

namespace NorveRia.Contracts.Extraction;

public sealed class OpenGraphExtractor : IProductExtractor
{
    public string Name => "OpenGraph";

    public ExtractedProduct? TryExtract(string html, string? url = null)
    {
        // A blank title returns null, so the cascade moves on to later extractors.
        var title = MetaContent(html, "og:title") ?? MetaContent(html, "twitter:title");
        if (string.IsNullOrWhiteSpace(title))
        {
            return null;
        }

        var priceStr = MetaContent(html, "product:price:amount") ?? MetaContent(html, "og:price:amount");
        // A null priceStr makes TryParse fail. Parsing uses the invariant culture, as Open Graph
        // writes prices with a decimal point.
        decimal? price = decimal.TryParse(priceStr, System.Globalization.NumberStyles.Number,
            System.Globalization.CultureInfo.InvariantCulture, out var p) ? p : null;

        return new ExtractedProduct(
            Title: title,
            Brand: MetaContent(html, "product:brand"),
            Description: MetaContent(html, "og:description"),
            ImageUrl: MetaContent(html, "og:image"),
            Price: price,
            Currency: MetaContent(html, "product:price:currency") ?? MetaContent(html, "og:price:currency") ?? "BRL",
            Ean: null, // OG tags usually don't have EAN directly, often in gtin or proprietary formats
            Sku: null,
            ExtractorUsed: "OpenGraph",
            Confidence: 0.8);
    }

    internal static string? MetaContent(string html, string property)
    {
        // The first alternative matches tags that put property or name before content, and the
        // second matches the reverse order. Escaping makes ":" and "." literal, and only the first
        // matching tag is used. An empty content attribute never matches, because + needs at least
        // one character.
        var pattern = $@"<meta[^>]*(?:property|name)=[""']{Regex.Escape(property)}[""'][^>]*content=[""']([^""']+)[""'][^>]*>|<meta[^>]*content=[""']([^""']+)[""'][^>]*(?:property|name)=[""']{Regex.Escape(property)}[""'][^>]*>";
        var match = Regex.Match(html, pattern, RegexOptions.IgnoreCase);
        
        if (!match.Success) return null;
        // Group 1 is set by the first alternative, and group 2 by the second.
        return match.Groups[1].Success ? match.Groups[1].Value : match.Groups[2].Value;
    }
}
