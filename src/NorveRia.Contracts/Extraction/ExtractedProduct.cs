namespace NorveRia.Contracts.Extraction;

/// <summary>
/// Shared contract for product extraction data from the e-commerce cascade pipeline.
/// </summary>
public sealed record ExtractedProduct(
    string? Title,
    string? Brand,
    string? Description,
    string? ImageUrl,
    decimal? Price,
    string? Currency,
    string? Ean,
    string? Sku,
    string? ExtractorUsed,
    double Confidence);
