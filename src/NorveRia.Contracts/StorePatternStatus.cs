/*
 * Three store pattern states; Active has value zero, so an unset status reads as Active.
 */
namespace NorveRia.Contracts;

public enum StorePatternStatus
{
    Active,
    Testing,
    Deprecated
}
