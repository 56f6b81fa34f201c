/*
 * Remote settings GameManager reads: each names its RemoteSettings key and holds the encrypted
 * JSON used when that key is missing or empty. The Data classes are what the JSON carries; fields
 * the JSON leaves out keep the values GameManager.GameConfigs starts with. The AI field names are
 * short forms of the GameConfigs names (beAIMiFa = betterAIMinFactor, OL = oneLevel, AS = adjust
 * score, Ti = tier ...).
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Inspector-set pair: the key read from RemoteSettings and the fallback text. RemoteConfigManager
/// turns either one into Data.
/// </summary>
[Serializable]
public class RemoteGameConfig
{
    public string remoteSettingsKey = "game_config";
    [TextArea] public string defaultSettings;

    [Serializable]
    public class Data
    {
        public bool isActiveRateMainMenu;
        /// <summary>
        /// The three button indices default to 2, 1 and 0, a different value for each.
        /// </summary>
        public int classicButtonIndex = 2;
        public int soloRunButtonIndex = 1;
        public int eliminationButtonIndex;
        public GameManager.StartGameType gameTypeAfterTutorial = GameManager.StartGameType.ONE_LEVEL;
        public int ratePopupShowLevel = 5;
        public int ratePopupShowPlayCount = 5;
        /// <summary>
        /// Empty by default, so no level is listed unless the remote JSON lists some.
        /// </summary>
        public List<int> specialOfferLevelIdList = new List<int>();
        public bool isVersusModeEnabled = true;
        public float versusModeRoundTime = 50f;
        public int oneLevelModePlayerCount = 8;
        public float oneLevelModeRoundTime = 70f;
        public float freeModeRoundTime = 70f;
        public float freeModeExtraTime = 30f;
        public int soloAndClassicModeSpecialOfferGap = 3;
        public int startBiggerExtraPart = 7;
    }
}

[Serializable]
public class RemoteAIConfig
{
    public string remoteSettingsKey = "ai_config";
    [TextArea] public string defaultSettings;

    [Serializable]
    public class Data
    {
        /// <summary>
        /// Each Mi/Ma pair holds a lower and an upper factor. The defaults keep the lower one below
        /// the upper, e.g. 1.8 and 2.2 here.
        /// </summary>
        public float beAIMiFa = 1.8f;
        public float beAIMaFa = 2.2f;
        public float wiAIMiFa = 1.25f;
        public float wiAIMaFa = 1.75f;
        public float losAIMiFa = 0.6f;
        public float losAIMaFa = 0.9f;
        public float AIRnScMiFa = 0.5f;
        public float AIRnScMaFa = 1f;
        public float AIRnScIntMiFa = 0.1f;
        public float AIRnScIntMaFa = 0.3f;
        public float loAIRnScFa = 0.75f;
        /// <summary>
        /// The OL pairs start from the same numbers as the pairs above, so they differ only once
        /// the remote JSON sets them.
        /// </summary>
        public float OLBeAIMiFa = 1.8f;
        public float OLBeAIMaFa = 2.2f;
        public float OLWiAIMiFa = 1.25f;
        public float OLWiAIMaFa = 1.75f;
        public float OLLosAIMiFa = 0.6f;
        public float OLLosAIMaFa = 0.9f;
    }
}

[Serializable]
public class RemoteAIVersusConfig
{
    public string remoteSettingsKey = "ai_versus_config";
    [TextArea] public string defaultSettings;

    [Serializable]
    public class Data
    {
        /// <summary>
        /// The defaults rise 1.6, 1.85, 2.1, 2.6, so the Low pair lies wholly below the Hi pair.
        /// </summary>
        public float vsAILowLiMi = 1.6f;
        public float vsAILowLiMa = 1.85f;
        public float vsAIHiLiMi = 2.1f;
        public float vsAIHiLiMa = 2.6f;
        public int toVsLeToReMaAI = 15;
        public int vsAIIncStLe = 20;
        public bool ASInVsMo = true;
        public float ASTi1Ra = 0.75f;
        public float ASTi2Ra = 0.4f;
        public int ASTi1MaLe = 20;
        /// <summary>
        /// The Ti1 and Ti2 limits default to 5000 and 10000. Ti2 and the noAS pair share the range
        /// -5000 to 5000, while Ti1 has a single score of -5000.
        /// </summary>
        public int ASTi1Li = 5000;
        public int ASTi1Sc = -5000;
        public int ASTi2Li = 10000;
        public int ASTi2MiSc = -5000;
        public int ASTi2MaSc = 5000;
        public int noASMi = -5000;
        public int noASMa = 5000;
    }
}

[Serializable]
public class RemoteLevelConfig
{
    public string remoteSettingsKey = "level_config";
    [TextArea] public string defaultSettings;

    [Serializable]
    public class Data
    {
        /// <summary>
        /// Empty unless the JSON carries levels.
        /// </summary>
        public List<GameManager.LevelConfig> levelConfigList = new List<GameManager.LevelConfig>();
    }
}

/// <summary>
/// Has no Data class: RemoteConfigManager parses this text into
/// AppTrackingAnalyticUtility.AdGoalParameters.
/// </summary>
[Serializable]
public class RemoteAdGoalParametersConfig
{
    public string remoteSettingsKey = "ad_goal_parameters_config";
    [TextArea] public string defaultSettings;
}
