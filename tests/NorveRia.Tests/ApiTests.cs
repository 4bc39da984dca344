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
        // A second cancel finds no reservation left, so it must fail with 404 rather than succeed
        // again.
        var again = await Assert.ThrowsAsync<HttpRequestException>(() => app.Api.CancelReserveAsync(item));
        Assert.Equal(HttpStatusCode.NotFound, again.StatusCode);
    }
}
