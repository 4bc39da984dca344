/*
 * Immutable record that repeats the alert request fields and adds an identifier, an active flag
 * and a creation time.
 */
namespace NorveRia.Contracts.Alerts;

public record PriceAlertDto(
    Guid Id,
    Guid? OfferId,
    Guid? WishlistItemId,
    decimal? Threshold,
    bool OnAnyDrop,
    bool Below90DayLow,
    bool IsActive,
    DateTime CreatedAt);
