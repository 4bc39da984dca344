/*
 * Immutable records that carry wishlist and wishlist item data. The request records hold caller
 * input, while the Dto records add identifiers, ownership and timestamps.
 */
namespace NorveRia.Contracts.Wishlists;

public record CreateWishlistRequest(string Title, string Description);

public record WishlistDto(
    Guid Id,
    string Title,
    string Description,
    Guid CoupleId,
    DateTime CreatedAt);

public record AddWishlistItemRequest(
    Guid? ProductId,
    string? Title,
    string? Notes,
    string? Category,
    WishlistPriority Priority,
    int Quantity,
    string? ImageUrl,
    string? SourceUrl);

/// <summary>
/// Every member is nullable, so one request can carry any subset of the editable fields. Image and
/// source links cannot be changed through it.
/// </summary>
public record UpdateWishlistItemRequest(
    string? Title,
    string? Notes,
    string? Category,
    WishlistPriority? Priority,
    int? Quantity);

/// <summary>
/// ReservationState is a plain string, unlike Priority, which uses the enum.
/// </summary>
public record WishlistItemDto(
    Guid Id,
    Guid WishlistId,
    Guid? ProductId,
    string? Title,
    string? Notes,
    string? Category,
    WishlistPriority Priority,
    int Quantity,
    string? ImageUrl,
    string? SourceUrl,
    Guid AddedByUserId,
    string ReservationState,
    DateTime CreatedAt);
