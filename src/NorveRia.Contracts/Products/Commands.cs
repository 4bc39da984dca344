/*
 * Declares immutable positional records for a product capture request and its response; only the
 * two ids and Url are non-nullable in the request.
 */
namespace NorveRia.Contracts.Products;

public record CaptureProductRequest(
    Guid WishlistId,
    Guid StoreId,
    string Url,
    string? Title,
    string? Brand,
    string? Model,
    string? Ean,
    string? Sku,
    string? ImageUrl,
    decimal? Price,
    string? Currency,
    string? RawHtml,
    string? ExtractorUsed
);

/// <summary>
/// DiscoveryJobId is nullable, unlike the other three ids.
/// </summary>
public record CaptureProductResponse(
    Guid ProductId,
    Guid OfferId,
    Guid WishlistItemId,
    Guid? DiscoveryJobId
);
