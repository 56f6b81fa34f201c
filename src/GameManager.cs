/*
 * Runs the snake game's session flow as a scene singleton. At startup it picks remote or bundled
 * config strings, registers skins against the save and precomputes per-arena data. It then starts
 * rounds in three modes: a multi-stage elimination run that ends in a one-on-one versus round, a
 * single ranked round, and a timed solo run. For each round it spawns and tunes AI snakes and
 * counts the round clock down in Update. Every frame of play PrintScores re-sorts all snakes by
 * score into the listed* lists, and round-end, revive, elimination and crown logic all read the
 * last entries of those lists to find who drops out. Round ends flow from StopGame or
 * PrepareNextLevel to the TimeOut or Revive panels, then to NextLevel, a revive or GameOver; ad
 * callbacks queued onto the main thread resume that flow by a string tag or by the panel on
 * screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DalraVo.TransportLayer.Production;
using DG.Tweening;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.UI;
using DalraVo.TransportLayer;
using Facebook.Unity;
using Firebase.Analytics;
using UnityEngine.Networking;

public class GameManager : MonoBehaviour
{
    #region Constants

    /// <summary>
    /// Names of object pools. This class spawns and despawns with the Snake, SnakeArrowIndicator
    /// and InGameLeaderboardItem keys, and a pooled object has to go back to PoolManager under the
    /// same key it was spawned with.
    /// </summary>
    public static readonly string BodyPartPoolName = "BodyPart";
    public static readonly string SnakePoolName = "Snake";
    public static readonly string GainScoreTextPoolName = "GainScoreText";
    public static readonly string SnakeArrowIndicatorPoolName = "SnakeArrowIndicator";
    public static readonly string JoinedTextPoolName = "JoinedText";
    public static readonly string InGameLeaderboardItemPoolName = "InGameLeaderboardItem";
    public static readonly string LevelCompletedLeaderboardItemPoolName = "LevelCompletedLeaderboardItem";
    public static readonly string TargetParticlePoolName = "TargetParticle";

    #endregion


    #region Variables

    /// <summary>
    /// Set by the first Awake. A later copy destroys only its own component, and the static onClick
    /// reads this field to start the background music.
    /// </summary>
    public static GameManager Instance;

    public LayerMask snakeLayer;
    public LayerMask snakeBodyLayer;
    public LayerMask targetLayer;
    public Camera gameCamera;
    public Camera firstSceneCamera;
    public RectTransform canvasRectTransform;
    public GameObject gdprCanvas;
    public GameObject chooseColorObjects;

    #region Remote Variables
    /// <summary>
    /// Static, so it is shared by every instance. Awake feeds it the five config strings, and
    /// UpdateRemoteConfig and the Update* helpers copy its data objects into gameConfig and
    /// appTrackingAdGoalParameters.
    /// </summary>
    public static RemoteConfigManager remoteConfigManager = new RemoteConfigManager();
    /// <summary>
    /// Each Remote*Config supplies a RemoteSettings key plus a default string; Awake uses the
    /// default when the key is absent or its value is empty.
    /// </summary>
    public RemoteGameConfig remoteGameConfig;
    public RemoteAIConfig remoteAIConfig;
    public RemoteAIVersusConfig remoteAIVersusConfig;
    public RemoteLevelConfig remoteLevelConfig;
    public RemoteAdGoalParametersConfig remoteAdGoalParametersConfig;
    #endregion

    /// <summary>
    /// Swapped onto the skins panel's watch-ad and try buttons and the revive panel's OK button in
    /// Awake.
    /// </summary>
    public Sprite tryAndroidSprite, watchAdAndroidSprite, watchAndroidSprite;

    [Header("Configs")]
    public GameConfigs gameConfig;
    /// <summary>
    /// Inspector-tuned gameplay settings. Many of these fields are overwritten from remote config
    /// on the first StartGame, and a few are overwritten again whenever RemoteSettings reports an
    /// update.
    /// </summary>
    [Serializable]
    public class GameConfigs
    {
        /// <summary>
        /// Ordered stages of the elimination run. Entry n-1 applies to stage n, because
        /// currentLevelCount is 1-based. The drop in playerCount between consecutive entries sets
        /// how many snakes leave, and once currentLevelCount passes the last entry the run becomes
        /// the versus round.
        /// </summary>
        public List<LevelConfig> levelConfigList;        
        public int ratePopupShowLevel = 5;
        public int ratePopupShowPlayCount = 5;

        /// <summary>
        /// Arenas for the elimination run and the one-level round. The menu backdrop and the
        /// one-level round always use index 4, and the versus round draws from indices 0 to 4, so
        /// at least five entries are needed.
        /// </summary>
        public Level[] levels;
        /// <summary>
        /// Arenas for the solo run; StartGame picks one at random for each start.
        /// </summary>
        public Level[] freeModeLevels;
        /// <summary>
        /// Returned by GetCurrentLevel until the tutorial is finished. InitializeLevels fills only
        /// its speed, zoom, scale and body-gain values, not its spawn points or targets.
        /// </summary>
        public Level tutorialLevel;

        public float cameraLerpFactor;

        public float rotationSpeedFactorMin;
        public float rotationSpeedFactorMax;

        public float meshFadeOutTime;

        /// <summary>
        /// Length in seconds of the pre-round countdown run by the StartGameTimer coroutines and
        /// ReviveForFreeModeStarter. The round clock does not move during it, because the state
        /// stays PAUSED.
        /// </summary>
        public float respawnCooldown;

        public float bodyGainRatioFactor;

        public float multipleTargetsCountFactor;
        public float multipleTargetingAreaFactor;
        public float multipleTargetingStartTime;

        /// <summary>
        /// Round lengths in seconds per mode. freeModeExtraTime replaces the clock when a solo run
        /// is revived.
        /// </summary>
        public float freeModeRoundTime = 70f;
        public float freeModeExtraTime = 30f;
        public float versusModeRoundTime = 50f;
        public float oneLevelModeRoundTime = 70f;
        public int oneLevelModePlayerCount = 8;
        public int soloAndClassicModeSpecialOfferGap = 3;

        public float maxJoystickSize;

        /// <summary>
        /// Ranges from which StartGame draws each elimination-run AI's better, winner and loser
        /// score factors. The oneLevel* set further down serves the one-level round instead.
        /// </summary>
        public float betterAIMinFactor = 1.8f;
        public float betterAIMaxFactor = 2.2f;
        public float winnerAIMinFactor = 1.25f;
        public float winnerAIMaxFactor = 1.75f;
        public float loserAIMinFactor = 0.6f;
        public float loserAIMaxFactor = 0.9f;
        public float AIRandomScoreMinFactor= 0.5f;
        public float AIRandomScoreMaxFactor = 1f;
        public float AIRandomScoreIntervalMinFactor = 0.1f;
        public float AIRandomScoreIntervalMaxFactor = 0.3f;
        public float AIReviveScoreRate = 0.3f;
        public float AIReviveChance = 0.6f;
        public float loserAIRandomScoreFactor = 0.75f;
        /// <summary>
        /// Bounds for the versus opponent's betterAIScoreFactor. From versusAIIncreaseStartLevel
        /// on, the low and high ends each move linearly from their Min to their Max over
        /// totalVersusLevelToReachMaxAI stages.
        /// </summary>
        public float versusAILowLimitMin = 1.6f;
        public float versusAILowLimitMax = 1.85f;
        public float versusAIHighLimitMin = 2.1f;
        public float versusAIHighLimitMax = 2.6f;

        public int totalVersusLevelToReachMaxAI = 15;
        public int versusAIIncreaseStartLevel = 20;

        /// <summary>
        /// Starting-score rules for the versus opponent. Up to adjustScoreTier1MaxLevel stages, a
        /// fraction of lastScoreDifference is used when it exceeds the tier limit, and a fixed
        /// offset otherwise. Later stages use tier 2, which falls back to a random offset in
        /// [MinScore, MaxScore) and then keeps using it.
        /// </summary>
        public float adjustScoreTier1Rate = 0.75f;
        public float adjustScoreTier2Rate = 0.4f;
        public int adjustScoreTier1MaxLevel = 20;
        public int adjustScoreTier1Limit = 5000;
        public int adjustScoreTier1Score = -5000;
        public int adjustScoreTier2Limit = 10000;
        public int adjustScoreTier2MinScore = -5000;
        public int adjustScoreTier2MaxScore = 5000;

        /// <summary>
        /// Random offset range for the versus opponent's score when adjustScoreInVersusMode is off.
        /// </summary>
        public int nonAdjustScoreMin = -5000;
        public int nonAdjustScoreMax = 5000;

        /// <summary>
        /// Body parts added through player.LevelUp when a rewarded "startBigger" ad was watched
        /// before the round was started.
        /// </summary>
        public int startBiggerExtraPart = 7;

        public int eliminationButtonIndex;
        public int classicButtonIndex = 2;
        public int soloRunButtonIndex = 1;

        public bool isActiveRateMainMenu;
        public bool adjustScoreInVersusMode = true;
        public bool isVersusModeEnabled = true;

        public StartGameType gameTypeAfterTutorial = StartGameType.ONE_LEVEL;

        public float snakeEatAccelerationFactor = 1.6f;
        public float snakeMinEatSpeedTime = 0.5f;
        public float snakeMaxEatSpeedTime = 2.5f;
        public float snakeAccelerationTime = 0.05f;
        public int maxEatenObjectCountForAcceleration = 5;

        //One Level Mode
        public float oneLevelBetterAIMinFactor = 1.8f;
        public float oneLevelBetterAIMaxFactor = 2.2f;
        public float oneLevelWinnerAIMinFactor = 1.25f;
        public float oneLevelWinnerAIMaxFactor = 1.75f;
        public float oneLevelLoserAIMinFactor = 0.6f;
        public float oneLevelLoserAIMaxFactor = 0.9f;

        /// <summary>
        /// Awake advances the saved badge quest when its index has run past the end of
        /// badgeQuestList.
        /// </summary>
        public string[] tipTextArray;
        public List<BadgeQuest> badgeQuestList;
        /// <summary>
        /// One ratio per body-gain point. InitializeLevels spreads these points from each level's
        /// startLevel to its maxLevel.
        /// </summary>
        public float[] bodyGainRatioArray;
        public List<int> specialOfferLevelIdList;
    }

    [Serializable]
    public class CoinParameters
    {
        public int rewardCoinForEliminationLevel = 100;
        public int rewardCoinForSoloRun = 200;
        public int rewardCoinForClassicMode = 200;

        public int[] eliminationPlacementForExtraCoin = { 3 };
        public int[] extraCoinForEliminationPlacement = { 100 };

        public int[] soloPercentageForExtraCoin = { 70 };
        public int[] extraCoinForSoloPercentage = { 100 };

        public int[] classicPlacementForExtraCoin = { 3 };
        public int[] extraCoinForClassicPlacement = { 100 };
    }

    public CoinParameters coinParameters;

    public AppTrackingAnalyticUtility.AdGoalParameters appTrackingAdGoalParameters;

    [Serializable]
    public class SnakeProperties
    {
        public Sprite skinControllerSprite;
        public Material snakeMaterial;
        public Material meshColliderMaterial;
        public Material targetEatMaterial;
        public Color leaderboardFrontColor;
        public Color leaderboardBottomColor;
        public Color explosionLightParticle;
        public Color explosionDarkParticle;
    }

    /// <summary>
    /// A (level, ratio) pair built by InitializeLevels. It is not marked Serializable, so Unity
    /// does not store it and it is rebuilt at every startup.
    /// </summary>
    public class BodyGainRatioPoint
    {
        public int level;
        public float ratio;
    }

    [Serializable]
    public class Level
    {
        public string levelName;
        /// <summary>
        /// Speed and body scale at level 1 and at maxLevel. InitializeLevels turns each pair into a
        /// per-level step spread over maxLevel - 1 steps.
        /// </summary>
        public float firstSpeed;
        public float lastSpeed;
        public float cameraMenuZoom;
        /// <summary>
        /// Camera zoom runs from minZoom to maxZoom over the levels from startLevel to maxLevel;
        /// levelUpZoom is passed to the camera's SetOffsetFactor when a round starts.
        /// </summary>
        public float minZoom;
        public float maxZoom;
        public float levelUpZoom;
        public float snakeBodyGap;
        public float firstScale;
        public float lastScale;
        public float scoreFactor;
        public float targetParticleFactor;
        public float limitScoreForLoserAI;
        public int startLevel;
        public int maxLevel;

        [HideInInspector]
        public float movementSpeedDifference;
        [HideInInspector]
        public float cameraOffsetFactorIncrease;
        [HideInInspector]
        public float snakeBodyScaleDifference;
        [HideInInspector]
        public float targetEatScoreMean;
        [HideInInspector]
        public float totalTargetEatScore;

        /// <summary>
        /// Searched for Target and TargetIcon components. The colliders under
        /// levelStaticObjectsParent are switched off at startup and only switched on while this
        /// arena is being played.
        /// </summary>
        public GameObject levelParent;
        public GameObject levelStaticObjectsParent;
        /// <summary>
        /// The child order of these parents defines the spawn and menu-camera indices.
        /// SetRandomPositionAndRotation and the first-play GetSiblingIndex lookups both depend on
        /// that order.
        /// </summary>
        public Transform spawnPointParent;
        public Transform cameraMenuPositionParent;

        [HideInInspector]
        public Transform[] spawnPoints;
        [HideInInspector]
        public Transform[] cameraMenuPositions;
        [HideInInspector]
        public Target[] targetArray;
        [HideInInspector]
        public Collider[] staticObjectsColliderArray;

        public BodyGainRatioPoint[] bodyGainRatioPoints;
        /// <summary>
        /// Objects whose mesh renderers are hidden once a round has started and shown again
        /// whenever the levels are reset.
        /// </summary>
        public GameObject[] hiddenObjectArray;

        [HideInInspector]
        public List<MeshRenderer> hiddenMeshRendererList;
        [HideInInspector]
        public TargetIcon[] targetIconArray;
    }

    [Serializable]
    public class BadgeQuest
    {
        public string badgeName;
        public Sprite badgeUISprite;
        public Sprite badgeInGameSprite;
    }

    [Serializable]
    public class LevelConfig
    {
        public int playerCount;
        public int limitScoreForLoserAI;
        public float roundTime;
    }

    /// <summary>
    /// CLASSIC is the multi-stage elimination run, started by the "Elimination" string. FREE_MODE
    /// is the timed solo run ("SoloRun"), and ONE_LEVEL_MODE is the single ranked round
    /// ("Classic").
    /// </summary>
    public enum GameType
    {
        CLASSIC,
        FREE_MODE,
        ONE_LEVEL_MODE
    }

    /// <summary>
    /// Update runs the round clock only in GAME and refreshes scores in GAME and PAUSED. PAUSED
    /// covers countdowns and the end-of-round sequence, and ResumeGame only ever leaves PAUSED.
    /// </summary>
    public enum GameState
    {
        MENU,
        TUTORIAL,
        GAME,
        TIME_OUT,
        PAUSED
    }

    /// <summary>
    /// How many AIs play as "better" in a level. The one-level round flags zero, one or two snakes
    /// from it, and the elimination run fills one entry per stage with no value repeated back to
    /// back.
    /// </summary>
    public enum BetterAISetting
    {
        NONE,
        SINGLE,
        DOUBLE
    }

    /// <summary>
    /// CLASSIC and ONE_LEVEL build a fresh field of AI snakes. FOR_NEXT_LEVEL and FOR_REVIVE reuse
    /// the surviving snakes for the next stage. HEAD_TO_HEAD spawns one opponent for the versus
    /// round, and FREE_MODE spawns none.
    /// </summary>
    public enum StartGameType
    {
        CLASSIC,
        FOR_NEXT_LEVEL,
        FOR_REVIVE,
        HEAD_TO_HEAD,
        FREE_MODE,
        ONE_LEVEL
    }

    [Space]
    public Snake player;
    [HideInInspector]
    public PlayerController playerController;

    [HideInInspector]
    public float roundTimer;
    [HideInInspector]
    public float respawnTimer;

    private GameObject tempObject;
    /// <summary>
    /// Id for the next spawned snake. StartGame resets it to 0 for the player, so AI ids start at
    /// 1.
    /// </summary>
    private int nextId;
    /// <summary>
    /// The player's 1-based rank as of the last PrintScores call.
    /// </summary>
    private int playerRank;
    /// <summary>
    /// Index into levels or freeModeLevels, depending on gameType.
    /// </summary>
    private int currentlevelId;
    /// <summary>
    /// Copy of each AI's failLevelId in snakeList order, rebuilt on every CLASSIC or ONE_LEVEL
    /// start.
    /// </summary>
    public int[] failLevelIds;
    public CameraController cameraController;

    public SnakeProperties[] snakeProperties;
    /// <summary>
    /// Shuffled colour indices not yet given to an AI. UnlockSkin returns the player's colour to
    /// this list.
    /// </summary>
    private List<int> avaliableSnakePropertiesIndexList;

    [HideInInspector]
    public List<SkinController> skinsList;

    [HideInInspector]
    public List<SkinController> adSkinsList;
    /// <summary>
    /// Shuffled skins not yet worn by an AI; built fresh for each CLASSIC, ONE_LEVEL or
    /// HEAD_TO_HEAD start.
    /// </summary>
    private List<SkinController> avaliableSkinList;
    [HideInInspector]
    public List<Snake> snakeList;

    [HideInInspector]
    public int playerPlacement;
    [HideInInspector]
    public int lastEarnedBadgeIndex;
    [HideInInspector]
    public int currentLevelCount;
    [HideInInspector]
    public int tempWinStreak;
    [HideInInspector]
    public int playCount;
    [HideInInspector]
    public int lastScoreDifference;
    [HideInInspector]
    public int equipChanceTotalValue;
    [HideInInspector]
    public int eliminatedSnakeCount;

    [HideInInspector]
    public bool canShowClaimReward;
    [HideInInspector]
    public bool canShowEarnedBadge;    
    [HideInInspector]
    public bool isRated;    
    [HideInInspector]
    public bool isFirstPlayForClassicMode;
    [HideInInspector]
    public bool isFirstPlayForSoloRun;
    [HideInInspector]
    public bool isFirstPlayForElimination;    
    [HideInInspector]
    public bool isInTrySkinMode;
    [HideInInspector]
    public bool lastSkinUnlockIsPopup = true;
    [HideInInspector]
    public bool isStartBiggerReady;    

    [HideInInspector]
    public SkinController defaultSkin;
    [HideInInspector]
    public SkinController trySkin;
    [HideInInspector]
    public SkinController lastOfferSkin;

    /// <summary>
    /// Makes StartGame copy the remote config into gameConfig only once per run of the app.
    /// </summary>
    private bool isFirstStartGame = true;

    [HideInInspector]
    public List<SnakeArrowIndicator> snakeArrowIndicatorList = new List<SnakeArrowIndicator>();
    [HideInInspector]
    public List<InGameLeaderboardItem> leaderboardItemList = new List<InGameLeaderboardItem>();
    [HideInInspector]
    public List<int> listedIds = new List<int>();
    [HideInInspector]
    public List<int> listedScores = new List<int>();
    [HideInInspector]
    public List<string> listedNames = new List<string>();
    [HideInInspector]
    public List<string> scoreStringList = new List<string>();

    /// <summary>
    /// Mirrors the "IsNotificationPermissionShown" PlayerPrefs key, so the notification setup is
    /// triggered only once.
    /// </summary>
    private bool isNotificationPermissionShown;

    [HideInInspector]
    public List<String> pNames;

    /// <summary>
    /// Latch for tier-2 versus score adjustment. Once set, every later opponent in the run gets a
    /// random offset; a CLASSIC or ONE_LEVEL start clears it.
    /// </summary>
    private bool randomScoreDiffEnabled;
    /// <summary>
    /// Index of the player's spawn point in the current arena. SetRandomPositionAndRotation keeps
    /// AI snakes off this index.
    /// </summary>
    private int playerSpawnIndex;

    /// <summary>
    /// Shared yield instructions; reusing one WaitForSeconds instance avoids allocating a new one
    /// for every wait.
    /// </summary>
    public WaitForSeconds pieceSlideWFS = new WaitForSeconds(0.01f);
    public WaitForSeconds reflectCooldownWFS = new WaitForSeconds(1.5f);

    public GameState gameState;
    public GameType gameType;

    public Shader transparentShader;

    public TutorialLines tutorialLines;
    public TutorialControls tutorialControls;

    public Transform skinsParent;
    public Transform firstSpawnTransformForClassic;
    public Transform firstSpawnTransformForElimination;
    public Transform firstSpawnTransformForSoloRun;

    public string closeToastText;

    private float backButtonTimer;
    private float tempTimer;

    private bool backButtonPressed;

    public float backButtonCooldown;

    public BetterAISetting[] betterAISettingsOfLevels;

    /// <summary>
    /// Arena of the running round. GetRandomCameraMenuPos also overwrites it with the menu arena.
    /// </summary>
    private Level currentLevel;

    /// <summary>
    /// Scratch fields that several methods reuse instead of declaring locals.
    /// </summary>
    private SkinController tempSkinController;
    private Snake tempSnake;
    private Vector3 spawnPosition;
    private Quaternion spawnRotation;
    private SnakeArrowIndicator tempSnakeArrowIndicator;
    private InGameLeaderboardItem tempLeaderboardItem;
    private string scoreString;
    private string coinString;
    /// <summary>
    /// Running maximum and its index inside PrintScores' selection sort.
    /// </summary>
    private int max;
    private int maxIndex;
    private int tempScore;
    private int tempId;
    private string tempName;

    /// <summary>
    /// JNI handles filled by ShowToast.
    /// </summary>
    AndroidJavaObject currentActivity;
    AndroidJavaObject context;
    AndroidJavaObject javaString;
    AndroidJavaObject toast;
    AndroidJavaClass UnityPlayer;
    AndroidJavaClass Toast; 

    /// <summary>
    /// Both audio sources are added on the first DownloadAndPlay call; the downloaded clip plays on
    /// _SoundSource.
    /// </summary>
    private AudioSource _backMusicSource;
    private AudioSource _SoundSource;

    public static string wavPath;
    public static GameManager gameManager;
    #endregion

    /// <summary>
    /// Ad results are queued onto Unity's main thread through UnityMainThreadDispatcher before the
    /// handler runs, because the handler touches UI and scene objects, which Unity only allows from
    /// that thread.
    /// </summary>
    void AdManager_OnRewardedAdResultCall(string unitId, string from, AdResult result)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() => OnRewardedVideoShowEvent_Handler(unitId, from, result));
    }

    /// <summary>
    /// Same main-thread hand-off for interstitial results.
    /// </summary>
    void OnInterstitialShowEventCall(string unitId, AdResult result)
    {
        UnityMainThreadDispatcher.Instance().Enqueue(() => OnInterstitialShowEvent_Handler(unitId, result));
    }



    #region Monobehaviour Methods
    /// <summary>
    /// Sets up the singleton. It applies frame and tween settings, loads persisted flags, chooses
    /// the config strings, registers skins against the save, counts opened days and precomputes
    /// level data. The singleton has to exist before Start and the UI call into it.
    /// </summary>
    private void Awake()
    {
        Debug.LogError("---PlayMusic----");
        if (Instance == null)
        {
            Instance = this;

            // Turning vSync off lets Application.targetFrameRate's 60 take effect.
            QualitySettings.vSyncCount = 0;

            Application.targetFrameRate = 60;

            // Preallocates room for 500 tweeners and 312 sequences, so DOTween does not grow its
            // pools during play.
            DOTween.SetTweensCapacity(500,312);

            MMVibrationManager.iOSInitializeHaptics();

            playerController = player.GetComponent<PlayerController>();

            // PlayCount drives the notification prompt and the first-play spawn points, and
            // StartGame increments it for every new run.
            playCount = PlayerPrefs.GetInt("PlayCount", 0);

            // No key or a stored 0 means the mode has never been started; StartGame writes 1 the
            // first time and uses a fixed spawn point for that round. The keys are case-sensitive
            // and have to match the ones StartGame writes.
            isFirstPlayForClassicMode = PlayerPrefs.GetInt("IsFirstPlayForClassicMode", 0) == 0;
            isFirstPlayForSoloRun = PlayerPrefs.GetInt("isFirstPlayForSoloRun", 0) == 0;
            isFirstPlayForElimination = PlayerPrefs.GetInt("isFirstPlayForElimination", 0) == 0;

            isNotificationPermissionShown = PlayerPrefs.GetInt("IsNotificationPermissionShown", 0) != 0;

            // Keeps the saved badge quest index from pointing past badgeQuestList after the list
            // has changed.
            if (SaveManager.Instance.state.nextBadgeQuestIndex >= gameConfig.badgeQuestList.Count)
            {
                SaveManager.Instance.NextBadgeQuest();
            }

            TransportLayer.AdManager.OnInterstitialShowEvent += OnInterstitialShowEventCall;
            TransportLayer.SocialPlatformManager.AuthenticateCallback += SocialPlatformUtility.SocialPlatformManager_AuthenticateCallback;           

            // For each of the five configs, the RemoteSettings value is used only when its key
            // exists and holds a non-empty string. Otherwise the bundled default from the
            // inspector is used, so a string is always present before the first remote fetch.
            if (!RemoteSettings.HasKey(remoteGameConfig.remoteSettingsKey) || string.IsNullOrEmpty(RemoteSettings.GetString(remoteGameConfig.remoteSettingsKey)))
            {
                remoteConfigManager.GameConfigEncryptedString = remoteGameConfig.defaultSettings;
            }
            else
            {
                remoteConfigManager.GameConfigEncryptedString = RemoteSettings.GetString(remoteGameConfig.remoteSettingsKey);
            }

            if (!RemoteSettings.HasKey(remoteAIConfig.remoteSettingsKey) || string.IsNullOrEmpty(RemoteSettings.GetString(remoteAIConfig.remoteSettingsKey)))
            {
                remoteConfigManager.AIConfigEncryptedString = remoteAIConfig.defaultSettings;
            }
            else
            {
                remoteConfigManager.AIConfigEncryptedString = RemoteSettings.GetString(remoteAIConfig.remoteSettingsKey);
            }

            if (!RemoteSettings.HasKey(remoteAIVersusConfig.remoteSettingsKey) || string.IsNullOrEmpty(RemoteSettings.GetString(remoteAIVersusConfig.remoteSettingsKey)))
            {
                remoteConfigManager.AIVersusConfigEncryptedString = remoteAIVersusConfig.defaultSettings;
            }
            else
            {
                remoteConfigManager.AIVersusConfigEncryptedString = RemoteSettings.GetString(remoteAIVersusConfig.remoteSettingsKey);
            }

            if (!RemoteSettings.HasKey(remoteLevelConfig.remoteSettingsKey) || string.IsNullOrEmpty(RemoteSettings.GetString(remoteLevelConfig.remoteSettingsKey)))
            {
                remoteConfigManager.LevelConfigEncryptedString = remoteLevelConfig.defaultSettings;
            }
            else
            {
                remoteConfigManager.LevelConfigEncryptedString = RemoteSettings.GetString(remoteLevelConfig.remoteSettingsKey);
            }

            if (!RemoteSettings.HasKey(remoteAdGoalParametersConfig.remoteSettingsKey) || string.IsNullOrEmpty(RemoteSettings.GetString(remoteAdGoalParametersConfig.remoteSettingsKey)))
            {
                remoteConfigManager.AdGoalParametersConfigEncryptedString = remoteAdGoalParametersConfig.defaultSettings;
            }
            else
            {
                remoteConfigManager.AdGoalParametersConfigEncryptedString = RemoteSettings.GetString(remoteAdGoalParametersConfig.remoteSettingsKey);
            }

            // When RemoteSettings refreshes, all five strings are replaced without the default
            // fallback. Only the rate button, the mode-button indices, the post-tutorial game type
            // and the ad goal parameters are re-applied at once; the other fields reach gameConfig
            // only through UpdateRemoteConfig on the first StartGame.
            RemoteSettings.Updated += () =>
            {
                remoteConfigManager.GameConfigEncryptedString = RemoteSettings.GetString(remoteGameConfig.remoteSettingsKey);
                remoteConfigManager.AIConfigEncryptedString = RemoteSettings.GetString(remoteAIConfig.remoteSettingsKey);
                remoteConfigManager.AIVersusConfigEncryptedString = RemoteSettings.GetString(remoteAIVersusConfig.remoteSettingsKey);
                remoteConfigManager.LevelConfigEncryptedString = RemoteSettings.GetString(remoteLevelConfig.remoteSettingsKey);
                remoteConfigManager.AdGoalParametersConfigEncryptedString = RemoteSettings.GetString(remoteAdGoalParametersConfig.remoteSettingsKey);

                UpdateRateButtonFromRemote();
                UpdateModeButtons();
                UpdateGameTypeForAfterTutorial();
                UpdateAdGoalParameters();
            };

            UIManager.Instance.skinsPanel.watchAdButton.image.sprite = watchAdAndroidSprite;
            UIManager.Instance.skinsPanel.tryButton.image.sprite = tryAndroidSprite;
            UIManager.Instance.revivePanel.okButton.image.sprite = watchAndroidSprite;

            skinsList = new List<SkinController>();
            adSkinsList = new List<SkinController>();

            // Each child of skinsParent is one skin. A skin missing from the save is added to it,
            // with false passed for the default skin and true for the others. A known skin takes
            // its saved locked state, and the default skin is also marked unlocked in the save.
            for (int i = 0; i < skinsParent.childCount; i++)
            {
                SkinController sc = skinsParent.GetChild(i).GetComponent<SkinController>();
                skinsList.Add(sc);

                SaveState.SkinStatus skinStatus = SaveManager.Instance.state.skinStatusList.Find(s => s.UUID == skinsList[i].UUID);

                if (skinStatus == null)
                {
                    if (skinsList[i].isDefaultSkin)
                    {
                        SaveManager.Instance.AddSkinStatus(skinsList[i].UUID, false);
                    }
                    else
                    {
                        SaveManager.Instance.AddSkinStatus(skinsList[i].UUID, true);
                    }
                }
                else
                {
                    if (skinsList[i].isDefaultSkin)
                    {
                        SaveManager.Instance.SetSkinIsLocked(skinsList[i].UUID, false);
                    }

                    skinsList[i].isLocked = skinStatus.isLocked;
                }

                // Skins with a watch-ad requirement are also listed in adSkinsList for the skins
                // panel's ad unlock flow.
                if (skinsList[i].watchAdCount > 0)
                {
                    adSkinsList.Add(skinsList[i]);
                }
            }

            // The opened-days counter rises at most once per calendar day. A negative count means
            // nothing has been recorded yet; otherwise the counter only rises when the stored date
            // is earlier than today.
            if (SaveManager.Instance.GetGameOpenedDaysCount() < 0)
            {
                SaveManager.Instance.IncreaseGameOpenedDaysCount();
                SaveManager.Instance.SetLastGameOpenedDate(DateTime.Today);
            }
            else if (SaveManager.Instance.GetLastGameOpenedDate().Date < DateTime.Today)
            {
                SaveManager.Instance.IncreaseGameOpenedDaysCount();
                SaveManager.Instance.SetLastGameOpenedDate(DateTime.Today);
            }

            // Badge 0 is unlocked on every launch, which GetUnlockedSkin's badge count allows for.
            SaveManager.Instance.UnlockedBadge(0);

            defaultSkin = skinsList.Find(s => s.isDefaultSkin);

            // A fresh save has no selected skin, so the default skin is selected.
            if (string.IsNullOrEmpty(SaveManager.Instance.state.selectedSkinUUID))
            {
                SaveManager.Instance.SetSelectedSkinUUID(defaultSkin.UUID);
            }

            // Has to run before Start, because GetRandomCameraMenuPos there reads the
            // cameraMenuPositions filled by this call.
            InitializeLevels();
            Debug.LogError("---PlayMusicgameinstance=null----");

            // Starts the looping background music through the static entry point.
            onClick();
        }
        else
        {
            // Only this component is destroyed, not its GameObject; music is still started through
            // the existing Instance.
            Destroy(this);
            Debug.LogError("---PlayMusic----");
           
            onClick();
            Debug.LogError("---PlayMusic_end----");
        }
    }

    /// <summary>
    /// Applies the ad goal parameters from remote config; called on the first StartGame and after
    /// every remote update.
    /// </summary>
    private void UpdateAdGoalParameters()
    {
        appTrackingAdGoalParameters = remoteConfigManager.adGoalParametersConfigData;
    }

    /// <summary>
    /// Shows or hides the main menu's rate button to match the remote flag.
    /// </summary>
    private void UpdateRateButtonFromRemote()
    {
        gameConfig.isActiveRateMainMenu = remoteConfigManager.gameConfigData.isActiveRateMainMenu;
        UIManager.Instance.mainPanel.SetActiveRateButton(gameConfig.isActiveRateMainMenu);
    }

    private void UpdateModeButtons()
    {
        gameConfig.classicButtonIndex = remoteConfigManager.gameConfigData.classicButtonIndex;
        gameConfig.soloRunButtonIndex = remoteConfigManager.gameConfigData.soloRunButtonIndex;
        gameConfig.eliminationButtonIndex = remoteConfigManager.gameConfigData.eliminationButtonIndex;
    }

    private void UpdateGameTypeForAfterTutorial()
    {
        gameConfig.gameTypeAfterTutorial = remoteConfigManager.gameConfigData.gameTypeAfterTutorial;
    }

    /// <summary>
    /// Copies every remotely tunable field from remoteConfigManager's data objects into gameConfig.
    /// StartGame calls it only on the first round, so values that arrive later reach these fields
    /// only on the next launch.
    /// </summary>
    private void UpdateRemoteConfig()
    {
        gameConfig.levelConfigList = remoteConfigManager.levelConfigData.levelConfigList;
        gameConfig.ratePopupShowLevel = remoteConfigManager.gameConfigData.ratePopupShowLevel;
        gameConfig.ratePopupShowPlayCount = remoteConfigManager.gameConfigData.ratePopupShowPlayCount;
        gameConfig.specialOfferLevelIdList = remoteConfigManager.gameConfigData.specialOfferLevelIdList;
        gameConfig.isVersusModeEnabled = remoteConfigManager.gameConfigData.isVersusModeEnabled;
        gameConfig.versusModeRoundTime = remoteConfigManager.gameConfigData.versusModeRoundTime;
        gameConfig.oneLevelModePlayerCount = remoteConfigManager.gameConfigData.oneLevelModePlayerCount;
        gameConfig.oneLevelModeRoundTime = remoteConfigManager.gameConfigData.oneLevelModeRoundTime;
        gameConfig.freeModeRoundTime = remoteConfigManager.gameConfigData.freeModeRoundTime;
        gameConfig.freeModeExtraTime = remoteConfigManager.gameConfigData.freeModeExtraTime;
        gameConfig.soloAndClassicModeSpecialOfferGap = remoteConfigManager.gameConfigData.soloAndClassicModeSpecialOfferGap;
        gameConfig.startBiggerExtraPart = remoteConfigManager.gameConfigData.startBiggerExtraPart;

        // The AI data fields keep their short remote names; each line maps one of them onto its
        // gameConfig counterpart.
        gameConfig.betterAIMinFactor = remoteConfigManager.AIConfigData.beAIMiFa;
        gameConfig.betterAIMaxFactor = remoteConfigManager.AIConfigData.beAIMaFa;
        gameConfig.winnerAIMinFactor = remoteConfigManager.AIConfigData.wiAIMiFa;
        gameConfig.winnerAIMaxFactor = remoteConfigManager.AIConfigData.wiAIMaFa;
        gameConfig.loserAIMinFactor = remoteConfigManager.AIConfigData.losAIMiFa;
        gameConfig.loserAIMaxFactor = remoteConfigManager.AIConfigData.losAIMaFa;
        gameConfig.AIRandomScoreMinFactor = remoteConfigManager.AIConfigData.AIRnScMiFa;
        gameConfig.AIRandomScoreMaxFactor = remoteConfigManager.AIConfigData.AIRnScMaFa;
        gameConfig.AIRandomScoreIntervalMinFactor = remoteConfigManager.AIConfigData.AIRnScIntMiFa;
        gameConfig.AIRandomScoreIntervalMaxFactor = remoteConfigManager.AIConfigData.AIRnScIntMaFa;        
        gameConfig.loserAIRandomScoreFactor = remoteConfigManager.AIConfigData.loAIRnScFa;
        gameConfig.oneLevelBetterAIMinFactor = remoteConfigManager.AIConfigData.OLBeAIMiFa;
        gameConfig.oneLevelBetterAIMaxFactor = remoteConfigManager.AIConfigData.OLBeAIMaFa;
        gameConfig.oneLevelWinnerAIMinFactor = remoteConfigManager.AIConfigData.OLWiAIMiFa;
        gameConfig.oneLevelWinnerAIMaxFactor = remoteConfigManager.AIConfigData.OLWiAIMaFa;
        gameConfig.oneLevelLoserAIMinFactor = remoteConfigManager.AIConfigData.OLLosAIMiFa;
        gameConfig.oneLevelLoserAIMaxFactor = remoteConfigManager.AIConfigData.OLLosAIMaFa;
        gameConfig.versusAILowLimitMin = remoteConfigManager.AIVersusConfigData.vsAILowLiMi;
        gameConfig.versusAILowLimitMax = remoteConfigManager.AIVersusConfigData.vsAILowLiMa;
        gameConfig.versusAIHighLimitMin = remoteConfigManager.AIVersusConfigData.vsAIHiLiMi;
        gameConfig.versusAIHighLimitMax = remoteConfigManager.AIVersusConfigData.vsAIHiLiMa;
        gameConfig.totalVersusLevelToReachMaxAI = remoteConfigManager.AIVersusConfigData.toVsLeToReMaAI;
        gameConfig.versusAIIncreaseStartLevel = remoteConfigManager.AIVersusConfigData.vsAIIncStLe;
        gameConfig.adjustScoreInVersusMode = remoteConfigManager.AIVersusConfigData.ASInVsMo;
        gameConfig.adjustScoreTier1Rate = remoteConfigManager.AIVersusConfigData.ASTi1Ra;
        gameConfig.adjustScoreTier2Rate = remoteConfigManager.AIVersusConfigData.ASTi2Ra;
        gameConfig.adjustScoreTier1MaxLevel = remoteConfigManager.AIVersusConfigData.ASTi1MaLe;
        gameConfig.adjustScoreTier1Limit = remoteConfigManager.AIVersusConfigData.ASTi1Li;
        gameConfig.adjustScoreTier1Score = remoteConfigManager.AIVersusConfigData.ASTi1Sc;
        gameConfig.adjustScoreTier2Limit = remoteConfigManager.AIVersusConfigData.ASTi2Li;
        gameConfig.adjustScoreTier2MinScore = remoteConfigManager.AIVersusConfigData.ASTi2MiSc;
        gameConfig.adjustScoreTier2MaxScore = remoteConfigManager.AIVersusConfigData.ASTi2MaSc;
        gameConfig.nonAdjustScoreMin = remoteConfigManager.AIVersusConfigData.noASMi;
        gameConfig.nonAdjustScoreMax = remoteConfigManager.AIVersusConfigData.noASMa;
    }

    /// <summary>
    /// Number of AI snakes to spawn besides the player. The one-level round uses
    /// oneLevelModePlayerCount - 1, so 8 gives 7. The other modes clamp the first stage's
    /// playerCount to 2..8 and subtract the player: 6 gives 5, 12 gives 7 and 1 gives 1.
    /// </summary>
    public int GetSpawnHumanCount()
    {
        if (gameType == GameType.ONE_LEVEL_MODE)
        {
            return gameConfig.oneLevelModePlayerCount - 1;
        }
        else
        {
            if (gameConfig.levelConfigList[0].playerCount > 8)
            {
                return 7;
            }
            else if (gameConfig.levelConfigList[0].playerCount < 2)
            {
                return 1;
            }
            else
            {
                return gameConfig.levelConfigList[0].playerCount - 1;
            }
        }
    }

    /// <summary>
    /// Runs once from Awake. For each arena it caches spawn and menu-camera transforms in child
    /// order and collects targets and icons. It turns first/last values into per-level steps,
    /// builds body-gain points, switches static colliders off until a round uses the level, and
    /// gathers the renderers to hide during play.
    /// </summary>
    private void InitializeLevels()
    {
        for (int i = 0; i < gameConfig.levels.Length; i++)
        {
            gameConfig.levels[i].spawnPoints = new Transform[gameConfig.levels[i].spawnPointParent.childCount];

            for (int j = 0; j < gameConfig.levels[i].spawnPoints.Length; j++)
            {
                gameConfig.levels[i].spawnPoints[j] = gameConfig.levels[i].spawnPointParent.GetChild(j);
            }

            gameConfig.levels[i].cameraMenuPositions = new Transform[gameConfig.levels[i].cameraMenuPositionParent.childCount];

            for (int j = 0; j < gameConfig.levels[i].cameraMenuPositions.Length; j++)
            {
                gameConfig.levels[i].cameraMenuPositions[j] = gameConfig.levels[i].cameraMenuPositionParent.GetChild(j);
            }

            gameConfig.levels[i].targetArray = gameConfig.levels[i].levelParent.GetComponentsInChildren<Target>();

            for (int j = 0; j < gameConfig.levels[i].targetArray.Length; j++)
            {
                gameConfig.levels[i].totalTargetEatScore += gameConfig.levels[i].targetArray[j].eatScore;
            }

            // Mean eat score over the arena's targets; solo-run arenas skip this pair of
            // statistics.
            gameConfig.levels[i].targetEatScoreMean = gameConfig.levels[i].totalTargetEatScore / gameConfig.levels[i].targetArray.Length;

            // Per-level decrease from firstSpeed to lastSpeed over maxLevel - 1 steps: firstSpeed
            // 10, lastSpeed 6 and maxLevel 5 give 1 per level. Zoom instead grows over maxLevel -
            // startLevel steps, and body scale shrinks the same way speed does.
            gameConfig.levels[i].movementSpeedDifference = (gameConfig.levels[i].firstSpeed - gameConfig.levels[i].lastSpeed) / (gameConfig.levels[i].maxLevel - 1);
            gameConfig.levels[i].cameraOffsetFactorIncrease = (gameConfig.levels[i].maxZoom - gameConfig.levels[i].minZoom) / (gameConfig.levels[i].maxLevel - gameConfig.levels[i].startLevel);
            gameConfig.levels[i].snakeBodyScaleDifference = (gameConfig.levels[i].firstScale - gameConfig.levels[i].lastScale) / (gameConfig.levels[i].maxLevel - 1);

            // One point per entry of the shared ratio array, so every arena has the same number of
            // points.
            gameConfig.levels[i].bodyGainRatioPoints = new BodyGainRatioPoint[gameConfig.bodyGainRatioArray.Length];

            for (int j = 0; j < gameConfig.levels[i].bodyGainRatioPoints.Length; j++)
            {
                gameConfig.levels[i].bodyGainRatioPoints[j] = new BodyGainRatioPoint();

                // The last point is pinned to maxLevel. For a one-entry array this branch is the
                // only one taken, so the spacing division by zero is never reached.
                if (j == gameConfig.levels[i].bodyGainRatioPoints.Length - 1)
                {
                    gameConfig.levels[i].bodyGainRatioPoints[j].level = gameConfig.levels[i].maxLevel;
                }
                else
                {
                    // Points are evenly spaced using integer division. With startLevel 1, maxLevel
                    // 12 and four ratios, the step is 11 / 3 = 3, giving points at levels 4, 7 and
                    // 10 plus the pinned 12.
                    gameConfig.levels[i].bodyGainRatioPoints[j].level = gameConfig.levels[i].startLevel + ((gameConfig.levels[i].maxLevel - gameConfig.levels[i].startLevel) / (gameConfig.levels[i].bodyGainRatioPoints.Length - 1) * (j + 1));
                }

                gameConfig.levels[i].bodyGainRatioPoints[j].ratio = gameConfig.bodyGainRatioArray[j];
            }

            // Static colliders stay off until StartGame enables them for the arena being played;
            // ClearCurrentLevel turns them off again.
            gameConfig.levels[i].staticObjectsColliderArray = gameConfig.levels[i].levelStaticObjectsParent.GetComponentsInChildren<Collider>();

            for (int j = 0; j < gameConfig.levels[i].staticObjectsColliderArray.Length; j++)
            {
                gameConfig.levels[i].staticObjectsColliderArray[j].enabled = false;
            }

            // Renderers on each hidden object and on its children are collected; StartGameTimer*
            // disables them once play starts, and the level resets enable them again.
            for (int j = 0; j < gameConfig.levels[i].hiddenObjectArray.Length; j++)
            {
                gameConfig.levels[i].hiddenMeshRendererList.AddRange(gameConfig.levels[i].hiddenObjectArray[j].GetComponents<MeshRenderer>());
                gameConfig.levels[i].hiddenMeshRendererList.AddRange(gameConfig.levels[i].hiddenObjectArray[j].GetComponentsInChildren<MeshRenderer>());
            }

            gameConfig.levels[i].targetIconArray = gameConfig.levels[i].levelParent.GetComponentsInChildren<TargetIcon>();
        }

        // Same preparation for the solo-run arenas, without the eat-score statistics.
        for (int i = 0; i < gameConfig.freeModeLevels.Length; i++)
        {
            gameConfig.freeModeLevels[i].spawnPoints = new Transform[gameConfig.freeModeLevels[i].spawnPointParent.childCount];

            for (int j = 0; j < gameConfig.freeModeLevels[i].spawnPoints.Length; j++)
            {
                gameConfig.freeModeLevels[i].spawnPoints[j] = gameConfig.freeModeLevels[i].spawnPointParent.GetChild(j);
            }

            gameConfig.freeModeLevels[i].cameraMenuPositions = new Transform[gameConfig.freeModeLevels[i].cameraMenuPositionParent.childCount];

            for (int j = 0; j < gameConfig.freeModeLevels[i].cameraMenuPositions.Length; j++)
            {
                gameConfig.freeModeLevels[i].cameraMenuPositions[j] = gameConfig.freeModeLevels[i].cameraMenuPositionParent.GetChild(j);
            }

            gameConfig.freeModeLevels[i].targetArray = gameConfig.freeModeLevels[i].levelParent.GetComponentsInChildren<Target>();

            gameConfig.freeModeLevels[i].movementSpeedDifference = (gameConfig.freeModeLevels[i].firstSpeed - gameConfig.freeModeLevels[i].lastSpeed) / (gameConfig.freeModeLevels[i].maxLevel - 1);
            gameConfig.freeModeLevels[i].cameraOffsetFactorIncrease = (gameConfig.freeModeLevels[i].maxZoom - gameConfig.freeModeLevels[i].minZoom) / (gameConfig.freeModeLevels[i].maxLevel - gameConfig.freeModeLevels[i].startLevel);
            gameConfig.freeModeLevels[i].snakeBodyScaleDifference = (gameConfig.freeModeLevels[i].firstScale - gameConfig.freeModeLevels[i].lastScale) / (gameConfig.freeModeLevels[i].maxLevel - 1);

            gameConfig.freeModeLevels[i].bodyGainRatioPoints = new BodyGainRatioPoint[gameConfig.bodyGainRatioArray.Length];

            for (int j = 0; j < gameConfig.freeModeLevels[i].bodyGainRatioPoints.Length; j++)
            {
                gameConfig.freeModeLevels[i].bodyGainRatioPoints[j] = new BodyGainRatioPoint();

                if (j == gameConfig.freeModeLevels[i].bodyGainRatioPoints.Length - 1)
                {
                    gameConfig.freeModeLevels[i].bodyGainRatioPoints[j].level = gameConfig.freeModeLevels[i].maxLevel;
                }
                else
                {
                    gameConfig.freeModeLevels[i].bodyGainRatioPoints[j].level = gameConfig.freeModeLevels[i].startLevel + ((gameConfig.freeModeLevels[i].maxLevel - gameConfig.freeModeLevels[i].startLevel) / (gameConfig.freeModeLevels[i].bodyGainRatioPoints.Length - 1) * (j + 1));
                }

                gameConfig.freeModeLevels[i].bodyGainRatioPoints[j].ratio = gameConfig.bodyGainRatioArray[j];
            }

            gameConfig.freeModeLevels[i].staticObjectsColliderArray = gameConfig.freeModeLevels[i].levelStaticObjectsParent.GetComponentsInChildren<Collider>();

            for (int j = 0; j < gameConfig.freeModeLevels[i].staticObjectsColliderArray.Length; j++)
            {
                gameConfig.freeModeLevels[i].staticObjectsColliderArray[j].enabled = false;
            }

            for (int j = 0; j < gameConfig.freeModeLevels[i].hiddenObjectArray.Length; j++)
            {
                gameConfig.freeModeLevels[i].hiddenMeshRendererList.AddRange(gameConfig.freeModeLevels[i].hiddenObjectArray[j].GetComponents<MeshRenderer>());
                gameConfig.freeModeLevels[i].hiddenMeshRendererList.AddRange(gameConfig.freeModeLevels[i].hiddenObjectArray[j].GetComponentsInChildren<MeshRenderer>());
            }

            gameConfig.freeModeLevels[i].targetIconArray = gameConfig.freeModeLevels[i].levelParent.GetComponentsInChildren<TargetIcon>();
        }

        // The tutorial arena only needs the derived speed, zoom, scale and body-gain values; its
        // spawn point comes from tutorialLines.
        gameConfig.tutorialLevel.movementSpeedDifference = (gameConfig.tutorialLevel.firstSpeed - gameConfig.tutorialLevel.lastSpeed) / (gameConfig.tutorialLevel.maxLevel - 1);
        gameConfig.tutorialLevel.cameraOffsetFactorIncrease = (gameConfig.tutorialLevel.maxZoom - gameConfig.tutorialLevel.minZoom) / (gameConfig.tutorialLevel.maxLevel - gameConfig.tutorialLevel.startLevel);
        gameConfig.tutorialLevel.snakeBodyScaleDifference = (gameConfig.tutorialLevel.firstScale - gameConfig.tutorialLevel.lastScale) / (gameConfig.tutorialLevel.maxLevel - 1);

        gameConfig.tutorialLevel.bodyGainRatioPoints = new BodyGainRatioPoint[gameConfig.bodyGainRatioArray.Length];

        for (int i = 0; i < gameConfig.tutorialLevel.bodyGainRatioPoints.Length; i++)
        {
            gameConfig.tutorialLevel.bodyGainRatioPoints[i] = new BodyGainRatioPoint();

            if (i == gameConfig.tutorialLevel.bodyGainRatioPoints.Length - 1)
            {
                gameConfig.tutorialLevel.bodyGainRatioPoints[i].level = gameConfig.tutorialLevel.maxLevel;
            }
            else
            {
                gameConfig.tutorialLevel.bodyGainRatioPoints[i].level = gameConfig.tutorialLevel.startLevel + ((gameConfig.tutorialLevel.maxLevel - gameConfig.tutorialLevel.startLevel) / (gameConfig.tutorialLevel.bodyGainRatioPoints.Length - 1) * (i + 1));
            }

            gameConfig.tutorialLevel.bodyGainRatioPoints[i].ratio = gameConfig.bodyGainRatioArray[i];
        }
    }

    /// <summary>
    /// Picks the arena for the current mode. When currentlevelId has run past the array, it is
    /// clamped to the last index and written back, so id 7 with five levels becomes 4. Before the
    /// tutorial is finished, the tutorial arena is always returned.
    /// </summary>
    public Level GetCurrentLevel()
    {
        if (SaveManager.Instance.state.isTutorialFinished)
        {
            if (gameType == GameType.FREE_MODE)
            {
                if (currentlevelId >= gameConfig.freeModeLevels.Length)
                {
                    currentlevelId = gameConfig.freeModeLevels.Length - 1;
                }

                return gameConfig.freeModeLevels[currentlevelId];
            }
            else if (gameType == GameType.ONE_LEVEL_MODE)
            {
                if (currentlevelId >= gameConfig.levels.Length)
                {
                    currentlevelId = gameConfig.levels.Length - 1;
                }

                return gameConfig.levels[currentlevelId];
            }
            else
            {
                if (currentlevelId >= gameConfig.levels.Length)
                {
                    currentlevelId = gameConfig.levels.Length - 1;
                }

                return gameConfig.levels[currentlevelId];
            }            
        }
        else
        {
            return gameConfig.tutorialLevel;
        }
    }

    public int GetCurrentLevelId()
    {
        return currentlevelId;
    }

    /// <summary>
    /// Rewarded results are handled only while this component is enabled; OnDisable removes the
    /// same handler.
    /// </summary>
    public void OnEnable()
    {
        TransportLayer.AdManager.OnRewardedVideoShowEvent += AdManager_OnRewardedAdResultCall;
    }

    public void OnDisable()
    {
        TransportLayer.AdManager.OnRewardedVideoShowEvent -= AdManager_OnRewardedAdResultCall;
    }

    /// <summary>
    /// Triggers the notification setup once, after at least two plays, and persists the flag so
    /// later calls and launches skip it.
    /// </summary>
    private void CheckAndInitializeNotification()
    {
        if (!isNotificationPermissionShown && playCount >= 2)
        {
            TransportLayer.Instance.InitializeNotificationManager();
            isNotificationPermissionShown = true;
            PlayerPrefs.SetInt("IsNotificationPermissionShown", 1);
        }
    }

    private void Start()
    {
        // At launch this initializes notifications for players who have played at least twice
        // without the prompt being recorded. Only CheckAndInitializeNotification stores the flag.
        if (playCount >= 2 && !isNotificationPermissionShown)
        {
            TransportLayer.Instance.InitializeNotificationManager();
        }

        // Preloads the first configured interstitial and rewarded ad units three seconds after
        // launch.
        DOVirtual.DelayedCall(3f, () =>
        {
            TransportLayer.AdManager.RequestInterstitialAd(TransportLayer.MoPubAdManagerConfig.InterstitialAdUnits[0].id);
            TransportLayer.AdManager.RequestRewardedVideo(TransportLayer.MoPubAdManagerConfig.RewardedAdUnits[0].id);
        });

        // One AI name per non-empty line of the nickNames text resource. Both carriage returns and
        // line feeds split lines, so either line ending works.
        TextAsset nickNames = Resources.Load<TextAsset>("nickNames");
        string[] lines = nickNames.text.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < lines.Length; i++)
        {
            pNames.Add(lines[i]);
        }

        // The menu backdrop always uses arena 4, and GetRandomCameraMenuPos also sets currentLevel
        // to it.
        int menuLevel = 4;

        player.transform.position = GetRandomCameraMenuPos(menuLevel);

        cameraController.ResetZoom(menuLevel);

        isRated = PlayerPrefs.GetInt("GameRated", 0) != 0;

        UIManager.Instance.skinsPanel.SetDefaultSkinSnakeProperties();

        gameState = GameState.MENU;

        // Returning players go straight to the main menu and get a bottom banner after eight
        // seconds. New players see the intro camera panned linearly toward a fixed point over 200
        // seconds behind the First panel.
        if (SaveManager.Instance.state.isTutorialFinished)
        {
            UIManager.Instance.ShowPanel(Panel.Type.Main, false, false);

            DOVirtual.DelayedCall(8f, () => TransportLayer.AdManager.CreateBanner(TransportLayer.MoPubAdManagerConfig.BannerAdUnits[0].id, AdPosition.BottomCenter, BannerType.Size320x50));
        }
        else
        {
            gameCamera.gameObject.SetActive(false);
            firstSceneCamera.gameObject.SetActive(true);
            firstSceneCamera.transform.DOMove(new Vector3(3625, 13, -108), 200).SetEase(Ease.Linear);

            UIManager.Instance.ShowPanel(Panel.Type.First, false, false);
        }

        // Unlocks, as a popup over the menu, any skin whose condition was met since the last
        // check.
        CheckAndShowSkinUnlocked(true);

        // Starts the back-button cooldown at its full length.
        backButtonTimer = backButtonCooldown;
    }

    /// <summary>
    /// Runs after each interstitial: it requests the next ad and then resumes the flow the ad
    /// interrupted. While the time-out panel is still current, as after
    /// CloseTimeOutPanelForNextLevel or RetryFreeMode, a solo run restarts and other modes move to
    /// the next stage. Otherwise only the notification prompt is checked.
    /// </summary>
    private void OnInterstitialShowEvent_Handler(string adUnitId, AdResult adResult)
    {
        TransportLayer.AdManager.RequestInterstitialAd(TransportLayer.MoPubAdManagerConfig.InterstitialAdUnits[0].id);

        UIManager.Instance.timeOutPanel.DeleteAllLevelCompletedLeaderboardItems();

        if (UIManager.Instance.GetCurrentPanelType() == Panel.Type.TimeOut)
        {
            if (gameType == GameType.FREE_MODE)
            {
                StartGame(0, StartGameType.FREE_MODE);
            }
            else
            {
                NextLevel();
            }
        }
        else
        {
            CheckAndInitializeNotification();
        }
    }

    /// <summary>
    /// Refreshes the rankings and runs the round clock. When the clock reaches zero it ends the
    /// round the way the mode requires, and the Escape key is also handled here.
    /// </summary>
    private void Update()
    {

        // Rankings also refresh while PAUSED, so the countdown and the time-out panels see current
        // placements.
        if (gameState == GameState.GAME || gameState == GameState.PAUSED)
        {
            PrintScores();
        }

        if (gameState == GameState.GAME)
        {
            // The clock is clamped to zero when it expires, so the end-of-round branch runs only
            // once per round.
            if (roundTimer > 0)
            {
                roundTimer -= Time.deltaTime;

                if (gameType == GameType.FREE_MODE)
                {
                    // The solo run saves its result and stops; StopGame then offers a revive or
                    // shows the time-out panel.
                    if (roundTimer <= 0)
                    {
                        roundTimer = 0;

                        player.SaveFreeModePlayerValues();
                        player.isSkippedLevel = false;

                        StopGame();                        

                        SendSocialPlatformEventsForSoloMode();

                        Vibrate();
                    }

                    UIManager.Instance.gamePanel.SetClassicTimerText(roundTimer);
                }
                else if (gameType == GameType.ONE_LEVEL_MODE)
                {
                    // The rank from the last PrintScores call becomes the placement, and first
                    // place counts as a one-level win.
                    if (roundTimer <= 0)
                    {
                        roundTimer = 0;

                        playerPlacement = playerRank;

                        if (player.id == listedIds[0])
                        {
                            SaveManager.Instance.AddWinInClassicMode();
                        }

                        player.isSkippedLevel = false;

                        StopGame();

                        SendSocialPlatformEventsForClassicMode();

                        Vibrate();
                    }

                    UIManager.Instance.gamePanel.SetClassicTimerText(roundTimer);
                }
                else
                {
                    if (roundTimer <= 0)
                    {
                        roundTimer = 0;

                        playerPlacement = playerRank;

                        player.SaveClassicModePlayerValues(currentLevelCount);

                        // The player advances while ranked above the eliminated tail. With 6
                        // snakes and eliminatedSnakeCount 2, ranks 1 to 4 go to PrepareNextLevel,
                        // while ranks 5 and 6 stop the game.
                        if (playerPlacement <= listedIds.Count - eliminatedSnakeCount)
                        {
                            player.isSkippedLevel = true;

                            PrepareNextLevel();
                        }
                        else
                        {
                            player.isSkippedLevel = false;

                            StopGame();
                        }

                        SendSocialPlatformEventsForElimination();

                        Vibrate();
                    }

                    // Every half second of play, the timer label shows the snake currently in last
                    // place. StartGameTimerForClassic primes tempTimer with 5.5, so the first
                    // refresh comes later. If the last id is not found in snakeList, the player is
                    // shown.
                    tempTimer -= Time.deltaTime;

                    if (tempTimer <= 0)
                    {
                        tempTimer = 0.5f;

                        tempSnake = snakeList.Find(x => x.id == listedIds[listedIds.Count - 1]);

                        if (tempSnake == null)
                        {
                            tempSnake = player;
                        }

                        UIManager.Instance.gamePanel.SetClassicTimerNameTextAndColor(tempSnake.snakeName, tempSnake.nameText.color, tempSnake.id);
                    }
                }

                UIManager.Instance.gamePanel.SetTimerText(roundTimer);
            }
        }        

        // Escape, which is the Android back key, calls a static Exit method on a native Java
        // class.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.shadow.ShadowManager");
            jc.CallStatic("Exit");
        }
    }

    /// <summary>
    /// Posts the elimination score, the best stage reached and the total versus wins to the
    /// platform leaderboards.
    /// </summary>
    private void SendSocialPlatformEventsForElimination()
    {
        TransportLayer.SocialPlatformManager.ReportScore(player.score, SocialPlatformUtility.ScoreLeaderboardID);
        TransportLayer.SocialPlatformManager.ReportScore(SaveManager.Instance.state.bestLevel, SocialPlatformUtility.MaxLevelLeaderboardID);
        TransportLayer.SocialPlatformManager.ReportScore(SaveManager.Instance.state.totalWinsCount, SocialPlatformUtility.VersusWinsLeaderboardID);
    }

    private void SendSocialPlatformEventsForSoloMode()
    {
        // The best solo percentage is sent as a whole number of hundredths: 73.45 becomes 7345.
        TransportLayer.SocialPlatformManager.ReportScore((long)(SaveManager.Instance.state.bestFreeModePercentage * 100f), SocialPlatformUtility.SoloPercentageLeaderboardID);
    }

    private void SendSocialPlatformEventsForClassicMode()
    {
        TransportLayer.SocialPlatformManager.ReportScore(SaveManager.Instance.state.totalWinsInClassicMode, SocialPlatformUtility.ClassicWinsLeaderboardID);
    }

    public void SavePlayerName(string name)
    {
        // StartGame reads the "PlayerName" key again at the start of each round.
        player.SetName(name);

        PlayerPrefs.SetString("PlayerName", name);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Switches from the intro camera to the game camera and puts the player, with the saved skin
    /// and with name, score and badge hidden, at the tutorial spawn point. The state becomes
    /// TUTORIAL before the tutorial UI opens.
    /// </summary>
    public void StartTutorial()
    {
        firstSceneCamera.gameObject.SetActive(false);
        gameCamera.gameObject.SetActive(true);

        gameState = GameState.TUTORIAL;

        player.SetSnakeSkin(skinsList.Find(x => x.UUID == SaveManager.Instance.state.selectedSkinUUID), SaveManager.Instance.state.defaultSkinColorId);

        player.transform.parent.position = tutorialLines.spawnPoint.position;

        player.transform.parent.gameObject.SetActive(true);

        player.nameText.gameObject.SetActive(false);
        player.scoreText.gameObject.SetActive(false);
        player.badgeSpriteRenderer.gameObject.SetActive(false);

        tutorialLines.CustomStart();

        tutorialLines.transform.parent.gameObject.SetActive(true);

        UIManager.Instance.ShowPanel(Panel.Type.Tutorial, false, false);
    }

    /// <summary>
    /// playMode 1 starts the solo run, 2 the one-level round, and any other value the elimination
    /// run.
    /// </summary>
    public void ClickedPlayButton(string from, int playMode)
    {
        if (playMode == 1)
        {
            StartGame(0, StartGameType.FREE_MODE);
        }
        else if (playMode == 2)
        {
            StartGame(0, StartGameType.ONE_LEVEL);
        }
        else
        {
            StartGame(0, StartGameType.CLASSIC);
        }

        // A pending start-bigger reward is consumed after StartGame has set up the round, so the
        // extra parts go to the snake that is about to play.
        if (isStartBiggerReady)
        {
            isStartBiggerReady = false;

            player.LevelUp(gameConfig.startBiggerExtraPart);
        }
    }

    /// <summary>
    /// Maps a mode string to a start: "Classic" is the one-level round, "SoloRun" the solo run and
    /// "Elimination" the elimination run. "NextLevel" continues from the time-out panel, and any
    /// other string starts nothing.
    /// </summary>
    public void StartGame(string webModeFromString)
    {
        if (webModeFromString == "Classic")
        {
            StartGame(0, StartGameType.ONE_LEVEL);
        }
        else if (webModeFromString == "SoloRun")
        {
            StartGame(0, StartGameType.FREE_MODE);
        }
        else if (webModeFromString == "Elimination")
        {
            StartGame(0, StartGameType.CLASSIC);
        }
        else if (webModeFromString == "NextLevel")
        {
            CloseTimeOutPanelForNextLevel();
        }

        if (isStartBiggerReady)
        {
            isStartBiggerReady = false;

            player.LevelUp(gameConfig.startBiggerExtraPart);
        }
    }

    /// <summary>
    /// Sets up a round of any type. It decides how many snakes this stage eliminates, chooses and
    /// resets the arena, and places the player. It then spawns or reuses AI snakes with skins and
    /// difficulty, disables input and hands over to the countdown coroutine or the versus panel.
    /// Nothing happens while a round is in GAME state, and play only begins when the countdown
    /// calls ResumeGame.
    /// </summary>
    public void StartGame(int levelId, StartGameType startGameType)
    {
        if (isFirstStartGame)
        {
            // Remote values are applied only on the first start of this run of the app.
            isFirstStartGame = false;
            UpdateRemoteConfig();  
            UpdateAdGoalParameters();
        }

        // Preloads ads again, three seconds after each start, for the end-of-round panels.
        DOVirtual.DelayedCall(3f, () =>
        {
            TransportLayer.AdManager.RequestInterstitialAd(TransportLayer.MoPubAdManagerConfig.InterstitialAdUnits[0].id);
            TransportLayer.AdManager.RequestRewardedVideo(TransportLayer.MoPubAdManagerConfig.RewardedAdUnits[0].id);
        });

        if (gameState != GameState.GAME)
        {
            // PAUSED keeps PrintScores running while the round clock stays still.
            gameState = GameState.PAUSED;

            UIManager.Instance.timeOutPanel.DeleteAllLevelCompletedLeaderboardItems();

            // The number dropped at the end of a stage is the fall in playerCount to the next
            // stage. With counts 8, 6, 4, 2, stages 1, 2 and 3 each drop 2, and stage 4, the last,
            // drops 1 when versus mode is on and 0 when it is off.
            if (startGameType == StartGameType.FOR_NEXT_LEVEL || startGameType == StartGameType.FOR_REVIVE)
            {
                if (currentLevelCount >= gameConfig.levelConfigList.Count)
                {
                    if (gameConfig.isVersusModeEnabled)
                    {
                        eliminatedSnakeCount = 1;
                    }
                    else
                    {
                        eliminatedSnakeCount = 0;
                    }
                }
                else
                {
                    eliminatedSnakeCount = gameConfig.levelConfigList[currentLevelCount - 1].playerCount - gameConfig.levelConfigList[currentLevelCount].playerCount;
                }
            }
            else if (startGameType == StartGameType.HEAD_TO_HEAD)
            {
                if (gameConfig.isVersusModeEnabled)
                {
                    eliminatedSnakeCount = 1;
                }
                else
                {
                    eliminatedSnakeCount = 0;
                }
            }
            else if (startGameType == StartGameType.ONE_LEVEL)
            {
                // Nobody is eliminated in the one-level round; placement alone decides the result.
                eliminatedSnakeCount = 0;
            }
            else if (startGameType == StartGameType.CLASSIC)
            {
                // The first stage compares the first two entries, so levelConfigList needs at
                // least two entries for an elimination start.
                eliminatedSnakeCount = gameConfig.levelConfigList[0].playerCount - gameConfig.levelConfigList[1].playerCount;
            }

            for (int i = 0; i < leaderboardItemList.Count; i++)
            {
                leaderboardItemList[i].UpdateBar();
            }

            // The versus round uses one of arenas 0 to 4 and never the one just played; an id
            // above 4 is first clamped to 4, which then becomes the excluded arena. Targets and
            // hidden renderers of every arena are reset.
            if (startGameType == StartGameType.HEAD_TO_HEAD)
            {
                gameType = GameType.CLASSIC;

                if (currentlevelId > 4)
                {
                    currentlevelId = 4;
                }

                int temp = UnityEngine.Random.Range(0, 5);

                while (temp == currentlevelId)
                {
                    temp = UnityEngine.Random.Range(0, 5);
                }

                currentlevelId = temp;

                currentLevel = gameConfig.levels[currentlevelId];

                for (int i = 0; i < gameConfig.levels.Length; i++)
                {
                    for (int j = 0; j < gameConfig.levels[i].targetArray.Length; j++)
                    {
                        gameConfig.levels[i].targetArray[j].OnGameEnded();
                    }

                    for (int j = 0; j < gameConfig.levels[i].hiddenMeshRendererList.Count; j++)
                    {
                        gameConfig.levels[i].hiddenMeshRendererList[j].enabled = true;
                    }
                }
            }
            else if (startGameType == StartGameType.FREE_MODE)
            {
                gameType = GameType.FREE_MODE;

                // Solo-run arenas are not reset here; RetryFreeMode and GameOver reset them.
                currentlevelId = UnityEngine.Random.Range(0, gameConfig.freeModeLevels.Length);

                currentLevel = gameConfig.freeModeLevels[currentlevelId];
            }
            else if (startGameType == StartGameType.ONE_LEVEL)
            {
                gameType = GameType.ONE_LEVEL_MODE;

                // The one-level round always plays arena 4 and resets only that arena.
                currentlevelId = 4;

                currentLevel = gameConfig.levels[currentlevelId];

                for (int j = 0; j < gameConfig.levels[currentlevelId].targetArray.Length; j++)
                {
                    gameConfig.levels[currentlevelId].targetArray[j].OnGameEnded();
                }

                for (int j = 0; j < gameConfig.levels[currentlevelId].hiddenMeshRendererList.Count; j++)
                {
                    gameConfig.levels[currentlevelId].hiddenMeshRendererList[j].enabled = true;
                }
            }
            else
            {
                gameType = GameType.CLASSIC;

                // Covers CLASSIC, FOR_NEXT_LEVEL and FOR_REVIVE; levelId is clamped to the last
                // arena, so stages beyond the arena count replay the last one.
                if (levelId >= gameConfig.levels.Length)
                {
                    currentlevelId = gameConfig.levels.Length - 1;
                }
                else
                {
                    currentlevelId = levelId;
                }

                currentLevel = gameConfig.levels[currentlevelId];

                for (int i = 0; i < gameConfig.levels.Length; i++)
                {
                    for (int j = 0; j < gameConfig.levels[i].targetArray.Length; j++)
                    {
                        gameConfig.levels[i].targetArray[j].OnGameEnded();
                    }

                    for (int j = 0; j < gameConfig.levels[i].hiddenMeshRendererList.Count; j++)
                    {
                        gameConfig.levels[i].hiddenMeshRendererList[j].enabled = true;
                    }
                }
            }

            // Only the chosen arena gets live target colliders and static colliders;
            // ClearCurrentLevel turns the static ones off again between stages.
            for (int i = 0; i < currentLevel.targetArray.Length; i++)
            {
                currentLevel.targetArray[i].ActivateColliders();
            }

            for (int i = 0; i < currentLevel.staticObjectsColliderArray.Length; i++)
            {
                currentLevel.staticObjectsColliderArray[i].enabled = true;
            }

            // The player is always id 0, so every AI id starts at 1.
            nextId = 0;

            player.id = nextId;

            // In try-skin mode the player wears trySkin with colour 0 instead of the saved
            // selection.
            if (isInTrySkinMode)
            {
                player.SetSnakeSkin(trySkin, 0);
            }
            else
            {
                player.SetSnakeSkin(skinsList.Find(x => x.UUID == SaveManager.Instance.state.selectedSkinUUID), SaveManager.Instance.state.defaultSkinColorId);
            }

            // A default name is used when no name has been saved or the saved one is empty.
            if (!PlayerPrefs.HasKey("PlayerName") || string.IsNullOrEmpty(PlayerPrefs.GetString("PlayerName")))
            {
                player.SetName("我是大蛇");

                PlayerPrefs.SetString("PlayerName", player.name);
                PlayerPrefs.Save();
            }
            else
            {
                player.SetName(PlayerPrefs.GetString("PlayerName"));
            }

            player.nameText.gameObject.SetActive(true);
            player.scoreText.gameObject.SetActive(true);

            nextId++;

            // A random spawn point is chosen, and the player is placed there straight away.
            playerSpawnIndex = UnityEngine.Random.Range(0, currentLevel.spawnPoints.Length);

            player.transform.parent.position = currentLevel.spawnPoints[playerSpawnIndex].position;
            player.headParent.rotation = currentLevel.spawnPoints[playerSpawnIndex].rotation;

            if (startGameType == StartGameType.FREE_MODE)
            {
                // On the very first solo run with no earlier plays, the spawn index becomes that
                // of a designated spawn transform.
                if (isFirstPlayForSoloRun && playCount == 0)
                {
                    isFirstPlayForSoloRun = false;
                    PlayerPrefs.SetInt("isFirstPlayForSoloRun", 1);
                    playerSpawnIndex = firstSpawnTransformForSoloRun.GetSiblingIndex();
                }

                player.transform.parent.gameObject.SetActive(true);

                // Fills spawnPosition and spawnRotation for iteration 0 around the player's spawn
                // index.
                SetRandomPositionAndRotation(playerSpawnIndex, 0);

                // Every new run increments the persisted play count, which drives notifications
                // and first-play checks.
                playCount++;
                PlayerPrefs.SetInt("PlayCount", playCount);

                SaveManager.Instance.AddPlayCountForSoloMode();

                // The solo run has no AI, so the player is the only snake in the list.
                snakeList.Insert(0, player);

                // Input stays off until the countdown coroutine enables it.
                playerController.Stop();
                playerController.DisableInput();

                PauseGame();

                UIManager.Instance.gamePanel.CloseInGameUI();

                cameraController.SetOffsetFactor(gameConfig.freeModeLevels[currentlevelId].levelUpZoom);
                cameraController.TweenHorizontalMovement();
                cameraController.ChangeZoom(player.currentLevel);                

                StartCoroutine(StartGameTimerForFreeMode());
            }
            else
            {
                if (startGameType == StartGameType.ONE_LEVEL)
                {
                    // The first one-level or elimination round with no earlier plays uses a
                    // designated spawn transform, whose sibling index is its spawn index.
                    if (isFirstPlayForClassicMode && playCount == 0)
                    {
                        isFirstPlayForClassicMode = false;
                        PlayerPrefs.SetInt("IsFirstPlayForClassicMode", 1);
                        playerSpawnIndex = firstSpawnTransformForClassic.GetSiblingIndex();
                    }
                }
                else if(startGameType == StartGameType.CLASSIC)
                {
                    if (isFirstPlayForElimination && playCount == 0)
                    {
                        isFirstPlayForElimination = false;
                        PlayerPrefs.SetInt("isFirstPlayForElimination", 1);
                        playerSpawnIndex = firstSpawnTransformForElimination.GetSiblingIndex();
                    }
                }

                // The player is placed again because the first-play override above may have
                // changed the spawn index.
                player.transform.parent.position = currentLevel.spawnPoints[playerSpawnIndex].position;
                player.headParent.rotation = currentLevel.spawnPoints[playerSpawnIndex].rotation;

                player.transform.parent.gameObject.SetActive(true);

                // The versus round spawns a single pooled opponent at the spawn point next to the
                // player's.
                if (startGameType == StartGameType.HEAD_TO_HEAD)
                {
                    SetRandomPositionAndRotation(playerSpawnIndex, 0);

                    tempObject = PoolManager.Instance.Spawn(SnakePoolName, spawnPosition, spawnRotation, null);

                    tempSnake = tempObject.GetComponentInChildren<Snake>();

                    tempSnake.id = nextId;

                    if (gameConfig.adjustScoreInVersusMode)
                    {
                        if (currentLevelCount <= gameConfig.adjustScoreTier1MaxLevel)
                        {
                            // Tier 1 example: a lastScoreDifference of 10000 at rate 0.75 gives
                            // 7500, above the 5000 limit, so the opponent starts 7500 below the
                            // player. A difference of 4000 gives 3000, and the opponent instead
                            // starts at the player's score plus adjustScoreTier1Score.
                            int temp = (int)(lastScoreDifference * gameConfig.adjustScoreTier1Rate);
                            if (temp > gameConfig.adjustScoreTier1Limit)
                            {
                                tempSnake.score = player.score - temp;
                            }
                            else
                            {
                                tempSnake.score = player.score + gameConfig.adjustScoreTier1Score;
                            }
                        }
                        else
                        {
                            // In tier 2 the scaled difference is used until it first fails to
                            // exceed the tier limit; from then on randomScoreDiffEnabled stays set
                            // and every opponent gets a random offset.
                            if (!randomScoreDiffEnabled)
                            {
                                int temp = (int)(lastScoreDifference * gameConfig.adjustScoreTier2Rate);
                                if (temp > gameConfig.adjustScoreTier2Limit)
                                {
                                    tempSnake.score = player.score - temp;
                                }
                                else
                                {
                                    randomScoreDiffEnabled = true;
                                }
                            }

                            if (randomScoreDiffEnabled)
                            {
                                // The integer overload of Random.Range excludes its upper bound,
                                // so the offset lies in [MinScore, MaxScore - 1].
                                tempSnake.score = player.score + UnityEngine.Random.Range(gameConfig.adjustScoreTier2MinScore, gameConfig.adjustScoreTier2MaxScore);
                            }
                        }
                    }
                    else
                    {
                        tempSnake.score = player.score + UnityEngine.Random.Range(gameConfig.nonAdjustScoreMin, gameConfig.nonAdjustScoreMax);
                    }

                    tempSnake.UpdateScoreText();

                    tempSnake.SetName(pNames[UnityEngine.Random.Range(0, pNames.Count)]);

                    // The opponent's skin pool excludes the player's equipped non-default skin and
                    // the default skin.
                    avaliableSkinList = new List<SkinController>(skinsList);

                    if (!player.equippedSkin.isDefaultSkin)
                    {
                        avaliableSkinList.Remove(player.equippedSkin);
                    }

                    if (avaliableSkinList.Contains(defaultSkin))
                    {
                        avaliableSkinList.Remove(defaultSkin);
                    }

                    tempSkinController = avaliableSkinList[UnityEngine.Random.Range(0, avaliableSkinList.Count)];

                    // The reroll matters when the equipped skin differs from the saved selection,
                    // as in try-skin mode, because only the equipped skin was removed from the
                    // pool above.
                    while (tempSkinController.UUID == SaveManager.Instance.state.selectedSkinUUID)
                    {
                        tempSkinController = avaliableSkinList[UnityEngine.Random.Range(0, avaliableSkinList.Count)];
                    }

                    tempSnake.SetSnakeSkin(tempSkinController, 0);

                    // A fail stage this large means the versus opponent is never scheduled to drop
                    // out by stage.
                    tempSnake.enemyBrain.failLevelId = 10000000;

                    // Example with the defaults: stage 27 with start 20 and 15 stages gives 7
                    // steps. The low end becomes 1.6 + 0.25 / 15 × 7 ≈ 1.717 and the high end 2.1
                    // + 0.5 / 15 × 7 ≈ 2.333, and the factor is drawn between them. Before the
                    // start stage it stays at versusAILowLimitMin.
                    if (currentLevelCount >= gameConfig.versusAIIncreaseStartLevel)
                    {
                        int temp = Mathf.Clamp(currentLevelCount - gameConfig.versusAIIncreaseStartLevel, 0, gameConfig.totalVersusLevelToReachMaxAI);
                        float tempMin = gameConfig.versusAILowLimitMin + (((gameConfig.versusAILowLimitMax - gameConfig.versusAILowLimitMin)/gameConfig.totalVersusLevelToReachMaxAI)  * temp);
                        float tempMax = gameConfig.versusAIHighLimitMin + (((gameConfig.versusAIHighLimitMax - gameConfig.versusAIHighLimitMin)/gameConfig.totalVersusLevelToReachMaxAI) * temp);

                        tempSnake.enemyBrain.betterAIScoreFactor = UnityEngine.Random.Range(tempMin, tempMax);
                    }
                    else
                    {
                        tempSnake.enemyBrain.betterAIScoreFactor = gameConfig.versusAILowLimitMin;
                    }

                    snakeList.Add(tempSnake);

                    // The opponent gets an arrow indicator and leaderboard slot 0.
                    CreateSnakeArrowIndicator(tempSnake);

                    CreateInGameLeaderboardItem(tempSnake, 0);
                }
                else if (startGameType == StartGameType.CLASSIC || startGameType == StartGameType.ONE_LEVEL)
                {
                    // AI skins exclude the player's equipped non-default skin and the default
                    // skin, which AIs get only through the colour path below.
                    avaliableSkinList = new List<SkinController>(skinsList);

                    if (!player.equippedSkin.isDefaultSkin)
                    {
                        avaliableSkinList.Remove(player.equippedSkin);
                    }

                    avaliableSkinList.Remove(defaultSkin);

                    avaliableSnakePropertiesIndexList = new List<int>();

                    for (int i = 0; i < snakeProperties.Length; i++)
                    {
                        avaliableSnakePropertiesIndexList.Add(i);
                    }

                    // A player wearing the default skin keeps that colour to themselves.
                    if (player.equippedSkin.isDefaultSkin)
                    {
                        avaliableSnakePropertiesIndexList.Remove(SaveManager.Instance.state.defaultSkinColorId);
                    }

                    // In-place Fisher–Yates shuffle: position i swaps with a random position from
                    // i to the end, so AIs take skins in random order from the front of the list.
                    for (int i = 0; i < avaliableSkinList.Count; i++)
                    {
                        SkinController temp = avaliableSkinList[i];

                        int temp2 = UnityEngine.Random.Range(i, avaliableSkinList.Count);

                        avaliableSkinList[i] = avaliableSkinList[temp2];
                        avaliableSkinList[temp2] = temp;
                    }

                    // The colour indices are shuffled the same way.
                    for (int i = 0; i < avaliableSnakePropertiesIndexList.Count; i++)
                    {
                        int temp = avaliableSnakePropertiesIndexList[i];

                        int temp2 = UnityEngine.Random.Range(i, avaliableSnakePropertiesIndexList.Count);

                        avaliableSnakePropertiesIndexList[i] = avaliableSnakePropertiesIndexList[temp2];
                        avaliableSnakePropertiesIndexList[temp2] = temp;
                    }

                    playCount++;
                    PlayerPrefs.SetInt("PlayCount", playCount);

                    if (startGameType == StartGameType.CLASSIC)
                    {
                        SaveManager.Instance.AddPlayCountForElimination();
                    }
                    else if (startGameType == StartGameType.ONE_LEVEL)
                    {
                        SaveManager.Instance.AddPlayCountForClassic();
                    }

                    // Per-run state is reset here, so a CLASSIC or ONE_LEVEL start always begins
                    // at stage 1 with no streak and no tier-2 latch.
                    randomScoreDiffEnabled = false;

                    tempWinStreak = 0;

                    currentLevelCount = 1;

                    snakeList.Clear();

                    // The spawn point for AI number i comes from SetRandomPositionAndRotation,
                    // which skips the player's spawn index.
                    for (int i = 0; i < GetSpawnHumanCount(); i++)
                    {
                        SetRandomPositionAndRotation(playerSpawnIndex, i);

                        tempObject = PoolManager.Instance.Spawn(SnakePoolName, spawnPosition, spawnRotation, null);

                        tempSnake = tempObject.GetComponentInChildren<Snake>();

                        tempSnake.id = nextId;

                        // Multiple-targeting chance depends on id: ids 1–2 get [0, 0.3), ids 3–8
                        // get [0.3, 0.7), and higher ids get [0.7, 1). The elimination run has at
                        // most 7 AIs, so the top band only appears in a one-level round with
                        // oneLevelModePlayerCount of 10 or more.
                        if (nextId <= 2)
                        {
                            tempSnake.enemyBrain.multipleTargetingChance = UnityEngine.Random.Range(0f, 0.3f);
                        }
                        else if (nextId <= 8)
                        {
                            tempSnake.enemyBrain.multipleTargetingChance = UnityEngine.Random.Range(0.3f, 0.7f);
                        }
                        else
                        {
                            tempSnake.enemyBrain.multipleTargetingChance = UnityEngine.Random.Range(0.7f, 1f);
                        }

                        tempSnake.SetName(pNames[UnityEngine.Random.Range(0, pNames.Count)]);

                        nextId++;

                        // Roughly a quarter of AIs take the default skin with the next unused
                        // colour, and the rest take the next shuffled skin; once skins run out
                        // they also fall back to the default skin.
                        int temp = UnityEngine.Random.Range(0, 100);

                        if (temp < 25)
                        {
                            tempSnake.SetSnakeSkin(defaultSkin, avaliableSnakePropertiesIndexList[0]);

                            // The last colour index is never removed, so later AIs reuse it rather
                            // than index an empty list.
                            if (avaliableSnakePropertiesIndexList.Count > 1)
                            {
                                avaliableSnakePropertiesIndexList.RemoveAt(0);
                            }
                        }
                        else
                        {
                            if (avaliableSkinList.Count > 0)
                            {
                                tempSnake.SetSnakeSkin(avaliableSkinList[0], 0);

                                avaliableSkinList.RemoveAt(0);
                            }
                            else
                            {
                                tempSnake.SetSnakeSkin(defaultSkin, avaliableSnakePropertiesIndexList[0]);

                                if (avaliableSnakePropertiesIndexList.Count > 1)
                                {
                                    avaliableSnakePropertiesIndexList.RemoveAt(0);
                                }
                            }
                        }

                        snakeList.Add(tempSnake);

                        CreateSnakeArrowIndicator(tempSnake);

                        CreateInGameLeaderboardItem(tempSnake, i);
                    }

                    // snakeList is shuffled, so which AI gets an early fail stage or the better
                    // flags below does not depend on spawn order or id.
                    for (int i = 0; i < snakeList.Count; i++)
                    {
                        tempSnake = snakeList[i];

                        int temp = UnityEngine.Random.Range(i, snakeList.Count);

                        snakeList[i] = snakeList[temp];
                        snakeList[temp] = tempSnake;
                    }

                    // Elimination plan: some AIs get a stage at which they are set to fail, and
                    // the rest get levelConfigList.Count, meaning they last through every stage.
                    if (startGameType == StartGameType.CLASSIC)
                    {
                        failLevelIds = new int[GetSpawnHumanCount()];

                        betterAISettingsOfLevels = new BetterAISetting[gameConfig.levelConfigList.Count];

                        if (GetSpawnHumanCount() > 0)
                        {
                            // levelRandom is the number of AIs not given a fail stage. With 7 AIs
                            // the range is Random.Range(2, 5), so 2 to 4. betterCount, the number
                            // that do get a fail stage, is the remainder.
                            int levelRandom = UnityEngine.Random.Range(2, ((GetSpawnHumanCount()+1) / 2) + 1);

                            // In the first three sessions levelRandom is the AI count minus the
                            // stage count, so betterCount equals the number of stages. With
                            // exactly one per stage below, one AI is scheduled to fail at each
                            // stage.
                            if (DalraVo.TransportLayer.SessionCounter.SessionCount <= 3)
                            {
                                levelRandom = GetSpawnHumanCount() - gameConfig.levelConfigList.Count;
                            }

                            int betterCount = GetSpawnHumanCount() - levelRandom;

                            for (int i = 0; i < gameConfig.levelConfigList.Count; i++)
                            {
                                // No two consecutive stages share a setting: a repeat is bumped to
                                // the next value, so SINGLE after SINGLE becomes DOUBLE and DOUBLE
                                // after DOUBLE becomes NONE.
                                betterAISettingsOfLevels[i] = (BetterAISetting)UnityEngine.Random.Range(0, 3);

                                if (i > 0)
                                {
                                    if (betterAISettingsOfLevels[i] == betterAISettingsOfLevels[i-1])
                                    {
                                        betterAISettingsOfLevels[i] = (BetterAISetting)(((int)(betterAISettingsOfLevels[i]) + 1) % 3);
                                    }
                                }
                            }

                            if (GetSpawnHumanCount() > 0)
                            {
                                // After the shuffle, the last two AIs in snakeList carry the
                                // first-better and second-better flags.
                                snakeList[snakeList.Count - 1].enemyBrain.isFirstBetter = true;
                            }

                            if (GetSpawnHumanCount() > 1)
                            {
                                snakeList[snakeList.Count - 2].enemyBrain.isSecondBetter = true;
                            }

                            // first walks snakeList, and lastFirstOrSecondBetter (betterCount - 1)
                            // is the last index that may receive a fail stage. With 7 AIs, 4
                            // stages and betterCount 4, the first two stages each get one AI
                            // (indices 0 and 1). Stage 3 may draw two (indices 2 and 3), and stage
                            // 4 then finds no index left.
                            int first = 0;
                            int lastFirstOrSecondBetter = betterCount - 1;
                            int min = 0;

                            // The upper bound per stage is betterCount spread over Count - 1
                            // stages plus one: 4 over 3 gives 1 + 1 = 2. With a single stage it is
                            // betterCount + 1.
                            int max = betterCount;

                            if (gameConfig.levelConfigList.Count > 1)
                            {
                                max = betterCount / (gameConfig.levelConfigList.Count - 1);
                            }

                            max = max + 1;

                            for (int i = 0; i < gameConfig.levelConfigList.Count; i++)
                            {
                                int levelMin = min;
                                int levelMax = max;

                                // Early sessions and the first two stages always take exactly one
                                // AI each.
                                if (DalraVo.TransportLayer.SessionCounter.SessionCount <= 3)
                                {
                                    levelMin = 1;
                                    levelMax = 1;
                                }
                                else if (i < 2)
                                {
                                    levelMin = 1;
                                    levelMax = 1;
                                }

                                int randomPerLevel = UnityEngine.Random.Range(levelMin, levelMax + 1);

                                if (randomPerLevel > 0)
                                {
                                    for (int j = first, last = first + randomPerLevel - 1; j <= last; j++)
                                    {
                                        if (j <= lastFirstOrSecondBetter && first < snakeList.Count)
                                        {
                                            snakeList[first].enemyBrain.failLevelId = i;
                                            first++;
                                        }
                                        else
                                        {
                                            break;
                                        }
                                    }

                                    // betterCount falls by the amount drawn even when fewer AIs
                                    // could be assigned, so it can go negative.
                                    betterCount -= randomPerLevel;
                                }
                            }

                            // AIs still unassigned within the first betterCount indices fail at
                            // the second-to-last stage, or at levelConfigList.Count when there are
                            // fewer than two stages.
                            if (betterCount > 0)
                            {
                                for (int i = first; i <= lastFirstOrSecondBetter; i++)
                                {
                                    int tempLevelId = gameConfig.levelConfigList.Count - 2;

                                    if (tempLevelId < 0)
                                    {
                                        tempLevelId = gameConfig.levelConfigList.Count;
                                    }

                                    if (i < snakeList.Count)
                                    {
                                        snakeList[i].enemyBrain.failLevelId = tempLevelId;
                                    }

                                    first++;
                                }
                            }

                            // Every remaining AI gets a fail stage equal to the stage count, which
                            // is past the last stage index.
                            for (int i = first; i < snakeList.Count; i++)
                            {
                                snakeList[i].enemyBrain.failLevelId = gameConfig.levelConfigList.Count;
                            }

                            // failLevelIds mirrors the plan in snakeList order, and each AI draws
                            // fresh score factors from the elimination ranges.
                            for (int i = 0; i < snakeList.Count; i++)
                            {
                                failLevelIds[i] = snakeList[i].enemyBrain.failLevelId;
                                snakeList[i].enemyBrain.loserAIScoreFactor = UnityEngine.Random.Range(gameConfig.loserAIMinFactor, gameConfig.loserAIMaxFactor);
                                snakeList[i].enemyBrain.winnerAIScoreFactor = UnityEngine.Random.Range(gameConfig.winnerAIMinFactor, gameConfig.winnerAIMaxFactor);
                                snakeList[i].enemyBrain.betterAIScoreFactor = UnityEngine.Random.Range(gameConfig.betterAIMinFactor, gameConfig.betterAIMaxFactor);
                            }
                        }
                    }
                    else if (startGameType == StartGameType.ONE_LEVEL)
                    {
                        // One-level plan: every AI first gets a fail stage that is never reached,
                        // and then the better flags are handed out from a single random setting.
                        failLevelIds = new int[GetSpawnHumanCount()];

                        betterAISettingsOfLevels = new BetterAISetting[1];

                        for (int i = 0; i < snakeList.Count; i++)
                        {
                            snakeList[i].enemyBrain.failLevelId = 1000000;
                        }

                        int betterCount = 0;

                        betterAISettingsOfLevels[0] = (BetterAISetting)UnityEngine.Random.Range(0, 3);

                        // Any setting other than NONE flags snakeList[0] as first-better, and
                        // DOUBLE also flags snakeList[1] as second-better.
                        if (GetSpawnHumanCount() > 0 && betterAISettingsOfLevels[0] != BetterAISetting.NONE)
                        {
                            snakeList[0].enemyBrain.isFirstBetter = true;
                            betterCount++;
                        }

                        if (GetSpawnHumanCount() > 1 && betterAISettingsOfLevels[0] == BetterAISetting.DOUBLE)
                        {
                            snakeList[1].enemyBrain.isSecondBetter = true;
                            betterCount++;
                        }

                        int levelRandom = 1;

                        // The one AI right after the better ones gets fail stage 0.
                        for (int i = betterCount; i < betterCount + levelRandom; i++)
                        {
                            if (i < snakeList.Count)
                            {
                                snakeList[i].enemyBrain.failLevelId = 0;
                            }
                        }

                        for (int i = 0; i < snakeList.Count; i++)
                        {
                            failLevelIds[i] = snakeList[i].enemyBrain.failLevelId;
                            snakeList[i].enemyBrain.loserAIScoreFactor = UnityEngine.Random.Range(gameConfig.oneLevelLoserAIMinFactor, gameConfig.oneLevelLoserAIMaxFactor);
                            snakeList[i].enemyBrain.winnerAIScoreFactor = UnityEngine.Random.Range(gameConfig.oneLevelWinnerAIMinFactor, gameConfig.oneLevelWinnerAIMaxFactor);
                            snakeList[i].enemyBrain.betterAIScoreFactor = UnityEngine.Random.Range(gameConfig.oneLevelBetterAIMinFactor, gameConfig.oneLevelBetterAIMaxFactor);
                        }
                    }

                    // The player joins last and sits at index 0, so loops above that index AI
                    // snakes only cover AIs. The player's leaderboard item takes the last slot.
                    snakeList.Insert(0, player);

                    CreateInGameLeaderboardItem(player, UIManager.Instance.gamePanel.leaderboardPositionArray.Length - 1);
                }
                else
                {
                    // FOR_NEXT_LEVEL and FOR_REVIVE reuse the existing snakes, skipping the player
                    // and anyone eliminated. Each survivor gets fresh score factors and a new
                    // spawn point next to the player and is reactivated.
                    for (int i = 0; i < snakeList.Count; i++)
                    {
                        if (snakeList[i].id == player.id || snakeList[i].dieReason == Snake.DieReason.ELIMINATED)
                        {
                            continue;
                        }

                        snakeList[i].enemyBrain.loserAIScoreFactor = UnityEngine.Random.Range(gameConfig.loserAIMinFactor, gameConfig.loserAIMaxFactor);
                        snakeList[i].enemyBrain.winnerAIScoreFactor = UnityEngine.Random.Range(gameConfig.winnerAIMinFactor, gameConfig.winnerAIMaxFactor);
                        snakeList[i].enemyBrain.betterAIScoreFactor = UnityEngine.Random.Range(gameConfig.betterAIMinFactor, gameConfig.betterAIMaxFactor);

                        SetRandomPositionAndRotation(playerSpawnIndex, i);

                        snakeList[i].transform.parent.localPosition = spawnPosition;
                        snakeList[i].transform.parent.localRotation = spawnRotation;

                        snakeList[i].transform.parent.gameObject.SetActive(true);
                    }
                }

                // Leaderboard items return to their idle parents for the countdown, and unused
                // leaderboard positions are hidden.
                for (int i = 0; i < leaderboardItemList.Count; i++)
                {
                    leaderboardItemList[i].SetParentToIdleLeaderboard();
                }

                UIManager.Instance.gamePanel.DisableEmptyLeaderboardPosition(snakeList.Count);

                // Input stays off and the state PAUSED until the countdown ends, or until the
                // versus panel hands over.
                playerController.Stop();
                playerController.DisableInput();

                PauseGame();

                UIManager.Instance.gamePanel.CloseInGameUI();

                cameraController.SetOffsetFactor(gameConfig.levels[currentlevelId].levelUpZoom);
                
                // The tutorial scenery is switched off once the camera's horizontal tween
                // finishes.
                cameraController.TweenHorizontalMovement(delegate { tutorialLines.transform.parent.gameObject.SetActive(false); });

                // Per-stage analytics are sent for elimination stages and the versus round, but
                // not for the one-level round.
                if (startGameType != StartGameType.ONE_LEVEL)
                {
                    AnalyticUtility.SendEvent(String.Format("GD_Player_Level{0}", currentLevelCount), default(AnalyticPlatform));
                    AnalyticUtility.LogGD_PlayerEvent(String.Format("Level{0}", currentLevelCount));
                    AppTrackingAnalyticUtility.LevelEvent(currentLevelCount);
                }   
                
                cameraController.ChangeZoom(player.currentLevel);
                
                
                // Regular rounds go straight into the countdown; the versus round shows the versus
                // panel first.
                if (startGameType != StartGameType.HEAD_TO_HEAD)
                {
                    StartCoroutine(StartGameTimerForClassic());
                }
                else
                {
                    // The opponent's displayed win count is made up. Above 10 player wins it is
                    // the player's wins plus a value from -5 to 14; otherwise it is a value from 5
                    // to 19.
                    UIManager.Instance.versusPanel.SetTopAndBottomSnake(player, snakeList[1], SaveManager.Instance.state.totalWinsCount, SaveManager.Instance.state.totalWinsCount > 10 ? SaveManager.Instance.state.totalWinsCount + UnityEngine.Random.Range(-5, 15) : UnityEngine.Random.Range(5, 20));
                    UIManager.Instance.ShowPanel(Panel.Type.Versus, false, false);
                }
            }
        }
    }

    /// <summary>
    /// True once the stage count has passed the configured stages; unlike IsVersusMode it does not
    /// check gameType.
    /// </summary>
    public bool IsInEliminationVersusMode()
    {
        return currentLevelCount > gameConfig.levelConfigList.Count;
    }

    /// <summary>
    /// Each indicator is tracked in snakeArrowIndicatorList so GameOver can return it to the pool.
    /// </summary>
    private void CreateSnakeArrowIndicator(Snake snake)
    {
        tempObject = PoolManager.Instance.Spawn(SnakeArrowIndicatorPoolName, UIManager.Instance.gamePanel.snakeArrowIndicators);

        tempObject.transform.localScale = Vector3.one;

        tempSnakeArrowIndicator = tempObject.GetComponent<SnakeArrowIndicator>();

        snakeArrowIndicatorList.Add(tempSnakeArrowIndicator);

        tempSnakeArrowIndicator.SetSnake(snake);
    }

    /// <summary>
    /// index is the slot in the game panel's leaderboardPositionArray under which the pooled item
    /// is placed; the item is tracked for GameOver.
    /// </summary>
    private void CreateInGameLeaderboardItem(Snake snake, int index)
    {
        tempObject = PoolManager.Instance.Spawn(InGameLeaderboardItemPoolName, UIManager.Instance.gamePanel.leaderboardPositionArray[index]);

        tempObject.transform.localScale = Vector3.one;

        tempLeaderboardItem = tempObject.GetComponent<InGameLeaderboardItem>();

        leaderboardItemList.Add(tempLeaderboardItem);

        tempLeaderboardItem.SetSnake(snake);
    }

    /// <summary>
    /// Chooses the spawn point for the iteration-th other snake so it never lands on the player's
    /// spawn index. The current arena needs at least GetSpawnHumanCount() + 1 spawn points. The
    /// result goes into spawnPosition and spawnRotation rather than being returned.
    /// </summary>
    private void SetRandomPositionAndRotation(int index, int iteration)
    {
        // Player at point 0: the others take points 1, 2, 3 and so on.
        if (index == 0)
        {
            if (iteration == 0)
            {
                spawnPosition = currentLevel.spawnPoints[1].position;
                spawnRotation = currentLevel.spawnPoints[1].rotation;
            }
            else
            {
                spawnPosition = currentLevel.spawnPoints[iteration + 1].position;
                spawnRotation = currentLevel.spawnPoints[iteration + 1].rotation;
            }
        }
        else if (index == currentLevel.spawnPoints.Length - 1)
        {
            // Player at the last point: the first other snake takes the point just before it, and
            // later ones take points 0, 1, 2 and so on. With 8 points and 7 AIs that gives 6, 0,
            // 1, 2, 3, 4, 5.
            if (iteration == 0)
            {
                spawnPosition = currentLevel.spawnPoints[currentLevel.spawnPoints.Length - 2].position;
                spawnRotation = currentLevel.spawnPoints[currentLevel.spawnPoints.Length - 2].rotation;
            }
            else
            {
                spawnPosition = currentLevel.spawnPoints[iteration - 1].position;
                spawnRotation = currentLevel.spawnPoints[iteration - 1].rotation;
            }
        }
        else if (index >= GetSpawnHumanCount())
        {

            // Player at an index at or past the AI count: the neighbours on both sides come first,
            // then points from 0 upward. With 10 points, 7 AIs and the player at 7, that gives 6,
            // 8, 0, 1, 2, 3, 4.
            if (iteration == 0)
            {
                spawnPosition = currentLevel.spawnPoints[index - 1].position;
                spawnRotation = currentLevel.spawnPoints[index - 1].rotation;
            }
            else if (iteration == 1)
            {
                spawnPosition = currentLevel.spawnPoints[index + 1].position;
                spawnRotation = currentLevel.spawnPoints[index + 1].rotation;
            }
            else
            {
                spawnPosition = currentLevel.spawnPoints[iteration - 2].position;
                spawnRotation = currentLevel.spawnPoints[iteration - 2].rotation;
            }
        }
        else
        {
            // Otherwise the others fill points 0 up to the AI count, skipping the player's index.
            // With the player at 3 and 7 AIs, that gives 0, 1, 2, 4, 5, 6, 7.
            if (iteration < index)
            {
                spawnPosition = currentLevel.spawnPoints[iteration].position;
                spawnRotation = currentLevel.spawnPoints[iteration].rotation;
            }
            else
            {
                spawnPosition = currentLevel.spawnPoints[iteration + 1].position;
                spawnRotation = currentLevel.spawnPoints[iteration + 1].rotation;
            }
        }
    }

    /// <summary>
    /// Round length for the current mode. Elimination stages read their own config entry, and the
    /// versus round uses versusModeRoundTime.
    /// </summary>
    public float GetCurrentLevelRoundTime()
    {
        float roundTime;

        if (gameType == GameType.FREE_MODE)
        {
            roundTime = gameConfig.freeModeRoundTime;
        }
        else if (gameType == GameType.ONE_LEVEL_MODE)
        {
            roundTime = gameConfig.oneLevelModeRoundTime;
        }
        else
        {
            if (IsVersusMode())
            {
                roundTime = gameConfig.versusModeRoundTime;
            }
            else
            {
                // currentLevelCount is 1-based, so stage 1 reads entry 0.
                roundTime = gameConfig.levelConfigList[currentLevelCount - 1].roundTime;
            }
        }

        return roundTime;
    }

    public bool IsVersusMode()
    {
        return gameType == GameType.CLASSIC && currentLevelCount > gameConfig.levelConfigList.Count;
    }

    /// <summary>
    /// Starts a one-level or elimination round. It shows the game panel and runs the
    /// respawnCooldown countdown frame by frame while the state stays PAUSED, then enables input,
    /// fades target icons and switches the state to GAME so Update starts the round clock.
    /// </summary>
    public IEnumerator StartGameTimerForClassic()
    {
        roundTimer = GetCurrentLevelRoundTime();
        tempTimer = 5.5f;

        UIManager.Instance.ShowPanel(Panel.Type.Game, false, false);

        UIManager.Instance.gamePanel.OpenControlsInfo();

        UIManager.Instance.gamePanel.SetRespawnTimerText(gameConfig.respawnCooldown);
        UIManager.Instance.gamePanel.ActiveRespawnTimerText(true);

        respawnTimer = gameConfig.respawnCooldown;

        // The text updates after each frame's yield; the loop ends as soon as the remaining time
        // is zero or below.
        while (respawnTimer > 0)
        {
            respawnTimer -= Time.deltaTime;
            yield return null;
            UIManager.Instance.gamePanel.SetRespawnTimerText(respawnTimer);
        }

        UIManager.Instance.gamePanel.ActiveRespawnTimerText(false);
        UIManager.Instance.gamePanel.CloseControlsInfo();

        UIManager.Instance.gamePanel.OpenInGameUI();

        playerController.EnableInput();

        player.isSkippedLevel = false;

        // Icons in every arena are told to deactivate, not only the icons of the current arena.
        for (int j = 0; j < gameConfig.levels.Length; j++)
        {
            for (int z = 0; z < gameConfig.levels[j].targetIconArray.Length; z++)
            {
                gameConfig.levels[j].targetIconArray[z].Deactivate(3f);
            }
        }

        // ResumeGame only leaves PAUSED, so the state becomes GAME only if nothing else changed it
        // during the countdown.
        ResumeGame(GameState.GAME);

        // The current arena's hidden renderers are switched off once play has begun; the level
        // resets switch them back on.
        for (int i = 0; i < currentLevel.hiddenMeshRendererList.Count; i++)
        {
            currentLevel.hiddenMeshRendererList[i].enabled = false;
        }
    }

    /// <summary>
    /// Same countdown for the solo run, touching only the icons and hidden renderers of the chosen
    /// solo arena.
    /// </summary>
    public IEnumerator StartGameTimerForFreeMode()
    {
        roundTimer = gameConfig.freeModeRoundTime;

        UIManager.Instance.ShowPanel(Panel.Type.Game, false, false);

        UIManager.Instance.gamePanel.OpenControlsInfo();

        UIManager.Instance.gamePanel.SetRespawnTimerText(gameConfig.respawnCooldown);
        UIManager.Instance.gamePanel.ActiveRespawnTimerText(true);

        respawnTimer = gameConfig.respawnCooldown;

        while (respawnTimer > 0)
        {
            respawnTimer -= Time.deltaTime;
            yield return null;
            UIManager.Instance.gamePanel.SetRespawnTimerText(respawnTimer);
        }

        UIManager.Instance.gamePanel.ActiveRespawnTimerText(false);
        UIManager.Instance.gamePanel.CloseControlsInfo();

        UIManager.Instance.gamePanel.OpenInGameUI();

        playerController.EnableInput();

        player.isSkippedLevel = false;

        for (int j = 0; j < gameConfig.freeModeLevels[currentlevelId].targetIconArray.Length; j++)
        {
            gameConfig.freeModeLevels[currentlevelId].targetIconArray[j].Deactivate(3f);
        }

        ResumeGame(GameState.GAME);

        for (int i = 0; i < gameConfig.freeModeLevels[currentlevelId].hiddenMeshRendererList.Count; i++)
        {
            gameConfig.freeModeLevels[currentlevelId].hiddenMeshRendererList[i].enabled = false;
        }
    }

    /// <summary>
    /// Continues a solo run after a rewarded revive. isStartingFromRevive stops StopGame from
    /// offering another revive, and the clock restarts at freeModeExtraTime. After the countdown
    /// the player is pushed forward and play resumes.
    /// </summary>
    private IEnumerator ReviveForFreeModeStarter()
    {
        player.isStartingFromRevive = true;

        UIManager.Instance.gamePanel.CloseInGameUI();

        roundTimer = gameConfig.freeModeExtraTime;

        UIManager.Instance.ShowPanel(Panel.Type.Game, false, false);

        UIManager.Instance.gamePanel.OpenControlsInfo();

        UIManager.Instance.gamePanel.SetRespawnTimerText(gameConfig.respawnCooldown);
        UIManager.Instance.gamePanel.ActiveRespawnTimerText(true);

        respawnTimer = gameConfig.respawnCooldown;

        while (respawnTimer > 0)
        {
            respawnTimer -= Time.deltaTime;
            yield return null;
            UIManager.Instance.gamePanel.SetRespawnTimerText(respawnTimer);
        }

        UIManager.Instance.gamePanel.ActiveRespawnTimerText(false);
        UIManager.Instance.gamePanel.CloseControlsInfo();

        UIManager.Instance.gamePanel.OpenInGameUI();

        playerController.EnableInput();

        playerController.GoForward();

        player.isSkippedLevel = false;

        ResumeGame(GameState.GAME);
    }

    /// <summary>
    /// Counts snakes in snakeList that are not dead, the player included.
    /// </summary>
    private int AlivePlayerCount()
    {
        int count = 0;

        for (int i = 0; i < snakeList.Count; i++)
        {
            if (!snakeList[i].isDead)
            {
                count++;
            }
        }

        return count;
    }

    /// <summary>
    /// Returns a random menu-camera point of the given arena, or the origin when it has none. It
    /// also sets currentLevel to that arena as a side effect.
    /// </summary>
    public Vector3 GetRandomCameraMenuPos(int level)
    {
        currentLevel = gameConfig.levels[level];

        int randomPositionIndex = UnityEngine.Random.Range(0, gameConfig.levels[level].cameraMenuPositions.Length);

        if (currentLevel.cameraMenuPositions.Length > 0)
        {
            return currentLevel.cameraMenuPositions[randomPositionIndex].position;
        }

        return Vector3.zero;
    }

    /// <summary>
    /// Picks any spawn point of the current arena at random, without checking whether another snake
    /// is standing on it.
    /// </summary>
    public Transform GetRandomSpawnPointFromCurrentLevel()
    {
        if (gameType == GameType.FREE_MODE)
        {
            return gameConfig.freeModeLevels[currentlevelId].spawnPoints[UnityEngine.Random.Range(0, gameConfig.freeModeLevels[currentlevelId].spawnPoints.Length)];
        }
        else
        {
            return gameConfig.levels[currentlevelId].spawnPoints[UnityEngine.Random.Range(0, gameConfig.levels[currentlevelId].spawnPoints.Length)];
        }
    }


    /// <summary>
    /// Analytics for a death in the elimination run: the stage reached and the player's score, sent
    /// both as events and as player logs.
    /// </summary>
    public void SendDeadEventsForElimination()
    {
        AnalyticUtility.SendEvent($"GD_Player_Dead_Level{currentLevelCount}");
        AnalyticUtility.SendEvent("GD_Player_Dead_Level", currentLevelCount);
        AnalyticUtility.LogGD_PlayerEvent("Dead", "Level", currentLevelCount);

        AnalyticUtility.SendEvent("GD_Player_Dead_Score", player.score);
        AnalyticUtility.LogGD_PlayerEvent("Dead", "Score", player.score);
    }

    /// <summary>
    /// Analytics for the end of a one-level round: the player's rank and score.
    /// </summary>
    public void SendDeadEventsForOneLevelMode()
    {
        AnalyticUtility.SendEvent("GD_Player_Classic_Rank", playerRank);
        AnalyticUtility.LogGD_PlayerEvent("Classic", "Rank", playerRank);

        AnalyticUtility.SendEvent("GD_Player_Classic_Score", player.score);
        AnalyticUtility.LogGD_PlayerEvent("Classic", "Score", player.score);
    }

    /// <summary>
    /// Analytics for the solo run; the percentage is truncated to a whole number.
    /// </summary>
    public void SendDeadEventsForSoloMode()
    {
        AnalyticUtility.SendEvent("GD_Player_Solo_Score", (int)player.totalFreeModePercentage);
        AnalyticUtility.LogGD_PlayerEvent("Solo", "Score", (int)player.totalFreeModePercentage);
    }    
    
    /// <summary>
    /// Records the game as rated. Only the native-popup path also closes the current panel.
    /// </summary>
    public void RateGame(bool showNativePopup)
    {
        TransportLayer.RatingSystem.Rate(showNativePopup);
        PlayerPrefs.SetInt("GameRated", 1);
        isRated = true;

        if (showNativePopup)
        {
            UIManager.Instance.ReturnToPreviousPanel();
        }        
    }

    /// <summary>
    /// Dismissing the popup leaves isRated false, so the rate prompt stays eligible.
    /// </summary>
    public void CloseRatePopup()
    {
        isRated = false;
        UIManager.Instance.ReturnToPreviousPanel();
    }

    /// <summary>
    /// Unlocks the first locked skin whose condition is met and shows it. When none qualifies, it
    /// continues whatever sequence was waiting: the time-out panel, the next stage, or a return to
    /// the menu without an interstitial.
    /// </summary>
    public void CheckAndShowSkinUnlocked(bool isPopup)
    {
        SkinController unlockedSkin = GetUnlockedSkin();

        // A UnityEngine.Object converts to false when it is null or destroyed.
        if (unlockedSkin)
        {

            UIManager.Instance.skinUnlockPanel.SetSkin(unlockedSkin, true);

            // The unlock panel is not opened twice when it is already on top; it only shows the
            // new skin.
            if (UIManager.Instance.GetTopPanelOrPopupType() != Panel.Type.SkinUnlock)
            {
                UIManager.Instance.ShowPanel(Panel.Type.SkinUnlock, isPopup, false);
            }

            UnlockSkin(unlockedSkin);

            UIManager.Instance.mainPanel.SetChooseSkinSnake(unlockedSkin);
            UIManager.Instance.skinsPanel.SetSelectedSkinOnUI();
        }
        else
        {
            // No skin left to show, so the time-out sequence may continue past its special-offer
            // or unlock step.
            UIManager.Instance.timeOutPanel.isShowingSpecialOfferOrSkinUnlocked = false;

            if (UIManager.Instance.GetTopPanelOrPopupType() == Panel.Type.SkinUnlock)
            {
                UIManager.Instance.ReturnToPreviousPanel();
            }

            // Outside the solo run, the time-out panel continues its sequence of steps.
            if (UIManager.Instance.GetTopPanelOrPopupType() == Panel.Type.TimeOut && gameType != GameType.FREE_MODE)
            {
                UIManager.Instance.timeOutPanel.ContinuePanelSequence();
            }
            else if(UIManager.Instance.GetTopPanelOrPopupType() == Panel.Type.Empty)
            {
                if (gameType == GameType.CLASSIC)
                {
                    NextLevel();
                }
                else
                {
                    GameOver(true, false);
                }
            }
        }

        lastSkinUnlockIsPopup = isPopup;
    }

    /// <summary>
    /// Before unlocking a skin, the player's current skin or default colour is returned to the AI
    /// pools. The new skin is then taken out of the pool; if an AI is already wearing it, that AI
    /// is re-dressed from the front of the pool.
    /// </summary>
    private void UnlockSkin(SkinController skinController)
    {
        if (player.equippedSkin != null)
        {
            if (player.equippedSkin.isDefaultSkin)
            {
                if (avaliableSnakePropertiesIndexList != null)
                {
                    if (!avaliableSnakePropertiesIndexList.Contains(SaveManager.Instance.state.defaultSkinColorId))
                    {
                        avaliableSnakePropertiesIndexList.Add(SaveManager.Instance.state.defaultSkinColorId);
                    }
                }
            }
            else
            {
                if (avaliableSkinList != null)
                {
                    if (!avaliableSkinList.Contains(player.equippedSkin))
                    {
                        avaliableSkinList.Add(player.equippedSkin);
                    }
                }
            }
        }

        // The pools only exist after a CLASSIC, ONE_LEVEL or HEAD_TO_HEAD start, so this step is
        // skipped before the first such round.
        if (avaliableSkinList != null)
        {
            if (avaliableSkinList.Contains(skinController))
            {
                avaliableSkinList.Remove(skinController);
            }
            else
            {
                tempSnake = snakeList.Find(x => x.equippedSkin.UUID == skinController.UUID);

                if (tempSnake != null)
                {
                    if (avaliableSkinList[0].isDefaultSkin)
                    {
                        tempSnake.SetSnakeSkin(avaliableSkinList[0], avaliableSnakePropertiesIndexList[0]);
                        avaliableSnakePropertiesIndexList.RemoveAt(0);
                    }
                    else
                    {
                        tempSnake.SetSnakeSkin(avaliableSkinList[0], 0);
                        avaliableSkinList.RemoveAt(0);
                    }
                }
            }
        }

        // The skin's own unlock runs after the pools have been updated.
        skinController.UnlockSkin();
    }

    /// <summary>
    /// Shows the unlock popup for a skin bought with coins and unlocks it the same way as an earned
    /// skin.
    /// </summary>
    public void UnlockSkinWithCoin(SkinController skinController)
    {
        UIManager.Instance.skinUnlockPanel.SetSkin(skinController, false);

        UIManager.Instance.ShowPanel(Panel.Type.SkinUnlock, true, false);

        UnlockSkin(skinController);

        UIManager.Instance.skinsPanel.SetSelectedSkinOnUI();
    }

    /// <summary>
    /// Waits 1.5 seconds before the unlock check, for example after a social-follow action.
    /// </summary>
    IEnumerator CheckAndShowSkinUnlockedCoroutine()
    {
        yield return new WaitForSeconds(1.5f);
        CheckAndShowSkinUnlocked(true);
    }

    /// <summary>
    /// A StopGame call in the meantime cancels this pending check, because StopGame stops every
    /// coroutine on this component.
    /// </summary>
    public void CheckAndShowSkinUnlockedWithLatency()
    {
        Debug.LogError("----CheckAndShowSkinUnlockedWithLatency----");
        StartCoroutine(CheckAndShowSkinUnlockedCoroutine()); 
    }

    /// <summary>
    /// Ends an elimination stage the player survived. A versus win adds to the total wins and the
    /// streak. Every snake is ended, with the lowest-ranked one marked ELIMINATED and the rest
    /// NEXT_LEVEL, before the time-out panel opens.
    /// </summary>
    public void PrepareNextLevel()
    {
        gameState = GameState.PAUSED;

        // Above the configured stage count this stage was a versus round, so surviving it counts
        // as a win.
        if (currentLevelCount > gameConfig.levelConfigList.Count)
        {
            tempWinStreak++;

            SaveManager.Instance.AddWinToTotalWins();
            SaveManager.Instance.SetBestWinStreak(tempWinStreak);
        }

        for (int i = snakeList.Count - 1; i >= 0; i--)
        {
            snakeList[i].OnGameStopped();

            if (snakeList[i].id == player.id)
            {
                player.OnGameEnded(false, Snake.DieReason.NEXT_LEVEL);
            } 
            else if(snakeList[i].id == listedIds[listedIds.Count - 1])
            {
                snakeList[i].OnGameEnded(false, Snake.DieReason.ELIMINATED);
            }
            else
            {
                snakeList[i].OnGameEnded(false, Snake.DieReason.NEXT_LEVEL);
            }
        }

        UIManager.Instance.ShowPanel(Panel.Type.TimeOut, false);
    }

    /// <summary>
    /// Disables the finished arena's static colliders and moves to the next stage. It continues
    /// with FOR_NEXT_LEVEL while configured stages remain and starts the versus round after the
    /// last one.
    /// </summary>
    public void NextLevel()
    {
        //Go to next level or proceed to final level
        ClearCurrentLevel();

        currentLevelCount++;

        if (currentLevelCount <= gameConfig.levelConfigList.Count)
        {
            // On reaching the last configured stage the revive flag is cleared, so StopGame can
            // offer a revive again.
            if (currentLevelCount == gameConfig.levelConfigList.Count)
            {
                player.isStartingFromRevive = false;
            }

            // The arena id steps along with the stage; StartGame clamps it to the last arena.
            currentlevelId++;

            StartGame(currentlevelId, StartGameType.FOR_NEXT_LEVEL);
        }
        else
        {
            StartGame(0, StartGameType.HEAD_TO_HEAD);
        }
    }

    private void ClearCurrentLevel()
    {
        //Clear level
        for (int i = 0; i < currentLevel.staticObjectsColliderArray.Length; i++)
        {
            currentLevel.staticObjectsColliderArray[i].enabled = false;
        }
    }

    /// <summary>
    /// Resets every solo arena and ends the player's run. It then restarts the solo run, directly
    /// or after an interstitial whose handler restarts it while the time-out panel is still
    /// current.
    /// </summary>
    public void RetryFreeMode()
    {
        player.transform.localRotation = Quaternion.identity;

        for (int i = 0; i < gameConfig.freeModeLevels.Length; i++)
        {
            for (int j = 0; j < gameConfig.freeModeLevels[i].targetArray.Length; j++)
            {
                gameConfig.freeModeLevels[i].targetArray[j].OnGameEnded();
            }

            for (int j = 0; j < gameConfig.freeModeLevels[i].hiddenMeshRendererList.Count; j++)
            {
                gameConfig.freeModeLevels[i].hiddenMeshRendererList[j].enabled = true;
            }
        }

        player.OnGameEnded(true, Snake.DieReason.GAME_FINISHED);       

        if (TransportLayer.AdManager.IsInterstitialReady(TransportLayer.MoPubAdManagerConfig.InterstitialAdUnits[0].id))
        {
            AdUtility.ShowInterstitialAd(TransportLayer.MoPubAdManagerConfig.InterstitialAdUnits[0].id);
        }
        else
        {
            StartGame(0, StartGameType.FREE_MODE);
        }
    }

    /// <summary>
    /// Returns to the main menu. It leaves try-skin mode, resets every arena, ends all snakes,
    /// despawns pooled UI and optionally shows an interstitial. The state becomes MENU first, which
    /// makes a later StopGame call return at once.
    /// </summary>
    public void GameOver(bool resetZoom, bool canShowInterstitial = true)
    {
        gameState = GameState.MENU;

        player.transform.localRotation = Quaternion.identity;

        isInTrySkinMode = false;

        for (int i = 0; i < gameConfig.freeModeLevels.Length; i++)
        {
            for (int j = 0; j < gameConfig.freeModeLevels[i].targetArray.Length; j++)
            {
                gameConfig.freeModeLevels[i].targetArray[j].OnGameEnded();
            }

            for (int j = 0; j < gameConfig.freeModeLevels[i].hiddenMeshRendererList.Count; j++)
            {
                gameConfig.freeModeLevels[i].hiddenMeshRendererList[j].enabled = true;
            }
        }

        for (int i = 0; i < gameConfig.levels.Length; i++)
        {
            for (int j = 0; j < gameConfig.levels[i].targetArray.Length; j++)
            {
                gameConfig.levels[i].targetArray[j].OnGameEnded();
            }

            for (int j = 0; j < gameConfig.levels[i].hiddenMeshRendererList.Count; j++)
            {
                gameConfig.levels[i].hiddenMeshRendererList[j].enabled = true;
            }
        }

        for (int i = snakeList.Count - 1; i >= 0; i--)
        {
            snakeList[i].OnGameEnded(resetZoom, Snake.DieReason.GAME_FINISHED);
        }

        // Indicators and leaderboard items go back to their pools before the lists are cleared.
        for (int i = 0; i < snakeArrowIndicatorList.Count; i++)
        {
            PoolManager.Instance.Despawn(SnakeArrowIndicatorPoolName, snakeArrowIndicatorList[i].gameObject);
        }

        snakeArrowIndicatorList.Clear();

        for (int i = 0; i < leaderboardItemList.Count; i++)
        {
            PoolManager.Instance.Despawn(InGameLeaderboardItemPoolName, leaderboardItemList[i].gameObject);
        }

        leaderboardItemList.Clear();

        UIManager.Instance.ShowPanel(Panel.Type.Main, false, false);

        UIManager.Instance.timeOutPanel.DeleteAllLevelCompletedLeaderboardItems();

        // The LockUI panel is on top while the ad starts and is removed again after one second;
        // the interstitial handler then sees a non-time-out panel and only checks notifications.
        if (TransportLayer.AdManager.IsInterstitialReady(TransportLayer.MoPubAdManagerConfig.InterstitialAdUnits[0].id) && canShowInterstitial)
        {
            UIManager.Instance.ShowPanel(Panel.Type.LockUI, false, false);
            AdUtility.ShowInterstitialAd(TransportLayer.MoPubAdManagerConfig.InterstitialAdUnits[0].id);

            UIManager.Instance.ReturnToPreviousPanelWithDelay(1f);
        }
        else
        {
            CheckAndInitializeNotification();
        }
    }

    /// <summary>
    /// Ends the current round. Stopping coroutines cancels any running countdown. Solo runs just
    /// freeze input; other modes end every snake, marking the lowest-ranked one ELIMINATED, and set
    /// TIME_OUT. The player is then offered a revive or shown the time-out panel.
    /// </summary>
    public void StopGame()
    {
        if (gameState == GameState.MENU)
        {
            return;
        }

        StopAllCoroutines();

        if (gameType == GameType.FREE_MODE)
        {
            gameState = GameState.PAUSED;

            playerController.Stop();
            playerController.DisableInput();
        }
        else
        {
            for (int i = snakeList.Count - 1; i >= 0; i--)
            {
                if (snakeList[i].id == listedIds[listedIds.Count - 1])
                {
                    snakeList[i].OnGameEnded(false, Snake.DieReason.ELIMINATED);
                }
                else
                {
                    snakeList[i].OnGameEnded(false, Snake.DieReason.NEXT_LEVEL);
                }
            }

            for (int i = 0; i < snakeList.Count; i++)
            {
                snakeList[i].OnGameStopped();
            }

            gameState = GameState.TIME_OUT;
        }

        // A revive is offered only when the player has not already revived, a rewarded ad is
        // loaded, and the mode is not the one-level round. In the elimination run it also requires
        // a stage left, or versus mode enabled on the last stage.
        if (!player.isStartingFromRevive)
        {
            if (TransportLayer.AdManager.HasRewardedVideo(TransportLayer.MoPubAdManagerConfig.RewardedAdUnits[0].id) && gameType != GameType.ONE_LEVEL_MODE)
            {
                if (currentLevelCount < gameConfig.levelConfigList.Count)
                {
                    UIManager.Instance.ShowPanel(Panel.Type.Revive, false, false);
                }
                else
                {
                    if (gameConfig.isVersusModeEnabled)
                    {
                        UIManager.Instance.ShowPanel(Panel.Type.Revive, false, false);
                    }
                    else
                    {
                        UIManager.Instance.ShowPanel(Panel.Type.TimeOut, false, false);
                    }
                }
            }
            else
            {
                UIManager.Instance.ShowPanel(Panel.Type.TimeOut, false, false);
            }
        }
        else
        {
            UIManager.Instance.ShowPanel(Panel.Type.TimeOut, false, false);
        }
    }

    /// <summary>
    /// Only GAME and TUTORIAL can be paused; other states are left as they are.
    /// </summary>
    public void PauseGame()
    {
        if (gameState == GameState.GAME || gameState == GameState.TUTORIAL)
        {
            gameState = GameState.PAUSED;
        }
    }

    /// <summary>
    /// Only a paused game resumes, so this cannot jump from MENU or TIME_OUT into play.
    /// </summary>
    public void ResumeGame(GameState gameStateType)
    {
        if (gameState == GameState.PAUSED)
        {
            gameState = gameStateType;
        }
    }

    /// <summary>
    /// Handles a rewarded ad result by the tag it was shown with. A reward carries out the tagged
    /// action, and a skip or failure falls back to the screen that would have followed. A new
    /// rewarded ad is requested first in either case.
    /// </summary>
    private void OnRewardedVideoShowEvent_Handler(string adUnitId, string from, AdResult adResult)
    {
        TransportLayer.AdManager.RequestRewardedVideo(TransportLayer.MoPubAdManagerConfig.RewardedAdUnits[0].id);

        if (adResult == AdResult.REWARD)
        {
            // The start-bigger reward shows no reward notification.
            if(from != "startBigger")
            {
                UIManager.Instance.rewardedNotificationPanel.Show(true);
            }

            if (from == "revive")
            {
                // The revive reward continues the elimination run one stage further.
                ReviveForEliminationMode();
            }
            else if (from == "claimBadge")
            {
                EarnBadge();
            }
            else if (from == "freeModeRevive")
            {
                StartCoroutine(ReviveForFreeModeStarter());
            }
            else if (from == "trySkin")
            {
                // The try-skin reward starts a one-level round with the trial skin.
                isInTrySkinMode = true;
                UIManager.Instance.ReturnToPreviousPanel();
                StartGame(0, StartGameType.ONE_LEVEL);
            }
            else if (from == "watchAdSkin")
            {
                UIManager.Instance.skinsPanel.WatchAd_Handler();
            }
            else if (from == "offerSkin")
            {
                UIManager.Instance.ReturnToPreviousPanel();
                UIManager.Instance.skinUnlockPanel.SetSkin(lastOfferSkin, false);
                UnlockSkin(lastOfferSkin);
                UIManager.Instance.ShowPanel(Panel.Type.SkinUnlock, true, false);
            }
            else if (from == "startBigger")
            {
                // The start-bigger bonus is applied on the next play after the player picks a
                // mode.
                isStartBiggerReady = true;
                UIManager.Instance.ShowPanel(Panel.Type.SelectMode, false, false);
            }
        }
        else
        {
            UIManager.Instance.rewardedNotificationPanel.Show(false);

            if (from == "revive")
            {
                CloseRevive();
            }
            else if (from == "claimBadge")
            {
                // Declining the badge reward still moves on: to the next stage in the elimination
                // run, otherwise back to the menu.
                if (gameType == GameType.CLASSIC)
                {
                    NextLevel();
                }
                else
                {
                    GameOver(true);
                }
            }
            else if (from == "freeModeRevive")
            {
                CloseRevive();
            }
            else if (from == "trySkin")
            {
                UIManager.Instance.ReturnToPreviousPanel();
            }
            else if (from == "watchAdSkin")
            {
                UIManager.Instance.ReturnToPreviousPanel();
            }
            else if (from == "offerSkin")
            {
                // A declined offer lets the time-out sequence continue past its offer step.
                UIManager.Instance.ReturnToPreviousPanel();
                UIManager.Instance.timeOutPanel.isShowingSpecialOfferOrSkinUnlocked = false;
                UIManager.Instance.timeOutPanel.ContinuePanelSequence();
            }
            else if (from == "startBigger")
            {
                UIManager.Instance.ReturnToPreviousPanel();
            }
        }
    }

    /// <summary>
    /// Calls a static PlayInsert method on a native Java class, then unlocks and equips the current
    /// badge quest's badge and advances to the next quest. The unlock check that follows also moves
    /// the end-of-round flow on when no skin qualifies.
    /// </summary>
    private void EarnBadge()
    {
        AndroidJavaClass ajc = new AndroidJavaClass("com.hzsf.hcrjjsxd.game.vivo.AdManager");
        ajc.CallStatic("PlayInsert");

        canShowEarnedBadge = true;
        lastEarnedBadgeIndex = SaveManager.Instance.state.nextBadgeQuestIndex;
        SaveManager.Instance.UnlockedBadge(SaveManager.Instance.state.nextBadgeQuestIndex);
        SaveManager.Instance.SetEquippedNextBadge(SaveManager.Instance.state.nextBadgeQuestIndex);
        SaveManager.Instance.NextBadgeQuest();

        canShowClaimReward = false;

        CheckAndShowSkinUnlocked(false);
    }

    public void SkipBadgeQuest()
    {
        // Advances to the next badge quest without unlocking the current badge.
        SaveManager.Instance.NextBadgeQuest();
    }

    /// <summary>
    /// Moves to the next stage, directly or through an interstitial. After the ad,
    /// OnInterstitialShowEvent_Handler calls NextLevel while the time-out panel is still current.
    /// </summary>
    public void CloseTimeOutPanelForNextLevel()
    {
        if (TransportLayer.AdManager.IsInterstitialReady(TransportLayer.MoPubAdManagerConfig.InterstitialAdUnits[0].id))
        {
            AdUtility.ShowInterstitialAd(TransportLayer.MoPubAdManagerConfig.InterstitialAdUnits[0].id);
        }
        else
        {
            NextLevel();
        }
    }

    /// <summary>
    /// Continues the elimination run after a rewarded revive. The stage's eliminated AIs are ended
    /// first, while currentLevelCount still names the stage just played. The run then advances, the
    /// lowest-ranked AI is removed, and the next stage or the versus round starts.
    /// </summary>
    private void ReviveForEliminationMode()
    {
        player.isStartingFromRevive = true;

        CheckEliminatedSnake();

        canShowClaimReward = false;

        ClearCurrentLevel();

        currentlevelId++;
        currentLevelCount++;

        player.OnGameEnded(false, Snake.DieReason.REVIVE);

        // If the player was last, the snake ranked just above the player is removed instead.
        if (listedIds[listedIds.Count - 1] != player.id)
        {
            snakeList.Find(x => x.id == listedIds[listedIds.Count - 1]).OnGameEnded(false, Snake.DieReason.GAME_FINISHED);
        }
        else
        {
            snakeList.Find(x => x.id == listedIds[listedIds.Count - 2]).OnGameEnded(false, Snake.DieReason.GAME_FINISHED);
        }

        // While configured stages remain, the survivors carry over. Otherwise every AI is ended
        // and the versus round starts.
        if (currentLevelCount <= gameConfig.levelConfigList.Count)
        {
            StartGame(currentlevelId, StartGameType.FOR_REVIVE);
        }
        else
        {
            for (int i = snakeList.Count - 1; i >= 0; i--)
            {
                if (snakeList[i].id != player.id)
                {
                    snakeList[i].OnGameEnded(false, Snake.DieReason.GAME_FINISHED);
                }
            }

            StartGame(currentlevelId, StartGameType.HEAD_TO_HEAD);
        }
    }

    public void CloseRevive()
    {
        UIManager.Instance.ShowPanel(Panel.Type.TimeOut, false);
    }

    /// <summary>
    /// Ends the AI snakes in the lowest eliminatedSnakeCount ranks. A stage that would eliminate
    /// nobody, other than the last configured stage, is forced to eliminate one, and that forced
    /// drop is marked REVIVE instead of GAME_FINISHED.
    /// </summary>
    public void CheckEliminatedSnake()
    {
        bool isEliminationForced = false;

        if(eliminatedSnakeCount == 0 && currentLevelCount < gameConfig.levelConfigList.Count)
        {
            eliminatedSnakeCount = 1;
            isEliminationForced = true;
        }

        // Ranks are visited from the highest of the eliminated group down to last place, so
        // lastScoreDifference ends up measured against the last-placed AI.
        for (int i = eliminatedSnakeCount - 1; i >= 0; i--)
        {

            tempSnake = snakeList.Find(x => x.id == listedIds[listedIds.Count - 1 - i]);

            if (tempSnake != null)
            {
                // The player is skipped, since only the player's snake carries a PlayerController.
                if (tempSnake.pController == null)
                {
                    lastScoreDifference = player.score - tempSnake.score;

                    if (isEliminationForced)
                    {
                        tempSnake.OnGameEnded(false, Snake.DieReason.REVIVE);
                    }
                    else
                    {
                        tempSnake.OnGameEnded(false, Snake.DieReason.GAME_FINISHED);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shortens a score for display, keeping three to five leading digits. 1234 becomes 1.23k,
    /// 12345 becomes 12.3k, 123456 becomes 123.4k, 1234567 becomes 1.234M and 12345678 becomes
    /// 12.345M. Other lengths are returned unchanged.
    /// </summary>
    public string ScoreToString(int score)
    {
        scoreString = score.ToString();

        if (scoreString.Length == 4)
        {
            scoreString = scoreString.Substring(0, 3);
            scoreString = scoreString.Insert(1, ".") + "k";
        }
        else if (scoreString.Length == 5)
        {
            scoreString = scoreString.Substring(0, 3);
            scoreString = scoreString.Insert(2, ".") + "k";
        }
        else if (scoreString.Length == 6)
        {
            scoreString = scoreString.Substring(0, 4);
            scoreString = scoreString.Insert(3, ".") + "k";
        }
        else if (scoreString.Length == 7)
        {
            scoreString = scoreString.Substring(0, 4);
            scoreString = scoreString.Insert(1, ".") + "M";
        }
        else if (scoreString.Length == 8)
        {
            scoreString = scoreString.Substring(0, 5);
            scoreString = scoreString.Insert(2, ".") + "M";
        }

        return scoreString;
    }

    public void UpdateCoinTexts()
    {
        UIManager.Instance.mainPanel.UpdateCoinText();
        UIManager.Instance.skinsPanel.UpdateCoinText();
        UIManager.Instance.timeOutPanel.UpdateCoinText();
    }

    /// <summary>
    /// Puts a dot between each group of three digits: 1234 becomes 1.234, 123456 becomes 123.456
    /// and 12345678 becomes 12.345.678. Numbers under four or over eight digits are returned
    /// unchanged.
    /// </summary>
    public string GetCoinString(int coin)
    {
        coinString = coin.ToString();

        if (coinString.Length == 4)
        {
            coinString = coinString.Insert(1, ".");
        }
        else if (coinString.Length == 5)
        {
            coinString = coinString.Insert(2, ".");
        }
        else if (coinString.Length == 6)
        {
            coinString = coinString.Insert(3, ".");
        }
        else if (coinString.Length == 7)
        {
            coinString = coinString.Insert(4, ".");
            coinString = coinString.Insert(1, ".");
        }
        else if (coinString.Length == 8)
        {
            coinString = coinString.Insert(5, ".");
            coinString = coinString.Insert(2, ".");
        }

        return coinString;
    }

    /// <summary>
    /// Returns the first locked skin, in skinsList order, whose unlock condition is met, or null
    /// when none qualifies.
    /// </summary>
    public SkinController GetUnlockedSkin()
    {
        for (int i = 0; i < skinsList.Count; i++)
        {
            if (skinsList[i].isLocked)
            {
                bool isOpen = false;

                // Only the first requirement that is set on a skin is checked, in this order. A
                // skin with both a best-level and a win requirement, for example, is judged on
                // best level alone.
                if (skinsList[i].bestLevel > 0)
                {
                    if (SaveManager.Instance.state.bestLevel >= skinsList[i].bestLevel)
                    {
                        isOpen = true;
                    }
                }
                else if (skinsList[i].totalWinsCount > 0)
                {
                    if (SaveManager.Instance.state.totalWinsCount >= skinsList[i].totalWinsCount)
                    {
                        isOpen = true;
                    }
                }
                else if (skinsList[i].totalWinsInClassicMode > 0)
                {
                    if (SaveManager.Instance.state.totalWinsInClassicMode >= skinsList[i].totalWinsInClassicMode)
                    {
                        isOpen = true;
                    }
                }
                else if (skinsList[i].soloModePercentage > 0)
                {
                    if (SaveManager.Instance.state.bestFreeModePercentage >= skinsList[i].soloModePercentage)
                    {
                        isOpen = true;
                    }
                }
                else if (skinsList[i].claimBadgeCount > 0)
                {
                    // Compares one less than the number of unlocked badges; Awake unlocks badge 0
                    // on every launch.
                    if (SaveManager.Instance.state.unlockedBadgeIndexList.Count - 1 >= skinsList[i].claimBadgeCount)
                    {
                        isOpen = true;
                    }
                }
                else if (skinsList[i].gameOpenedDaysCount > 0)
                {
                    if (SaveManager.Instance.GetGameOpenedDaysCount() >= skinsList[i].gameOpenedDaysCount)
                    {
                        isOpen = true;
                    }
                }
                else if (skinsList[i].watchAdCount > 0)
                {
                    if (SaveManager.Instance.GetSkinWatchAdCount(skinsList[i].UUID) >= skinsList[i].watchAdCount)
                    {
                        isOpen = true;
                    }
                }
                else if (skinsList[i].isFacebookSkin)
                {
                    if (SaveManager.Instance.state.facebookLiked)
                    {
                        isOpen = true;
                    }
                }
                else if (skinsList[i].isTwitterSkin)
                {
                    if (SaveManager.Instance.state.twitterFollowed)
                    {
                        isOpen = true;
                    }
                }
                else if (skinsList[i].isYoutubeSkin)
                {
                    if (SaveManager.Instance.state.youtubeSubscribed)
                    {
                        isOpen = true;
                    }
                }
                else if (skinsList[i].isInstagramSkin)
                {
                    if (SaveManager.Instance.state.instagramFollowed)
                    {
                        isOpen = true;
                    }
                }

                if (isOpen)
                {
                    return skinsList[i];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// Records the social action in the save and checks for an unlocked skin after the 1.5-second
    /// delay; the next three methods do the same for their own flag.
    /// </summary>
    public void LikeFacebook()
    {
        SaveManager.Instance.LikeFacebook();
        Debug.LogError("----LikeFacebook----");
        CheckAndShowSkinUnlockedWithLatency();
    }

    public void FollowTwitter()
    {
        SaveManager.Instance.FollowTwitter();
        Debug.LogError("----FollowTwitter----");
        CheckAndShowSkinUnlockedWithLatency();
    }

    public void SubscribeYoutube()
    {
        SaveManager.Instance.SubscribeYoutube();
        Debug.LogError("----SubscribeYoutube----");
        CheckAndShowSkinUnlockedWithLatency();
    }

    public void FollowInstagram()
    {
        SaveManager.Instance.FollowInstagram();
        Debug.LogError("----FollowInstagram----");
        CheckAndShowSkinUnlockedWithLatency();
    }

    /// <summary>
    /// Rebuilds the ranking from snakeList. It sorts scores, ids and names together from highest
    /// score down, records the player's rank, formats the scores, and marks crowns and skulls
    /// outside the solo run.
    /// </summary>
    public void PrintScores()
    {
        listedIds.Clear();
        listedScores.Clear();
        listedNames.Clear();

        for (int i = 0; i < snakeList.Count; i++)
        {
            listedScores.Add(snakeList[i].score);
            listedIds.Add(snakeList[i].id);
            listedNames.Add(snakeList[i].snakeName);
        }

        // PRINTING SORTED SCORES    

        for (int i = 0; i < listedScores.Count; i++)
        {
            max = listedScores[i];
            maxIndex = i;
            // Selection sort over the rest of the list. On equal scores the player's entry is
            // taken, so the player ranks above any snake tied with them.
            for (int j = i; j < listedScores.Count; j++)
            {
                if (listedScores[j] > max)
                {
                    max = listedScores[j];
                    maxIndex = j;
                }
                else if (listedScores[j] == max && listedIds[j] == player.id)
                {
                    max = player.score;
                    maxIndex = j;
                }
            }

            tempScore = listedScores[i];
            listedScores[i] = listedScores[maxIndex];
            listedScores[maxIndex] = tempScore;

            tempId = listedIds[i];
            listedIds[i] = listedIds[maxIndex];
            listedIds[maxIndex] = tempId;

            tempName = listedNames[i];
            listedNames[i] = listedNames[maxIndex];
            listedNames[maxIndex] = tempName;

            // playerRank only changes when the player is in snakeList.
            if (listedIds[i] == player.id)
            {
                playerRank = i + 1;
            }
        }

        scoreStringList.Clear();

        for (int i = 0; i < listedScores.Count; i++)
        {
            scoreStringList.Add(listedScores[i].ToString());

            // Dots are inserted from the left-most group inwards. "1234567" first gets a dot at
            // index 1, giving "1.234567", then one at index 5, giving "1.234.567".
            for (int j = (scoreStringList[i].Length - 1) / 3; j >= 1; j--)
            {
                scoreStringList[i] = scoreStringList[i].Insert(scoreStringList[i].Length - (j * 3), ".");
            }
        }

        if (gameType != GameType.FREE_MODE)
        {
            for (int i = 0; i < snakeList.Count; i++)
            {
                bool setCrown = true;

                // The last eliminatedSnakeCount ranked snakes show a skull. Any other snake in the
                // top three gets a crown for its place, and all others have both cleared.
                for (int j = 0; j < eliminatedSnakeCount; j++)
                {
                    if (snakeList[i].id == listedIds[listedIds.Count - 1 - j])
                    {
                        snakeList[i].ActivateSkull();
                        setCrown = false;
                        break;
                    }
                }

                if (setCrown)
                {
                    if (snakeList[i].id == listedIds[0])
                    {
                        snakeList[i].ActivateCrown(1);
                    }
                    else if (snakeList[i].id == listedIds[1])
                    {
                        snakeList[i].ActivateCrown(2);
                    }
                    else if (snakeList[i].id == listedIds[2])
                    {
                        snakeList[i].ActivateCrown(3);
                    }
                    else
                    {
                        snakeList[i].DisableCrown();
                        snakeList[i].DisableSkull();
                    }
                }
            }
        }
    }

    public void Vibrate()
    {
        // Vibration respects the saved setting; the overload below plays a given haptic type under
        // the same check.
        if (SaveManager.Instance.state.isActiveVibration)
        {
            MMVibrationManager.Vibrate();
        }
    }

    public void Vibrate(HapticTypes hapticType)
    {
        if (SaveManager.Instance.state.isActiveVibration)
        {
            MMVibrationManager.Haptic(hapticType);
        }
    }
    /// <summary>
    /// Builds an Android Toast through JNI by passing the application context and a Java string to
    /// Toast.makeText with LENGTH_SHORT.
    /// </summary>
    void ShowToast(string toastText)  //method of showing toast
    {
        UnityPlayer =
           new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        currentActivity =
           UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"); //current activity of app 

        context = currentActivity.Call<AndroidJavaObject>
                ("getApplicationContext");
        Toast = new AndroidJavaClass
                ("android.widget.Toast");

        javaString = new AndroidJavaObject // passing text to toast
              ("java.lang.String", toastText);
        toast = Toast.CallStatic<AndroidJavaObject>
                ("makeText", context, javaString, Toast.GetStatic<int>("LENGTH_SHORT"));
        toast.Call("show"); // showing toast

    }
    #endregion


	/// <summary>
	/// Loads a WAV file from the given URL with WWW, which also reads streaming assets packed
	/// inside an Android APK, and plays it as a looping 2D clip at volume 0.6.
	/// </summary>
	public System.Collections.IEnumerator DownloadAndPlay(string url)
    {
        Debug.LogError(url);
        WWW www = new WWW(url);
        Debug.LogError("Start Dowload"); 

        yield return www;

        Debug.LogError("Playing");

        // The audio sources are added on the first call only; later calls reuse them.
        if (_SoundSource == null)
        {
            _backMusicSource = gameObject.AddComponent<AudioSource>();
            _SoundSource = gameObject.AddComponent<AudioSource>();
        }
        if (_SoundSource == null)
        {
            Debug.LogError("this._SoundSource == null");
        }
        // GetAudioClip(false, true, AudioType.WAV) asks for a non-3D clip that streams rather than
        // loading fully first.
        _SoundSource.clip = www.GetAudioClip(false, true, AudioType.WAV);
        _SoundSource.volume = 0.6f;
        _SoundSource.loop = true;
        _SoundSource.clip.name = "Downloaded clip";
        _SoundSource.Play();
    }

	/// <summary>
	/// Static entry point that starts the BGM.wav track from streaming assets as a coroutine on
	/// Instance; Awake calls it in both of its branches.
	/// </summary>
	public static void onClick()
    {
        if (Instance == null)
        {
            Instance = new GameManager();
        }

        Instance.StartCoroutine(Instance.DownloadAndPlay(Path.Combine(Application.streamingAssetsPath, "BGM.wav")));
    }

    /// <summary>
    /// Unlocks and shows lastOfferSkin the same way an "offerSkin" reward does, then calls a static
    /// PlayInsert method on a native Java class.
    /// </summary>
    public void jiesuopifu()
    {
        UIManager.Instance.ReturnToPreviousPanel();
        UIManager.Instance.skinUnlockPanel.SetSkin(lastOfferSkin, false);
        UnlockSkin(lastOfferSkin);
        UIManager.Instance.ShowPanel(Panel.Type.SkinUnlock, true, false);

        AndroidJavaClass ajc = new AndroidJavaClass("com.hzsf.hcrjjsxd.game.vivo.AdManager");
        ajc.CallStatic("PlayInsert");
    }

    /// <summary>
    /// Grants the current badge through EarnBadge.
    /// </summary>
    public void huodehuizhang()
    {
        EarnBadge();
    }
}
