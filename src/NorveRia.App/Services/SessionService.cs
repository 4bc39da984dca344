using NorveRia.Contracts.Auth;
using NorveRia.Contracts.Couples;

namespace NorveRia.App.Services;

/// <summary>
/// The signed-in user's tokens and couple, kept in memory for the app's lifetime. Current is null
/// before sign-in.
/// </summary>
public sealed class SessionService
{
    public AuthResponse? Current { get; private set; }
    public CoupleDto? Couple { get; private set; }

    public void SetAuth(AuthResponse auth) => Current = auth;

    public void SetCouple(CoupleDto couple) => Couple = couple;
}
