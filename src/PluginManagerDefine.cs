/// <summary>
/// Members have explicit numeric values. Reordering them keeps the numbers, but editing a value
/// changes the code it stands for.
/// </summary>
public enum AdType
{
    AdTypeBannerAds = 2720,
    AdTypeInterstitialAds = 2722,
    AdTypeRewardedAds = 2724,
    AdTypeNativeAds = 2725,
    AdTypeNone = -1
}

/// <summary>
/// Single-bit values that can be combined, e.g. AT_FLURRY | AT_GOOGLE = 5. There is no [Flags]
/// attribute, so a combination prints as a number.
/// </summary>
public enum AnalyticsType
{
    AT_UNKNOWN = 0,
    AT_FLURRY = 1 << 0,
    AT_NATIVE = 1 << 1,
    AT_GOOGLE = 1 << 2,
    AT_QUANTCAST = 1 << 3
}

/// <summary>
/// Banner ad position.
/// </summary>
public enum BannerAdPosition
{
    /// <summary>
    /// Codes 160 to 168 run through the rows top to bottom, each row left to right.
    /// </summary>
    kLayoutTopLeft = 160,
    kLayoutTopCenter = 161,
    kLayoutTopRight = 162,
    kLayoutCenterLeft = 163,
    kLayoutCenter = 164,
    kLayoutCenterRight = 165,
    kLayoutBottomLeft = 166,
    kLayoutBottomCenter = 167,
    kLayoutBottomRight = 168
}

/// <summary>
/// SKU type.
/// </summary>
public enum SkuType
{
    /// <summary>
    /// Managed.
    /// </summary>
    Managed = 0,

    /// <summary>
    /// UnManaged.
    /// </summary>
    UnManaged = 1
}

/// <summary>
/// More game animation type.
/// </summary>
public enum MoreGameAnimationType
{
    MGAT_NORMAL = 0, // normal
    MGAT_BOUNCE = 1, // bounce
    MGAT_EXPAND = 2  // expand
}
