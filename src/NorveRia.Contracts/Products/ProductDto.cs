/*
 * Carries product data as an immutable record whose string fields are all declared non-nullable.
 */
namespace NorveRia.Contracts.Products;

public record ProductDto(Guid Id, string Title, string Brand, string Model, string Ean, string ImageUrl);
