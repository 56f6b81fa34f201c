/*
 * Drives one snake, either player-controlled or AI, whose head is followed by a list of pooled
 * SnakeBody segments. FixedUpdate moves those segments on a timer worked out from the level's
 * speed and scale. When the body crosses itself, CheckJointPoints records the crossing,
 * SetMeshPoints picks the body part orders that outline the enclosed loop, and DrawCollider
 * triangulates that outline into a mesh collider that fades out. Scores reported through
 * AddEatScore are batched for one frame, then Eat and LevelUp turn them into score, level, scale,
 * speed, extra segments and pop-up texts. Die, Respawn and the reset methods tear down and rebuild
 * the segments, and the stored DieReason decides what OnEnable resets next time.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class Snake : MonoBehaviour
{
    /// <summary>
    /// Non-null only on the player's snake, since Awake takes it from GetComponent. Many branches
    /// below use this null check to tell the player from an AI snake.
    /// </summary>
    public PlayerController pController;

    public int id;
    /// <summary>
    /// Also the number of normal body parts created on reset. Scale, speed and gap time all grow or
    /// shrink linearly with currentLevel - startLevel.
    /// </summary>
    public int currentLevel;
    public int score;
    public TextMeshPro nameText;
    public TextMeshPro scoreText;
    public MeshRenderer headCube1Renderer;
    public MeshRenderer meshColliderRenderer;
    public SpriteRenderer badgeSpriteRenderer;

    [HideInInspector]
    public Material snakeMaterial;

    [HideInInspector]
    public Material meshColliderMaterial;

    public Transform headParent;
    public Transform headModelParent;

    [HideInInspector]
    public Transform thisTransform;

    public MeshCollider meshCollider;

    //Crowns
    public GameObject goldCrown;
    public GameObject silverCrown;
    public GameObject bronzeCrown;
    public GameObject skullIcon;

    /// <summary>
    /// MeshFilter on the meshCollider object. DrawCollider writes the combined loop mesh into it,
    /// so the area is drawn as well as collided with.
    /// </summary>
    MeshFilter meshColliderFilter;
    public bool isDead;

    GameObject tempObject;

    public Collider thisCollider;
    public Collider headTriggerCollider;

    /// <summary>
    /// Ordered from the head backwards. Each part's myOrder is kept equal to its index here (see
    /// RemoveBodyPart and CreateNewBodyParts), because DrawCollider looks up bodyParts by the
    /// orders that SetMeshPoints produces.
    /// </summary>
    public List<SnakeBody> bodyParts = new List<SnakeBody>();

    public Brain enemyBrain;

    public string snakeName;
    Transform parentTransform;

    [HideInInspector]
    public SkinController equippedSkin;

    //settings
    [HideInInspector]
    public float currentGapTime;

    [HideInInspector]
    public float movementSpeed;
    [HideInInspector]
    public float gapOverTime;

    [HideInInspector]
    public float totalFreeModePercentage;

    [HideInInspector]
    public int defaultSkinPropertyIndex;


    /// <summary>
    /// Seconds left before Respawn rebuilds the snake. It counts down from
    /// gameConfig.respawnCooldown.
    /// </summary>
    float respawnTimer;
    /// <summary>
    /// Fractional count of body parts earned. Only its integer part is spent on each Eat; the
    /// remainder carries over to the next one.
    /// </summary>
    float bodyGainPoint;

    /// <summary>
    /// Reused on every drawn loop. mesh, mesh2 and mesh3 are three flat sheets at different
    /// heights, and combineMesh merges them for the collider.
    /// </summary>
    Triangulator tr;
    Mesh mesh;
    Mesh mesh2;
    Mesh mesh3;
    Mesh combineMesh;

    public bool isGhost;

    [HideInInspector]
    public bool isStartingFromRevive;
    [HideInInspector]
    public bool isSkippedLevel;

    Target ghostTarget;

    int eatenObjectCount;
    float gainFreeModePercentage;

    MeshRenderer goldCrownMeshRenderer;
    MeshRenderer silverCrownMeshRenderer;
    MeshRenderer bronzeCrownMeshRenderer;
    /// <summary>
    /// Shader float property used for fading the crowns and the loop mesh.
    /// </summary>
    string alphaString = "_Alpha";

    SkinController defaultSkin;

    SnakeArrowIndicator tempSnakeArrowIndicator;
    InGameLeaderboardItem tempLeaderboardItem;

    Transform headModel;
    Animator headAnimator;

    /// <summary>
    /// Final score of each AddEatScore call since the last drawn loop. DrawCollider clears it;
    /// LevelUp uses its length for acceleration, and GainScoreAnim uses it for pop-ups.
    /// </summary>
    List<int> eatScoreList = new List<int>();

    [HideInInspector]
    public GameManager.Level tempLevel;

    [System.Serializable]
    public class JointPoint
    {
        /// <summary>
        /// After CheckJointPoints, each entry in jointPointList holds two body orders, the smaller
        /// first. These are the two stretches of the body that meet at one crossing.
        /// </summary>
        public List<int> orderNumberList = new List<int>();
    }

    /// <summary>
    /// Score range, normalised to the first level's scoreFactor, over which a pop-up's font size
    /// scales from minFontSize to maxFontSize.
    /// </summary>
    float minGainScoreForScale = 5f;
    float maxGainScoreForScale = 100;

    /// <summary>
    /// At most this many pop-ups are shown per eat. Their spacing in time also shrinks as the count
    /// nears this limit.
    /// </summary>
    int scoreListLimit = 20;
    int minFontSize = 70;
    int maxFontSize = 200;
    int percentageFontSize = 130;

    /// <summary>
    /// Anchored start position of every gain pop-up. Each one starts fully transparent
    /// (whiteTransparentColor) and fades in.
    /// </summary>
    Vector3 gainScoreFirstPos = new Vector3(0, 150, 0);
    Color whiteTransparentColor = new Color(1, 1, 1, 0);

    public enum DieReason
    {
        GAME_FINISHED,
        REVIVE,
        NEXT_LEVEL,
        ELIMINATED
    }

    /// <summary>
    /// Kept from the last Die call that did not respawn, and read by OnEnable. Its default is
    /// GAME_FINISHED, the first enum member, so the first enable starts from zero score.
    /// </summary>
    public DieReason dieReason;

    void Awake()
    {
        thisTransform = transform;

        pController = GetComponent<PlayerController>();
        enemyBrain = GetComponent<Brain>();
        parentTransform = transform.parent;
        // The snake counts as dead until ResetValues has built its body, so FixedUpdate and the
        // crown methods skip it until then.
        isDead = true;

        meshColliderFilter = meshCollider.GetComponent<MeshFilter>();

        tr = new Triangulator();
        mesh = new Mesh();
        mesh2 = new Mesh();
        mesh3 = new Mesh();
        // Created once and cleared before each reuse, so drawing a loop allocates no new Mesh
        // objects.
        combineMesh = new Mesh();

        //Crowns
        goldCrownMeshRenderer = goldCrown.GetComponent<MeshRenderer>();
        silverCrownMeshRenderer = silverCrown.GetComponent<MeshRenderer>();
        bronzeCrownMeshRenderer = bronzeCrown.GetComponent<MeshRenderer>();

        // Ghost snakes are always given this skin in OnEnable. Find returns null if no skin in the
        // list is marked default.
        defaultSkin = GameManager.Instance.skinsList.Find(x => x.isDefaultSkin == true);
    }

    #region ResetFunctions

    private void OnEnable()
    {
        // Ghosts get the default skin before ResetValues, so the parts created there already carry
        // the ghost's material setup.
        if (isGhost)
            SetSnakeSkin(defaultSkin, 0);
        ResetValues(dieReason);
    }

    void ResetValues(DieReason dieReason)
    {
        // Disabling the object stops its coroutines. Clearing the handle lets AddEatScore start a
        // fresh EatCoroutine later.
        eatCoroutine = null;

        currentGapTime = 0;

        if (pController == null)
        {
            // For AI snakes, the spawn rotation set on the parent is moved onto headParent and the
            // parent is straightened. Heading is then carried only by headParent.
            headParent.localRotation = parentTransform.localRotation;
            parentTransform.localRotation = Quaternion.identity;
        }

        if (!isGhost)
            thisCollider.enabled = true;

        thisTransform.localPosition = Vector3.zero;

        meshCollider.transform.position = Vector3.zero;
        meshCollider.gameObject.SetActive(false);

        tempLevel = GameManager.Instance.GetCurrentLevel();
        // Buffer for OverlapSphereNonAlloc in CheckJointPoints. Two slots per possible level, e.g.
        // maxLevel 30 gives room for 60 hits.
        overlapColliderArray = new Collider[tempLevel.maxLevel * 2];

        goldCrownMeshRenderer.material.SetFloat(alphaString, 1);
        silverCrownMeshRenderer.material.SetFloat(alphaString, 1);
        bronzeCrownMeshRenderer.material.SetFloat(alphaString, 1);

        // Score is zeroed only after a finished game. A REVIVE keeps the score and only marks the
        // revive; other reasons leave both untouched.
        if (dieReason == DieReason.GAME_FINISHED)
        {
            isStartingFromRevive = false;
            score = 0;
        }
        else if (dieReason == DieReason.REVIVE)
        {
            isStartingFromRevive = true;
            if (!GameManager.Instance.IsInEliminationVersusMode())
                UIManager.Instance.gamePanel.StartRevivedTextAnim(snakeName, nameText.color);
        }

        eatenObjectCount = 0;
        totalFreeModePercentage = 0;

        // The old parts were already despawned in Die, so clearing only drops the stale
        // references.
        bodyParts.Clear();

        currentLevel = tempLevel.startLevel;
        // Scale must be set before the parts are created, because CreateNewBodyParts places each
        // part using thisTransform.localScale.
        SetScale();
        CreateNewBodyParts(0, currentLevel, 0);

        isDead = false;

        if (pController != null)
        {
            GameManager.Instance.cameraController.ChangeZoom(currentLevel);

            if (gainScoreCoroutine != null)
                StopCoroutine(gainScoreCoroutine);

            if (gainScoreCoroutine != null)
                StopCoroutine(gainScoreCoroutine);
        }

        for (int i = 0; i < thisTransform.childCount; i++)
        {
            thisTransform.GetChild(i).gameObject.SetActive(true);
        }

        // Speed must be set before gap time, since SetGapOverTime divides by movementSpeed.
        SetMovementSpeed();
        SetGapOverTime();

        DisableCrown();
        DisableSkull();

        if (!isGhost)
        {
            UpdateScoreText();
            // Runs as a coroutine so the badge is positioned one frame later, after the name text
            // has been laid out.
            StartCoroutine(SetBadge());

            // Free mode shows percentage pop-ups instead of a score, so the floating score text is
            // hidden there and in the tutorial.
            if (GameManager.Instance.gameType == GameManager.GameType.FREE_MODE || GameManager.Instance.gameState == GameManager.GameState.TUTORIAL)
                scoreText.gameObject.SetActive(false);
            else
                scoreText.gameObject.SetActive(true);
        }
    }

    public void GhostReset()
    {
        // Rebuilds the ghost from scratch at the player's current level, so its body length
        // matches the player's.
        for (int i = 0; i < bodyParts.Count; i++)
        {
            PoolManager.Instance.Despawn(GameManager.BodyPartPoolName, bodyParts[i].gameObject);
        }

        bodyParts.Clear();

        currentLevel = GameManager.Instance.player.currentLevel;
        SetScale();
        CreateNewBodyParts(0, currentLevel, 0);

        headTriggerCollider.enabled = true;
    }

    public void SetGhostTarget(Target target)
    {
        ghostTarget = target;
    }

    public void EatTargetWithGhost()
    {
        ghostTarget.EatWithGhost();

        // Turning the head trigger off after eating keeps the same ghost pass from eating again
        // until GhostReset enables it.
        headTriggerCollider.enabled = false;

        GameManager.Instance.tutorialLines.loopStartFinishCounter++;

        // Only the first completed ghost loop, while the tutorial is unfinished, opens the target
        // indicator and the tutorial texts.
        if (GameManager.Instance.tutorialLines.loopStartFinishCounter == 1 && !SaveManager.Instance.state.isTutorialFinished)
        {
            GameManager.Instance.tutorialLines.targetIndicator.gameObject.SetActive(true);

            UIManager.Instance.tutorialPanel.TutorialTextOpenAnim();
            UIManager.Instance.tutorialPanel.OpenControlsInfo();
        }
    }

    public void ResetTargetForGhost()
    {
        ghostTarget.ResetForGhost();
    }

    public void SetGhostScale()
    {
        for (int i = 0; i < bodyParts.Count; i++)
        {
            bodyParts[i].SetGhostScale();
        }
    }


    /// <summary>
    /// Unlike ResetValues, this keeps currentLevel, score, skin and speed, so a respawned snake
    /// comes back at the length and level it had when it died.
    /// </summary>
    void ResetValuesForRespawn()
    {
        for (int i = 0; i < thisTransform.childCount; i++)
        {
            thisTransform.GetChild(i).gameObject.SetActive(true);
        }

        eatCoroutine = null;

        currentGapTime = 0;

        thisTransform.localPosition = Vector3.zero;

        meshCollider.transform.position = Vector3.zero;
        meshCollider.gameObject.SetActive(false);

        bodyParts.Clear();
        CreateNewBodyParts(0, currentLevel, 0);
        SetScale();

        isDead = false;

        if (gainScoreCoroutine != null)
            StopCoroutine(gainScoreCoroutine);

        if (!isGhost)
            StartCoroutine(SetBadge());
    }
    #endregion

    void FixedUpdate()
    {
        // Ghosts move in any game state. Other snakes move only while alive during GAME or
        // TUTORIAL.
        if (isGhost || ((GameManager.Instance.gameState == GameManager.GameState.GAME || GameManager.Instance.gameState == GameManager.GameState.TUTORIAL) && !isDead))
        {
            currentGapTime += Time.deltaTime;

            // Each time gapOverTime passes, every part picks a new target position. For example,
            // with a gap of 0.2 s and a 0.02 s step, this happens about every tenth step.
            if (currentGapTime / gapOverTime > 1)
            {
                // Restarts at one step rather than zero, so the step that crossed the threshold
                // still counts toward the next gap.
                currentGapTime = Time.deltaTime;

                for (int i = 0; i < bodyParts.Count; i++)
                {
                    bodyParts[i].SetTargetPos();
                }
            }

            for (int i = 0; i < bodyParts.Count; i++)
            {
                // Parts move every physics step, toward the targets set at the last gap.
                bodyParts[i].CustomFixedUpdate(Time.deltaTime);
            }
        }
    }

    public void SetSnakeSkin(SkinController skinController, int defaultSkinPropertyIndex)
    {
        // The old head model must go back to the pool under the old equippedSkin UUID before
        // equippedSkin is replaced.
        if (headModel != null)
            SkinPoolManager.Instance.Despawn(equippedSkin.UUID, headModel.gameObject);

        equippedSkin = skinController;
        this.defaultSkinPropertyIndex = defaultSkinPropertyIndex;

        headModel = SkinPoolManager.Instance.Spawn(skinController.UUID, headModelParent).transform;
        headModel.localPosition = Vector3.zero;
        headModel.localScale = Vector3.one;
        headModel.localRotation = Quaternion.identity;

        headAnimator = headModel.GetComponentInChildren<Animator>();

        // Each call builds a new Material copy for the loop mesh, so the previous copy is
        // destroyed to avoid piling up instances.
        if (meshColliderMaterial != null)
            Destroy(meshColliderMaterial);

        if (skinController.isDefaultSkin)
        {
            headModel.GetChild(0).GetComponent<MeshRenderer>().material = GameManager.Instance.snakeProperties[defaultSkinPropertyIndex].snakeMaterial;

            meshColliderMaterial = new Material(GameManager.Instance.snakeProperties[defaultSkinPropertyIndex].meshColliderMaterial);
        }
        else
            meshColliderMaterial = new Material(equippedSkin.properties.meshColliderMaterial);

        // The shader fade speed is the inverse of the fade time used by DisableMeshCollider, e.g.
        // a 2 s fade gives 0.5.
        meshColliderMaterial.SetFloat("_FadeSpeed", 1 / GameManager.Instance.gameConfig.meshFadeOutTime);
        meshColliderRenderer.material = meshColliderMaterial;

        if (isGhost)
        {
            // Ghosts take the renderer's own material instance and leave the name and score
            // colours alone.
            snakeMaterial = headCube1Renderer.material;
        }
        else
        {
            if (skinController.isDefaultSkin)
            {
                snakeMaterial = GameManager.Instance.snakeProperties[defaultSkinPropertyIndex].snakeMaterial;

                nameText.color = GameManager.Instance.snakeProperties[defaultSkinPropertyIndex].targetEatMaterial.color;
            }
            else
            {
                snakeMaterial = equippedSkin.properties.snakeMaterial;

                nameText.color = equippedSkin.properties.targetEatMaterial.color;
            }

            // Score text always matches the name colour, which comes from the skin's
            // targetEatMaterial.
            scoreText.color = nameText.color;
        }

        // Parts already spawned are updated immediately. Parts spawned later presumably pick up
        // the skin through SnakeBody.
        for (int i = 0; i < bodyParts.Count; i++)
        {
            bodyParts[i].SetMeshAndMaterial(skinController.cubeMesh, snakeMaterial);
        }
    }

    void SetMovementSpeed()
    {
        // Speed falls linearly with level, e.g. firstSpeed 10, startLevel 3, currentLevel 5 and
        // difference 0.5 give 10 - 2 × 0.5 = 9.
        movementSpeed = tempLevel.firstSpeed - ((currentLevel - tempLevel.startLevel) * tempLevel.movementSpeedDifference);
    }

    Sequence movementSequence;

    /// <summary>
    /// Re-bases speed on the current level, then, if anything was eaten, tweens it up by
    /// snakeEatAccelerationFactor and back down. A running boost is killed first, so repeated eats
    /// restart it.
    /// </summary>
    void Boost(int eatenObjectCount = 0)
    {
        if (movementSequence != null)
        {
            movementSequence.Kill();
        }

        SetMovementSpeed();

        if (eatenObjectCount > 0)
        {
            // The eaten count is clamped to maxEatenObjectCountForAcceleration, so bigger catches
            // stop lengthening the boost past that point.
            if (eatenObjectCount > GameManager.Instance.gameConfig.maxEatenObjectCountForAcceleration)
                eatenObjectCount = GameManager.Instance.gameConfig.maxEatenObjectCountForAcceleration;

            // Boost length is interpolated between the min and max eat speed times. For example,
            // min 0.5, max 1.5, max count 5 and 3 eaten give 0.5 + (1.0 / 4) × 2 = 1.0 s.
            float accelerationTimeTimeRatio = GameManager.Instance.gameConfig.snakeMinEatSpeedTime + 
                                              ((GameManager.Instance.gameConfig.snakeMaxEatSpeedTime - GameManager.Instance.gameConfig.snakeMinEatSpeedTime) / 
                                                (GameManager.Instance.gameConfig.maxEatenObjectCountForAcceleration - 1) * 
                                                (eatenObjectCount - 1));

            float firstSpeed = movementSpeed;
            float secondSpeed = movementSpeed * GameManager.Instance.gameConfig.snakeEatAccelerationFactor;

            // The first tween raises speed to secondSpeed over snakeAccelerationTime. The second
            // eases it back to firstSpeed over the rest of the boost length.
            movementSequence = DOTween.Sequence()
                .Append(DOTween.To(() => movementSpeed, x => movementSpeed = x, secondSpeed, GameManager.Instance.gameConfig.snakeAccelerationTime))
                .Append(DOTween.To(() => movementSpeed, x => movementSpeed = x, firstSpeed, accelerationTimeTimeRatio - GameManager.Instance.gameConfig.snakeAccelerationTime)
                    .SetDelay(GameManager.Instance.gameConfig.snakeAccelerationTime));
        }
    }


    IEnumerator SetBadge()
    {
        // Waits one frame before reading the name text's bounds.
        yield return null;

        if (!SaveManager.Instance.state.isTutorialFinished)
        {
            badgeSpriteRenderer.gameObject.SetActive(false);
        }
        else
        {
            nameText.ForceMeshUpdate();

            // Puts the badge left of the centred name: half the text width plus a 1.1 margin from
            // the centre.
            badgeSpriteRenderer.transform.localPosition = new Vector3(-nameText.textBounds.size.x / 2 - 1.1f, badgeSpriteRenderer.transform.localPosition.y, badgeSpriteRenderer.transform.localPosition.z);

            if (pController != null)
                badgeSpriteRenderer.sprite = GameManager.Instance.gameConfig.badgeQuestList[SaveManager.Instance.state.equippedBadgeIndex].badgeInGameSprite;
            else
            {
                // Random.Range(0, 10) returns 0–9, so 7 in 10 AI snakes get any badge, and the
                // rest get one from index currentLevelCount (capped at 15) up to the end of the
                // list.
                if (Random.Range(0, 10) < 7)
                {
                    badgeSpriteRenderer.sprite = GameManager.Instance.gameConfig.badgeQuestList[Random.Range(0, GameManager.Instance.gameConfig.badgeQuestList.Count)].badgeInGameSprite;
                }
                else
                {
                    if (GameManager.Instance.currentLevelCount < 15)
                        badgeSpriteRenderer.sprite = GameManager.Instance.gameConfig.badgeQuestList[Random.Range(GameManager.Instance.currentLevelCount, GameManager.Instance.gameConfig.badgeQuestList.Count)].badgeInGameSprite;
                    else
                        badgeSpriteRenderer.sprite = GameManager.Instance.gameConfig.badgeQuestList[Random.Range(15, GameManager.Instance.gameConfig.badgeQuestList.Count)].badgeInGameSprite;
                }
            }
            badgeSpriteRenderer.gameObject.SetActive(true);
        }
    }

    SnakeBody tempSnakeBody;

    void CreateNewBodyParts(int orderIndex, int normalBodyPartCount, int fakeBodyPartCount)
    {
        // At most ten fake parts are added per call, however large the overflow passed in.
        if (fakeBodyPartCount > 10)
            fakeBodyPartCount = 10;

        for (int i = 0; i < normalBodyPartCount + fakeBodyPartCount; i++)
        {
            tempObject = PoolManager.Instance.Spawn(GameManager.BodyPartPoolName, parentTransform);

            // Each new part is spawned one body length behind the head along the heading, where
            // the length is scale / 0.9, e.g. 1.0 at scale 0.9.
            tempObject.transform.localPosition = thisTransform.localPosition - headParent.forward * (thisTransform.localScale.x / 0.9f);

            tempObject.transform.LookAt(headParent);

            tempSnakeBody = tempObject.GetComponent<SnakeBody>();
            bodyParts.Add(tempSnakeBody);

            // Parts beyond normalBodyPartCount are created with the fake flag set. Their order
            // continues from orderIndex, so orders stay equal to list indices.
            if (i >= normalBodyPartCount)
            {
                tempSnakeBody.SetBodyPart(orderIndex + i, i, true, true);
            }
            else
            {
                tempSnakeBody.SetBodyPart(orderIndex + i, i, false, true);
            }
        }
    }

    public void RemoveBodyPart(GameObject bodyPartObject, int bodyPartIndex)
    {
        // Later parts shift down one index, so their myOrder is decremented to keep it equal to
        // the index.
        bodyParts.RemoveAt(bodyPartIndex);

        for (int i = bodyPartIndex; i < bodyParts.Count; i++)
        {
            bodyParts[i].myOrder--;
        }

        PoolManager.Instance.Despawn(GameManager.BodyPartPoolName, bodyPartObject);
    }


    void SetScale()
    {
        // Scale falls linearly with level, e.g. firstScale 1, startLevel 3, currentLevel 5 and
        // difference 0.05 give 0.9.
        float scale = tempLevel.firstScale - ((currentLevel - tempLevel.startLevel) * tempLevel.snakeBodyScaleDifference);
        thisTransform.localScale = Vector3.one * scale;

        // Raises the head by half its scale, e.g. y = 0.45 at scale 0.9.
        thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, scale / 2, thisTransform.localPosition.z);
    }

    public void OnGameEnded(bool resetZoom, DieReason dieReason)
    {
        if (pController != null)
        {
            if (resetZoom)
            {
                // Only the player is moved, to a menu camera position, and the zoom is reset using
                // the same factor.
                int randomLevelFactor = 4;
                thisTransform.position = GameManager.Instance.GetRandomCameraMenuPos(randomLevelFactor);
                GameManager.Instance.cameraController.ResetZoom(randomLevelFactor);
            }
        }

        Die(false, dieReason);
    }

    Coroutine respawnCoroutine;

    public void Die(bool canRespawn, DieReason dieReason)
    {
        isDead = true;
        // An AI snake's name is returned to the shared pool, so SetRandomName can hand it out
        // again.
        if (pController == null && !GameManager.Instance.pNames.Contains(snakeName))
            GameManager.Instance.pNames.Add(snakeName);

        // A pending respawn is cancelled, so dying twice cannot run two countdowns.
        if (respawnCoroutine != null)
        {
            StopCoroutine(respawnCoroutine);
        }

        if (meshTween != null)
            meshTween.Kill();

        meshCollider.gameObject.SetActive(false);

        for (int i = 0; i < bodyParts.Count; i++)
        {
            PoolManager.Instance.Despawn(GameManager.BodyPartPoolName, bodyParts[i].gameObject);
        }

        bodyParts.Clear();

        if (canRespawn)
        {
            respawnCoroutine = StartCoroutine(Respawn());
        }
        else
        {
            // Stored only on the path that does not respawn; OnEnable reads it when the snake is
            // enabled again.
            this.dieReason = dieReason;

            // A finished game removes the snake from every shared list. AI snakes then go back to
            // the snake pool together with their arrow indicator and leaderboard row, both found
            // by id.
            if (dieReason == DieReason.GAME_FINISHED)
            {
                if (GameManager.Instance.snakeList.Contains(this))
                    GameManager.Instance.snakeList.Remove(this);

                if (GameManager.Instance.listedIds.Contains(id))
                    GameManager.Instance.listedIds.Remove(id);

                if (pController == null)
                {
                    PoolManager.Instance.Despawn(GameManager.SnakePoolName, parentTransform.gameObject);

                    tempSnakeArrowIndicator = GameManager.Instance.snakeArrowIndicatorList.Find(x => x.mySnake.id == id);
                    if (tempSnakeArrowIndicator != null)
                    {
                        GameManager.Instance.snakeArrowIndicatorList.Remove(tempSnakeArrowIndicator);
                        PoolManager.Instance.Despawn(GameManager.SnakeArrowIndicatorPoolName, tempSnakeArrowIndicator.gameObject);
                    }

                    tempLeaderboardItem = GameManager.Instance.leaderboardItemList.Find(x => x.mySnake.id == id);
                    if (tempLeaderboardItem != null)
                    {
                        GameManager.Instance.leaderboardItemList.Remove(tempLeaderboardItem);
                        PoolManager.Instance.Despawn(GameManager.InGameLeaderboardItemPoolName, tempLeaderboardItem.gameObject);
                    }
                }
            }
            else
            {
                // For other reasons the AI's parent is only deactivated, so re-enabling it runs
                // OnEnable with the stored reason.
                if (pController == null)
                    parentTransform.gameObject.SetActive(false);
            }

            if (pController != null)
                parentTransform.gameObject.SetActive(false);
        }
    }

    Transform tempSpawnPoint;

    IEnumerator Respawn()
    {
        // Hides every child so the dead snake is invisible during the countdown, and stops
        // steering input for the player or the AI brain.
        for (int i = 0; i < thisTransform.childCount; i++)
        {
            thisTransform.GetChild(i).gameObject.SetActive(false);
        }

        respawnTimer = GameManager.Instance.gameConfig.respawnCooldown;

        if (pController != null)
        {
            pController.Stop();
            UIManager.Instance.gamePanel.ActiveRespawnTimerText(true);
        }
        else
        {
            enemyBrain.Stop();
        }

        // Counts down frame by frame. Only the player's UI timer is updated.
        while (respawnTimer > 0f)
        {
            respawnTimer -= Time.deltaTime;

            yield return null;

            if (pController != null)
                UIManager.Instance.gamePanel.SetRespawnTimerText(respawnTimer);
        }

        // Moves the whole snake to a random spawn point of the current level and takes the point's
        // rotation as the head's heading.
        tempSpawnPoint = GameManager.Instance.GetRandomSpawnPointFromCurrentLevel();
        parentTransform.position = tempSpawnPoint.position;

        headParent.localRotation = tempSpawnPoint.localRotation;

        thisTransform.localPosition = Vector3.zero;

        meshCollider.transform.position = Vector3.zero;

        if (pController != null)
            UIManager.Instance.gamePanel.ActiveRespawnTimerText(false);

        // Rebuilds the body at the kept level and shows the children again.
        ResetValuesForRespawn();
    }

    public void SetName(string newName)
    {
        name = newName;
        snakeName = newName;
        nameText.text = newName;
    }

    public void UpdateScoreText()
    {
        scoreText.text = GameManager.Instance.ScoreToString(score);
    }

    /// <summary>
    /// Takes a random name from the shared pool and removes it, so two live AI snakes do not share
    /// a name while it is out.
    /// </summary>
    void SetRandomName()
    {
        SetName(GameManager.Instance.pNames[Random.Range(0, GameManager.Instance.pNames.Count)]);
        GameManager.Instance.pNames.Remove(snakeName);
    }

    #region JointPoints


    public List<Vector3> jointPointPosList = new List<Vector3>();
    public List<JointPoint> jointPointList = new List<JointPoint>();
    List<int> bodyPartOrderList = new List<int>();

    Collider[] overlapColliderArray;
    JointPoint tempJointPoint;
    JointPoint newJointPoint;
    SnakeBody tempCollidedSnakeBody;
    int tempOrderNumber;
    int colliderArrayLength;

    /// <summary>
    /// Called with the position where a crossing was detected and the order of the body part there.
    /// It rechecks every earlier recorded crossing against the current body and builds
    /// jointPointList from those still valid, then draws the loop.
    /// </summary>
    public void CheckJointPoints(Vector3 currentJointPoint, int currentJointBodyOrder)
    {
        // Crossing positions persist between calls. Each call keeps only those that still have at
        // least two separate stretches of this snake's body over them.
        jointPointPosList.Add(currentJointPoint);

        jointPointList.Clear();

        // The newest crossing always forms the first joint point, pairing order 0 with the body
        // part that triggered it.
        tempJointPoint = new JointPoint();
        tempJointPoint.orderNumberList.Add(0);
        tempJointPoint.orderNumberList.Add(currentJointBodyOrder);

        jointPointList.Add(tempJointPoint);

        if (jointPointPosList.Count >= 2)
        {
            // Walks older points newest-first and backwards, so RemoveAt(i) does not shift the
            // points still to be checked.
            for (int i = jointPointPosList.Count - 2; i >= 0; i--)
            {
                // OverlapSphereNonAlloc does not clear unused slots. Earlier hits are nulled
                // first, so the later null tests on index 1 see only this query.
                for (int k = 0; k < colliderArrayLength; k++)
                {
                    if (overlapColliderArray[k] == null)
                    {
                        break;
                    }

                    overlapColliderArray[k] = null;
                }

                // Sphere radius is 0.4 × scale, e.g. 0.36 at scale 0.9, and only colliders on the
                // snake body layer are collected.
                colliderArrayLength = Physics.OverlapSphereNonAlloc(jointPointPosList[i], transform.localScale.x * 0.4f, overlapColliderArray, GameManager.Instance.snakeBodyLayer);

                // A non-null second slot means at least two colliders were hit.
                if (overlapColliderArray[1] != null)
                {
                    tempJointPoint = new JointPoint();

                    for (int j = 0; j < colliderArrayLength; j++)
                    {
                        if (overlapColliderArray[j] == null)
                        {
                            break;
                        }

                        tempCollidedSnakeBody = overlapColliderArray[j].GetComponent<SnakeBody>();

                        // Only this snake's own parts count. Other snakes' colliders are nulled
                        // out of the buffer.
                        if (tempCollidedSnakeBody.mySnake.id == id)
                        {
                            tempJointPoint.orderNumberList.Add(tempCollidedSnakeBody.myOrder);
                        }
                        else
                        {
                            overlapColliderArray[j] = null;
                        }

                    }

                    // Compacts the buffer by moving each later non-null hit into the first gap, so
                    // index 1 is non-null only if two own parts remain.
                    for (int j = 0; j < colliderArrayLength; j++)
                    {
                        if (overlapColliderArray[j] == null)
                        {
                            tempIndex = j;

                            for (int k = j + 1; k < colliderArrayLength; k++)
                            {
                                if (overlapColliderArray[k] == null)
                                {
                                    continue;
                                }

                                overlapColliderArray[tempIndex] = overlapColliderArray[k];
                                overlapColliderArray[k] = null;
                                break;
                            }
                        }
                    }

                    if (overlapColliderArray[1] != null)
                    {
                        // Sorting and then merging consecutive runs makes neighbouring parts count
                        // as one strand. For example, [3, 4, 5, 12, 13] becomes [3, 12], since 4
                        // and 5 extend the run from 3 and 13 extends the run from 12.
                        tempJointPoint.orderNumberList.Sort();

                        tempIndex = 1;

                        tempOrderNumber = tempJointPoint.orderNumberList[0];

                        int orderIndex = 1;
                        while (orderIndex < tempJointPoint.orderNumberList.Count)
                        {
                            if (tempOrderNumber + tempIndex >= tempJointPoint.orderNumberList[orderIndex])
                            {
                                tempJointPoint.orderNumberList.RemoveAt(orderIndex);
                                tempIndex++;
                            }
                            else
                            {
                                tempOrderNumber = tempJointPoint.orderNumberList[orderIndex];
                                tempIndex = 1;
                                orderIndex++;
                            }
                        }

                        // A single strand left means the body no longer crosses here, so the point
                        // is dropped.
                        if (tempJointPoint.orderNumberList.Count <= 1)
                        {
                            jointPointPosList.RemoveAt(i);
                        }
                        else
                        {
                            // Each neighbouring pair of strands becomes a joint point, e.g. [3,
                            // 12, 20] gives (3, 12) and (12, 20).
                            for (int j = 1; j < tempJointPoint.orderNumberList.Count; j++)
                            {
                                newJointPoint = new JointPoint();
                                newJointPoint.orderNumberList.Add(tempJointPoint.orderNumberList[j - 1]);
                                newJointPoint.orderNumberList.Add(tempJointPoint.orderNumberList[j]);
                                jointPointList.Add(newJointPoint);
                            }
                        }
                    }
                    else
                    {
                        jointPointPosList.RemoveAt(i);
                    }
                }
                else
                {
                    jointPointPosList.RemoveAt(i);
                }
            }
        }

        // Orders joint points by their first body order, so SetMeshPoints can walk them from the
        // head backwards.
        jointPointList.Sort((a, b) =>
        {
            if (a.orderNumberList[0] == b.orderNumberList[0])
            {
                return 0;
            }
            else
            {
                if (a.orderNumberList[0] < b.orderNumberList[0])
                    return -1;
                else
                    return 1;
            }
        });

        SetMeshPoints();
    }

    Vector2[] vertices2D;
    Vector3[] vertices;

    int tempIndex;

    int[] indices;

    int jointPointListIndex;
    int modTwoIndex;

    /// <summary>
    /// Turns jointPointList into bodyPartOrderList, the body orders that outline the loop closed by
    /// the newest crossing. It follows the body from the head, jumping over stretches that close
    /// their own inner loops at other joint points.
    /// </summary>
    void SetMeshPoints()
    {
        bodyPartOrderList.Clear();
        jointPointListIndex = 1;
        modTwoIndex = 1;

        if (jointPointList.Count > 1)
        {
            // The next crossing starts at or after the end of the first loop, so the loop is just
            // orders between the first pair, exclusive at both ends. For example, (0, 7) and (9,
            // 15) give 1 to 6.
            if (jointPointList[0].orderNumberList[1] <= jointPointList[1].orderNumberList[0])
            {
                for (int i = jointPointList[0].orderNumberList[0] + 1; i < jointPointList[0].orderNumberList[1]; i++)
                {
                    bodyPartOrderList.Add(i);
                }
            }
            else
            {
                // Otherwise the outline follows the body up to and including the second joint's
                // first order, then continues from where that joint's other strand leaves off.
                for (int i = jointPointList[0].orderNumberList[0] + 1; i < jointPointList[1].orderNumberList[0] + 1; i++)
                {
                    bodyPartOrderList.Add(i);
                }

                // The second joint closes inside the first loop. With three or more joints, each
                // later joint that starts after the current one's end and before the closing order
                // adds the run between them and becomes the current joint.
                if (jointPointList[1].orderNumberList[1] < jointPointList[0].orderNumberList[1])
                {
                    if (jointPointList.Count > 2)
                    {
                        for (int j = 1; j < jointPointList.Count - 1; j++)
                        {
                            if (jointPointList[j + 1].orderNumberList[0] > jointPointList[jointPointListIndex].orderNumberList[1] &&
                                jointPointList[j + 1].orderNumberList[0] < jointPointList[0].orderNumberList[1])
                            {
                                for (int i = jointPointList[jointPointListIndex].orderNumberList[1] + 1;
                                    i < jointPointList[j + 1].orderNumberList[0] + 1; i++)
                                {
                                    bodyPartOrderList.Add(i);
                                }

                                jointPointListIndex = j + 1;
                            }
                        }

                        // The tail runs up to the closing order inclusive. If the current joint
                        // ends beyond it, the tail instead walks downward from two below that end
                        // to just above the closing order.
                        if (jointPointList[jointPointListIndex].orderNumberList[1] < jointPointList[0].orderNumberList[1])
                        {
                            for (int i = jointPointList[jointPointListIndex].orderNumberList[1] + 1;
                                i < jointPointList[0].orderNumberList[1] + 1; i++)
                            {
                                bodyPartOrderList.Add(i);
                            }
                        }
                        else
                        {
                            for (int i = jointPointList[jointPointListIndex].orderNumberList[1] - 2;
                                i > jointPointList[0].orderNumberList[1]; i--)
                            {
                                bodyPartOrderList.Add(i);
                            }
                        }
                    }
                    else
                    {
                        // Two joints only. For example, (0, 10) and (3, 6) give 1, 2, 3, then 7 to
                        // 10, which skips the inner loop 4–6.
                        for (int i = jointPointList[1].orderNumberList[1] + 1;
                            i < jointPointList[0].orderNumberList[1] + 1; i++)
                        {
                            bodyPartOrderList.Add(i);
                        }
                    }
                }
                else
                {
                    // The second joint's other strand lies beyond the closing order. Here
                    // modTwoIndex switches between the first and second order of each joint as the
                    // outline crosses from strand to strand.
                    if (jointPointList.Count > 2)
                    {
                        for (int j = 1; j < jointPointList.Count - 1; j++)
                        {
                            if (jointPointList[j + 1].orderNumberList[modTwoIndex % 2] <
                                jointPointList[jointPointListIndex].orderNumberList[modTwoIndex % 2] &&
                                jointPointList[j + 1].orderNumberList[modTwoIndex % 2] >
                                jointPointList[0].orderNumberList[1])
                            {
                                for (int i = jointPointList[jointPointListIndex].orderNumberList[modTwoIndex % 2] - 2;
                                    i > jointPointList[j + 1].orderNumberList[modTwoIndex % 2]; i--)
                                {
                                    bodyPartOrderList.Add(i);
                                }

                                jointPointListIndex = j + 1;
                                modTwoIndex++;
                            }
                        }

                        if (jointPointList[jointPointListIndex].orderNumberList[modTwoIndex % 2] <
                            jointPointList[0].orderNumberList[1])
                        {
                            for (int i = jointPointList[jointPointListIndex].orderNumberList[modTwoIndex % 2] + 1;
                                i < jointPointList[0].orderNumberList[1] + 1; i++)
                            {
                                bodyPartOrderList.Add(i);
                            }
                        }
                        else
                        {
                            for (int i = jointPointList[jointPointListIndex].orderNumberList[modTwoIndex % 2] - 2;
                                i > jointPointList[0].orderNumberList[1]; i--)
                            {
                                bodyPartOrderList.Add(i);
                            }
                        }
                    }
                    else
                    {
                        // Two joints only. For example, (0, 10) and (3, 14) give 1, 2, 3, then 12
                        // and 11, walking back toward the closing order 10.
                        for (int i = jointPointList[1].orderNumberList[1] - 2;
                            i > jointPointList[0].orderNumberList[1]; i--)
                        {
                            bodyPartOrderList.Add(i);
                        }
                    }
                }
            }
        }
        else
        {
            // A single crossing: the loop is orders 1 to the triggering order inclusive, e.g. (0,
            // 7) gives 1 to 7.
            for (int i = jointPointList[0].orderNumberList[0] + 1;
                i < jointPointList[0].orderNumberList[1] + 1; i++)
            {
                bodyPartOrderList.Add(i);
            }
        }

        DrawCollider();
    }

    CombineInstance[] combineInstance = new CombineInstance[3];

    public void DrawCollider()
    {
        // With no outline there is nothing to draw, and the eat totals from the previous loop are
        // left as they are.
        if (bodyPartOrderList.Count <= 0)
            return;

        // Resets the batch totals that AddEatScore fills for this loop.
        totalEatScore = 0;

        bodyGainPoint = 0f;
        eatScoreList.Clear();

        vertices2D = new Vector2[bodyPartOrderList.Count + 1];
        // The polygon starts at the head's XZ position, followed by each outline part's XZ
        // position in order.
        vertices2D[0] = new Vector2(thisTransform.position.x, thisTransform.position.z);

        for (int i = 1; i < vertices2D.Length; i++)
        {
            vertices2D[i] = new Vector2(bodyParts[bodyPartOrderList[i - 1]].thisTransform.position.x, bodyParts[bodyPartOrderList[i - 1]].thisTransform.position.z);
        }

        // Triangle indices are computed once from the 2D outline and shared by all three sheets.
        indices = tr.Triangulate(vertices2D);
        vertices = new Vector3[vertices2D.Length];

        for (int i = 0; i < vertices.Length; i++)
        {
            // The three sheets sit at a quarter scale below, a quarter scale above and half a
            // scale below the head's height, e.g. at y 0.45 and scale 0.9: 0.225, 0.675 and 0.
            vertices[i] = new Vector3(vertices2D[i].x, thisTransform.position.y - (thisTransform.localScale.y / 4), vertices2D[i].y);
        }

        mesh.Clear();
        mesh.vertices = vertices;
        mesh.triangles = indices;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();

        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i].y = thisTransform.position.y + (thisTransform.localScale.y / 4);
        }

        mesh2.Clear();
        mesh2.vertices = vertices;
        mesh2.triangles = indices;
        mesh2.RecalculateNormals();
        mesh2.RecalculateBounds();

        for (int i = 0; i < vertices.Length; i++)
        {
            vertices[i].y = thisTransform.position.y - (thisTransform.localScale.y / 2);
        }

        mesh3.Clear();
        mesh3.vertices = vertices;
        mesh3.triangles = indices;
        mesh3.RecalculateNormals();
        mesh3.RecalculateBounds();


        // Vertices are in world space. With the collider object at position zero, as the reset
        // paths place it, they land where the body is.
        combineInstance[0].mesh = mesh;
        combineInstance[0].transform = meshColliderFilter.transform.localToWorldMatrix;

        combineInstance[1].mesh = mesh2;
        combineInstance[1].transform = meshColliderFilter.transform.localToWorldMatrix;

        combineInstance[2].mesh = mesh3;
        combineInstance[2].transform = meshColliderFilter.transform.localToWorldMatrix;

        combineMesh.Clear();
        combineMesh.CombineMeshes(combineInstance);

        // The same combined mesh feeds the physics collider and the MeshFilter, so the drawn area
        // matches the collidable one.
        meshCollider.sharedMesh = combineMesh;
        meshColliderFilter.mesh = combineMesh;

        // After the tutorial, every uneaten target currently rendered on screen is told the loop
        // was drawn. During the tutorial, tutorialLines records target transforms instead.
        if (SaveManager.Instance.state.isTutorialFinished)
        {
            for (int i = 0; i < tempLevel.targetArray.Length; i++)
            {
                if (!tempLevel.targetArray[i].isEaten && tempLevel.targetArray[i].meshRenderer.isVisible)
                {
                    tempLevel.targetArray[i].OnDrawMesh();
                }
            }
        }
        else
        {
            GameManager.Instance.tutorialLines.SaveTargetTransforms();
        }

        meshCollider.gameObject.SetActive(true);

        // Ghost loops are shown but their collider is left as it was, so they do not eat through
        // it.
        if (!isGhost)
            meshCollider.enabled = true;

        DisableMeshCollider();
    }

    float alpha;
    Tween meshTween;

    /// <summary>
    /// Restarts the fade: the alpha goes back to 1, then after 0.5 s it tweens to 0 over
    /// meshFadeOutTime, and the object is deactivated at the end. A new loop kills the previous
    /// fade first.
    /// </summary>
    void DisableMeshCollider()
    {
        if (meshTween != null)
            meshTween.Kill();

        meshColliderMaterial.SetFloat(alphaString, 1f);

        meshTween = DOTween.To(x => alpha = x, 1f, 0f, GameManager.Instance.gameConfig.meshFadeOutTime).SetDelay(0.5f).OnUpdate(() =>
        {
            meshColliderMaterial.SetFloat(alphaString, alpha);

        }).OnComplete(() =>
        {
            meshCollider.gameObject.SetActive(false);
        });
    }

    public void AddEatScore(float eatScore, bool snakeKill = false, bool isExtraScore = false)
    {
        if (snakeKill)
        {
        }
        else
        {
            // Only non-kill eats count toward eatenObjectCount, which drives free mode percentages
            // and the saved best count.
            eatenObjectCount++;
        }

        // Scales the raw score by the level's factor. For example, 3 × 1.5 = 4.5, which
        // Mathf.RoundToInt rounds to the even 4.
        int finalScore = Mathf.RoundToInt(eatScore * GameManager.Instance.GetCurrentLevel().scoreFactor);
        // Past the last configured level, the last level's scoreFactor is used.
        if (GameManager.Instance.currentLevelCount > GameManager.Instance.gameConfig.levels.Length)
        {
            finalScore = Mathf.RoundToInt(eatScore * GameManager.Instance.gameConfig.levels[GameManager.Instance.gameConfig.levels.Length - 1].scoreFactor);
        }

        // Extra scores, and scores of an AI snake whose brain reports IsTargetOrSnakeVisible(null)
        // as false, are passed through the brain's CalculateNewEatScore.
        if (isExtraScore)
            finalScore = enemyBrain.CalculateNewEatScore(finalScore);
        else if (enemyBrain != null && !enemyBrain.IsTargetOrSnakeVisible(null))
            finalScore = enemyBrain.CalculateNewEatScore(finalScore);

        // Extra scores skip the batch total because they are applied at once through RandomEat.
        // They are still listed for the pop-ups.
        if (!isExtraScore)
            totalEatScore += finalScore;

        eatScoreList.Add(finalScore);

        // Uses the ratio of the first entry whose level is above currentLevel, or the last entry.
        // For example, entries (5, 0.5) and (10, 0.2) at level 7 with eatScore 4 and factor 1 add
        // 0.8. The raw eatScore is used, not finalScore.
        for (int i = 0; i < tempLevel.bodyGainRatioPoints.Length; i++)
        {
            if (i == tempLevel.bodyGainRatioPoints.Length - 1)
            {
                bodyGainPoint += eatScore * tempLevel.bodyGainRatioPoints[i].ratio * GameManager.Instance.gameConfig.bodyGainRatioFactor;
                break;
            }

            if (currentLevel < tempLevel.bodyGainRatioPoints[i].level)
            {
                bodyGainPoint += eatScore * tempLevel.bodyGainRatioPoints[i].ratio * GameManager.Instance.gameConfig.bodyGainRatioFactor;
                break;
            }
        }

        if (isExtraScore)
        {
            RandomEat(finalScore);
        }
        else
        {
            // Only one EatCoroutine runs at a time, so every AddEatScore call in the same frame is
            // summed into one Eat.
            if (eatCoroutine == null)
                eatCoroutine = StartCoroutine(EatCoroutine());
        }
    }

    Coroutine eatCoroutine;

    IEnumerator EatCoroutine()
    {
        // Waits one frame so all targets eaten by the same loop are collected first.
        yield return null;

        if (totalEatScore > 0)
        {
            // Only whole body parts are spent, e.g. 2.7 gives 2 parts and keeps 0.7.
            Eat(totalEatScore, (int)bodyGainPoint);
            bodyGainPoint -= (int)bodyGainPoint;
        }

        // After one batch the loop collider stops eating, while its mesh keeps fading.
        meshCollider.enabled = false;
        eatCoroutine = null;
    }

    void RandomEat(int totalScore)
    {
        Eat(totalScore, (int)bodyGainPoint);
        bodyGainPoint -= (int)bodyGainPoint;
    }

    void Eat(int eatScore, int bodyPartCount)
    {
        // Remembers the score before this eat; GainScoreAnim adds each shown pop-up to it.
        tempPlayerScore = score;

        score += eatScore;
        LevelUp(bodyPartCount);

        UpdateScoreText();

        if (pController != null)
        {
            gainScoreCoroutine = StartCoroutine(GainScoreAnim());
        }

        if (headAnimator != null)
            headAnimator.SetTrigger("Attack");
    }

    int totalEatScore;
    int tempPlayerScore;
    Coroutine gainScoreCoroutine;

    /// <summary>
    /// Shows at most scoreListLimit pop-ups for the last batch, largest first, spaced by
    /// gainScoreSpawnTime, with a light vibration for each.
    /// </summary>
    IEnumerator GainScoreAnim()
    {
        int totalCount = eatScoreList.Count;
        // Copied so later AddEatScore calls or DrawCollider clearing eatScoreList do not change
        // the running animation.
        List<int> sortedList = new List<int>(eatScoreList);

        sortedList.Sort((x, y) =>
        {
            if (x == y)
                return 0;
            else if (x > y)
                return -1;
            else
                return 1;
        });

        if (sortedList.Count > scoreListLimit)
        {
            sortedList.RemoveRange(scoreListLimit, sortedList.Count - scoreListLimit);
        }

        // More pop-ups are spaced closer together. For example, 10 give 0.2 - 0.125 × 0.5 = 0.1375
        // s and 20 give 0.075 s.
        gainScoreSpawnTime = 0.2f - 0.125f * ((float)sortedList.Count / (float)scoreListLimit);

        // Font points per normalised score point, (200 - 70) / (100 - 5) ≈ 1.37.
        fontSizeRatio = (maxFontSize - minFontSize) / (maxGainScoreForScale - minGainScoreForScale);

        WaitForSeconds wait = new WaitForSeconds(gainScoreSpawnTime);

        for (int i = 0; i < sortedList.Count; i++)
        {
            // Free mode shows a single percentage pop-up on the first step. The loop still runs
            // once per entry, so vibrations and waits continue for the rest.
            if (GameManager.Instance.gameType == GameManager.GameType.FREE_MODE)
            {
                if (i == 0)
                {
                    var temp = PoolManager.Instance.Spawn(GameManager.GainScoreTextPoolName, UIManager.Instance.gamePanel.gainScoreParent).GetComponent<RectTransform>();
                    temp.localScale = Vector3.one;

                    TextMeshProUGUI tempGainText = temp.GetComponent<TextMeshProUGUI>();

                    // Share of the level's targets in this batch, e.g. 6 of 200 targets gives
                    // "+%3.0". The running total uses eatenObjectCount.
                    gainFreeModePercentage = ((float)totalCount * 100) / GameManager.Instance.GetCurrentLevel().targetArray.Length;

                    totalFreeModePercentage = (eatenObjectCount * 100f) / GameManager.Instance.GetCurrentLevel().targetArray.Length;
                    tempGainText.text = string.Format("+%{0:0.0}", gainFreeModePercentage);
                    tempGainText.fontSize = percentageFontSize;
                    temp.anchoredPosition = gainScoreFirstPos;

                    tempGainText.color = whiteTransparentColor;

                    tempPlayerScore += sortedList[i];

                    DOTween.Sequence().Append(temp.DOAnchorPosY(560, 1f))
                        .Join(tempGainText.DOFade(1f, 0.5f))
                        .Join(tempGainText.DOFade(0f, 1f).SetDelay(1f)).OnComplete(() =>
                        {
                            PoolManager.Instance.Despawn(GameManager.GainScoreTextPoolName, temp.gameObject);
                        });

                    UIManager.Instance.gamePanel.SetPercentageText(totalFreeModePercentage);
                }
            }
            else
            {
                var temp = PoolManager.Instance.Spawn(GameManager.GainScoreTextPoolName, UIManager.Instance.gamePanel.gainScoreParent).GetComponent<RectTransform>();
                temp.localScale = Vector3.one;

                TextMeshProUGUI tempGainText = temp.GetComponent<TextMeshProUGUI>();

                tempGainText.text = string.Format("+{0}", sortedList[i]);

                // Normalises the score back to the first level's factor, so font size reflects the
                // catch itself rather than the current level's multiplier.
                int firstTempLevelGainScore = (int)((sortedList[i] / tempLevel.scoreFactor) * GameManager.Instance.gameConfig.levels[0].scoreFactor);

                // Font size is clamped to 70 at or below 5 and to 200 at or above 100, and linear
                // between. For example, 50 gives 1.37 × 45 + 70 ≈ 131.
                if (firstTempLevelGainScore <= minGainScoreForScale)
                {
                    tempGainText.fontSize = minFontSize;
                }
                else if (firstTempLevelGainScore >= maxGainScoreForScale)
                {
                    tempGainText.fontSize = maxFontSize;
                }
                else
                {
                    tempGainText.fontSize = (int)(fontSizeRatio * (firstTempLevelGainScore - minGainScoreForScale) + minFontSize);
                }

                temp.anchoredPosition = gainScoreFirstPos;

                tempGainText.color = whiteTransparentColor;

                int endUITextPosY = (int)tempGainText.fontSize;

                tempPlayerScore += sortedList[i];

                // Bigger text rises higher: the end Y is 250 + 350 / 130 × (fontSize - 70), e.g.
                // about 414 for size 131. The text fades in over 0.5 s, then fades out and is
                // despawned at the end.
                DOTween.Sequence().Append(temp.DOAnchorPosY(250 + (350f / (maxFontSize - minFontSize)) * (endUITextPosY - minFontSize), 1f))
                    .Join(tempGainText.DOFade(1f, 0.5f))
                    .Join(tempGainText.DOFade(0f, 1f).SetDelay(1f)).OnComplete(() =>
                    {
                        PoolManager.Instance.Despawn(GameManager.GainScoreTextPoolName, temp.gameObject);
                    });
            }

            GameManager.Instance.Vibrate(MoreMountains.NiceVibrations.HapticTypes.LightImpact);
            yield return wait;
        }
    }

    float gainScoreSpawnTime;
    float fontSizeRatio;
    #endregion

    #region LevelUp

    int fakeBodyPartCount;

    /// <summary>
    /// Adds levelCount levels up to maxLevel and turns any excess into fake parts. For example,
    /// maxLevel 20, level 18 and 5 levels give 2 normal and 3 fake parts and level 20. At the max,
    /// every new part is fake.
    /// </summary>
    public void LevelUp(int levelCount)
    {
        if (tempLevel.maxLevel > currentLevel)
        {
            if (tempLevel.maxLevel - currentLevel >= levelCount)
            {
                fakeBodyPartCount = 0;
                currentLevel += levelCount;
            }
            else
            {
                fakeBodyPartCount = levelCount - (tempLevel.maxLevel - currentLevel);
                currentLevel += levelCount - fakeBodyPartCount;
            }
        }
        else
        {
            fakeBodyPartCount = levelCount;
        }

        // Boost re-bases speed on the new level, with a boost length based on how many scores were
        // in this batch.
        Boost(eatScoreList.Count);
        SetScale();

        for (int i = 0; i < bodyParts.Count; i++)
        {
            bodyParts[i].SetScale();
        }

        // New parts continue the order numbering from the current tail.
        CreateNewBodyParts(bodyParts.Count, levelCount - fakeBodyPartCount, fakeBodyPartCount);

        if (pController != null)
        {
            GameManager.Instance.cameraController.ChangeZoom(currentLevel);
        }

        SetGapOverTime();
    }

    void SetGapOverTime()
    {
        // Gap time grows as speed drops and shrinks with scale. For example, a gap of 0.2,
        // firstSpeed 10, speed 9 and scale 0.9 give 0.2 × 10 / 9 × 0.9 = 0.2.
        gapOverTime = tempLevel.snakeBodyGap;
        gapOverTime *= (tempLevel.firstSpeed / movementSpeed);
        gapOverTime *= thisTransform.localScale.x;
    }

    #endregion
    public void OnGameStopped()
    {
        // Acts only on time-out or in the tutorial. It zeroes speed and hands the stop to
        // whichever controller drives this snake.
        if (GameManager.Instance.gameState == GameManager.GameState.TIME_OUT ||
            GameManager.Instance.gameState == GameManager.GameState.TUTORIAL)
        {
            movementSpeed = 0f;
            if (pController != null)
            {
                pController.OnGameStopped();
            }
            else
            {
                enemyBrain.OnGameStopped();
            }
        }
    }

    public void SaveFreeModePlayerValues()
    {
        SaveManager.Instance.SetBestFreeModePercentage(totalFreeModePercentage);
        SaveManager.Instance.SetLastFreeModePercentage(totalFreeModePercentage);
    }

    public void SaveClassicModePlayerValues(int level)
    {
        SaveManager.Instance.SetBestLevel(level);
        SaveManager.Instance.SetLastScore(score);
        SaveManager.Instance.SetBestScore(score);

        // The per-level best count is stored only for configured levels, at index level - 1.
        if (level <= GameManager.Instance.gameConfig.levels.Length)
            SaveManager.Instance.SetBestEatenObjectCountInLevel(eatenObjectCount, level - 1);
    }

    #region Ranking
    /// <summary>
    /// Places 1, 2 and 3 show the gold, silver and bronze crown; any other place shows none. Each
    /// toggle is skipped when already in the wanted state, and dead snakes are ignored.
    /// </summary>
    public void ActivateCrown(int placement)
    {
        if (!isDead)
        {
            if (placement == 1)
            {
                if (!goldCrown.activeSelf)
                {
                    goldCrown.SetActive(true);
                }
                if (silverCrown.activeSelf)
                {
                    silverCrown.SetActive(false);
                }
                if (bronzeCrown.activeSelf)
                {
                    bronzeCrown.SetActive(false);
                }
            }
            else if (placement == 2)
            {
                if (goldCrown.activeSelf)
                {
                    goldCrown.SetActive(false);
                }
                if (!silverCrown.activeSelf)
                {
                    silverCrown.SetActive(true);
                }
                if (bronzeCrown.activeSelf)
                {
                    bronzeCrown.SetActive(false);
                }
            }
            else if (placement == 3)
            {
                if (goldCrown.activeSelf)
                {
                    goldCrown.SetActive(false);
                }
                if (silverCrown.activeSelf)
                {
                    silverCrown.SetActive(false);
                }
                if (!bronzeCrown.activeSelf)
                {
                    bronzeCrown.SetActive(true);
                }
            }
            else
            {
                if (goldCrown.activeSelf)
                {
                    goldCrown.SetActive(false);
                }
                if (silverCrown.activeSelf)
                {
                    silverCrown.SetActive(false);
                }
                if (bronzeCrown.activeSelf)
                {
                    bronzeCrown.SetActive(false);
                }
            }

            // A ranked snake never shows the skull at the same time as a crown.
            DisableSkull();
        }
    }

    public void DisableCrown()
    {
        if (goldCrown.activeSelf)
        {
            goldCrown.SetActive(false);
        }
        if (silverCrown.activeSelf)
        {
            silverCrown.SetActive(false);
        }
        if (bronzeCrown.activeSelf)
        {
            bronzeCrown.SetActive(false);
        }
    }

    /// <summary>
    /// The skull replaces any crown. It is ignored while the snake is dead.
    /// </summary>
    public void ActivateSkull()
    {
        if (!isDead)
        {
            if (!skullIcon.activeSelf)
            {
                skullIcon.SetActive(true);
            }

            DisableCrown();
        }
    }

    public void DisableSkull()
    {
        if (skullIcon.activeSelf)
        {
            skullIcon.SetActive(false);
        }
    }

    #endregion
}
