// Stand-in for the NorveRia HTTP API, which is not in this repo: an in-memory ASP.NET Core minimal
// API with only the endpoints that NorveRiaApiClient calls, the NorveRia.Contracts records on the
// wire. Everything is lost when it stops.
using System.Security.Cryptography;
using NorveRia.Contracts;
using NorveRia.Contracts.Alerts;
using NorveRia.Contracts.Auth;
using NorveRia.Contracts.Couples;
using NorveRia.Contracts.Products;
using NorveRia.Contracts.Stores;
using NorveRia.Contracts.Wishlists;

NorveRiaApi.Build(args).Run();

public static class NorveRiaApi
{
    private sealed record User(Guid Id, string Email, string Password, string Name)
    {
        public Couple? Couple { get; set; }
    }

    private sealed record Couple(Guid Id, string DisplayName, string InviteCode, List<CoupleMemberDto> Members)
    {
        public CoupleDto Dto => new(Id, DisplayName, InviteCode, Members.ToList());
    }

    public static WebApplication Build(string[] args)
    {
        var app = WebApplication.CreateBuilder(args).Build();
        var users = new List<User>();
        var tokens = new Dictionary<string, User>();
        var couples = new List<Couple>();
        var wishlists = new List<WishlistDto>();
        var items = new List<WishlistItemDto>();
        var reservedBy = new Dictionary<Guid, Guid>();
        var products = new List<ProductDto>();
        var offers = new List<OfferDto>();
        var alerts = new List<PriceAlertDto>();
        var stores = new List<StoreDto>
        {
            new(Guid.NewGuid(), "NorveRia Demo Store", "demo.norveria.local", "", true),
            new(Guid.NewGuid(), "Casa Aurora", "casa-aurora.example", "", true),
            new(Guid.NewGuid(), "Loja Lumen", "loja-lumen.example", "", true),
        };

        // One request at a time: the handlers share plain collections.
        var gate = new SemaphoreSlim(1);
        app.Use(async (http, next) =>
        {
            await gate.WaitAsync();
            try { await next(http); } finally { gate.Release(); }
        });

        string NewToken() => Convert.ToHexString(RandomNumberGenerator.GetBytes(24));
        AuthResponse SignIn(User user)
        {
            var access = NewToken();
            tokens[access] = user;
            var now = DateTime.UtcNow;
            return new AuthResponse(access, NewToken(), now.AddHours(1), now.AddDays(30), user.Id, user.Email, user.Name);
        }
        User Me(HttpContext http) => (User)http.Items[nameof(User)]!;
        WishlistDto? OwnWishlist(HttpContext http, Guid id) =>
            wishlists.FirstOrDefault(w => w.Id == id && w.CoupleId == Me(http).Couple?.Id);
        WishlistItemDto? OwnItem(HttpContext http, Guid id) =>
            items.FirstOrDefault(i => i.Id == id && OwnWishlist(http, i.WishlistId) is not null);
        WishlistItemDto WithState(WishlistItemDto item) =>
            item with { ReservationState = reservedBy.ContainsKey(item.Id) ? "Reserved" : "Available" };

        app.MapPost("/auth/register", (RegisterRequest req) =>
        {
            if (string.IsNullOrWhiteSpace(req.Email) || string.IsNullOrWhiteSpace(req.Password) || string.IsNullOrWhiteSpace(req.Name))
                return Results.BadRequest();
            if (users.Any(u => string.Equals(u.Email, req.Email, StringComparison.OrdinalIgnoreCase)))
                return Results.Conflict();
            var user = new User(Guid.NewGuid(), req.Email, req.Password, req.Name);
            users.Add(user);
            return Results.Ok(SignIn(user));
        });

        app.MapPost("/auth/login", (LoginRequest req) =>
        {
            var user = users.FirstOrDefault(u => string.Equals(u.Email, req.Email, StringComparison.OrdinalIgnoreCase));
            return user is null || user.Password != req.Password ? Results.Unauthorized() : Results.Ok(SignIn(user));
        });

        var api = app.MapGroup("").AddEndpointFilter(async (ctx, next) =>
        {
            var header = ctx.HttpContext.Request.Headers.Authorization.ToString();
            if (!header.StartsWith("Bearer ") || !tokens.TryGetValue(header["Bearer ".Length..], out var user))
                return Results.Unauthorized();
            ctx.HttpContext.Items[nameof(User)] = user;
            return await next(ctx);
        });

        api.MapGet("/couples/me", (HttpContext http) =>
            Me(http).Couple is { } couple ? Results.Ok(couple.Dto) : Results.NotFound());

        api.MapPost("/couples", (CreateCoupleRequest req, HttpContext http) =>
        {
            var me = Me(http);
            if (string.IsNullOrWhiteSpace(req.DisplayName)) return Results.BadRequest();
            if (me.Couple is not null) return Results.Conflict();
            me.Couple = new Couple(Guid.NewGuid(), req.DisplayName, Convert.ToHexString(RandomNumberGenerator.GetBytes(4)),
                [new CoupleMemberDto(me.Id, me.Name, me.Email, DateTime.UtcNow)]);
            couples.Add(me.Couple);
            return Results.Ok(me.Couple.Dto);
        });

        api.MapPost("/couples/join", (JoinCoupleRequest req, HttpContext http) =>
        {
            var me = Me(http);
            var couple = couples.FirstOrDefault(c => c.InviteCode == req.InviteCode);
            if (couple is null) return Results.NotFound();
            if (me.Couple is not null || couple.Members.Count >= 2) return Results.Conflict();
            couple.Members.Add(new CoupleMemberDto(me.Id, me.Name, me.Email, DateTime.UtcNow));
            me.Couple = couple;
            return Results.Ok(couple.Dto);
        });

        api.MapGet("/wishlists", (HttpContext http) =>
            Me(http).Couple is { } couple
                ? Results.Ok(wishlists.Where(w => w.CoupleId == couple.Id).OrderBy(w => w.CreatedAt))
                : Results.Conflict());

        api.MapPost("/wishlists", (CreateWishlistRequest req, HttpContext http) =>
        {
            if (string.IsNullOrWhiteSpace(req.Title)) return Results.BadRequest();
            if (Me(http).Couple is not { } couple) return Results.Conflict();
            var wishlist = new WishlistDto(Guid.NewGuid(), req.Title, req.Description ?? "", couple.Id, DateTime.UtcNow);
            wishlists.Add(wishlist);
            return Results.Ok(wishlist);
        });

        api.MapGet("/wishlists/{id:guid}/items", (Guid id, HttpContext http) =>
            OwnWishlist(http, id) is null
                ? Results.NotFound()
                : Results.Ok(items.Where(i => i.WishlistId == id).Select(WithState)));

        api.MapGet("/stores", () => Results.Ok(stores.Where(s => s.IsActive)));

        api.MapPost("/products/capture", (CaptureProductRequest req, HttpContext http) =>
        {
            if (string.IsNullOrWhiteSpace(req.Title)) return Results.BadRequest();
            var store = stores.FirstOrDefault(s => s.Id == req.StoreId);
            var wishlist = OwnWishlist(http, req.WishlistId);
            if (store is null || wishlist is null) return Results.NotFound();

            var product = products.FirstOrDefault(p => !string.IsNullOrEmpty(req.Ean) && p.Ean == req.Ean)
                ?? products.FirstOrDefault(p => p.Title == req.Title && p.Brand == (req.Brand ?? ""));
            if (product is null)
            {
                product = new ProductDto(Guid.NewGuid(), req.Title, req.Brand ?? "", req.Model ?? "", req.Ean ?? "", req.ImageUrl ?? "");
                products.Add(product);
            }

            var offer = offers.FirstOrDefault(o => o.ProductId == product.Id && o.StoreId == store.Id);
            if (offer is not null) offers.Remove(offer);
            offer = new OfferDto(offer?.Id ?? Guid.NewGuid(), product.Id, store.Id, store.Name, req.Url, req.Price, req.Currency ?? "", DateTime.UtcNow);
            offers.Add(offer);

            var item = new WishlistItemDto(Guid.NewGuid(), wishlist.Id, product.Id, req.Title, null, null, default, 1,
                req.ImageUrl, req.Url, Me(http).Id, "Available", DateTime.UtcNow);
            items.Add(item);
            return Results.Ok(new CaptureProductResponse(product.Id, offer.Id, item.Id, null));
        });

        api.MapGet("/products/{id:guid}/offers", (Guid id) =>
            products.Any(p => p.Id == id) ? Results.Ok(offers.Where(o => o.ProductId == id)) : Results.NotFound());

        api.MapPost("/wishlist-items/{id:guid}/reserve", (Guid id, HttpContext http) =>
        {
            var item = OwnItem(http, id);
            if (item is null) return Results.NotFound();
            if (!reservedBy.TryAdd(id, Me(http).Id)) return Results.Conflict();
            return Results.Ok(WithState(item));
        });

        api.MapDelete("/wishlist-items/{id:guid}/reserve", (Guid id, HttpContext http) =>
        {
            if (OwnItem(http, id) is null || !reservedBy.TryGetValue(id, out var by)) return Results.NotFound();
            if (by != Me(http).Id) return Results.StatusCode(StatusCodes.Status403Forbidden);
            reservedBy.Remove(id);
            return Results.NoContent();
        });

        api.MapPost("/alerts", (CreatePriceAlertRequest req) =>
        {
            if (req.OfferId is null && req.WishlistItemId is null) return Results.BadRequest();
            if (req.Threshold is null && !req.OnAnyDrop && !req.Below90DayLow) return Results.BadRequest();
            if ((req.OfferId is { } offerId && offers.All(o => o.Id != offerId))
                || (req.WishlistItemId is { } itemId && items.All(i => i.Id != itemId)))
                return Results.NotFound();
            var alert = new PriceAlertDto(Guid.NewGuid(), req.OfferId, req.WishlistItemId, req.Threshold,
                req.OnAnyDrop, req.Below90DayLow, true, DateTime.UtcNow);
            alerts.Add(alert);
            return Results.Ok(alert);
        });

        return app;
    }
}
