/*
 * Connects the game to Chartboost ad events. InitiateController subscribes one private handler to
 * each static Chartboost event for interstitials, More Apps, rewarded video and in-play ads.
 * Almost every handler only logs the event with its location. Two behaviours act: a cached
 * interstitial is shown at once at the same location, and every should-display query answers true,
 * so the SDK is never told to hold an ad back. ShowInterstitial is the public entry that asks the
 * SDK to display.
 */
using System;

using UnityEngine;
using ChartboostSDK;

public class ChartboostController
{
	/// <summary>
	/// Call once: each call adds another subscription to the static events, so calling it twice
	/// makes every handler run twice.
	/// </summary>
	public void InitiateController()
    {
        // Listen to all impression-related events
        Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
        Chartboost.didDismissInterstitial += didDismissInterstitial;
        Chartboost.didCloseInterstitial += didCloseInterstitial;
        Chartboost.didClickInterstitial += didClickInterstitial;
        Chartboost.didCacheInterstitial += didCacheInterstitial;
        Chartboost.shouldDisplayInterstitial += shouldDisplayInterstitial;
        Chartboost.didDisplayInterstitial += didDisplayInterstitial;
        Chartboost.didFailToLoadMoreApps += didFailToLoadMoreApps;
        Chartboost.didDismissMoreApps += didDismissMoreApps;
        Chartboost.didCloseMoreApps += didCloseMoreApps;
        Chartboost.didClickMoreApps += didClickMoreApps;
        Chartboost.didCacheMoreApps += didCacheMoreApps;
        Chartboost.shouldDisplayMoreApps += shouldDisplayMoreApps;
        Chartboost.didDisplayMoreApps += didDisplayMoreApps;
        Chartboost.didFailToRecordClick += didFailToRecordClick;
        Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
        Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
        Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
        Chartboost.didClickRewardedVideo += didClickRewardedVideo;
        Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
        Chartboost.shouldDisplayRewardedVideo += shouldDisplayRewardedVideo;
        Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
        Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideo;
        Chartboost.didCacheInPlay += didCacheInPlay;
        Chartboost.didFailToLoadInPlay += didFailToLoadInPlay;
        Chartboost.didPauseClickForConfirmation += didPauseClickForConfirmation;
        Chartboost.willDisplayVideo += willDisplayVideo;
    }

    public void CacheInterstitial()
    {
        Chartboost.cacheInterstitial(CBLocation.Default);
    }

    /// <summary>
    /// Asks the SDK to show an interstitial at the given location and then logs the call; the SDK
    /// then consults shouldDisplayInterstitial, which returns true here.
    /// </summary>
    public void ShowInterstitial(CBLocation location)
    {
        Chartboost.showInterstitial(location);
		Debug.LogError("Chartboost method showInterstitial called\n");
    }

    /// <summary>
    /// Load failures are logged with the error first and the location second; no retry is made.
    /// </summary>
    private void didFailToLoadInterstitial(CBLocation location, CBImpressionError error)
    {
        Debug.Log(String.Format("didFailToLoadInterstitial: {0} at location {1}\n", error, location));
    }

    private void didDismissInterstitial(CBLocation location)
    {
        Debug.Log("didDismissInterstitial: " + location + "\n");
    }
    
    private void didCloseInterstitial(CBLocation location)
    {
        Debug.Log("didCloseInterstitial: " + location + "\n");
    }
    
    private void didClickInterstitial(CBLocation location)
    {
        Debug.Log("didClickInterstitial: " + location + "\n");
    }
    
    private void didCacheInterstitial(CBLocation location)
    {
        Debug.LogError("didCacheInterstitial: " + location + "\n");
        // Showing straight from the cache callback means every interstitial that finishes caching
        // is displayed without waiting for any game event, and shouldDisplayInterstitial does not
        // delay it either.
        ShowInterstitial(location);
    }
    
    private bool shouldDisplayInterstitial(CBLocation location)
    {
        Debug.Log("shouldDisplayInterstitial: " + location + "\n");
        // Always allows the interstitial.
        return true;
    }

    private void didDisplayInterstitial(CBLocation location)
    {
        Debug.Log("didDisplayInterstitial: " + location + "\n");
    }

    private void didFailToLoadMoreApps(CBLocation location, CBImpressionError error)
    {
        // The More Apps handlers only write the event and location to the log.
        Debug.Log(String.Format("didFailToLoadMoreApps: {0} at location: {1}\n", error, location));
    }

    private void didDismissMoreApps(CBLocation location)
    {
        Debug.Log(String.Format("didDismissMoreApps at location: {0}\n", location));
    }
    
    private void didCloseMoreApps(CBLocation location)
    {
        Debug.Log(String.Format("didCloseMoreApps at location: {0}\n", location));
    }
    
    private void didClickMoreApps(CBLocation location)
    {
        Debug.Log(String.Format("didClickMoreApps at location: {0}\n",location ));
    }

    private void didCacheMoreApps(CBLocation location)
    {
        Debug.Log(String.Format("didCacheMoreApps at location: {0}\n", location));
    }

    private bool shouldDisplayMoreApps(CBLocation location)
    {
        Debug.Log(String.Format("shouldDisplayMoreApps at location: {0}\n", location));
        // Always allows the More Apps page.
        return true;
    }

    private void didDisplayMoreApps(CBLocation location)
    {
        Debug.Log("didDisplayMoreApps: " + location + "\n");
    }

    private void didFailToRecordClick(CBLocation location, CBImpressionError error)
    {
        // Click-recording failures are only logged.
        Debug.Log(String.Format("didFailToRecordClick: {0} at location: {1}\n", error, location));
    }

    private void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error)
    {
        // The rewarded-video handlers only log; none of them changes game state.
        Debug.Log(String.Format("didFailToLoadRewardedVideo: {0} at location {1}\n", error, location));
    }

    private void didDismissRewardedVideo(CBLocation location)
    {
        Debug.Log("didDismissRewardedVideo: " + location + "\n");
    }
    
    private void didCloseRewardedVideo(CBLocation location)
    {
        Debug.Log("didCloseRewardedVideo: " + location + "\n");
    }
    
    private void didClickRewardedVideo(CBLocation location)
    {
        Debug.Log("didClickRewardedVideo: " + location + "\n");
    }
    
    private void didCacheRewardedVideo(CBLocation location)
    {
        Debug.Log("didCacheRewardedVideo: " + location + "\n");
    }
    
    private bool shouldDisplayRewardedVideo(CBLocation location)
    {
        Debug.Log("shouldDisplayRewardedVideo: " + location + "\n");
        return true; // return true if it's ok to show a rewarded video at this point in your game. For example, if there's a rewarded video that gives the player 10 gold coins on show, but the player already has the max 999 coins, return false.
    }
    
    private void didCompleteRewardedVideo(CBLocation location, int reward)
    {
        // The reward amount from the SDK is only written to the log.
        Debug.Log(String.Format("didCompleteRewardedVideo: reward {0} at location {1}\n", reward, location));
    }
    
    private void didDisplayRewardedVideo(CBLocation location)
    {
        Debug.Log("didDisplayRewardedVideo: " + location + "\n");
    }
    
    private void didCacheInPlay(CBLocation location)
    {
        // In-play ads are only logged when cached or when loading fails; nothing here shows them.
        Debug.Log("didCacheInPlay called: " + location + "\n");
    }

    private void didFailToLoadInPlay(CBLocation location, CBImpressionError error)
    {
        Debug.Log(String.Format("didFailToLoadInPlay: {0} at location: {1}\n", error, location));
    }
    
    private void didPauseClickForConfirmation()
    {
        // Logged with no location because this event carries none.
        Debug.Log("didPauseClickForConfirmation called\n");
    }

    private void willDisplayVideo(CBLocation location)
    {
        // Logged only.
        Debug.Log("willDisplayVideo: " + location + "\n");

    }
}
