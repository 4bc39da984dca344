/*
 * Immutable request record in which both target IDs and the threshold are optional, nullable
 * values.
 */
namespace NorveRia.Contracts.Alerts;

public record CreatePriceAlertRequest(
    Guid? OfferId,
    Guid? WishlistItemId,
    decimal? Threshold,
    bool OnAnyDrop,
    bool Below90DayLow);
