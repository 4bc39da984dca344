/*
 * Declares two enums: the kinds of background job, and the four states a job can be in.
 */
namespace NorveRia.Contracts;

public enum BackgroundJobType
{
    DiscoverOffers,
    MonitorPrice
}

public enum BackgroundJobStatus
{
    Pending,
    Running,
    Completed,
    Failed
}
