/*
 * Keeps the built service provider in a static property. Get throws until Initialize has been
 * called.
 */
using Microsoft.Extensions.DependencyInjection;

namespace NorveRia.App;

public static class ServiceHelper
{
    public static IServiceProvider Services { get; private set; } = null!;

    public static void Initialize(IServiceProvider services) => Services = services;

    public static T Get<T>() => Services.GetRequiredService<T>();
}
