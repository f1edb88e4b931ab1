using UnityEngine;

/// <summary>
/// Base of the ad network adapters. An adapter is created with its parameterless constructor, then
/// gets its entry through SetPlacementConfig before the manager calls Init, which copies the
/// placement id and play cap into PlacementId and PlayCount.
/// </summary>
public abstract class AdBase
{
    public delegate void HandleResult(AdResult result, string name, string placementId);
    public delegate void OnAdStarted();

    private const float RELOAD_INTERVAL = 10f;

    protected PlacementConfig mPlacementConfig;

    public string PlacementId { get; set; }

    /// <summary>
    /// Shows left before the cap is reached.
    /// </summary>
    public int PlayCount { get; set; }

    protected string AdsId { get; set; }

    /// <summary>
    /// Seconds to wait before loading again after a failed load or a show.
    /// </summary>
    protected float ReloadInterval
    {
        get
        {
            return RELOAD_INTERVAL;
        }
    }

    public void SetPlacementConfig(PlacementConfig config)
    {
        mPlacementConfig = config;
    }

    public abstract AdId GetId();

    public abstract string GetName();

    public abstract void Init();

    public abstract AdResultReason CanShow();

    public abstract void ShowAds(HandleResult result, OnAdStarted onAdStarted = null);

    public virtual void RegisterGameobject(GameObject go)
    {
    }

    public virtual void HandleMsg(string msg)
    {
    }

    protected void ReducePlayCount()
    {
        if (PlayCount > 0)
        {
            PlayCount--;
        }
    }
}
