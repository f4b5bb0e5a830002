/// <summary>
/// Metric event names; MetricsManager sends the name itself as the type parameter. The VIDEO_
/// names are VideoProvider.Status's, which it converts by name.
/// </summary>
public enum MetricsEventType
{
    PRELOGIN,
    LOGIN,
    LOGIN_ERROR,
    CONNECTED,
    PING,
    NETWORK_ERROR,
    STORE_SUPPORTED,
    STORE_NOT_SUPPORTED,
    TIERS_VERIFY,
    TIERS_VERIFIED,
    TIERS_VERIFY_ERROR,
    BUY_ERROR,
    TRANSACTION_COMPLETE,
    TRANSACTION_COMPLETE_ERROR,
    TRANSACTION_COMPLETE_VALIDATE,
    TRANSACTION_COMPLETE_VALIDATE_ERROR,
    EVENT_STORE_TRANSACTION,
    VIDEO_REQUESTED,
    VIDEO_REQUEST_SUCCESS,
    VIDEO_REQUEST_FAIL,
    VIDEO_PLAY_START,
    VIDEO_PLAY_FINISH,
    VIDEO_PLAY_FAILS,
}
