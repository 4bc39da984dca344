/*
 * One store's offer for a product: link, latest price and last check.
 */
using System;

namespace NorveRia.Contracts.Products;

public record OfferDto(
    Guid Id,
    Guid ProductId,
    Guid StoreId,
    string StoreName,
    string Url,
    decimal? CurrentPrice,
    string Currency,
    DateTime? LastCheckedAt);
