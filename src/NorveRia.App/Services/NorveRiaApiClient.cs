/*
 * Wraps the NorveRia HTTP endpoints in typed async methods that send JSON, check the status and
 * deserialize the reply. Register and login store the returned AuthResponse in the shared
 * SessionService. Every other call first runs ApplyAuth, which copies the session's access token
 * into the HttpClient's default Authorization header, so a login must come before those calls to
 * authenticate them. Couple lookups, creation and joining also write the couple into the session.
 * Reads use case-insensitive property matching.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using NorveRia.Contracts.Auth;
using NorveRia.Contracts.Couples;
using NorveRia.Contracts.Wishlists;
using NorveRia.Contracts.Stores;
using NorveRia.Contracts.Products;
using NorveRia.Contracts.Alerts;

namespace NorveRia.App.Services;

/// <summary>
/// Typed wrapper over the NorveRia HTTP API. Non-success statuses throw HttpRequestException, except
/// the 404 handled in GetMyCoupleAsync.
/// </summary>
public sealed class NorveRiaApiClient
{
    private readonly HttpClient _http;
    private readonly SessionService _session;

    public NorveRiaApiClient(HttpClient http, SessionService session)
    {
        _http = http;
        _session = session;
    }

    /// <summary>
    /// Rewrites the default headers of the injected HttpClient on every call, so the header affects
    /// every request sent through that client instance. The header is cleared first so that a
    /// session that has become null sends no Bearer token at all, rather than a stale one.
    /// </summary>
    private void ApplyAuth()
    {
        _http.DefaultRequestHeaders.Authorization = null;

        if (_session.Current is not null)
            _http.DefaultRequestHeaders.Authorization =
                new AuthenticationHeaderValue("Bearer", _session.Current.AccessToken);
    }

    /// <summary>
    /// Does not call ApplyAuth, so it sends whatever Authorization header is already on the client.
    /// The result goes to SetAuth, which later ApplyAuth calls read through Current.
    /// </summary>
    public async Task<AuthResponse> RegisterAsync(string email, string password, string name, CancellationToken ct = default)
    {
        var response = await _http.PostAsJsonAsync("/auth/register", new RegisterRequest(email, password, name), ct);
        response.EnsureSuccessStatusCode();
        // The null-forgiving operator only quiets the compiler. A JSON body of literal null would
        // still come back as null.
        var result = (await response.Content.ReadFromJsonAsync<AuthResponse>(JsonOptions, ct))!;
        _session.SetAuth(result);
        return result;
    }

    public async Task<AuthResponse> LoginAsync(string email, string password, CancellationToken ct = default)
    {
        var response = await _http.PostAsJsonAsync("/auth/login", new LoginRequest(email, password), ct);
        response.EnsureSuccessStatusCode();
        var result = (await response.Content.ReadFromJsonAsync<AuthResponse>(JsonOptions, ct))!;
        _session.SetAuth(result);
        return result;
    }

    /// <summary>
    /// A 404 is treated as having no couple: the method returns null and leaves the session's
    /// couple unchanged. Any other non-success status throws.
    /// </summary>
    public async Task<CoupleDto?> GetMyCoupleAsync(CancellationToken ct = default)
    {
        ApplyAuth();
        var response = await _http.GetAsync("/couples/me", ct);
        if (response.StatusCode == HttpStatusCode.NotFound)
            return null;
        response.EnsureSuccessStatusCode();
        var couple = (await response.Content.ReadFromJsonAsync<CoupleDto>(JsonOptions, ct))!;
        _session.SetCouple(couple);
        return couple;
    }

    public async Task<CoupleDto> CreateCoupleAsync(string displayName, CancellationToken ct = default)
    {
        ApplyAuth();
        var response = await _http.PostAsJsonAsync("/couples", new CreateCoupleRequest(displayName), ct);
        response.EnsureSuccessStatusCode();
        var couple = (await response.Content.ReadFromJsonAsync<CoupleDto>(JsonOptions, ct))!;
        _session.SetCouple(couple);
        return couple;
    }

    public async Task<CoupleDto> JoinCoupleAsync(string inviteCode, CancellationToken ct = default)
    {
        ApplyAuth();
        var response = await _http.PostAsJsonAsync("/couples/join", new JoinCoupleRequest(inviteCode), ct);
        response.EnsureSuccessStatusCode();
        var couple = (await response.Content.ReadFromJsonAsync<CoupleDto>(JsonOptions, ct))!;
        _session.SetCouple(couple);
        return couple;
    }

    public async Task<List<WishlistDto>> GetWishlistsAsync(CancellationToken ct = default)
    {
        ApplyAuth();
        // GetFromJsonAsync throws on a non-success status. The ?? turns a JSON null body into an
        // empty list, so callers never get null here.
        return await _http.GetFromJsonAsync<List<WishlistDto>>("/wishlists", JsonOptions, ct) ?? [];
    }

    public async Task<WishlistDto> CreateWishlistAsync(string title, CancellationToken ct = default)
    {
        ApplyAuth();
        // The second request argument is always null from this method. Only the title is supplied.
        var response = await _http.PostAsJsonAsync("/wishlists", new CreateWishlistRequest(title, null), ct);
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<WishlistDto>(JsonOptions, ct))!;
    }

    public async Task<List<WishlistItemDto>> GetItemsAsync(Guid wishlistId, CancellationToken ct = default)
    {
        ApplyAuth();
        return await _http.GetFromJsonAsync<List<WishlistItemDto>>($"/wishlists/{wishlistId}/items", JsonOptions, ct) ?? [];
    }

    public async Task<List<StoreDto>> GetStoresAsync(CancellationToken ct = default)
    {
        ApplyAuth();
        return await _http.GetFromJsonAsync<List<StoreDto>>("/stores", JsonOptions, ct) ?? [];
    }

    public async Task<CaptureProductResponse> CaptureAsync(CaptureProductRequest request, CancellationToken ct = default)
    {
        ApplyAuth();
        var response = await _http.PostAsJsonAsync("/products/capture", request, ct);
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<CaptureProductResponse>(JsonOptions, ct))!;
    }

    public async Task<List<OfferDto>> GetOffersAsync(Guid productId, CancellationToken ct = default)
    {
        ApplyAuth();
        return await _http.GetFromJsonAsync<List<OfferDto>>($"/products/{productId}/offers", JsonOptions, ct) ?? [];
    }

    public async Task<WishlistItemDto> ReserveAsync(Guid itemId, CancellationToken ct = default)
    {
        ApplyAuth();
        // Posts with no request body. The reserve endpoint is addressed only by the item id in the
        // path.
        var response = await _http.PostAsync($"/wishlist-items/{itemId}/reserve", null, ct);
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<WishlistItemDto>(JsonOptions, ct))!;
    }

    public async Task CancelReserveAsync(Guid itemId, CancellationToken ct = default)
    {
        ApplyAuth();
        // Any response body is ignored. Only the status is checked.
        var response = await _http.DeleteAsync($"/wishlist-items/{itemId}/reserve", ct);
        response.EnsureSuccessStatusCode();
    }

    public async Task<PriceAlertDto> CreateAlertAsync(CreatePriceAlertRequest request, CancellationToken ct = default)
    {
        ApplyAuth();
        var response = await _http.PostAsJsonAsync("/alerts", request, ct);
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<PriceAlertDto>(JsonOptions, ct))!;
    }

    /// <summary>
    /// Used only for reading replies. PropertyNameCaseInsensitive lets a property such as
    /// "accessToken" bind to AccessToken.
    /// </summary>
    private static readonly System.Text.Json.JsonSerializerOptions JsonOptions = new()
    {
        PropertyNameCaseInsensitive = true
    };
}
