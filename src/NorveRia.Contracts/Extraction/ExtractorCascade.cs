using System.Collections.Generic;

namespace NorveRia.Contracts.Extraction;

public static class ExtractorCascade
{
    /// <summary>
    /// Order sets priority because the first qualifying result wins. The extractors report 0.95,
    /// 0.8, 0.7, 0.55 and 0.45 in this order.
    /// </summary>
    private static readonly IProductExtractor[] DefaultExtractors = 
    {
        new JsonLdExtractor(),
        new OpenGraphExtractor(),
        new MicrodataExtractor(),
        new MetaExtractor(),
        new HtmlHeuristicExtractor()
    };

    /// <summary>
    /// Runs the extraction pipeline over the given document html.
    /// Returns the first ExtractedProduct with a title that meets the minimum confidence, or a result with Confidence = 0 if everything failed.
    /// </summary>
    public static ExtractedProduct Extract(string html, string? url = null, IEnumerable<IProductExtractor>? extractors = null)
    {
        // A caller's sequence replaces the defaults entirely. An empty sequence yields the
        // zero-confidence result.
        var pipeline = extractors ?? DefaultExtractors;
        foreach (var extractor in pipeline)
        {
            var result = extractor.TryExtract(html, url);
            // Results without a title or below 0.4 are skipped, never returned as partial data.
            if (result != null && !string.IsNullOrWhiteSpace(result.Title) && result.Confidence >= 0.4) // Minimum viable confidence threshold
            {
                return result;
            }
        }

        return new ExtractedProduct(null, null, null, null, null, null, null, null, "None", 0.0);
    }
}
