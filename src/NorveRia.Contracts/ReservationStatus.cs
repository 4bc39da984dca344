/*
 * Three reservation states; Reserved has value zero, so an unset status reads as Reserved.
 */
namespace NorveRia.Contracts;

public enum ReservationStatus
{
    Reserved,
    Purchased,
    Cancelled
}
