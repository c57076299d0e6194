/*
 * Receivers for ad events, each given a string message: load, failure, collapse and expand, click
 * and reward.
 */
using UnityEngine;

public interface IAdsInterface
{
    void OnAdsLoaded(string message);
    void OnAdsFailed(string message);
    void OnAdsWillCollapse(string message);
    void OnAdsCollapsed(string message);
    void OnAdsExpanded(string message);
    void OnAdsClicked(string message);
    void OnRewarded(string message);
}
