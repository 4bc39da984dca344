/*
 * Feeds small HTML snippets to the extractor cascades and checks which extractor wins and what it
 * reads. Each markup style (JSON-LD, Open Graph, Microdata, the page title and plain HTML) must
 * yield its expected title, price and currency. The tests also check that the cascade takes the
 * first qualifying result in order, that dotted prices read the same under pt-BR, and that a page
 * with no product gives None.
 */
using NorveRia.App.Catalog.Extraction;
using NorveRia.Contracts.Extraction;
using Xunit;

namespace NorveRia.Tests;

public class ExtractionTests
{
    [Theory]
    [InlineData("<script type=\"application/ld+json\">{\"@type\":\"Product\",\"name\":\"Lamp\",\"offers\":{\"price\":\"89.90\",\"priceCurrency\":\"USD\"}}</script>", "JsonLd", "Lamp", "89.90", "USD")]
    [InlineData("<script type='application/ld+json'>{\"@graph\":[{\"@type\":\"WebPage\",\"name\":\"Shop\"},{\"@type\":\"Product\",\"name\":\"Mug\",\"offers\":[{\"price\":12.5}]}]}</script>", "JsonLd", "Mug", "12.5", "BRL")]
    [InlineData("<script type=\"application/ld+json\">[{\"@type\":\"Organization\",\"name\":\"Shop\"},{\"@type\":[\"Product\",\"Thing\"],\"name\":\"Vase\"}]</script>", "JsonLd", "Vase", null, "BRL")]
    [InlineData("<script type=\"application/ld+json\">{not json</script><meta property=\"og:title\" content=\"Chair\"><meta content=\"300.00\" property=\"product:price:amount\">", "OpenGraph", "Chair", "300.00", "BRL")]
    [InlineData("<title>\n  Red\n   Shoe </title>", "Meta", "Red Shoe", null, "BRL")]
    [InlineData("<div itemscope itemtype=\"https://schema.org/Product\"><span itemprop=\"name\">Kettle</span><meta itemprop=\"price\" content=\"59.00\"><meta itemprop=\"priceCurrency\" content=\"EUR\"></div>", "Microdata", "Kettle", "59.00", "EUR")]
    [InlineData("<body><h1><b>Big</b> Sofa</h1><p>por R$ 1.234,56</p></body>", "Html", "Big Sofa", "1234.56", "BRL")]
    [InlineData("<body><h1>Lamp</h1><p>R$ 249.90</p></body>", "Html", "Lamp", "249.90", "BRL")]
    public void EachExtractorReadsItsOwnMarkup(string html, string extractor, string title, string? price, string currency)
    {
        var product = ClientExtractorCascade.Extract(html);

        Assert.Equal(extractor, product.ExtractorUsed);
        Assert.Equal(title, product.Title);
        // The expected price is parsed with the invariant culture, so "89.90" means 89.90 whatever
        // the machine's culture is.
        Assert.Equal(price is null ? null : decimal.Parse(price, System.Globalization.CultureInfo.InvariantCulture), product.Price);
        Assert.Equal(currency, product.Currency);
    }

    /// <summary>
    /// For any HTML it returns the given title and confidence, its own name as the extractor used,
    /// and null in every other field.
    /// </summary>
    private sealed class Fixed(string name, string? title, double confidence) : IProductExtractor
    {
        public string Name => name;
        public ExtractedProduct? TryExtract(string html, string? url = null) =>
            new(title, null, null, null, null, null, null, null, name, confidence);
    }

    [Fact]
    public void CascadeTakesTheFirstQualifyingResultInOrder()
    {
        // JSON-LD comes before Open Graph, which the same page also carries.
        Assert.Equal("JsonLd", ExtractorCascade.Extract("<meta property=\"og:title\" content=\"OG\"><script type=\"application/ld+json\">{\"@type\":\"Product\",\"name\":\"LD\"}</script>").ExtractorUsed);
        // Microdata comes before the page's title.
        Assert.Equal("Microdata", ExtractorCascade.Extract("<title>Shop</title><div itemtype=\"https://schema.org/Product\"><span itemprop=\"name\">Kettle</span></div>").ExtractorUsed);

        // The expectation here: Low at 0.39 is passed over, and Untitled is skipped for its blank
        // title despite 0.9. Ok at 0.4 is then chosen, and Later is never reached. So a result
        // qualifies only with a non-blank title and confidence of at least 0.4 here.
        var chosen = ExtractorCascade.Extract("", null, [new Fixed("Low", "a", 0.39), new Fixed("Untitled", " ", 0.9), new Fixed("Ok", "b", 0.4), new Fixed("Later", "c", 0.9)]);
        Assert.Equal("Ok", chosen.ExtractorUsed);
    }

    [Fact]
    public void PricesWithADecimalPointReadTheSameUnderBrazilianCulture()
    {
        var culture = System.Globalization.CultureInfo.CurrentCulture;
        // Under pt-BR the comma is the decimal separator, so a culture-sensitive parse of "249.90"
        // would not give 249.90. The finally block puts the old culture back for the other tests.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("pt-BR");
        try
        {
            Assert.All(new[]
            {
                "<script type=\"application/ld+json\">{\"@type\":\"Product\",\"name\":\"Lamp\",\"offers\":{\"price\":\"249.90\"}}</script>",
                "<meta property=\"og:title\" content=\"Lamp\"><meta property=\"product:price:amount\" content=\"249.90\">",
                "<div itemtype=\"http://schema.org/Product\"><span itemprop=\"name\">Lamp</span><span itemprop=\"price\">249.90</span></div>",
            }, html => Assert.Equal(249.90m, ClientExtractorCascade.Extract(html).Price));
        }
        finally
        {
            System.Globalization.CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void NothingFoundGivesNoneWithZeroConfidence()
    {
        // The page has no structured data, title or h1, so no extractor should qualify.
        var product = ClientExtractorCascade.Extract("<html><body><p>no product here</p></body></html>");

        Assert.Equal("None", product.ExtractorUsed);
        Assert.Equal(0, product.Confidence);
        Assert.Null(product.Title);
    }
}
