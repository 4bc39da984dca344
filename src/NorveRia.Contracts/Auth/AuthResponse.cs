/*
 * Immutable record that pairs an access token and a refresh token, each with its own expiry, with
 * the user's id, email and name.
 */
namespace NorveRia.Contracts.Auth;

public record AuthResponse(
    string AccessToken,
    string RefreshToken,
    DateTime AccessTokenExpiresAt,
    DateTime RefreshTokenExpiresAt,
    Guid UserId,
    string Email,
    string Name);
