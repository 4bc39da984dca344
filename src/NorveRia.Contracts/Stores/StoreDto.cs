/*
 * Carries store data as an immutable record, including an IsActive flag.
 */
namespace NorveRia.Contracts.Stores;

public record StoreDto(Guid Id, string Name, string Domain, string LogoUrl, bool IsActive);
