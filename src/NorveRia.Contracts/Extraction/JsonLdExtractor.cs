/*
 * Pulls product data out of JSON-LD script blocks in raw HTML. TryExtract finds each ld+json
 * script with a regex, parses its body, and hands either the root or each array element to
 * ParseProductNode. ParseProductNode recurses into @graph arrays and returns the first node whose
 * @type mentions Product and whose name is not blank. The small helpers return null when a
 * property is missing or has an unexpected kind. Blocks that fail to parse are skipped.
 */
using System;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace NorveRia.Contracts.Extraction;

public sealed class JsonLdExtractor : IProductExtractor
{
    public string Name => "JsonLd";

    public ExtractedProduct? TryExtract(string html, string? url = null)
    {
        // The lazy (.*?) with Singleline captures each script body up to its own closing tag,
        // across line breaks. The type value must be quoted, with single or double quotes.
        var matches = Regex.Matches(html, @"<script[^>]*type=[""']application/ld\+json[""'][^>]*>(.*?)</script>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        foreach (Match match in matches)
        {
            var jsonStr = match.Groups[1].Value.Trim();
            try
            {
                // Disposing the document before the next block is safe because the returned record
                // holds only copied strings and decimals.
                using var doc = JsonDocument.Parse(jsonStr);
                var root = doc.RootElement;

                // A root such as [{"@type":"Organization"},{"@type":"Product",...}] is tried
                // element by element, and the first product found wins.
                if (root.ValueKind == JsonValueKind.Array)
                {
                    foreach (var element in root.EnumerateArray())
                    {
                        var product = ParseProductNode(element);
                        if (product != null) return product;
                    }
                }
                else
                {
                    var product = ParseProductNode(root);
                    if (product != null) return product;
                }
            }
            catch (JsonException)
            {
                // Non-JSON payload or malformed, keep trying
            }
        }

        // Null, rather than an empty record, lets ExtractorCascade fall through to the next
        // extractor.
        return null;
    }

    private static ExtractedProduct? ParseProductNode(JsonElement el)
    {
        // Handle @graph wrappers (Yoast SEO, etc.)
        if (el.TryGetProperty("@graph", out var graph) && graph.ValueKind == JsonValueKind.Array)
        {
            // Graph items are searched first. If none is a product, the wrapper node itself is
            // still checked below.
            foreach (var item in graph.EnumerateArray())
            {
                var product = ParseProductNode(item);
                if (product != null) return product;
            }
        }

        // Check if type contains "Product"
        var type = GetType(el);
        // Contains matches any type that includes the text, so "ProductGroup", and an array
        // ["Thing","Product"] joined to "Thing,Product", both pass.
        if (type == null || !type.Contains("Product", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        var title = GetString(el, "name");
        if (string.IsNullOrWhiteSpace(title)) return null;

        decimal? price = null;
        string? currency = null;

        if (el.TryGetProperty("offers", out var offers))
        {
            // Only the first offer is read. An empty array yields a default element of kind
            // Undefined, which the Object check below drops.
            var offerObj = offers.ValueKind == JsonValueKind.Array
                ? (JsonElement?)offers.EnumerateArray().FirstOrDefault()
                : offers;

            if (offerObj != null && offerObj.Value.ValueKind == JsonValueKind.Object)
            {
                price = GetDecimal(offerObj.Value, "price");
                currency = GetString(offerObj.Value, "priceCurrency");
            }
        }

        // Currency falls back to BRL. Ean tries gtin, then gtin13, then sku, so Ean and Sku can
        // hold the same value.
        return new ExtractedProduct(
            Title: title,
            Brand: GetBrand(el),
            Description: GetString(el, "description"),
            ImageUrl: GetImage(el),
            Price: price,
            Currency: currency ?? "BRL",
            Ean: GetString(el, "gtin") ?? GetString(el, "gtin13") ?? GetString(el, "sku"),
            Sku: GetString(el, "sku"),
            ExtractorUsed: "JsonLd",
            Confidence: 0.95);
    }

    private static string? GetType(JsonElement el)
    {
        if (el.TryGetProperty("@type", out var t))
        {
            return t.ValueKind switch
            {
                JsonValueKind.String => t.GetString(),
                JsonValueKind.Array => string.Join(",", t.EnumerateArray().Select(x => x.GetString())),
                _ => null
            };
        }
        return null;
    }

    private static string? GetString(JsonElement el, string name)
    {
        // Only JSON strings count. For example, "sku": 12345 written as a number gives null.
        if (el.TryGetProperty(name, out var p) && p.ValueKind == JsonValueKind.String)
        {
            return p.GetString();
        }
        return null;
    }

    private static decimal? GetDecimal(JsonElement el, string name)
    {
        if (!el.TryGetProperty(name, out var p)) return null;
        // A JSON number that does not fit a decimal falls through to the final null.
        if (p.ValueKind == JsonValueKind.Number && p.TryGetDecimal(out var val)) return val;
        // String prices are parsed with the invariant culture: schema.org writes "19.90", whatever
        // the phone's culture.
        if (p.ValueKind == JsonValueKind.String && decimal.TryParse(p.GetString(), System.Globalization.NumberStyles.Number,
            System.Globalization.CultureInfo.InvariantCulture, out var valStr)) return valStr;
        return null;
    }

    private static string? GetBrand(JsonElement el)
    {
        // Brand may be a plain string or an object whose name is read.
        if (!el.TryGetProperty("brand", out var b)) return null;
        if (b.ValueKind == JsonValueKind.String) return b.GetString();
        if (b.ValueKind == JsonValueKind.Object) return GetString(b, "name");
        return null;
    }

    private static string? GetImage(JsonElement el)
    {
        if (!el.TryGetProperty("image", out var i)) return null;
        if (i.ValueKind == JsonValueKind.String) return i.GetString();
        if (i.ValueKind == JsonValueKind.Array)
        {
            // Only a string first item counts. An array of image objects, or an empty array, gives
            // null.
            var first = i.EnumerateArray().FirstOrDefault();
            return first.ValueKind == JsonValueKind.String ? first.GetString() : null;
        }
        // The object form is read through its url property.
        if (i.ValueKind == JsonValueKind.Object) return GetString(i, "url");
        return null;
    }
}
