/*
 * Default ad limits: a boost time of 15 * 60, reward counts, and two three-day TimeSpans.
 */
using System;

public class AdsConfig
{
    public int MaxActivityBoostTime = 15 * 60;
    public int MaxResourceReward = 1;
    public int VideoLifeRewardFailCount = 2;
    public int VideoLifeReward = 1;
    public TimeSpan iapAdsLockTime = TimeSpan.FromDays(3);
    public TimeSpan startAdsTime = TimeSpan.FromDays(3);
}
