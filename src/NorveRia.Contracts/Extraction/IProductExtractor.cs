/*
 * Contract for named extractors that read HTML, with an optional URL, into a nullable
 * ExtractedProduct.
 */
namespace NorveRia.Contracts.Extraction;

public interface IProductExtractor
{
    string Name { get; }
    ExtractedProduct? TryExtract(string html, string? url = null);
}
