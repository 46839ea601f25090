namespace Assets.Scripts.API {
    /// <summary>
    /// Handler of a pushed event
    /// </summary>
    public delegate void ApiPushCallback(ApiEvent response);
}
