// The scene, built in code: every object and component the game's code reads, with its serialized
// fields set as the Unity scene would set them. Only data the jobs read is set explicitly (levels,
// skins, pools, configs); visual references that are only shown are filled with blank children.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using DalraVo.TransportLayer;
using RuntimeInspectorNamespace;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

/// <summary>
/// Build is the only entry point. The statics Roots, cube and shader are reset at its start and
/// read by every helper, so the helpers must run only from within Build.
/// </summary>
public static class Scene
{
    // The project's layers (named in the engine stand-in's layer table).
    static int SnakeLayer => LayerMask.NameToLayer("Snake");
    static int BodyPartLayer => LayerMask.NameToLayer("BodyPart");
    static int TargetLayer => LayerMask.NameToLayer("Target");

    // The root objects of the last build (the example looks objects up from them, shown or not).
    public static readonly List<GameObject> Roots = new List<GameObject>();

    /// <summary>
    /// One mesh, a unit cube centred on the origin, is shared by every renderer, body part and skin
    /// made in a build.
    /// </summary>
    static Mesh cube;
    /// <summary>
    /// Every Material made by Material() uses this shader.
    /// </summary>
    static Shader shader;

    // Components wake in the order they are added (the host's scene load) or their roots are
    // activated (a direct call): the managers first, then the world, GameManager, pools, camera, UI.
    public static void Build()
    {
        // Clearing Roots means that a rebuild on scene reload lists only the new roots for
        // Program's lookups.
        Roots.Clear();
        cube = CubeMesh();
        shader = Shader.Find("Standard");
        // Root creates each object inactive and records it, so components added below wait for the
        // activation loop at the end. player, introCam and chooseColor are left out of that loop
        // and stay inactive after Build.
        GameObject save = Root("SaveManager"), uiRoot = Root("UIManager"), transport = Root("TransportLayer"),
            dispatcher = Root("UnityMainThreadDispatcher"), utils = Root("Utils"), world = Root("World"),
            player = Root("Player"), tutorial = Root("TutorialLevel"), gmRoot = Root("GameManager"),
            pools = Root("PoolManager"), skinPools = Root("SkinPoolManager"), gameCam = Root("GameCamera"),
            introCam = Root("FirstSceneCamera"), chooseColor = Root("ChooseColorObjects"), canvas = Root("Canvas", true);

        save.AddComponent<SaveManager>();
        UIManager ui = uiRoot.AddComponent<UIManager>();
        // The configs are filled before the root is activated, so they are already set when the
        // component wakes.
        BuildTransportLayer(transport.AddComponent<TransportLayer>());
        dispatcher.AddComponent<UnityMainThreadDispatcher>();
        utils.AddComponent<DalraVo.Utils>();

        // Levels: five Elimination/Classic maps side by side, one Solo Run map, the tutorial map.
        var config = new GameManager.GameConfigs();
        // Five levels are placed 400 units apart on x (origins 0, 400, …, 1600). Each has eight
        // targets, and the score factors are 1 + 0.5 i: 1, 1.5, 2, 2.5, 3.
        config.levels = new GameManager.Level[5];
        for (int i = 0; i < config.levels.Length; i++)
            config.levels[i] = BuildLevel(world.transform, "Level" + (i + 1), new Vector3(400f * i, 0f, 0f), 8, 1f + 0.5f * i);
        // Index 4 is Level5, the map whose SpawnPoint1 becomes the Classic start at 350.
        AddObjectField(config.levels[4]);
        // The single Solo Run map sits at x = 2400 and has ten targets. Targets 9 and 10 fall on
        // the centre spots (-3, 0, 3) and (3, 0, 3).
        config.freeModeLevels = new[] { BuildLevel(world.transform, "SoloLevel1", new Vector3(2400f, 0f, 0f), 10, 1f) };
        // The tutorial level is data only, with no map under World. Its objects are built under
        // the TutorialLevel root by BuildTutorial. It starts slower than the others (8 instead of
        // 10).
        config.tutorialLevel = LevelData("Tutorial", 1f);
        config.tutorialLevel.firstSpeed = 8f;
        config.tutorialLevel.startLevel = 30;
        TutorialLines tutorialLines = BuildTutorial(tutorial);
        Snake playerSnake = BuildSnake(player.transform, false); // activated by the game when play starts

        GameManager gm = gmRoot.AddComponent<GameManager>();
        gm.gameConfig = config;
        // GetChild(0) is each level's Target1, because the Classic field targets are appended
        // after it. The icon sits 2 local units up, which is 3 world units because the target is
        // scaled by 1.5.
        foreach (GameManager.Level level in config.levels.Concat(config.freeModeLevels)) // hints over a target, after GameManager wakes
            Child(level.levelParent.transform.GetChild(0), "TargetIcon").AddComponent<TargetIcon>().transform.localPosition = Vector3.up * 2f;
        gm.player = playerSnake;
        gm.tutorialLines = tutorialLines;
        // Each mode starts from SpawnPoint1 of its first map: Level1, Level5 and SoloLevel1.
        gm.firstSpawnTransformForElimination = config.levels[0].spawnPointParent.GetChild(0);
        gm.firstSpawnTransformForClassic = config.levels[4].spawnPointParent.GetChild(0);
        gm.firstSpawnTransformForSoloRun = config.freeModeLevels[0].spawnPointParent.GetChild(0);
        // The masks are bit sets built from layer indices. If the Snake layer were 8, the mask
        // would be 1 << 8 = 256.
        gm.snakeLayer = 1 << SnakeLayer;
        gm.snakeBodyLayer = 1 << BodyPartLayer;
        gm.targetLayer = 1 << TargetLayer;
        gm.transparentShader = Shader.Find("Transparent");
        gm.closeToastText = "Press back again to exit";
        gm.backButtonCooldown = 2f;
        gm.snakeProperties = new[]
        {
            Properties(new Color(0.2f, 0.6f, 1f)), Properties(new Color(1f, 0.4f, 0.3f)),
            Properties(new Color(0.3f, 0.9f, 0.4f)), Properties(new Color(1f, 0.85f, 0.2f)),
        };
        gm.coinParameters = new GameManager.CoinParameters();
        // An empty array, not null.
        gm.failLevelIds = new int[0];
        gm.tryAndroidSprite = new Sprite("try");
        gm.watchAdAndroidSprite = new Sprite("watchAd");
        gm.watchAndroidSprite = new Sprite("watch");

        // Three configs with 4, 3 and 2 players. The loser-AI score limits are 30, 60 and 90, and
        // every round lasts 20 s.
        config.levelConfigList = new List<GameManager.LevelConfig>
        {
            new GameManager.LevelConfig { playerCount = 4, limitScoreForLoserAI = 30, roundTime = 20f },
            new GameManager.LevelConfig { playerCount = 3, limitScoreForLoserAI = 60, roundTime = 20f },
            new GameManager.LevelConfig { playerCount = 2, limitScoreForLoserAI = 90, roundTime = 20f },
        };
        config.ratePopupShowLevel = 2;
        config.ratePopupShowPlayCount = 2;
        config.cameraLerpFactor = 5f;
        config.rotationSpeedFactorMin = 2f;
        config.rotationSpeedFactorMax = 4f;
        config.meshFadeOutTime = 1f;
        config.respawnCooldown = 3f;
        config.bodyGainRatioFactor = 0.2f;
        config.multipleTargetsCountFactor = 0.1f;
        config.multipleTargetingAreaFactor = 0.5f;
        config.multipleTargetingStartTime = 10f;
        config.freeModeRoundTime = 30f;
        config.freeModeExtraTime = 10f;
        config.versusModeRoundTime = 20f;
        config.oneLevelModeRoundTime = 30f;
        config.oneLevelModePlayerCount = 5;
        config.maxJoystickSize = 150f;
        config.isActiveRateMainMenu = true;
        config.tipTextArray = new[] { "Circle objects to eat them!", "The last snake of each round is out!" };
        config.badgeQuestList = new List<GameManager.BadgeQuest>();
        foreach (string badge in new[] { "Rookie", "Hunter", "Glutton", "Racer", "Champion", "Legend", "Titan", "King" })
            config.badgeQuestList.Add(new GameManager.BadgeQuest { badgeName = badge, badgeUISprite = new Sprite(badge), badgeInGameSprite = new Sprite(badge) });
        config.bodyGainRatioArray = new[] { 1f, 0.8f, 0.6f, 0.4f };
        config.specialOfferLevelIdList = new List<int> { 3 };
        // RemoteDefaults copies values from config and from levelConfigList, so it must stay after
        // all of them are assigned. Moved earlier, it would encode zeros and a null list.
        RemoteDefaults(gm);

        // Pools: one prefab per pool name GameManager declares.
        pools.AddComponent<PoolManager>().pools = new List<PoolManager.ObjectPool>
        {
            Pool(GameManager.BodyPartPoolName, BodyPartPrefab(), 60),
            Pool(GameManager.SnakePoolName, SnakePrefab(), 4),
            Pool(GameManager.GainScoreTextPoolName, TextPrefab("GainScoreText"), 5),
            Pool(GameManager.SnakeArrowIndicatorPoolName, ArrowPrefab(), 4),
            Pool(GameManager.JoinedTextPoolName, TextPrefab("JoinedText"), 2),
            Pool(GameManager.InGameLeaderboardItemPoolName, UiPrefab<InGameLeaderboardItem>("InGameLeaderboardItem"), 5),
            Pool(GameManager.LevelCompletedLeaderboardItemPoolName, UiPrefab<LevelCompletedLeaderboardItem>("LevelCompletedLeaderboardItem"), 5),
            Pool(GameManager.TargetParticlePoolName, ParticlePrefab(), 4),
        };
        // No fields are set on the skin pool manager here.
        skinPools.AddComponent<SkinPoolManager>();

        // Cameras: the game camera follows the player's snake; the intro camera flies over the map.
        gm.gameCamera = gameCam.AddComponent<Camera>();
        // The tag makes this camera Camera.main, which Program's status line reports.
        gameCam.tag = "MainCamera";
        // Pitched 36° down.
        gameCam.transform.rotation = Quaternion.Euler(36f, 0f, 0f);
        gm.cameraController = gameCam.AddComponent<CameraController>();
        // Points at the player snake while its root is still inactive.
        gm.cameraController.Target = playerSnake.transform;
        gm.firstSceneCamera = introCam.AddComponent<Camera>();
        // At 40 units up and pitched 30° down, the intro camera's centre line meets the ground
        // about 40 / tan 30° ≈ 69 units ahead, near z = 9. That is over Level1 at the origin.
        introCam.transform.position = new Vector3(0f, 40f, -60f);
        introCam.transform.rotation = Quaternion.Euler(30f, 0f, 0f);

        // UI, with the skins in the skins panel's scroll view, and the skin preview in the world.
        gm.canvasRectTransform = (RectTransform)canvas.transform;
        gm.chooseColorObjects = chooseColor;
        BuildUi(ui, gm, canvas.transform, chooseColor);

        // Activation happens in this order. Objects under each root wake when their root is
        // activated, except children that were deactivated on their own.
        foreach (GameObject go in new[] { save, uiRoot, transport, dispatcher, utils, world, tutorial, gmRoot, pools, skinPools, gameCam, canvas })
            go.SetActive(true);
    }

    // ---- services and remote config ----

    static void BuildTransportLayer(TransportLayer t)
    {
        // Fixed IDs for one ad unit of each kind, with placement names and tokens, so the services
        // can initialise without outside setup.
        t.moPubAdManagerConfig = new MoPubAdManagerConfig
        {
            InterstitialAdUnits = new[] { new MoPubAdManagerConfig.AdInfo { id = "mopub-interstitial-1" } },
            RewardedAdUnits = new[] { new MoPubAdManagerConfig.AdInfo { id = "mopub-rewarded-1" } },
            BannerAdUnits = new[] { new MoPubAdManagerConfig.AdInfo { id = "mopub-banner-1" } },
        };
        t.unityAdsManagerConfig = new UnityAdsManagerConfig { gameId = "1000000", interstitialPlacement = "video", rewardedPlacement = "rewardedVideo" };
        t.notificationManagerConfig = new NotificationManagerConfig { appId = "local-onesignal-app", projectNumber = "000000000000" };
        t.appTrackingManagerConfig = new AppTrackingManagerConfig
        {
            appToken = "localapptoken", interstitialAdEventToken = "inter1", rewardedAdEventToken = "rewar1",
            levelEventToken = "level1", tutorialCompletedEventToken = "tutor1",
        };
        // The rating config keeps its constructed defaults.
        t.ratingSystemConfig = new RatingSystemConfig();
    }

    // The five remote-config defaults: the encrypted JSON of the data classes, carrying this scene's values.
    static void RemoteDefaults(GameManager gm)
    {
        // The game-config default carries this scene's own values, so the defaults match the
        // scene. The two AI defaults encode default-constructed Data.
        GameManager.GameConfigs c = gm.gameConfig;
        gm.remoteGameConfig = new RemoteGameConfig { defaultSettings = Encrypted(new RemoteGameConfig.Data
        {
            isActiveRateMainMenu = c.isActiveRateMainMenu, ratePopupShowLevel = c.ratePopupShowLevel,
            ratePopupShowPlayCount = c.ratePopupShowPlayCount, specialOfferLevelIdList = c.specialOfferLevelIdList,
            versusModeRoundTime = c.versusModeRoundTime, oneLevelModePlayerCount = c.oneLevelModePlayerCount,
            oneLevelModeRoundTime = c.oneLevelModeRoundTime, freeModeRoundTime = c.freeModeRoundTime,
            freeModeExtraTime = c.freeModeExtraTime,
        }) };
        gm.remoteAIConfig = new RemoteAIConfig { defaultSettings = Encrypted(new RemoteAIConfig.Data()) };
        gm.remoteAIVersusConfig = new RemoteAIVersusConfig { defaultSettings = Encrypted(new RemoteAIVersusConfig.Data()) };
        // Serializes the same levelConfigList that the scene assigned to config.
        gm.remoteLevelConfig = new RemoteLevelConfig { defaultSettings = Encrypted(new RemoteLevelConfig.Data { levelConfigList = c.levelConfigList }) };
        // Ad goal points and event tokens pair up by index: 3 with the first token and 10 with the
        // second.
        gm.remoteAdGoalParametersConfig = new RemoteAdGoalParametersConfig { defaultSettings = Encrypted(new AppTrackingAnalyticUtility.AdGoalParameters
        {
            adGoalPoints = new List<int> { 3, 10 }, adGoalEventTokens = new List<string> { "adgoal3", "adgoal10" },
        }) };
    }

    /// <summary>
    /// JsonUtility writes the object's serializable fields as JSON, and Helper.Encrypt turns that
    /// string into the stored defaultSettings value.
    /// </summary>
    static string Encrypted(object data) => Helper.Encrypt(JsonUtility.ToJson(data));

    // ---- world: levels, tutorial, snakes ----

    static GameManager.Level LevelData(string name, float scoreFactor)
    {
        // Values shared by every level: speed from 10 to 7, scale from 1 to 2.5 and level from 30
        // to 80. The hidden lists are empty rather than null.
        return new GameManager.Level
        {
            levelName = name, firstSpeed = 10f, lastSpeed = 7f, cameraMenuZoom = 1.2f, minZoom = 0.8f, maxZoom = 1.6f,
            levelUpZoom = 1.2f, snakeBodyGap = 0.1f, firstScale = 1f, lastScale = 2.5f, scoreFactor = scoreFactor,
            targetParticleFactor = 1f, limitScoreForLoserAI = 300f, startLevel = 30, maxLevel = 80,
            hiddenObjectArray = new GameObject[0], hiddenMeshRendererList = new List<MeshRenderer>(),
        };
    }

    // Targets: one 7 units ahead of each spawn point (a ring), the rest near the centre.
    static Vector3 TargetSpot(int i) => i < 8 ? Quaternion.Euler(0f, 45f * i, 0f) * Vector3.forward * 11f : new Vector3(i % 2 == 0 ? -3f : 3f, 0f, 3f);

    static GameManager.Level BuildLevel(Transform world, string name, Vector3 origin, int targets, float scoreFactor)
    {
        // TargetSpot places targets 1–8 on a radius-11 ring in 45° steps. Target1 is at (0, 0, 11)
        // and Target3 at (11, 0, 0). Later targets alternate between (-3, 0, 3) and (3, 0, 3).
        GameManager.Level level = LevelData(name, scoreFactor);
        Transform root = Child(world, name).transform;
        root.position = origin;
        level.levelParent = Child(root, "Targets");
        for (int i = 0; i < targets; i++)
            BuildTarget(level.levelParent.transform, "Target" + (i + 1), TargetSpot(i), 10f + 5f * (i % 3), false);

        level.levelStaticObjectsParent = Child(root, "Edges");
        // Four invisible walls at ±28, each 60 long and 2 thick, enclose the map. Each wall's name
        // is also its tag.
        Edge(level.levelStaticObjectsParent.transform, "TopEdge", new Vector3(0, 1, 28), new Vector3(60, 2, 2));
        Edge(level.levelStaticObjectsParent.transform, "BottomEdge", new Vector3(0, 1, -28), new Vector3(60, 2, 2));
        Edge(level.levelStaticObjectsParent.transform, "LeftEdge", new Vector3(-28, 1, 0), new Vector3(2, 2, 60));
        Edge(level.levelStaticObjectsParent.transform, "RightEdge", new Vector3(28, 1, 0), new Vector3(2, 2, 60));

        level.spawnPointParent = Child(root, "SpawnPoints").transform;
        // Eight spawn points lie on a radius-18 ring in the same 45° directions as the target
        // ring, each facing the centre. SpawnPoint i therefore looks at Target i, 7 units ahead.
        for (int i = 0; i < 8; i++)
        {
            Vector3 dir = Quaternion.Euler(0f, 45f * i, 0f) * Vector3.forward;
            Transform point = Child(level.spawnPointParent, "SpawnPoint" + (i + 1)).transform;
            point.localPosition = dir * 18f;
            point.rotation = Quaternion.LookRotation(-dir);
        }
        // Two menu camera spots: 4 units behind the centre, and (6, 0, 6).
        level.cameraMenuPositionParent = Child(root, "CameraMenuPositions").transform;
        Child(level.cameraMenuPositionParent, "CameraMenuPosition1").transform.localPosition = new Vector3(0, 0, -4);
        Child(level.cameraMenuPositionParent, "CameraMenuPosition2").transform.localPosition = new Vector3(6, 0, 6);
        return level;
    }

    // The Classic map (Level5) also holds a field of objects 3 units apart, clear of its ring: enough
    // for five snakes' loops through a 30 s round.
    static void AddObjectField(GameManager.Level level)
    {
        // n starts at the ring count (8), so the new targets are named Target9 onwards and their
        // eat scores continue the 10/15/20 cycle.
        int ring = level.levelParent.transform.childCount, n = ring;
        for (int x = 0; x < 12; x++)
            for (int z = 0; z < 12; z++)
            {
                // A 12 × 12 grid with 3-unit spacing from -16.5 to 16.5 (3 × 11 − 16.5 = 16.5),
                // centred on the level.
                Vector3 spot = new Vector3(3f * x - 16.5f, 0f, 3f * z - 16.5f);
                // Grid spots within 2 units of a ring target are skipped. For Target1 at (0, 0,
                // 11), the spot (1.5, 0, 10.5) is 1.58 away and is dropped.
                if (Enumerable.Range(0, ring).Any(i => Vector3.Distance(TargetSpot(i), spot) < 2f))
                    continue;
                BuildTarget(level.levelParent.transform, "Target" + (n + 1), spot, 10f + 5f * (n % 3), false);
                n++;
            }
    }

    static Target BuildTarget(Transform parent, string name, Vector3 position, float eatScore, bool tutorial)
    {
        GameObject go = Child(parent, name);
        // The tag and layer must match gm.targetLayer's layer for the snakes to find targets.
        go.tag = "Target";
        go.layer = TargetLayer;
        // The unit cube scaled by 1.5 is 1.5 tall, so lifting it by half that (0.75) rests it on
        // the ground.
        go.transform.localPosition = position + new Vector3(0f, 0.75f, 0f);
        go.transform.localScale = Vector3.one * 1.5f;
        Renderer(go, new Color(0.8f, 0.8f, 0.8f));
        go.AddComponent<BoxCollider>();
        // Freezing every axis keeps physics from moving the target while its collider still takes
        // part in contacts.
        go.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        Target target = go.AddComponent<Target>();
        target.eatScore = eatScore;
        target.isTutorialTarget = tutorial;
        return target;
    }

    static void Edge(Transform parent, string tag, Vector3 position, Vector3 size)
    {
        GameObject go = Child(parent, tag);
        go.tag = tag;
        go.layer = LayerMask.NameToLayer("Edge");
        go.transform.localPosition = position;
        // Walls have a collider but no renderer, so they block without being drawn.
        go.AddComponent<BoxCollider>().size = size;
    }

    static TutorialLines BuildTutorial(GameObject root)
    {
        // The tutorial sits at x = −400, clear of Level1, whose walls stop at ±28.
        root.transform.position = new Vector3(-400f, 0f, 0f);
        GameObject linesGo = Child(root.transform, "TutorialLines");
        linesGo.transform.localPosition = new Vector3(0f, 0.5f, -3f);
        // A 10 × 4 × 1 trigger at z = −3 spans the straight path from the spawn point (z = −14) to
        // the first target (z = 5).
        BoxCollider pause = linesGo.AddComponent<BoxCollider>();
        pause.isTrigger = true;
        pause.size = new Vector3(10f, 4f, 1f);
        TutorialLines lines = linesGo.AddComponent<TutorialLines>();
        lines.spawnPoint = Child(root.transform, "SpawnPoint").transform;
        lines.spawnPoint.localPosition = new Vector3(0f, 0f, -14f);
        lines.targetIndicator = Child(root.transform, "TargetIndicator").transform;
        lines.targetIndicator.localPosition = new Vector3(0f, 3f, 5f);
        // Both tutorial targets score 10 and carry the tutorial flag.
        lines.targetArray = new[]
        {
            BuildTarget(root.transform, "TutorialTarget1", new Vector3(0, 0, 5), 10f, true),
            BuildTarget(root.transform, "TutorialTarget2", new Vector3(9.5f, 0, -1.5f), 10f, true),
        };
        // The ghost shows the loop; its animation clip is missing art, so `call` plays its events.
        GameObject ghost = Child(root.transform, "Ghost");
        // Deactivated before the snake is built under it, so the ghost's components wait until the
        // ghost object is activated.
        ghost.SetActive(false);
        Snake ghostSnake = BuildSnake(ghost.transform, false, true);
        ghostSnake.gameObject.name = "GhostSnake";
        lines.ghost = ghost;
        // The Animator is added without a controller or clip.
        lines.ghostAnimator = ghostSnake.gameObject.AddComponent<Animator>();
        return lines;
    }

    // A snake: root (body parts are spawned under it), the Snake object first, the loop mesh object.
    static Snake BuildSnake(Transform root, bool ai, bool ghost = false)
    {
        // Children of root keep this order: Snake first, then MeshCollider, then PointTrigger on
        // AI snakes.
        GameObject go = Child(root, "Snake");
        go.layer = SnakeLayer;
        Rigidbody body = go.AddComponent<Rigidbody>();
        // Y position and all rotation are frozen for physics. Collisions can push the head along
        // the ground but cannot lift or spin it.
        body.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
        SphereCollider collider = go.AddComponent<SphereCollider>();
        collider.radius = 0.5f;
        Snake snake = go.AddComponent<Snake>();
        snake.isGhost = ghost;
        snake.thisCollider = collider;
        snake.headParent = Child(go.transform, "HeadParent").transform;
        snake.headModelParent = Child(snake.headParent, "HeadModelParent").transform;
        snake.headCube1Renderer = Renderer(Child(snake.headParent, "HeadCube"), Color.white);
        GameObject trigger = Child(go.transform, "HeadTrigger");
        trigger.tag = "HeadTrigger";
        trigger.layer = LayerMask.NameToLayer("HeadTrigger");
        SphereCollider triggerCollider = trigger.AddComponent<SphereCollider>();
        triggerCollider.isTrigger = true;
        // The head trigger (radius 0.45) sits just inside the 0.5 body collider.
        triggerCollider.radius = 0.45f;
        trigger.AddComponent<HeadTrigger>();
        snake.headTriggerCollider = triggerCollider;
        snake.nameText = Child(go.transform, "NameText").AddComponent<TextMeshPro>();
        snake.scoreText = Child(go.transform, "ScoreText").AddComponent<TextMeshPro>();
        snake.badgeSpriteRenderer = Child(go.transform, "Badge").AddComponent<SpriteRenderer>();
        snake.goldCrown = Renderer(Child(go.transform, "GoldCrown"), Color.yellow).gameObject;
        snake.silverCrown = Renderer(Child(go.transform, "SilverCrown"), Color.grey).gameObject;
        snake.bronzeCrown = Renderer(Child(go.transform, "BronzeCrown"), new Color(0.8f, 0.5f, 0.2f)).gameObject;
        snake.skullIcon = Child(go.transform, "SkullIcon");

        // The loop object is a sibling of Snake, not a child, so it does not follow the moving
        // head.
        GameObject loop = Child(root, "MeshCollider");
        loop.AddComponent<MeshFilter>();
        snake.meshColliderRenderer = loop.AddComponent<MeshRenderer>();
        snake.meshCollider = loop.AddComponent<MeshCollider>();
        // With its collider off, the ghost's loop collides with nothing.
        snake.meshCollider.enabled = !ghost;
        loop.AddComponent<MeshColliderDetector>();

        // AI snakes get a Brain that decides every 0.5 s and a radius-1 trigger beside the Snake
        // object. The player's snake gets the controller, and the ghost gets neither.
        if (ai)
        {
            Brain brain = go.AddComponent<Brain>();
            brain.ownerSnake = snake;
            brain.movementDecisionTimer = 0.5f;
            SphereCollider point = Child(root, "PointTrigger").AddComponent<SphereCollider>();
            point.isTrigger = true;
            point.radius = 1f;
            brain.pointTrigger = point;
        }
        else if (!ghost)
            go.AddComponent<PlayerController>().playerSnake = snake;
        return snake;
    }

    // ---- prefabs (the templates the pools copy) ----

    static PoolManager.ObjectPool Pool(string name, GameObject prefab, int size)
    {
        return new PoolManager.ObjectPool { poolName = name, prefab = prefab, size = size };
    }

    // A prefab asset, out of the scene. UI items are active, so their copies wake when the pool
    // makes them (they are spawned into panels that may be hidden); copies of the other templates
    // (snake, body part, particle, head models) wake when spawned.
    static GameObject Prefab(string name, bool ui = false)
    {
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.SetActive(ui);
        return Host.MakePrefab(go);
    }

    static GameObject BodyPartPrefab()
    {
        // The tag and layer match gm.snakeBodyLayer. The shared cube mesh is set on the filter.
        GameObject go = Prefab("BodyPart");
        go.tag = "BodyPart";
        go.layer = BodyPartLayer;
        SnakeBody body = go.AddComponent<SnakeBody>();
        body.thisMeshFilter = go.AddComponent<MeshFilter>();
        body.thisMeshFilter.sharedMesh = cube;
        body.skinCubeRenderer = go.AddComponent<MeshRenderer>();
        go.AddComponent<BoxCollider>();
        return go;
    }

    static GameObject SnakePrefab()
    {
        // The AI prefab root is inactive, and its snake is built with ai set, so every pool copy
        // carries a Brain.
        GameObject go = Prefab("AISnake");
        BuildSnake(go.transform, true);
        return go;
    }

    static GameObject TextPrefab(string name)
    {
        GameObject go = Prefab(name, true);
        go.AddComponent<TextMeshProUGUI>();
        return go;
    }

    static GameObject ArrowPrefab()
    {
        GameObject go = Prefab("SnakeArrowIndicator", true);
        go.AddComponent<Image>();
        Child(go.transform, "Name", true).AddComponent<TextMeshProUGUI>();
        Child(go.transform, "Crown", true).AddComponent<Image>();
        // The indicator is added after its Name and Crown children exist.
        SnakeArrowIndicator arrow = go.AddComponent<SnakeArrowIndicator>();
        arrow.goldCrownSprite = new Sprite("goldCrown");
        arrow.silverCrownSprite = new Sprite("silverCrown");
        arrow.bronzeCrownSprite = new Sprite("bronzeCrown");
        return go;
    }

    static GameObject UiPrefab<T>(string name) where T : Component
    {
        GameObject go = Prefab(name, true);
        // Fill gives the prefab blank children for its empty references, so every pool copy
        // carries them.
        Fill(go.AddComponent<T>());
        return go;
    }

    static GameObject ParticlePrefab()
    {
        GameObject go = Prefab("TargetParticle");
        go.AddComponent<ParticleSystem>();
        // Two particle systems: one on the prefab root and one on its Light child.
        Child(go.transform, "Light").AddComponent<ParticleSystem>();
        return go;
    }

    // ---- UI ----

    static void BuildUi(UIManager ui, GameManager gm, Transform canvas, GameObject chooseColor)
    {
        canvas.gameObject.AddComponent<Canvas>();
        ((RectTransform)canvas).sizeDelta = new Vector2(1080f, 1920f);

        // Each panel's setup runs before Fill, so the references it builds are kept and Fill only
        // creates what is still empty.
        ui.firstPanel = AddPanel<FirstPanel>(canvas, Panel.Type.First);
        ui.mainPanel = AddPanel<MainPanel>(canvas, Panel.Type.Main, p =>
        {
            p.gameObject.AddComponent<SetPanelBounds>();
            p.settingsPopup = Ui(p.transform, "SettingsPopup");
            // The settings pop-up starts hidden inside the main panel.
            p.settingsPopup.SetActive(false);
            p.vibrationToggle = Widget<Toggle>(Ui(p.settingsPopup.transform, "Vibration").transform, "VibrationToggle");
            p.leaderboardButton = Widget<Button>(p.settingsPopup.transform, "LeaderboardButton");
            p.restoreIAPButton = Widget<Button>(p.settingsPopup.transform, "RestoreIAPButton");
            p.settingsPopupExitButton = Widget<Button>(p.settingsPopup.transform, "SettingsPopupExitButton");
            p.startBiggerAdIconAndroidSprite = new Sprite("startBiggerAndroid");
            // ChooseSkin lives on the world object chooseColor, not in the canvas.
            p.chooseSkin = BuildChooseSkin(chooseColor);
        });
        ui.selectModePanel = AddPanel<SelectModePanel>(canvas, Panel.Type.SelectMode, p =>
        {
            p.buttonParentTransformArray = new Transform[3];
            for (int i = 0; i < 3; i++)
                p.buttonParentTransformArray[i] = Ui(p.transform, "Slot" + (i + 1)).transform;
        });
        ui.gamePanel = AddPanel<GamePanel>(canvas, Panel.Type.Game, p =>
        {
            p.controlsInfo = Ui(p.transform, "ControlsInfo");
            p.controlsAnimationCanvasGroup = Ui(p.controlsInfo.transform, "ControlsAnimation").AddComponent<CanvasGroup>();
            p.warningTimeParentRectTransform = Ui(p.transform, "WarningTime").GetComponent<RectTransform>();
            p.warningTimeImage = Widget<Image>(p.warningTimeParentRectTransform, "WarningTimeImage");
            p.warningTimeImage.gameObject.AddComponent<Animator>();
            p.classicTimerObject = Ui(p.transform, "ClassicTimer");
            p.classicTimerRectTransform = (RectTransform)p.classicTimerObject.transform;
            p.classicTimerText = Widget<TextMeshProUGUI>(p.classicTimerObject.transform, "ClassicTimerText");
            p.leaderboard = Ui(p.transform, "Leaderboard").transform;
            // Each slot's Transform and RectTransform are the same object, so both arrays point at
            // the eight slots.
            p.leaderboardPositionArray = Slots(p.leaderboard, out p.leaderboardPositionRectTransformArray, out p.leaderboardSkullRectTransformArray);
            // The arrows wake when spawned, before the game panel shows: their holder is always shown.
            p.snakeArrowIndicators = Ui(p.transform.parent, "SnakeArrowIndicators").transform;
        });
        ui.timeOutPanel = AddPanel<TimeOutPanel>(canvas, Panel.Type.TimeOut, p =>
        {
            p.buttonsRectTransform = Ui(p.transform, "Buttons").GetComponent<RectTransform>();
            p.nextLevelButtonsObject = Ui(p.buttonsRectTransform, "NextLevelButtons");
            p.nextLevelButtonsContainerRectTransform = Ui(p.nextLevelButtonsObject.transform, "Container").GetComponent<RectTransform>();
            p.nextLevelButton = Widget<Button>(p.nextLevelButtonsContainerRectTransform, "NextLevelButton");
            p.nextLevelText = Widget<TextMeshProUGUI>(p.nextLevelButton.transform, "NextLevelText");
            p.giveUpButton = Widget<Button>(p.nextLevelButtonsContainerRectTransform, "GiveUpButton");
            p.menuButtonsObject = Ui(p.buttonsRectTransform, "MenuButtons");
            p.menuButton = Widget<Button>(p.menuButtonsObject.transform, "MenuButton");
            p.retryFreeModeButton = Widget<Button>(p.menuButtonsObject.transform, "RetryButton");
            p.claimBadgeButton = Widget<Button>(p.buttonsRectTransform, "ClaimBadgeButton");
            p.claimBadgeRectTransform = (RectTransform)p.claimBadgeButton.transform;
            p.badgeNameText = Widget<TextMeshProUGUI>(p.claimBadgeButton.transform, "BadgeNameText");
            p.leaderboard = Ui(p.transform, "Leaderboard");
            p.leaderboardParentRectTransform = (RectTransform)p.leaderboard.transform;
            // The slot rect array is discarded; only the slots and skulls are kept.
            p.leaderboardPositionArray = Slots(p.leaderboardParentRectTransform, out _, out p.leaderboardSkullRectTransformArray);
            p.gainedCoinText = Label<TextMeshProUGUI>(p.transform, "GainedCoinText", "+0\nCoins"); // the code keeps line 2
        });
        ui.revivePanel = AddPanel<RevivePanel>(canvas, Panel.Type.Revive);
        ui.versusPanel = AddPanel<VersusPanel>(canvas, Panel.Type.Versus);
        ui.skinsPanel = AddPanel<SkinsPanel>(canvas, Panel.Type.Skins, p =>
        {
            p.scrollSnap = Ui(p.transform, "ScrollSnap").AddComponent<HorizontalScrollSnap>();
            gm.skinsParent = Ui(p.scrollSnap.transform, "Content").transform;
            BuildSkins(gm.skinsParent);
            // Pages follow the order of the skin cards, so `swipe 0` shows the default skin and
            // `swipe 1` the level skin, following BuildSkins.
            p.scrollSnap.ChildObjects = new GameObject[gm.skinsParent.childCount];
            for (int i = 0; i < gm.skinsParent.childCount; i++)
                p.scrollSnap.ChildObjects[i] = gm.skinsParent.GetChild(i).gameObject;
            // A page change calls ViewSkin with the new page.
            p.scrollSnap.OnSelectionPageChangedEvent.AddListener(p.ViewSkin);
            p.changeColorPanel = Ui(p.transform, "ChangeColorPanel");
            p.changeColor = p.changeColorPanel.AddComponent<ChangeColor>();
            Fill(p.changeColor);
            p.descriptionPanel = Ui(p.transform, "DescriptionPanel");
            p.descriptionText = Widget<TextMeshProUGUI>(p.descriptionPanel.transform, "DescriptionText");
            p.watchAdCooldownPanel = Ui(p.transform, "WatchAdCooldownPanel");
            p.cooldownText = Widget<TextMeshProUGUI>(p.watchAdCooldownPanel.transform, "CooldownText");
            p.unlockWithCoinButton = Widget<Button>(p.transform, "UnlockWithCoinButton");
            p.unlockWithCoinText = Widget<TextMeshProUGUI>(p.unlockWithCoinButton.transform, "UnlockWithCoinText");
            // An image label gets its text on a child named Text.
            p.notEnoughCoinsImage = Label<Image>(p.transform, "NotEnoughCoinsImage", "Not enough coins!");
            p.failedToLoadImage = Label<Image>(p.transform, "FailedToLoadImage", "The ad failed to load.");
        });
        ui.skinUnlockPanel = AddPanel<SkinUnlockPanel>(canvas, Panel.Type.SkinUnlock);
        ui.offerSkinPanel = AddPanel<OfferSkinPanel>(canvas, Panel.Type.OfferSkin);
        // Always shown as a pop-up, so Program's Tap refuses widgets under other panels while it
        // is on top.
        ui.ratePanel = AddPanel<RatePanel>(canvas, Panel.Type.Rate, p => p.isAlwaysPopup = true);
        ui.rewardedNotificationPanel = AddPanel<RewardedNotificationPanel>(canvas, Panel.Type.RewardedNotification);
        ui.tutorialPanel = AddPanel<TutorialPanel>(canvas, Panel.Type.Tutorial, p =>
        {
            p.controlsAnimationCanvasGroup = Ui(p.transform, "ControlsInfo").AddComponent<CanvasGroup>();
            p.controlsAnimationCanvasGroup.gameObject.SetActive(false);
            p.skipTutorialButton = Widget<Button>(p.transform, "SkipTutorialButton");
            p.skipTutorialButton.gameObject.SetActive(false);
            // gm.tutorialLines was set in Build before BuildUi runs. Without that, this line would
            // throw.
            gm.tutorialLines.skipButton = p.skipTutorialButton.gameObject;
            gm.tutorialControls = Ui(p.transform, "TutorialControls").AddComponent<TutorialControls>();
            p.tutorialEatText = Label<TextMeshProUGUI>(p.transform, "TutorialEatText", "Draw a loop around the object to eat it!");
            p.tutorialEatText.gameObject.SetActive(false);
            p.tutorialFinishText = Label<Transform>(p.transform, "TutorialFinishText", "Well done!");
            p.tutorialFinishText.gameObject.SetActive(false);
        });
        // Panel types with no script of their own use the plain Panel.
        ui.screenshotPanel = AddPanel<Panel>(canvas, Panel.Type.Screenshot);
        ui.connectionLostPanel = AddPanel<Panel>(canvas, Panel.Type.ConnectionLost);
        ui.lockUIPanel = AddPanel<Panel>(canvas, Panel.Type.LockUI);
        ui.emptyPanel = AddPanel<Panel>(canvas, Panel.Type.Empty);

        // Built last, so the config tool is the canvas's final child.
        BuildConfigTool(canvas);
    }

    static T AddPanel<T>(Transform canvas, Panel.Type type, Action<T> setup = null) where T : Panel
    {
        // The name is the type followed by "Panel", for example "MainPanel".
        GameObject go = Ui(canvas, type + "Panel");
        // Deactivated on its own, so the panel stays inactive when the canvas root is activated at
        // the end of Build.
        go.SetActive(false);
        T panel = go.AddComponent<T>();
        panel.panelType = type;
        if (setup != null) setup(panel);
        Fill(panel);
        return panel;
    }

    // Eight leaderboard slots, each with its skull icon.
    static Transform[] Slots(Transform parent, out RectTransform[] slotRects, out RectTransform[] skulls)
    {
        // Eight slots, each with a hidden Skull image.
        var slots = new Transform[8];
        slotRects = new RectTransform[8];
        skulls = new RectTransform[8];
        for (int i = 0; i < 8; i++)
        {
            slots[i] = slotRects[i] = (RectTransform)Ui(parent, "Position" + (i + 1)).transform;
            skulls[i] = (RectTransform)Widget<Image>(slots[i], "Skull").transform;
            skulls[i].gameObject.SetActive(false);
        }
        return slots;
    }

    static ChooseSkin BuildChooseSkin(GameObject chooseColor)
    {
        ChooseSkin choose = chooseColor.AddComponent<ChooseSkin>();
        choose.modelParent = Child(chooseColor.transform, "ModelParent").transform;
        choose.bodyPartMeshRendererList = new List<MeshRenderer>();
        choose.bodyPartMeshFilterList = new List<MeshFilter>();
        // Three body parts trail behind the model at z = −1, −2 and −3. The renderer list and the
        // filter list share indexes.
        for (int i = 0; i < 3; i++)
        {
            MeshRenderer part = Renderer(Child(chooseColor.transform, "BodyPart" + (i + 1)), Color.white);
            part.transform.localPosition = new Vector3(0f, 0f, -1f - i);
            choose.bodyPartMeshRendererList.Add(part);
            choose.bodyPartMeshFilterList.Add(part.GetComponent<MeshFilter>());
        }
        return choose;
    }

    // A default skin and locked skins covering every unlock rule the code checks.
    static void BuildSkins(Transform parent)
    {
        // Thirteen skins, and their order sets the scroll pages. Only the default is unlocked.
        // Each of the others sets one unlock rule field.
        Skin(parent, "default", "Classic", "Your first snake.", "", new Color(0.2f, 0.6f, 1f), s => s.isDefaultSkin = true);
        Skin(parent, "level", "Climber", "Reach level 2 in Elimination.", "You reached level 2!", new Color(0.6f, 0.3f, 0.9f), s => s.bestLevel = 2);
        Skin(parent, "wins", "Duelist", "Win a head-to-head duel.", "You won a duel!", new Color(0.9f, 0.2f, 0.2f), s => s.totalWinsCount = 1);
        Skin(parent, "classic", "Crowned", "Win a Classic match.", "You won a Classic match!", new Color(1f, 0.8f, 0.1f), s => s.totalWinsInClassicMode = 1);
        Skin(parent, "solo", "Wrecker", "Destroy 50% of a Solo Run map.", "You destroyed half the map!", new Color(0.4f, 0.8f, 0.8f), s => s.soloModePercentage = 50f);
        Skin(parent, "badge", "Collector", "Claim a badge.", "You claimed a badge!", new Color(0.9f, 0.5f, 0.7f), s => s.claimBadgeCount = 1);
        Skin(parent, "days", "Regular", "Come back on 2 more days.", "You came back!", new Color(0.5f, 0.5f, 0.5f), s => s.gameOpenedDaysCount = 2);
        Skin(parent, "watchad", "Viewer", "Watch an ad.", "Thanks for watching!", new Color(0.3f, 0.3f, 0.9f), s => { s.watchAdCount = 1; s.watchAdCooldown = 1; });
        Skin(parent, "coins", "Golden", "Unlock with coins.", "Bought with coins!", new Color(0.9f, 0.7f, 0.2f), s => { s.canUnlockWithCoin = true; s.coinCountToUnlock = 300; });
        Skin(parent, "facebook", "Liker", "Like us on Facebook.", "Thanks for the like!", new Color(0.2f, 0.3f, 0.7f), s => s.isFacebookSkin = true);
        Skin(parent, "twitter", "Tweeter", "Follow us on Twitter.", "Thanks for following!", new Color(0.3f, 0.7f, 1f), s => s.isTwitterSkin = true);
        Skin(parent, "youtube", "Streamer", "Subscribe on YouTube.", "Thanks for subscribing!", new Color(1f, 0.1f, 0.1f), s => s.isYoutubeSkin = true);
        Skin(parent, "instagram", "Snapper", "Follow us on Instagram.", "Thanks for following!", new Color(0.8f, 0.3f, 0.6f), s => s.isInstagramSkin = true);
    }

    static void Skin(Transform parent, string uuid, string title, string description, string info, Color color, Action<SkinController> rule)
    {
        // The card is named Skin_ followed by the uuid, for example "Skin_coins".
        GameObject card = Ui(parent, "Skin_" + uuid);
        SkinController skin = card.AddComponent<SkinController>();
        skin.UUID = uuid;
        skin.description = description;
        skin.unlockedInfo = info;
        skin.cubeMesh = cube;
        skin.properties = Properties(color);
        // Each skin's head is a separate inactive prefab whose Model child is coloured like the
        // skin.
        GameObject head = Prefab("Head_" + uuid);
        Renderer(Child(head.transform, "Model"), color);
        skin.headModel = head;
        rule(skin);
        // Runs after rule, so isDefaultSkin is already set, and only the default skin starts
        // unlocked.
        skin.isLocked = !skin.isDefaultSkin;
        Fill(skin);
        // The title text object is created by Fill, so this line must stay after it.
        skin.skinTitleText.text = title;
    }

    static GameManager.SnakeProperties Properties(Color color)
    {
        // Derived colours scale every channel, alpha included. (0.2, 0.6, 1, 1) × 0.8 gives (0.16,
        // 0.48, 0.8, 0.8) for the loop material.
        return new GameManager.SnakeProperties
        {
            skinControllerSprite = new Sprite("skin"), snakeMaterial = Material(color), meshColliderMaterial = Material(color * 0.8f),
            targetEatMaterial = Material(color), leaderboardFrontColor = color, leaderboardBottomColor = color * 0.7f,
            explosionLightParticle = color, explosionDarkParticle = color * 0.6f,
        };
    }

    static void BuildConfigTool(Transform canvas)
    {
        GameObject go = Ui(canvas, "Config");
        ConfigManager config = go.AddComponent<ConfigManager>();
        config.showConfigButton = Widget<Button>(go.transform, "ShowConfigButton");
        config.hideConfigButton = Widget<Button>(go.transform, "HideConfigButton");
        // Only the show button starts visible; the hide button and the runtime panels are hidden.
        config.hideConfigButton.gameObject.SetActive(false);
        config.runtimePanels = Ui(go.transform, "RuntimePanels");
        config.runtimePanels.SetActive(false);
        Transform panels = config.runtimePanels.transform;
        config.runtimeHierarchy = Ui(panels, "RuntimeHierarchy").AddComponent<RuntimeHierarchy>();
        config.runtimeInspector = Ui(panels, "RuntimeInspector").AddComponent<RuntimeInspector>();
        config.hierarchyButton = Widget<Button>(panels, "HierarchyButton");
        config.inspectorButton = Widget<Button>(panels, "InspectorButton");
        config.configsButton = Widget<Button>(panels, "ConfigsButton");
        // Buttons the scene wires to the tool's public methods.
        Widget<Button>(panels, "SaveConfigsButton").onClick.AddListener(config.SaveConfigs);
        Widget<Button>(panels, "LoadConfigsButton").onClick.AddListener(config.LoadConfigs);
        Widget<Button>(panels, "LoadDefaultsButton").onClick.AddListener(config.LoadDefaultComponentFields);
        Text fps = Widget<Text>(panels, "FPSCounter");
        // The counter writes to the legacy Text on its own object.
        fps.gameObject.AddComponent<FPSCounter>().fpsText = fps;
        ConfigValue value = Ui(panels, "ConfigValue").AddComponent<ConfigValue>();
        // Fill creates defaultButton, so the listener must come after it.
        Fill(value);
        value.defaultButton.onClick.AddListener(value.LoadDefaultValue);
    }

    // ---- building blocks ----

    static GameObject Root(string name, bool ui = false)
    {
        // UI roots get a RectTransform at creation. Every root starts inactive and is recorded in
        // Roots.
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        go.SetActive(false);
        Roots.Add(go);
        return go;
    }

    // A child is parented before any component is added, so its scripts wait for the activation.
    static GameObject Child(Transform parent, string name, bool ui = false)
    {
        GameObject go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        // false keeps local values, so a new child sits exactly at its parent's position, rotation
        // and scale.
        go.transform.SetParent(parent, false);
        return go;
    }

    static GameObject Ui(Transform parent, string name) => Child(parent, name, true);

    static T Widget<T>(Transform parent, string name) where T : Component => (T)Widget(typeof(T), parent, name);

    static Component Widget(Type type, Transform parent, string name)
    {
        GameObject go = Ui(parent, name);
        // Buttons and toggles get an Image first, used as their target graphic.
        if (type == typeof(Button) || type == typeof(Toggle))
        {
            Image image = go.AddComponent<Image>();
            var selectable = (Selectable)go.AddComponent(type);
            selectable.targetGraphic = image;
            return selectable;
        }
        // TMP_Text is abstract, so the UI subclass is added in its place.
        if (type == typeof(TMP_Text)) type = typeof(TextMeshProUGUI);
        return go.AddComponent(type);
    }

    // A widget showing a fixed text (on itself or, for an image or a holder, on a child).
    static T Label<T>(Transform parent, string name, string text) where T : Component
    {
        // Asking for a Transform gives a plain UI holder. Any other type gives a widget of that
        // kind.
        T widget = typeof(T) == typeof(Transform) ? (T)(Component)Ui(parent, name).transform : Widget<T>(parent, name);
        // A text widget shows the text itself; anything else gets a child named Text.
        TMP_Text label = widget as TMP_Text ?? Widget<TextMeshProUGUI>(widget.transform, "Text");
        label.text = text;
        return widget;
    }

    static MeshRenderer Renderer(GameObject go, Color color)
    {
        // The mesh is shared; every call makes a new material.
        go.AddComponent<MeshFilter>().sharedMesh = cube;
        MeshRenderer renderer = go.AddComponent<MeshRenderer>();
        renderer.sharedMaterial = Material(color);
        return renderer;
    }

    /// <summary>
    /// A new Material on each call, so changing one renderer's colour leaves the others unchanged.
    /// </summary>
    static Material Material(Color color) => new Material(shader) { color = color };

    // For each still-empty serialized reference of a shown-only kind (objects, transforms, UI
    // widgets, particles), a blank child named after the field is created and assigned.
    public static void Fill(Component component)
    {
        Transform parent = component.transform;
        // Walks the class chain up to, but not including, MonoBehaviour. DeclaredOnly visits each
        // field once at its declaring class and reaches the private fields of base classes.
        for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                // Only fields Unity would serialize are filled: public or [SerializeField], and
                // not [NonSerialized]. [HideInInspector] fields are skipped as well.
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(HideInInspector), false))
                    continue;
                // The engine's null comparison treats a destroyed object as empty, so only
                // references that are truly set are kept.
                if (f.GetValue(component) is UnityEngine.Object existing && existing != null)
                    continue;
                Type type = f.FieldType;
                // The child is named after the field with its first letter capitalised:
                // settingsPopup becomes "SettingsPopup".
                string name = char.ToUpperInvariant(f.Name[0]) + f.Name.Substring(1);
                // Under a RectTransform the blank children are UI objects as well.
                bool ui = parent is RectTransform;
                if (type == typeof(GameObject))
                    f.SetValue(component, Child(parent, name, ui));
                else if (type == typeof(Transform) || type == typeof(RectTransform))
                    f.SetValue(component, Child(parent, name, ui).transform);
                else if (typeof(Component).IsAssignableFrom(type) && IsShownOnly(type))
                    f.SetValue(component, Widget(type, parent, name));
            }
        }
    }

    static bool IsShownOnly(Type type)
    {
        // Any TMP_Text subclass counts, through IsAssignableFrom.
        return type == typeof(Image) || type == typeof(Text) || type == typeof(Button) || type == typeof(Toggle)
            || type == typeof(InputField) || typeof(TMP_Text).IsAssignableFrom(type) || type == typeof(TMP_InputField)
            || type == typeof(CanvasGroup) || type == typeof(ParticleSystem) || type == typeof(MeshRenderer)
            || type == typeof(SpriteRenderer);
    }

    static Mesh CubeMesh()
    {
        var mesh = new Mesh { name = "Cube" };
        var v = new Vector3[8];
        for (int i = 0; i < 8; i++)
            v[i] = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
        mesh.vertices = v;
        // 36 indices form 12 triangles, two for each face.
        mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
        // Bounds span −0.5 to 0.5 on each axis.
        mesh.RecalculateBounds();
        return mesh;
    }
}
