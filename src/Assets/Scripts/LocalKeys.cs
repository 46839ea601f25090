namespace Assets.Scripts
{
    /// <summary>
    /// Keys of the settings kept on the device, stored as "L_{key}".
    /// </summary>
    public enum LocalKeys
    {
        NEVER_LOGIN,
        APP_VERSION,
        SAVED_USERNAME,
        SAVED_PASSWORD,
        SAVE_LOGIN_LOCAL,
        SETTING_MUSIC,
        SETTING_SOUND,
        SETTING_MUSIC_VOLUME,
        SETTING_SOUND_VOLUME,
        SETTING_VIBRATE,
        NEWS_SKIP_DATE,
        PREF_CO_UP_RULE,
        PREF_BET_MONEY,
        ANIMATE_DIALOG,
        QUICK_REVEAL,
        IAP_PENDING_RECEIPTS
    }
}
