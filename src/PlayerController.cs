/*
 * Steers the player snake's rigidbody on each physics step and fades out targets standing between
 * the snake and the game camera. Movement runs only in the GAME and TUTORIAL states while the
 * snake is alive. Velocity is overwritten each step from lastDirection and movementSpeed, and the
 * head turns to face that direction. Other code can switch input off and on, halt the snake, or
 * send it along its head's facing.
 */
using UnityEngine;
public class PlayerController : MonoBehaviour
{
    [SerializeField] public Snake playerSnake;
    private Rigidbody rgbd;
    private bool isInputDisabled;
    public Vector3 lastDirection;
    /// <summary>
    /// Both buffers share targetMaxCount, so a box cast reports at most 20 hits and the cloaked
    /// list cannot overflow.
    /// </summary>
    RaycastHit[] raycastHitArray = new RaycastHit[targetMaxCount];
    Target[] targetArray = new Target[targetMaxCount];
    int raycastHitCount;
    int targetArrayCount;
    const int targetMaxCount = 20;
    Target tempTarget;

    float stopTime;
    bool isStop;

    private void Awake()
    {
        rgbd = GetComponent<Rigidbody>();
    }

    private void OnEnable()
    {
        // Each enable starts the snake facing along its head, with no leftover velocity.
        lastDirection = playerSnake.headParent.forward;
        isInputDisabled = false;
        rgbd.velocity = Vector3.zero;
    }

    void FixedUpdate()
    {
        if (GameManager.Instance.gameState == GameManager.GameState.GAME
            || GameManager.Instance.gameState == GameManager.GameState.TUTORIAL)
        {
            if (!playerSnake.isDead)
            {
                // Without input the previous direction is kept, so the snake carries on straight.
                if (InputHandler.Get3DInput() != Vector3.zero)
                {
                    lastDirection = InputHandler.Get3DInput().normalized;
                }
                if (isInputDisabled)
                {
                    // While input is disabled, the direction follows current velocity and
                    // overrides input; a zero velocity normalizes to zero and holds the snake
                    // still.
                    lastDirection = rgbd.velocity.normalized;
                }

                if (rgbd.velocity.magnitude < 0.2f)
                {
                    stopTime += Time.deltaTime;
                }
                else
                {
                    stopTime = 0;
                    isStop = false;
                }
                if (!isStop && stopTime > 0.5f)
                {
                    isStop = true;
                }

                rgbd.velocity = lastDirection.normalized * playerSnake.movementSpeed;
                playerSnake.headParent.transform.LookAt(transform.position + lastDirection);
            }
        }

        #region transparentTargets

        // Runs in any game state while the snake is alive. Targets cloaked on the previous step
        // are uncloaked first, unless eaten. A player-sized box is then cast toward the camera
        // over the full distance. Each hit target that can turn transparent and isn't eaten is
        // cloaked and remembered for the next step.
        if (!playerSnake.isDead)
        {
            for (int i = 0; i < targetArrayCount; i++)
            {
                if (!targetArray[i].isEaten)
                    targetArray[i].UnCloak();
            }
            targetArrayCount = 0;

            raycastHitCount = Physics.BoxCastNonAlloc(transform.position, transform.localScale / 2, (GameManager.Instance.gameCamera.transform.position - transform.position).normalized, raycastHitArray, Quaternion.identity, Vector3.Distance(GameManager.Instance.gameCamera.transform.position, transform.position), GameManager.Instance.targetLayer);
            for (int i = 0; i < raycastHitCount; i++)
            {
                tempTarget = raycastHitArray[i].transform.GetComponent<Target>();
                if (tempTarget.canTransparent)
                {
                    if (!tempTarget.isEaten)
                    {
                        tempTarget.Cloak();
                        targetArray[targetArrayCount] = tempTarget;
                        targetArrayCount++;
                    }
                }
            }
        }
        #endregion
    }

    public void DisableInput()
    {
        isInputDisabled = true;
    }

    public void EnableInput()
    {
        isInputDisabled = false;
    }

    public void Stop()
    {
        rgbd.velocity = Vector3.zero;
    }

    public void GoForward()
    {
        lastDirection = playerSnake.headParent.forward;
        rgbd.velocity = lastDirection * playerSnake.movementSpeed;
    }

    public void OnGameStopped()
    {
        rgbd.velocity = Vector3.zero;
    }
}
