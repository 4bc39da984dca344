/*
 * Records for creating a couple or joining one by invite code, and read models describing a couple
 * and its members.
 */
namespace NorveRia.Contracts.Couples;

public record CreateCoupleRequest(string DisplayName);
public record JoinCoupleRequest(string InviteCode);

public record CoupleMemberDto(Guid UserId, string Name, string Email, DateTime JoinedAt);
public record CoupleDto(Guid Id, string DisplayName, string InviteCode, IReadOnlyList<CoupleMemberDto> Members);
