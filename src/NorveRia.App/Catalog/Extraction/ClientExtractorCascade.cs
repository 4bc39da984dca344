/*
 * Gives app code a single entry point to product extraction by passing the HTML and optional URL
 * straight to the shared ExtractorCascade.
 */
using NorveRia.Contracts.Extraction;

namespace NorveRia.App.Catalog.Extraction;

public static class ClientExtractorCascade
{
    public static ExtractedProduct Extract(string html, string? url = null) =>
        ExtractorCascade.Extract(html, url);
}
