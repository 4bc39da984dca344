/*
 * Two IProductExtractor implementations pull product data from raw HTML with regular expressions.
 * Each returns null when it finds no product name. Otherwise each tags its result with its source
 * name and a fixed confidence: 0.45 for the visible-HTML heuristic and 0.7 for microdata. The
 * currency defaults to BRL.
 */
using System.Text.RegularExpressions;

namespace NorveRia.Contracts.Extraction;

/// <summary>Fallback heurístico: extrai título e preço do HTML visível.</summary>
public sealed class HtmlHeuristicExtractor : IProductExtractor
{
    public string Name => "Html";
    public ExtractedProduct? TryExtract(string html, string? url = null)
    {
        // Only the first h1 is read; Singleline lets the title span line breaks.
        var title = Regex.Match(html, "<h1[^>]*>(.*?)</h1>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
        if (!title.Success) return null;
        // Inner tags are stripped, so "<h1><b>Tênis</b> X</h1>" yields "Tênis X".
        var name = Regex.Replace(title.Groups[1].Value, "<.*?>", "").Trim();
        if (string.IsNullOrWhiteSpace(name)) return null;
        // An "R$" prefix is required, and the first such amount anywhere in the page is taken.
        var priceMatch = Regex.Match(html, @"(?:R\$\s*)(\d{1,3}(?:\.\d{3})*,\d{2}|\d+[.,]\d{2})", RegexOptions.IgnoreCase);
        decimal? price = null;
        // Dots before three digits are dropped as thousand separators, then the comma becomes the
        // decimal point, so "R$ 1.234,56" parses as 1234.56 and "R$ 249.90" as 249.90.
        if (priceMatch.Success && decimal.TryParse(Regex.Replace(priceMatch.Groups[1].Value, @"\.(?=\d{3})", "").Replace(",", "."),
            System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out var d)) price = d;
        // Only name and price are filled; brand, description, image and codes stay null.
        return new ExtractedProduct(name, null, null, null, price, "BRL", null, null, "Html", 0.45);
    }
}

/// <summary>Extrai Product de microdata (itemscope/itemprop, schema.org/Product).</summary>
public sealed class MicrodataExtractor : IProductExtractor
{
    public string Name => "Microdata";
    public ExtractedProduct? TryExtract(string html, string? url = null)
    {
        // bloco itemscope com itemtype schema.org/Product
        var m = Regex.Match(html, @"itemtype=[""']https?://schema\.org/Product[""'][\s\S]{0,4000}", RegexOptions.IgnoreCase);
        if (!m.Success) return null;
        // The block is the itemtype attribute plus up to 4000 following characters, and every
        // property lookup searches only that window.
        var block = m.Value;
        string? Prop(string name)
        {
            // The value comes from the tag's content attribute when present, otherwise from the
            // element's text up to the next tag.
            var pm = Regex.Match(block, "itemprop=[\"']" + Regex.Escape(name) + "[\"'][^>]*(?:content=[\"']([^\"']+)[\"']|>([^<]+)<)", RegexOptions.IgnoreCase);
            return pm.Success ? (pm.Groups[1].Success ? pm.Groups[1].Value : pm.Groups[2].Value).Trim() : null;
        }
        var title = Prop("name");
        if (string.IsNullOrWhiteSpace(title)) return null;
        // The price stays null when the property is missing or not a number.
        decimal? price = decimal.TryParse(Prop("price"), System.Globalization.NumberStyles.Number,
            System.Globalization.CultureInfo.InvariantCulture, out var p) ? p : null;
        // A missing gtin falls back to the sku value.
        return new ExtractedProduct(title, Prop("brand"), Prop("description"), Prop("image"), price,
            Prop("priceCurrency") ?? "BRL", Prop("gtin") ?? Prop("sku"), Prop("sku"), "Microdata", 0.7);
    }
}
