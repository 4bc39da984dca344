/*
 * Three priority levels; WantVeryMuch has value zero, so it is the default, and NiceToHave has
 * value two.
 */
namespace NorveRia.Contracts;

public enum WishlistPriority
{
    WantVeryMuch,
    Want,
    NiceToHave
}
