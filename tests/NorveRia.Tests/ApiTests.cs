using System.Net;
using Xunit;

namespace NorveRia.Tests;

[Collection(nameof(AppCollection))]
public class ApiTests(AppFixture app)
{
    [Fact]
    public async Task ReservationCanBeCancelledOnceByItsReserver()
    {
        await app.NewUserAsync("Us");
        var wishlist = await app.Api.CreateWishlistAsync("Gifts");
        var item = (await app.CaptureAsync(wishlist.Id, 0, 10m, "Kettle")).WishlistItemId;

        Assert.Equal("Reserved", (await app.Api.ReserveAsync(item)).ReservationState);
        await app.Api.CancelReserveAsync(item);

        Assert.Equal("Available", Assert.Single(await app.Api.GetItemsAsync(wishlist.Id)).ReservationState);
        var again = await Assert.ThrowsAsync<HttpRequestException>(() => app.Api.CancelReserveAsync(item));
        Assert.Equal(HttpStatusCode.NotFound, again.StatusCode);
    }

    [Fact]
    public async Task SignInAndSignUpRefuseWrongPasswordAndTakenEmail()
    {
        var email = await app.NewUserAsync();

        var wrong = await Assert.ThrowsAsync<HttpRequestException>(() => app.Api.LoginAsync(email, "nope"));
        Assert.Equal(HttpStatusCode.Unauthorized, wrong.StatusCode);
        var taken = await Assert.ThrowsAsync<HttpRequestException>(() => app.Api.RegisterAsync(email.ToUpperInvariant(), "x", "Other"));
        Assert.Equal(HttpStatusCode.Conflict, taken.StatusCode);
    }

    [Fact]
    public async Task JoiningRefusesAnUnknownCodeAndAThirdMember()
    {
        await app.NewUserAsync();
        var unknown = await Assert.ThrowsAsync<HttpRequestException>(() => app.Api.JoinCoupleAsync("NO-SUCH-CODE"));
        Assert.Equal(HttpStatusCode.NotFound, unknown.StatusCode);

        var code = (await app.Api.CreateCoupleAsync("Pair")).InviteCode;
        await app.NewUserAsync();
        Assert.Equal(2, (await app.Api.JoinCoupleAsync(code)).Members.Count);
        await app.NewUserAsync();
        var third = await Assert.ThrowsAsync<HttpRequestException>(() => app.Api.JoinCoupleAsync(code));
        Assert.Equal(HttpStatusCode.Conflict, third.StatusCode);
    }

    [Fact]
    public async Task CapturingTheSameEanTwiceUpdatesOneProductsOffer()
    {
        await app.NewUserAsync("Us");
        var wishlist = await app.Api.CreateWishlistAsync("Kitchen");
        var ean = Guid.NewGuid().ToString("N");

        var first = await app.CaptureAsync(wishlist.Id, 1, 80m, $"Kettle {ean}", ean);
        var second = await app.CaptureAsync(wishlist.Id, 1, 70m, "Kettle, renamed", ean);

        Assert.Equal(first.ProductId, second.ProductId);
        Assert.Equal(first.OfferId, second.OfferId);
        Assert.Equal(70m, Assert.Single(await app.Api.GetOffersAsync(first.ProductId)).CurrentPrice);
    }
}
