/*
 * Request records for registration, login, token refresh and logout, carrying credentials or a
 * refresh token.
 */
namespace NorveRia.Contracts.Auth;

public record RegisterRequest(string Email, string Password, string Name);
public record LoginRequest(string Email, string Password);
public record RefreshRequest(string RefreshToken);
public record LogoutRequest(string RefreshToken);
