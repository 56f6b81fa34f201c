/*
 * Holds the parsed remote settings. Each *EncryptedString setter takes the text from
 * RemoteSettings (or a config's defaultSettings), decrypts it with Helper.Decrypt and parses the
 * JSON into the matching *Data. Empty text (a key RemoteSettings lacks) leaves the data as it
 * was, so the defaults stay in force.
 */
using UnityEngine;

public class RemoteConfigManager
{
    RemoteGameConfig.Data gameConfig = new RemoteGameConfig.Data();
    RemoteAIConfig.Data aiConfig = new RemoteAIConfig.Data();
    RemoteAIVersusConfig.Data aiVersusConfig = new RemoteAIVersusConfig.Data();
    RemoteLevelConfig.Data levelConfig = new RemoteLevelConfig.Data();
    AppTrackingAnalyticUtility.AdGoalParameters adGoalParametersConfig = new AppTrackingAnalyticUtility.AdGoalParameters();

    public string GameConfigEncryptedString { set { gameConfig = Parse(value, gameConfig); } }
    public string AIConfigEncryptedString { set { aiConfig = Parse(value, aiConfig); } }
    public string AIVersusConfigEncryptedString { set { aiVersusConfig = Parse(value, aiVersusConfig); } }
    public string LevelConfigEncryptedString { set { levelConfig = Parse(value, levelConfig); } }
    public string AdGoalParametersConfigEncryptedString { set { adGoalParametersConfig = Parse(value, adGoalParametersConfig); } }

    public RemoteGameConfig.Data gameConfigData { get { return gameConfig; } }
    public RemoteAIConfig.Data AIConfigData { get { return aiConfig; } }
    public RemoteAIVersusConfig.Data AIVersusConfigData { get { return aiVersusConfig; } }
    public RemoteLevelConfig.Data levelConfigData { get { return levelConfig; } }
    public AppTrackingAnalyticUtility.AdGoalParameters adGoalParametersConfigData { get { return adGoalParametersConfig; } }

    static T Parse<T>(string encryptedString, T current) where T : class
    {
        if (string.IsNullOrEmpty(encryptedString))
            return current;

        return JsonUtility.FromJson<T>(Helper.Decrypt(encryptedString));
    }
}
