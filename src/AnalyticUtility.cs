/*
 * The game's analytics calls, forwarded to TransportLayer.AnalyticManager. SendEvent sends a
 * named event to the given platforms (to all of them when none is given) or, with a value, a
 * GameAnalytics design event. LogUI_ButtonEvent and LogGD_PlayerEvent send the same taps and
 * player events as one parameterised event each ("ui_button", "gd_player") to Firebase and
 * Facebook. AnalyticsKeys names the events that are sent by key.
 */
using System.Collections.Generic;
using DalraVo.TransportLayer;

public static class AnalyticUtility
{
    static readonly AnalyticPlatform[] allPlatforms = { AnalyticPlatform.GameAnalytics, AnalyticPlatform.Firebase, AnalyticPlatform.Facebook };

    public static class AnalyticsKeys
    {
        public const string UI_Button_SelectMode_Exit = "ui_button_select_mode_exit";
        public const string UI_Button_SelectMode_Elimination = "ui_button_select_mode_elimination";
        public const string UI_Button_SelectMode_EliminationStartBigger = "ui_button_select_mode_elimination_bigger";
        public const string UI_Button_SelectMode_SoloRun = "ui_button_select_mode_solo_run";
        public const string UI_Button_SelectMode_SoloRunStartBigger = "ui_button_select_mode_solo_run_bigger";
        public const string UI_Button_SelectMode_Classic = "ui_button_select_mode_classic";
        public const string UI_Button_SelectMode_ClassicStartBigger = "ui_button_select_mode_classic_bigger";
        public const string UI_Button_SoloExtraTime_Watch = "ui_button_solo_extra_time_watch";
        public const string UI_Button_SoloExtraTime_Close = "ui_button_solo_extra_time_close";
        public const string UI_Button_SoloExtraTime_Expired = "ui_button_solo_extra_time_expired";
        public const string UI_Button_LevelCompleted_SkipLevel = "ui_button_level_completed_skip_level";
        public const string UI_Button_LevelCompleted_SkipLevelExit = "ui_button_level_completed_skip_exit";
        public const string UI_Button_LevelCompleted_SkipLevelExpired = "ui_button_level_completed_skip_expired";
    }

    public static void SendEvent(string eventName, params AnalyticPlatform[] platforms)
    {
        TransportLayer.AnalyticManager.SendEvent(eventName, platforms.Length == 0 ? allPlatforms : platforms);
    }

    public static void SendEvent(string eventName, float value)
    {
        TransportLayer.AnalyticManager.SendEvent(eventName, value);
    }

    public static void LogUI_ButtonEvent(string panel, string button, string detail = null)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object> { { "panel", panel }, { "button", button } };
        if (detail != null)
            parameters.Add("detail", detail);
        SendParameters("ui_button", parameters);
    }

    public static void LogGD_PlayerEvent(string subject, string action = null, int? value = null)
    {
        Dictionary<string, object> parameters = new Dictionary<string, object> { { "subject", subject } };
        if (action != null)
            parameters.Add("action", action);
        if (value != null)
            parameters.Add("value", value.Value);
        SendParameters("gd_player", parameters);
    }

    static void SendParameters(string eventName, Dictionary<string, object> parameters)
    {
        TransportLayer.AnalyticManager.SendEvent(eventName, parameters);
    }
}
