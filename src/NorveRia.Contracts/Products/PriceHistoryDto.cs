/*
 * One captured price point, with its currency and capture time.
 */
using System;

namespace NorveRia.Contracts.Products;

public record PriceHistoryDto(DateTime CapturedAt, decimal Price, string Currency);
