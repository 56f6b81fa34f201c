/*
 * Steers a computer-controlled snake and tops up its score. Update runs a decision step each time
 * stateTimer reaches movementDecisionTimer: MovementAI in Idle, TargetAI in Targeting. Every frame
 * it eases the heading toward newDirection and writes that heading into the rigidbody velocity.
 * SearchNewTarget picks a nearby target. SetNewCurrentPoint and TargetAI then walk the snake
 * around corner waypoints set outside the target's bounds, using pointTrigger, which
 * OnTriggerEnter marks as reached. When targeting ends, ResetTargeting can eat an off-screen
 * target outright. RandomScoreCoroutine and CalculateNewEatScore scale score by level and
 * fail-level settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Needs a Rigidbody on the same GameObject (read in Awake) and ownerSnake assigned before
/// OnEnable, which dereferences it straight away.
/// </summary>
public class Brain : MonoBehaviour
{
    /// <summary>
    /// Idle makes each decision step call MovementAI, which may search for a target; Targeting
    /// makes it call TargetAI, which follows the current waypoint.
    /// </summary>
    public enum AIState
    {
        Idle,
        Targeting
    }

    public AIState state = AIState.Idle;
    public Snake ownerSnake;

    /// <summary>
    /// Moved onto the current waypoint and enabled whenever a point is chosen; OnTriggerEnter
    /// compares against this exact collider to detect arrival, and ResetTargeting disables it.
    /// </summary>
    public Collider pointTrigger;

    /// <summary>
    /// Seconds between decision steps; code elsewhere schedules the next step x seconds ahead by
    /// setting stateTimer to movementDecisionTimer minus x.
    /// </summary>
    public float movementDecisionTimer;

    /// <summary>
    /// Per-second rate at which the heading eases toward newDirection; OnEnable and every
    /// SetNewDirection overwrite it with a random value from the game config.
    /// </summary>
    public float rotationSpeedFactor;
    /// <summary>
    /// Probability used twice: for eating extra nearby targets in MultipleTargeting, and for
    /// widening the corner margin in SearchNewTarget.
    /// </summary>
    public float multipleTargetingChance;

    public float winnerAIScoreFactor;
    public float betterAIScoreFactor;
    public float loserAIScoreFactor;
    [HideInInspector]
    public int failLevelId = 0;
    [HideInInspector]
    public bool isFirstBetter;
    [HideInInspector]
    public bool isSecondBetter;

    /// <summary>
    /// Current flat heading, applied to velocity every frame; newDirection is the goal heading it
    /// eases toward.
    /// </summary>
    public Vector3 direction;
    public Vector3 newDirection;

    private Target currentTarget;
    private TargetPoint currentPoint;
    public enum PointType
    {
        TopRight,
        TopLeft,
        BottomRight,
        BottomLeft
    }
    /// <summary>
    /// One of four corner waypoints around a target; reached starts true so a fresh point is not
    /// selectable until SearchNewTarget unlocks it.
    /// </summary>
    [Serializable]
    public class TargetPoint
    {
        public Vector3 position;
        public PointType type;
        public bool reached = true;

        public TargetPoint(PointType type)
        {
            this.type = type;
            
        }

        /// <summary>
        /// Rejects the diagonally opposite corner, because a straight segment between opposite
        /// corners passes through the middle of the target's box. Example: current TopLeft,
        /// candidate BottomRight gives false; an unreached TopRight gives true. With no current
        /// point only reached matters.
        /// </summary>
        public bool IsSuitableAsNext(TargetPoint currentPoint)
        {
            if (currentPoint != null)
            {
                if (currentPoint.type == PointType.TopLeft && type == PointType.BottomRight)
                    return false;
                if (currentPoint.type == PointType.TopRight && type == PointType.BottomLeft)
                    return false;
                if (currentPoint.type == PointType.BottomLeft && type == PointType.TopRight)
                    return false;
                if (currentPoint.type == PointType.BottomRight && type == PointType.TopLeft)
                    return false;
            }
            if (this.reached)
                return false;
            return true;
        }
    }

    /// <summary>
    /// Built once in Awake in the fixed order TopLeft, TopRight, BottomLeft, BottomRight and reused
    /// for every target; SetNewCurrentPoint uses the first suitable entry in this order as its
    /// starting candidate.
    /// </summary>
    private List<TargetPoint> currentTargetPoints;
    /// <summary>
    /// Up to two reached points, recorded by OnTriggerEnter; TargetAI replays them first in, first
    /// out when no unreached suitable corner remains.
    /// </summary>
    private List<TargetPoint> currentTargetPreviousPoints;

    private float stateTimer = 0;
    /// <summary>
    /// Progress from 0 to 1 of the lerp from startDirection to newDirection.
    /// </summary>
    private float rotateLerpT;

    /// <summary>
    /// Update abandons the current target once targetingTimer reaches targetingDuration, which
    /// SearchNewTarget sets per target.
    /// </summary>
    private float targetingTimer;
    private float targetingDuration;

    /// <summary>
    /// Time spent moving slower than expected while targeting; after velocityDuration (1.5 s from
    /// Awake) the target is abandoned.
    /// </summary>
    private float velocityTimer = 0;
    private float velocityDuration;

    /// <summary>
    /// Extra clearance added around the target bounds when corner positions are computed.
    /// </summary>
    private float currentMargin;
    private Vector3 startDirection;
    private Vector3 lastDirection;
    private Vector3 lastNewDirection;

    private Vector3 lastPosition;

    private Rigidbody rgbd;
    /// <summary>
    /// Widens the SearchNewTarget radius from 30 to 50; Update clears it after each decision step,
    /// so it affects one step only.
    /// </summary>
    private bool isOnEdge = false;
    private bool isTargetingPreviousPoints = false;
    /// <summary>
    /// Makes the next MovementAI skip SearchNewTarget once, so after abandoning a target the snake
    /// wanders for one step instead of picking a new one at once.
    /// </summary>
    private bool skipTargetSearch = false;
    /// <summary>
    /// Set by OnTriggerEnter; makes the next TargetAI choose the following point without steering
    /// toward it that call.
    /// </summary>
    private bool reachedToCurrentPoint = false;

    private Coroutine randomScoreCoroutine;
    /// <summary>
    /// Fixed buffer for the non-allocating overlap queries; hits beyond 30 are dropped, and it is
    /// nulled before each query so entries left over from an earlier query are not read.
    /// </summary>
    private Collider[] overlappedColliders = new Collider[30];
    private List<Collider> targetColliders = new List<Collider>();

    /// <summary>
    /// When true, visibility is tested against the game camera's frustum instead of
    /// Renderer.isVisible, and waypoint debug lines are drawn.
    /// </summary>
    private bool showExtraScoringOnScene = false;

    private Transform thisTransform;

    private void Awake()
    {
        rgbd = GetComponent<Rigidbody>();

        currentTargetPoints = new List<TargetPoint>();
        currentTargetPoints.Add(new TargetPoint(PointType.TopLeft));
        currentTargetPoints.Add(new TargetPoint(PointType.TopRight));
        currentTargetPoints.Add(new TargetPoint(PointType.BottomLeft));
        currentTargetPoints.Add(new TargetPoint(PointType.BottomRight));

        currentTargetPreviousPoints = new List<TargetPoint>();

        velocityDuration = 1.5f;

        thisTransform = this.transform;
    }

    private void OnEnable()
    {
        // Schedules the first decision step 0.3 s after enabling.
        stateTimer = movementDecisionTimer - 0.3f;
        direction = ownerSnake.headParent.forward;

        ownerSnake.meshCollider.transform.rotation = Quaternion.identity;
        ownerSnake.meshCollider.transform.position = Vector3.zero;

        // A zero lastDirection keeps the stuck-velocity check in Update off until the first frame
        // records a real heading.
        lastDirection = Vector3.zero;
        newDirection = direction;

        rotationSpeedFactor = UnityEngine.Random.Range(GameManager.Instance.gameConfig.rotationSpeedFactorMin, GameManager.Instance.gameConfig.rotationSpeedFactorMax);
        state = AIState.Idle;

        rgbd.velocity = Vector3.zero;

        // Clears any waypoint state left from a previous life without awarding score for a target.
        ResetTargeting(false);

        // The handle is kept so OnDisable can stop this particular coroutine.
        randomScoreCoroutine = StartCoroutine(RandomScoreCoroutine());
    }

    private void OnDisable()
    {
        StopCoroutine(randomScoreCoroutine);
    }

    /// <summary>
    /// Converts the one-based level count to the zero-based id used by failLevelId; for example, a
    /// level count of 3 gives 2.
    /// </summary>
    private int GetCurrentFailLevelId()
    {
        return GameManager.Instance.currentLevelCount - 1;
    }

    WaitForSeconds randomScoreWFS;
    /// <summary>
    /// Waits for the GAME state, then loops: a random 2–5 s pause, then either a score grant
    /// followed by a wait of scoreInterval, or a 0.5 s retry when the game is not running or the
    /// snake is on screen. Keeping grants off screen stops the player from seeing score appear
    /// without eating.
    /// </summary>
    IEnumerator RandomScoreCoroutine()
    {
        yield return new WaitUntil(() => GameManager.Instance.gameState == GameManager.GameState.GAME); // Do not start coroutine until game start.
        while (true)
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(2f, 5f));

            if (GameManager.Instance.gameState == GameManager.GameState.GAME && !IsTargetOrSnakeVisible())
            {
                // Interval grows with roundTimer. Example: roundTimer 60 with min and max factors
                // 0.05 and 0.1 gives a random value between 4 and 7 seconds.
                float scoreInterval = UnityEngine.Random.Range(1 + GameManager.Instance.roundTimer * GameManager.Instance.gameConfig.AIRandomScoreIntervalMinFactor, 1 + GameManager.Instance.roundTimer * GameManager.Instance.gameConfig.AIRandomScoreIntervalMaxFactor);                

                // With a configured fail level, the AI catches up toward that level's
                // limitScoreForLoserAI; otherwise it gets a random amount based on the level's
                // mean target score.
                if(failLevelId < GameManager.Instance.gameConfig.levelConfigList.Count)
                {
                    float limitScoreLastLevel = GameManager.Instance.gameConfig.levelConfigList[failLevelId].limitScoreForLoserAI;

                    // Only a snake still below the limit gains score; the grant is the remaining
                    // gap spread over the remaining time.
                    if (limitScoreLastLevel > ownerSnake.score)
                    {
                        float loserAIScoreFactor = this.loserAIScoreFactor;
                        float roundTimer = GameManager.Instance.roundTimer;

                        // When this AI's fail level lies ahead of the current level, it uses the
                        // winner factor and adds the round times of the levels from the current
                        // one up to failLevelId. Example: current id 1 and failLevelId 3 add the
                        // round times of levels 2 and 3, spreading the gap more thinly.
                        if(failLevelId > GetCurrentFailLevelId())
                        {
                            loserAIScoreFactor = this.winnerAIScoreFactor;
                            for (int i = GetCurrentFailLevelId()+1; i <= failLevelId; i++)
                            {
                                roundTimer += GameManager.Instance.gameConfig.levelConfigList[i].roundTime;
                            }
                        }

                       

                        // Example: limit 1000, score 400, roundTimer 60, scoreInterval 5, config
                        // factor 1, level scoreFactor 1 and loserAIScoreFactor 2 give 600 / 60 × 5
                        // / 2 = 25 points.
                        ownerSnake.AddEatScore((limitScoreLastLevel - ownerSnake.score) / roundTimer * scoreInterval * GameManager.Instance.gameConfig.loserAIRandomScoreFactor / GameManager.Instance.GetCurrentLevel().scoreFactor / loserAIScoreFactor, false, true);
                    }
                }
                else
                {
                    float factor = GameManager.Instance.gameConfig.AIRandomScoreMinFactor;
                    // From level count 5 up to the number of configured levels, the lower bound of
                    // the random range is doubled.
                    if(GameManager.Instance.currentLevelCount >= 5 && GameManager.Instance.currentLevelCount <= GameManager.Instance.gameConfig.levelConfigList.Count)
                    {
                        factor *= 2;
                    }
                    ownerSnake.AddEatScore(UnityEngine.Random.Range(GameManager.Instance.GetCurrentLevel().targetEatScoreMean * factor, GameManager.Instance.GetCurrentLevel().targetEatScoreMean * GameManager.Instance.gameConfig.AIRandomScoreMaxFactor), false, true);
                }
                // The next cycle waits the same interval used in the grant calculation before the
                // random 2–5 s pause.
                randomScoreWFS = new WaitForSeconds(scoreInterval);
            }
            else
            {
                randomScoreWFS = new WaitForSeconds(0.5f);
            }
            yield return randomScoreWFS;
        }
    }

    /// <summary>
    /// Returns true if the optional target or the snake's head cube can be seen. The default path
    /// uses Renderer.isVisible, which is true when any camera renders the object. The other path
    /// tests only the game camera's frustum.
    /// </summary>
    public bool IsTargetOrSnakeVisible(Target target = null)
    {
        if (showExtraScoringOnScene)
        {
            Plane[] planes = GeometryUtility.CalculateFrustumPlanes(GameManager.Instance.gameCamera);
            if ((target && GeometryUtility.TestPlanesAABB(planes, target.meshRenderer.bounds)) || GeometryUtility.TestPlanesAABB(planes, ownerSnake.headCube1Renderer.bounds))
                return true;
            else
                return false;
        }
        else
        {
            return ((target && target.meshRenderer.isVisible) || ownerSnake.headCube1Renderer.isVisible) ? true : false;
        }
    }

    /// <summary>
    /// Only after the level's round time minus roundTimer exceeds multipleTargetingStartTime, and
    /// then only by chance, eats a batch of small, off-screen targets near the current target. It
    /// must run while currentTarget is still set, as ResetTargeting does.
    /// </summary>
    private void MultipleTargeting()
    {
        if ((GameManager.Instance.GetCurrentLevelRoundTime() - GameManager.Instance.roundTimer) > GameManager.Instance.gameConfig.multipleTargetingStartTime)
        {
            if (UnityEngine.Random.value < multipleTargetingChance)
            {
                // The count is truncated; for example, level 7 with a factor of 0.3 allows 2 extra
                // targets.
                int multipleTargetCount = (int)(ownerSnake.currentLevel * GameManager.Instance.gameConfig.multipleTargetsCountFactor);
                for (int i = 0; i < overlappedColliders.Length; i++)
                {
                    overlappedColliders[i] = null;
                }

                // The search radius grows with the snake's level and is centred on the current
                // target, not on the snake.
                Physics.OverlapSphereNonAlloc(currentTarget.thisTransform.position, ownerSnake.currentLevel * GameManager.Instance.gameConfig.multipleTargetingAreaFactor, overlappedColliders, GameManager.Instance.targetLayer);
                for (int i = 0; i < overlappedColliders.Length; i++)
                {
                    if (multipleTargetCount > 0 && overlappedColliders[i])
                    {
                        Target overlapTarget = overlappedColliders[i].GetComponent<Target>();
                        if (overlapTarget != currentTarget && !IsTargetOrSnakeVisible(overlapTarget))
                        {

                            Bounds bounds = overlapTarget.colliderArray[0].bounds;
                            // Example: level 4 with scale x 1.5 accepts targets whose bounds x
                            // plus z is below 6. This is half the allowance SearchNewTarget uses.
                            if (bounds.size.x + overlapTarget.colliderArray[0].bounds.size.z < ownerSnake.currentLevel * ownerSnake.thisTransform.localScale.x)
                            {
                                ownerSnake.AddEatScore(overlapTarget.eatScore, false, true);
                                overlapTarget.Despawn(ownerSnake.equippedSkin.properties, showExtraScoringOnScene);
                                multipleTargetCount--;
                            }
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// With eatBeforeTargetChange, a target that is still uneaten and off screen is eaten outright,
    /// together with any MultipleTargeting extras, before it is dropped. Every targeting field is
    /// then cleared.
    /// </summary>
    private void ResetTargeting(bool eatBeforeTargetChange = false)
    {
        if(eatBeforeTargetChange)
        {
            if (currentTarget != null && !currentTarget.isEaten && !IsTargetOrSnakeVisible(currentTarget))
            {
                MultipleTargeting();
                ownerSnake.AddEatScore(currentTarget.eatScore, false, true);
                currentTarget.Despawn(ownerSnake.equippedSkin.properties, showExtraScoringOnScene);
            }
        }

        lastPosition = thisTransform.position;
        currentTarget = null;
        for (int i = 0; i < currentTargetPoints.Count; i++)
        {
            // Marking all corners reached makes IsSuitableAsNext reject them until SearchNewTarget
            // unlocks them for a new target.
            currentTargetPoints[i].reached = true;
        }
        isTargetingPreviousPoints = false;
        currentPoint = null;
        targetingTimer = 0;
        targetingDuration = 0;

        skipTargetSearch = false;
        reachedToCurrentPoint = false;

        currentTargetPreviousPoints.Clear();
        // Disabled so a waypoint from the dropped target cannot fire OnTriggerEnter.
        pointTrigger.enabled = false;

        velocityTimer = 0;

        // Cleared so the random-pick override in SearchNewTarget applies only to the search that
        // set it.
        randomTarget = null;
    }

    /// <summary>
    /// Each frame, in order: a decision step when due, the stuck check, easing of the heading, the
    /// velocity write, then the targeting timeout. Movement is driven only while the snake is alive
    /// and the game is in the GAME state.
    /// </summary>
    void Update()
    {
        if (!ownerSnake.isDead && GameManager.Instance.gameState == GameManager.GameState.GAME)
        {
            stateTimer += Time.deltaTime;

            if (stateTimer >= movementDecisionTimer)
            {
                stateTimer = 0;

                switch (state)
                {
                    case AIState.Idle:
                        MovementAI();
                        break;
                    case AIState.Targeting:
                        TargetAI();
                        break;
                    default:
                        MovementAI();
                        break;
                }

                // Edge widening lasts for a single decision step.
                isOnEdge = false;
            }

            // Check velocity value for fix AI position.
            if (lastDirection != Vector3.zero && currentTarget != null && (rgbd.velocity.magnitude < (ownerSnake.movementSpeed - 3)))
            {
                // Example: movementSpeed 10 means speeds below 7 sustained for 1.5 s count as
                // stuck.
                velocityTimer += Time.deltaTime;

                if (velocityTimer >= velocityDuration)
                {
                    ResetTargeting(true);
                    state = AIState.Idle;
                    // The next decision comes 0.2 s later, and with the search skipped the snake
                    // wanders away from where it got stuck.
                    stateTimer = movementDecisionTimer - 0.2f;

                    skipTargetSearch = true;
                }
            }
            else
            {
                velocityTimer = 0;
            }

            if(direction != Vector3.zero)
            {
                lastDirection = direction;
            }

            // lastNewDirection changes only in SetNewDirection, so this usually stays true every
            // frame. Each frame then restarts the lerp from the current heading and moves it
            // deltaTime × rotationSpeedFactor of the way, which eases the heading toward
            // newDirection.
            if (newDirection != lastNewDirection)
            {
                if (direction == Vector3.zero)
                {
                    startDirection = Vector3.zero;
                }
                else
                {
                    startDirection = lastDirection;
                }
                
                rotateLerpT = 0;
            }

            if (newDirection != Vector3.zero)
            {
                if(rotateLerpT < 1)
                {
                    rotateLerpT += (Time.deltaTime * rotationSpeedFactor);

                    // The y components are zeroed and the vectors normalized so the snake turns
                    // only in the horizontal plane.
                    startDirection.y = 0;
                    startDirection.Normalize();
                    newDirection.y = 0;
                    newDirection.Normalize();

                    // Example: start (1,0,0), goal (0,0,1) and t 0.5 give (0.5,0,0.5), which
                    // normalizes to about (0.71,0,0.71).
                    direction = Vector3.Lerp(startDirection, newDirection, rotateLerpT);
                    direction.y = 0;
                    direction.Normalize();
                }
            }
            else
            {
                direction = Vector3.zero;
            }            

            // Velocity is overwritten every frame, so any physics push lasts only until the next
            // frame.
            rgbd.velocity = direction.normalized * ownerSnake.movementSpeed;
            ownerSnake.headParent.transform.LookAt(thisTransform.position + direction);

            targetingTimer += Time.deltaTime;
            if (currentTarget != null)
            {
                // Targeting ends when something has eaten the target or time runs out; the target
                // is then consumed if off screen, and the search is skipped once.
                if (currentTarget.isEaten || targetingTimer >= targetingDuration)
                {
                    ResetTargeting(true);
                    state = AIState.Idle;
                    stateTimer = movementDecisionTimer - 0.2f;

                    skipTargetSearch = true;
                }
            }
        }

        if(lastPosition != thisTransform.position)
        {
            lastPosition = thisTransform.position;
        }
    }

    /// <summary>
    /// Searches for a target unless skipTargetSearch was set. With a target it starts targeting at
    /// once; otherwise it wanders near its current heading.
    /// </summary>
    void MovementAI()
    {
        if (skipTargetSearch)
        {
            skipTargetSearch = false;
        }
        else
        {
            SearchNewTarget();
        }        

        if (currentTarget)
        {
            TargetAI();
        }
        else
        {
            SetNewDirection(GetRandomAroundDirection(direction));
        }
    }

    Target tempTarget;
    Target randomTarget;
    void SearchNewTarget()
    {
        // Resets first, which may eat the previous target if it is off screen.
        ResetTargeting(true);

        targetColliders.Clear();

        for (int i = 0; i < overlappedColliders.Length; i++)
        {
            overlappedColliders[i] = null;
        }

        // After an edge turn the radius is 50, otherwise 30.
        Physics.OverlapSphereNonAlloc(thisTransform.position, isOnEdge ? 50f : 30, overlappedColliders, GameManager.Instance.targetLayer);

        for (int i = 0; i < overlappedColliders.Length; i++)
        {
            if (overlappedColliders[i])
                targetColliders.Add(overlappedColliders[i]);
        }

        float randomValue = UnityEngine.Random.value;
        // The scan starts at a random index and wraps, so each collider is visited once in a
        // rotated order. An empty list gives index 0 and the loop does not run.
        int index = UnityEngine.Random.Range(0, targetColliders.Count);
        for (int i = 0; i < targetColliders.Count; i++)
        {
            tempTarget = targetColliders[index].GetComponent<Target>();
            // Accepts only a Target with exactly one collider, not too close (5 units, or 0 at the
            // start level), and small enough. Example: level 3 with scale x 1 allows bounds x plus
            // z of at most 6.
            if (!(!tempTarget || tempTarget.colliderArray == null || tempTarget.colliderArray.Length != 1 || Vector3.Distance(tempTarget.thisTransform.position, thisTransform.position) < (ownerSnake.currentLevel != ownerSnake.tempLevel.startLevel ? 5 : 0) || ownerSnake.currentLevel * ownerSnake.thisTransform.localScale.x * 2 < tempTarget.colliderArray[0].bounds.size.x + tempTarget.colliderArray[0].bounds.size.z))
            {
                if (currentTarget == null)
                {
                    currentTarget = tempTarget;
                    // Above the start level, half the time the first acceptable target in the
                    // rotated order is kept as a random pick instead of the best-scored one.
                    if(ownerSnake.currentLevel != ownerSnake.tempLevel.startLevel && randomValue < 0.5f)
                    {
                        randomTarget = tempTarget;
                        break;
                    }    
                }
                else if (Vector3.Distance(tempTarget.thisTransform.position, thisTransform.position) - tempTarget.eatScore * 2 < Vector3.Distance(currentTarget.thisTransform.position, thisTransform.position) - currentTarget.eatScore * 2)
                {
                    currentTarget = tempTarget;
                }
            }
            index = index == targetColliders.Count - 1 ? 0 : index + 1;
        }

        if (randomTarget != null)
            currentTarget = randomTarget;

        if (currentTarget != null)
        {
            int currentTargetLayer = currentTarget.gameObject.layer;
            // Moving the target to layer 0 keeps the CheckSphere on targetLayer from counting the
            // target itself, unless that mask includes layer 0.
            currentTarget.gameObject.layer = 0;

            currentMargin = 0.5f;
            if (UnityEngine.Random.value < multipleTargetingChance)
            {
                // The margin ranges from 2 to 2 + 8 × the level's progress between startLevel and
                // maxLevel; halfway gives a random value between 2 and 6.
                float testMargin = UnityEngine.Random.Range(2, 2 + Mathf.InverseLerp(ownerSnake.tempLevel.startLevel, ownerSnake.tempLevel.maxLevel, ownerSnake.currentLevel) * 8);
                if (Physics.CheckSphere(currentTarget.thisTransform.position, testMargin, GameManager.Instance.targetLayer))
                {
                    // The wider margin is used only when another target lies within it, to keep
                    // the path clear of neighbours.
                    currentMargin = testMargin;
                }
            }

            currentTarget.gameObject.layer = currentTargetLayer;

            for (int i = 0; i < currentTargetPoints.Count; i++)
            {
                // All four corners become selectable for this target.
                currentTargetPoints[i].reached = false;
            }

            SetNewCurrentPoint();

            // Example: distance 20, level 5, speed 10 and margin 0.5 give 25 / 10 + 1 = 3.5 s
            // before giving up.
            targetingDuration = (Vector3.Distance(currentTarget.thisTransform.position, thisTransform.position) + ownerSnake.currentLevel) / ownerSnake.movementSpeed + currentMargin * 2;
        }
    }

    TargetPoint tempPoint;
    /// <summary>
    /// Sets the point just outside the target's first collider bounds, offset by half the snake's
    /// scale plus the margin. Each corner scales the margin slightly differently (1, 1.05, 1.15,
    /// 1.1). Example: centre (0,0,0), extents x 2 and z 1, scale 1 and margin 0.5 put TopRight at
    /// (3, y, 2). Without a target the position is left unchanged.
    /// </summary>
    TargetPoint SetPositionOfPoint(TargetPoint point){
        if (currentTarget)
        {
            Bounds bounds = currentTarget.colliderArray[0].bounds;
            switch (point.type)
            {
                case PointType.TopRight:
                    point.position = bounds.center + new Vector3(bounds.extents.x + ownerSnake.thisTransform.localScale.x / 2 + currentMargin, 0, bounds.extents.z + ownerSnake.thisTransform.localScale.z / 2 + currentMargin);
                    break;
                case PointType.TopLeft:
                    point.position = bounds.center + new Vector3(-bounds.extents.x - ownerSnake.thisTransform.localScale.x / 2 - currentMargin * 1.05f, 0, bounds.extents.z + ownerSnake.thisTransform.localScale.z / 2 + currentMargin * 1.05f);
                    break;
                case PointType.BottomRight:
                    point.position = bounds.center + new Vector3(bounds.extents.x + ownerSnake.thisTransform.localScale.x / 2 + currentMargin * 1.15f, 0, -bounds.extents.z - ownerSnake.thisTransform.localScale.z / 2 - currentMargin * 1.15f);
                    break;
                case PointType.BottomLeft:
                    point.position = bounds.center + new Vector3(-bounds.extents.x - ownerSnake.thisTransform.localScale.x / 2 - currentMargin * 1.1f, 0, -bounds.extents.z - ownerSnake.thisTransform.localScale.z / 2 - currentMargin * 1.1f);
                    break;
            }
            // Matching the snake's height keeps the steering vector toward the point horizontal.
            point.position.y = thisTransform.position.y;
        }

        if (showExtraScoringOnScene)
        {
            Debug.DrawLine(point.position, point.position + Vector3.up * 10, Color.magenta, 0.1f);
        }

        return point;
    }

    /// <summary>
    /// Recomputes all corner positions and takes the first suitable corner as the candidate. With
    /// no current point the remaining corners compete by distance, otherwise by smallest angle from
    /// the current heading. Returns false and leaves currentPoint null when no corner qualifies.
    /// </summary>
    bool SetNewCurrentPoint()
    {
        tempPoint = null;
        if (currentTarget)
        {
            int i;
            for (i = 0; i < currentTargetPoints.Count; i++)
            {
                SetPositionOfPoint(currentTargetPoints[i]);
            }

            for (i = 0; i < currentTargetPoints.Count; i++)
            {
                if (currentTargetPoints[i].IsSuitableAsNext(currentPoint))
                {
                    tempPoint = currentTargetPoints[i];
                    break;
                }
            }

            // After the first loop, i is the candidate's index, or Count when none was found; in
            // that case the second loop does not run, so a null tempPoint is never read.
            i = i + 1;
            for (; i < currentTargetPoints.Count; i++)
            {
                if (currentTargetPoints[i].IsSuitableAsNext(currentPoint))
                {
                    if (currentPoint == null)
                    {
                        if (Vector3.Distance(thisTransform.position, currentTargetPoints[i].position) < Vector3.Distance(thisTransform.position, tempPoint.position))
                        {
                            tempPoint = currentTargetPoints[i];
                        }
                    }
                    else
                    {
                        if (Vector3.Angle(direction, currentTargetPoints[i].position - thisTransform.position) < Vector3.Angle(direction, tempPoint.position - thisTransform.position))
                        {
                            tempPoint = currentTargetPoints[i];
                        }
                    }
                }
            }
        }

        if (tempPoint != null)
        {
            currentPoint = tempPoint;
            lastPosition = thisTransform.position;

            SetPositionOfPoint(currentPoint);

            pointTrigger.transform.position = currentPoint.position;
            pointTrigger.enabled = true;
            return true;
        }
        else
        {
            currentPoint = null;
            return false;
        }
    }

    void TargetAI()
    {
        // The decision step reruns on the next frame unless a later call reschedules it.
        stateTimer = movementDecisionTimer;

        if (currentTarget)
        {
            if (currentPoint == null || currentPoint.reached)
            {
                bool newPointExist = SetNewCurrentPoint();

                // With no fresh corner, reached points are replayed oldest first; with none
                // recorded either, the target is abandoned like a timeout.
                if (!newPointExist)
                {
                    if (currentTargetPreviousPoints.Count == 0)
                    {
                        ResetTargeting(true);
                        state = AIState.Idle;
                        stateTimer = movementDecisionTimer - 0.2f;

                        skipTargetSearch = true;

                        return;
                    }
                    else
                    {
                        isTargetingPreviousPoints = true;
                        currentPoint = currentTargetPreviousPoints[0];

                        currentTargetPreviousPoints.RemoveAt(0);

                        SetPositionOfPoint(currentPoint);

                        pointTrigger.transform.position = currentPoint.position;
                        pointTrigger.enabled = true;
                        // A replayed point is unlocked again; while isTargetingPreviousPoints is
                        // set, OnTriggerEnter does not record it a second time.
                        currentPoint.reached = false;
                        lastPosition = thisTransform.position;
                    }
                }
            }
            else
            {
                SetPositionOfPoint(currentPoint);
                
                pointTrigger.transform.position = currentPoint.position;
                pointTrigger.enabled = true;
            }

            if (!reachedToCurrentPoint)
            {
                // A duration of 0 sets stateTimer to movementDecisionTimer, so while Targeting the
                // snake re-aims at the point on every frame.
                SetNewDirection((currentPoint.position - thisTransform.position), 0, false, UnityEngine.Random.Range(GameManager.Instance.gameConfig.rotationSpeedFactorMin, GameManager.Instance.gameConfig.rotationSpeedFactorMax));
            }
            else
            {
                reachedToCurrentPoint = false;
            }
                        
            state = AIState.Targeting;
        }
        else
        {
            state = AIState.Idle;
        }
    }

    /// <summary>
    /// Chooses a multiplier in priority order: versus mode, then loser (failLevelId at or below the
    /// current level), then the single or double better setting, then winner. In one-level mode the
    /// multiplier becomes 0 if the result would reach the player's score (loser) or the fail
    /// level's limit (winner). The result is rounded down to a multiple of 10.
    /// </summary>
    public int CalculateNewEatScore(float eatScore)
    {
        float AIScoreFactor = 1f;

        if (GameManager.Instance.IsVersusMode())
        {
            AIScoreFactor = betterAIScoreFactor;
        }
        else if(failLevelId <= GetCurrentFailLevelId())
        {
            var totalScore = eatScore * loserAIScoreFactor;

            if(GameManager.Instance.gameType == GameManager.GameType.ONE_LEVEL_MODE && ownerSnake.score + totalScore >= GameManager.Instance.player.score)
            {
                AIScoreFactor = 0;
            }
            else
            {
                AIScoreFactor = loserAIScoreFactor;
            }
        }
        else if (isFirstBetter && GameManager.Instance.betterAISettingsOfLevels[GetCurrentFailLevelId()] == GameManager.BetterAISetting.SINGLE)
        {
            AIScoreFactor = betterAIScoreFactor;
        }
        else if (isSecondBetter && GameManager.Instance.betterAISettingsOfLevels[GetCurrentFailLevelId()] == GameManager.BetterAISetting.DOUBLE)
        {
            AIScoreFactor = betterAIScoreFactor;
        }
        else if (failLevelId < GameManager.Instance.gameConfig.levelConfigList.Count)
        {
            var totalScore = eatScore * winnerAIScoreFactor;
            float limitScoreLastLevel = GameManager.Instance.gameConfig.levelConfigList[failLevelId].limitScoreForLoserAI;

            if (GameManager.Instance.gameType == GameManager.GameType.ONE_LEVEL_MODE && ownerSnake.score + totalScore >= limitScoreLastLevel)
                AIScoreFactor = 0;
            else
                AIScoreFactor = winnerAIScoreFactor;
        }
        else
        {
            AIScoreFactor = winnerAIScoreFactor;
        }

        var newScore = eatScore * AIScoreFactor;
        var lastDigit = newScore % 10;



        // Example: eatScore 57 with factor 1.5 gives 85.5; the remainder 5.5 is removed, giving
        // 80.
        return (int)(newScore - lastDigit);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other == pointTrigger)
        {
            pointTrigger.enabled = false;
            // The trigger is enabled only while currentPoint is set, and ResetTargeting disables
            // it before nulling the point.
            currentPoint.reached = true;
            reachedToCurrentPoint = true;

            // The next decision step comes within 0.05 s, choosing the following corner.
            stateTimer = movementDecisionTimer - UnityEngine.Random.Range(0f, 0.05f);
            if (!isTargetingPreviousPoints && currentTargetPreviousPoints.Count < 2)
            {
                // At most two points are kept for replay.
                currentTargetPreviousPoints.Add(currentPoint);
            }
        }
    }

    /// <summary>
    /// Handles bumps into targets and arena edges. Targets with exactly one collider are ignored,
    /// so only the multi-collider obstacles that SearchNewTarget never chooses cause a bounce.
    /// </summary>
    void OnCollisionEnter(Collision collision)
    {
        if (collision.collider.CompareTag("Target"))
        {
            Target target = collision.collider.GetComponent<Target>();
            if (target.colliderArray.Length == 1)
                return;

            if (IsTargetOrSnakeVisible(target))
            {
                ResetTargeting(false);

                state = AIState.Idle;
                // A visible bump abandons targeting without eating and backs off in a jittered
                // reverse direction for 1 s. The turn is instant when the head is off screen and
                // smooth when it is visible.
                SetNewDirection(GetRandomAroundDirection(-direction), 1, showExtraScoringOnScene || !ownerSnake.headCube1Renderer.isVisible, 0);
            }
            else
            {
                // Example: startLevel 1 and maxLevel 11 give a threshold of 1 + 10 / 2 = 6; at or
                // above it, an off-screen obstacle is eaten outright with a 10% chance.
                if (ownerSnake.currentLevel >= (ownerSnake.tempLevel.startLevel + (ownerSnake.tempLevel.maxLevel - ownerSnake.tempLevel.startLevel) / 2))
                {
                    if (UnityEngine.Random.value < 0.1f)
                    {
                        ownerSnake.AddEatScore(target.eatScore, false, true);
                        target.Despawn(ownerSnake.equippedSkin.properties, showExtraScoringOnScene);
                        return;
                    }
                }

                ResetTargeting(true);

                state = AIState.Idle;
                SetNewDirection(GetRandomAroundDirection(-direction), 1, showExtraScoringOnScene || !ownerSnake.headCube1Renderer.isVisible, 0);
            }
        }
        else if (collision.gameObject.CompareTag("TopEdge"))
        {
            // Each edge forces the matching heading component to point back inward, snaps the
            // heading at once and holds it for 2.5 to 5 s; TopEdge forcing z negative means the
            // top edge lies toward +z.
            state = AIState.Idle;
            newDirection = direction;
            newDirection.z = -Mathf.Abs(newDirection.z);
            newDirection.Normalize();
            SetNewDirection(newDirection, UnityEngine.Random.Range(2.5f, 5f), true, 0);
        }
        else if (collision.gameObject.CompareTag("BottomEdge"))
        {
            state = AIState.Idle;
            newDirection = direction;
            newDirection.z = Mathf.Abs(newDirection.z);
            newDirection.Normalize();
            SetNewDirection(newDirection, UnityEngine.Random.Range(2.5f, 5f), true, 0);
        }
        else if (collision.gameObject.CompareTag("LeftEdge"))
        {
            state = AIState.Idle;
            newDirection = direction;
            newDirection.x = Mathf.Abs(newDirection.x);
            newDirection.Normalize();
            SetNewDirection(newDirection, UnityEngine.Random.Range(2.5f, 5f), true, 0);
        }
        else if (collision.gameObject.CompareTag("RightEdge"))
        {
            state = AIState.Idle;
            newDirection = direction;
            newDirection.x = -Mathf.Abs(newDirection.x);
            newDirection.Normalize();
            SetNewDirection(newDirection, UnityEngine.Random.Range(2.5f, 5f), true, 0);
        }
    }

    Vector3 GetRandomDirection()
    {
        // x and z come from two separate unit-sphere samples and are not normalized here;
        // SetNewDirection normalizes the result.
        return (new Vector3(UnityEngine.Random.onUnitSphere.x, 0, UnityEngine.Random.onUnitSphere.z));
    }

    /// <summary>
    /// Adds up to half a unit per axis of random horizontal offset; a zero input falls back to a
    /// fully random direction.
    /// </summary>
    Vector3 GetRandomAroundDirection(Vector3 direction)
    {
        if (direction != Vector3.zero)
            return direction + new Vector3(UnityEngine.Random.onUnitSphere.x / 2, 0, UnityEngine.Random.onUnitSphere.z / 2);
        else
            return GetRandomDirection();
    }

    /// <summary>
    /// Stores the previous goal so Update detects the change, and randomizes the turn speed. It
    /// schedules the next decision currentLevel × 0.01 to 0.02 s ahead; for example, level 10 gives
    /// 0.1 to 0.2 s.
    /// </summary>
    void SetNewDirection(Vector3 directionToSet, bool setImmediately = false)
    {
        lastNewDirection = newDirection;
        newDirection = directionToSet;
        newDirection.Normalize();
        if (setImmediately)
            direction = newDirection;
        rotationSpeedFactor = UnityEngine.Random.Range(GameManager.Instance.gameConfig.rotationSpeedFactorMin, GameManager.Instance.gameConfig.rotationSpeedFactorMax);
        stateTimer = movementDecisionTimer - UnityEngine.Random.Range(ownerSnake.currentLevel * 0.01f, ownerSnake.currentLevel * 0.02f);
    }

    /// <summary>
    /// The duration overrides the schedule set by the base overload, and a positive rotationLerp
    /// overrides its random turn speed.
    /// </summary>
    void SetNewDirection(Vector3 directionToSet, float duration, bool setImmediately = false, float rotationLerp = 0)
    {
        SetNewDirection(directionToSet, setImmediately);
        if (rotationLerp > 0)
            rotationSpeedFactor = rotationLerp;
        stateTimer = movementDecisionTimer - duration;
    }

    /// <summary>
    /// Jitters the given direction by up to a third, turns in the upper half of the speed range,
    /// holds for 2.5 to 5 s, and flags isOnEdge so the next search uses the 50-unit radius.
    /// </summary>
    void ReturnToMap(Vector3 directionToTurn)
    {
        Vector3 randomVector = UnityEngine.Random.onUnitSphere / 3;
        directionToTurn = directionToTurn.normalized + new Vector3(randomVector.x, 0, randomVector.z);
        SetNewDirection(directionToTurn, UnityEngine.Random.Range(2.5f, 5f), false, UnityEngine.Random.Range((GameManager.Instance.gameConfig.rotationSpeedFactorMax + GameManager.Instance.gameConfig.rotationSpeedFactorMin) / 2, GameManager.Instance.gameConfig.rotationSpeedFactorMax));
        isOnEdge = true;
    }

    public void Stop()
    {
        // Update rewrites velocity every frame while the snake is alive in the GAME state, so this
        // stop lasts only outside that condition.
        rgbd.velocity = Vector3.zero;
    }

    public void OnGameStopped()
    {
        rgbd.velocity = Vector3.zero; // To stop AI movement.
    }
}
