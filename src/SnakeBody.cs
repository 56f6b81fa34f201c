/*
 * Moves one segment of a snake's body along the path of the segment ahead of it. Each gap step,
 * SetTargetPos stores the current position as the start and the leader's position as the target.
 * Every CustomFixedUpdate then interpolates between them by the snake's currentGapTime /
 * gapOverTime, so segments trail their leader. A new real segment enables its collider, and for
 * ghosts its renderer, only after enough gap steps, while a fake segment removes itself after
 * tempIndex steps.
 */
using DG.Tweening;
using UnityEngine;

public class SnakeBody : MonoBehaviour
{
    #region VARIABLES

    public MeshRenderer skinCubeRenderer;
    public MeshFilter thisMeshFilter;

    public float
        health,
        maxHealth;
    /// <summary>
    /// Index in mySnake.bodyParts; 0 is the segment directly behind the head.
    /// </summary>
    public int myOrder;

    private bool isHead;
    private bool isFakeBodyPart;

    public Snake mySnake;

    public Vector3 movementVelocity;
    public Vector3
        startPosition,
        targetPosition;

    [HideInInspector] public Transform thisTransform;
    [HideInInspector] public BoxCollider thisCollider;

    /// <summary>
    /// fixedUpdateCount counts gap steps since SetBodyPart, and gapTime accumulates time toward the
    /// next step. tempIndex is the step count after which the segment activates or, if fake, is
    /// removed.
    /// </summary>
    private int fixedUpdateCount;
    private float gapTime;
    private int tempIndex;

    #endregion

    private void Awake()
    {
        thisCollider = GetComponent<BoxCollider>();
        thisTransform = transform;
    }

    public void SetMeshAndMaterial(Mesh cubeMesh, Material cubeMaterial)
    {
        thisMeshFilter.mesh = cubeMesh;
        skinCubeRenderer.material = cubeMaterial;
    }

    /// <summary>
    /// Resets the segment for reuse. bodyParts[orderIndex - 1] must already be set up, because a
    /// non-head segment takes its first target from it. The collider starts off and is turned on
    /// later in CustomFixedUpdate.
    /// </summary>
    public void SetBodyPart(int orderIndex, int tempIndex, bool isFakeBodyPart, bool isNew = true)
    {
        // The Snake component is read from the first child of this segment's parent.
        mySnake = thisTransform.parent.GetChild(0).GetComponent<Snake>();

        thisCollider.enabled = false;
        fixedUpdateCount = 0;
        gapTime = 0f;

        this.isFakeBodyPart = isFakeBodyPart;

        startPosition = thisTransform.localPosition;

        myOrder = orderIndex;  
        this.tempIndex = tempIndex;

        if (myOrder == 0)
            isHead = true;
        else
            isHead = false;

        if (isHead)
        {
            targetPosition = mySnake.thisTransform.localPosition;
        }
        else
        {
            targetPosition = mySnake.bodyParts[myOrder - 1].thisTransform.localPosition;
        }

        SetScale();

        if(mySnake.equippedSkin != null)
        {
            thisMeshFilter.mesh = mySnake.equippedSkin.cubeMesh;
            skinCubeRenderer.material = mySnake.snakeMaterial;
        }

        // Ghost segments start hidden and as triggers until CustomFixedUpdate reveals them.
        if (mySnake.isGhost)
        {
            skinCubeRenderer.enabled = false;
            thisCollider.isTrigger = true;
        }
    }

    public void SetScale()
    {
        // Scale shrinks linearly with levels past the tier's startLevel: firstScale 1, startLevel
        // 3, currentLevel 5 and a difference of 0.1 give 0.8.
        float totalFirstScale = mySnake.tempLevel.firstScale - ((mySnake.currentLevel - mySnake.tempLevel.startLevel) * mySnake.tempLevel.snakeBodyScaleDifference);
        thisTransform.localScale = Vector3.one * totalFirstScale;
        thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, mySnake.thisTransform.localPosition.y, thisTransform.localPosition.z);
    }

    public void SetGhostScale()
    {
        thisTransform.localScale = mySnake.thisTransform.localScale;
        thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, mySnake.thisTransform.localPosition.y, thisTransform.localPosition.z);
    }

    public void CustomFixedUpdate(float snakeDeltaTime)
    {
        // Ghost segments keep moving in any game state; all others move only in GAME or TUTORIAL.
        if (mySnake.isGhost || GameManager.Instance.gameState == GameManager.GameState.GAME || GameManager.Instance.gameState == GameManager.GameState.TUTORIAL)
        {
            gapTime += snakeDeltaTime;
            if (gapTime > mySnake.gapOverTime)
            {
                // The timer restarts from this tick's delta rather than zero, so the tick that
                // crossed the threshold still counts toward the next step.
                gapTime = snakeDeltaTime;
                if (isFakeBodyPart)
                {
                    if (fixedUpdateCount >= tempIndex)
                    {
                        mySnake.RemoveBodyPart(this.gameObject, myOrder);
                    }
                }
                else
                {
                    // Real segments wait one step longer than fake ones. With tempIndex 2, the
                    // collider turns on at the gap step where fixedUpdateCount is 3 before its
                    // increment.
                    if (fixedUpdateCount >= tempIndex + 1)
                    {
                        if (mySnake.isGhost && !skinCubeRenderer.enabled)
                        {
                            skinCubeRenderer.enabled = true;

                        }

                        if (!thisCollider.enabled)
                        {
                            thisCollider.enabled = true;

                        }
                    }
                }
                fixedUpdateCount++;
            }

            if (isFakeBodyPart)
            {
                // A fake segment eases from wherever it currently is toward the previous segment's
                // start position, using the same fraction.
                thisTransform.localPosition = Vector3.Lerp(thisTransform.localPosition, mySnake.bodyParts[myOrder - 1].startPosition, mySnake.currentGapTime / mySnake.gapOverTime);
            }
            else
            {
                thisTransform.localPosition = Vector3.Lerp(startPosition, targetPosition, mySnake.currentGapTime / (mySnake.gapOverTime));
            }

            // Facing is updated only while the renderer is visible, so off-screen segments skip
            // LookAt.
            if (skinCubeRenderer.isVisible)
            {
                if (isHead)
                {
                    thisTransform.LookAt(mySnake.thisTransform);
                }
                else
                {
                    thisTransform.LookAt(mySnake.bodyParts[myOrder - 1].thisTransform);
                }
            }
        }
    }

    /// <summary>
    /// For a non-head segment, the new target is the leader's startPosition. That equals the
    /// leader's current position only if the leader has already run SetTargetPos this step.
    /// </summary>
    public void SetTargetPos()
    {
        startPosition = thisTransform.localPosition;

        if (isFakeBodyPart)
        {
            targetPosition = mySnake.bodyParts[myOrder - 1].thisTransform.localPosition;
        }
        else if (isHead)
        {
            targetPosition = mySnake.thisTransform.localPosition;
        }
        else
        {
            targetPosition = mySnake.bodyParts[myOrder - 1].startPosition;
        }
    }

    /// <summary>
    /// Only collisions are turned off; visibility and position stay as they are.
    /// </summary>
    public void FadeOut()
    {
        thisCollider.enabled = false;
    }
}
