/*
 * Controls an edible world object: it caches the object's materials and pose, swaps between opaque
 * and translucent looks, and plays the eaten effect. Awake records the start pose and, when
 * canTransparent is set, builds translucent copies of the materials. OnDrawMesh stores the pose
 * that Despawn restores before the fall animation. OnGameEnded undoes what Despawn changed so the
 * object can be eaten again. Colliders stay off until ActivateColliders, except on tutorial
 * targets.
 */
using DG.Tweening;
using UnityEngine;

public class Target : MonoBehaviour
{
    #region VARIABLES

    /// <summary>
    /// Length of the fall in seconds, and also how long the pooled particle effect is kept before
    /// it is returned.
    /// </summary>
    private float fallAnimTime = 2f;
    public bool canTransparent;
    private MeshRenderer[] childMeshRenderers;
    private Material[] childOpaqueMaterials, childTransparentMaterials;
    [HideInInspector] public MeshRenderer meshRenderer;
    private Material opaqueMaterial, transparentMaterial;
    private Vector3 startPosition, lastPosition, lastLocalEulerAngles;
    [HideInInspector] public Transform thisTransform;
    [HideInInspector] public bool isEaten;
    private float fallPositionY;
    private float fallDistance;
    [HideInInspector] public Collider[] colliderArray;
    private Quaternion startRotation;
    private Rigidbody rgbd;
    private RigidbodyConstraints rigidbodyConstraintsFirst, rigidbodyConstraintsLast;
    public float eatScore;
    /// <summary>
    /// Base particle values, scaled in Despawn by the eat factor. Size and speed pairs are min/max
    /// ranges, and speeds and radius are also divided by 5.
    /// </summary>
    float firstRadius = 0.5f;
    Vector2 lightParticleFirstSize = new Vector2(0.0806f, 0.2844f);
    Vector2 darkParticleFirstSize = new Vector2(0.5113f, 0.1532f);
    Vector2 lightParticleFirstSpeed = new Vector2(3.255f, 3.255f);
    Vector2 darkParticleFirstSpeed = new Vector2(3.245f, 1.51f);

    ParticleSystem tempParticleSystem;
    ParticleSystem.MainModule tempMainModule;
    ParticleSystem.MinMaxCurve tempMinMaxCurve;
    ParticleSystem.ShapeModule tempShape;

    public bool isTutorialTarget;
    /// <summary>
    /// Kept so OnGameEnded can kill a fall that is still running before it resets the pose.
    /// </summary>
    private Sequence fallSequence;

    #endregion

    void Awake()
    {
        thisTransform = transform;

        rgbd = GetComponent<Rigidbody>();

        meshRenderer = GetComponent<MeshRenderer>();
        colliderArray = GetComponents<Collider>();

        // Unity includes this object's own MeshRenderer in this array, so the child loops also
        // touch meshRenderer.
        childMeshRenderers = GetComponentsInChildren<MeshRenderer>();

        startPosition = this.transform.localPosition;
        startRotation = this.transform.localRotation;
        // The drop depth is the mesh height plus 10: a 4-unit-tall object starting at y 0 falls to
        // y -14.
        fallDistance = meshRenderer.bounds.size.y + 10f;
        fallPositionY = startPosition.y - fallDistance;

        // The prefab's constraints are kept for OnGameEnded. The eaten set freezes Y rotation and
        // X/Z position, leaving vertical movement and X/Z tilt free.
        rigidbodyConstraintsFirst = rgbd.constraints;
        rigidbodyConstraintsLast = RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;

        // Reading .material gives this renderer its own instance, which becomes the opaque
        // material restored later.
        opaqueMaterial = meshRenderer.material;
        childOpaqueMaterials = new Material[childMeshRenderers.Length];
        for (int i = 0; i < childMeshRenderers.Length; i++)
        {
            childOpaqueMaterials[i] = childMeshRenderers[i].material;
        }

        // Each translucent copy takes the opaque material's main texture and an alpha of 0.2.
        // Without canTransparent these stay null, so Cloak requires canTransparent.
        if (canTransparent)
        {
            transparentMaterial = new Material(GameManager.Instance.transparentShader);
            transparentMaterial.SetTexture("_MainTex", opaqueMaterial.GetTexture("_MainTex"));
            transparentMaterial.SetFloat("_Alpha", 0.2f);
            transparentMaterial.enableInstancing = true;

            childTransparentMaterials = new Material[childMeshRenderers.Length];
            for (int i = 0; i < childMeshRenderers.Length; i++)
            {
                childTransparentMaterials[i] = new Material(GameManager.Instance.transparentShader);
                childTransparentMaterials[i].SetTexture("_MainTex", childOpaqueMaterials[i].GetTexture("_MainTex"));
                childTransparentMaterials[i].SetFloat("_Alpha", 0.2f);
                childTransparentMaterials[i].enableInstancing = true;
            }
        }

        // Tutorial targets keep their colliders enabled from the start.
        if(!isTutorialTarget)
            DisableColliders();
    }

    /// <summary>
    /// Stores the pose that Despawn snaps back to before animating the fall.
    /// </summary>
    public void OnDrawMesh()
    {
        lastPosition = thisTransform.localPosition;
        lastLocalEulerAngles = thisTransform.localEulerAngles;
    }

    /// <summary>
    /// Restores the start pose, the prefab constraints and the opaque, visible materials, and
    /// clears isEaten.
    /// </summary>
    public void OnGameEnded()
    {
        fallSequence.Kill();
        thisTransform.localPosition = startPosition;
        thisTransform.localRotation = startRotation;
        rgbd.constraints = rigidbodyConstraintsFirst;
        DisableColliders();

        for (int i = 0; i < childMeshRenderers.Length; i++)
        {
            childMeshRenderers[i].material = childOpaqueMaterials[i];
            childMeshRenderers[i].enabled = true;
        }

        meshRenderer.material = opaqueMaterial;

        meshRenderer.enabled = true;
        isEaten = false;
    }

    public void Cloak()
    {
        meshRenderer.material = transparentMaterial;

        for (int i = 0; i < childMeshRenderers.Length; i++)
        {
            childMeshRenderers[i].material = childTransparentMaterials[i];
            childMeshRenderers[i].enabled = true;
        }
    }

    public void UnCloak()
    {
        meshRenderer.material = opaqueMaterial;

        for (int i = 0; i < childMeshRenderers.Length; i++)
        {
            childMeshRenderers[i].material = childOpaqueMaterials[i];
            childMeshRenderers[i].enabled = true;
        }
    }

    /// <summary>
    /// Marks the target eaten and disables its colliders at once. An on-screen or tutorial target
    /// is tinted with the eater's material, snapped to the recorded pose, given a particle burst,
    /// and dropped by fallDistance over fallAnimTime before being hidden. Any other target is moved
    /// down and hidden immediately.
    /// </summary>
    public void Despawn(GameManager.SnakeProperties snakeProperties, bool isVisible = true)
    {
        isEaten = true;
        rgbd.constraints = rigidbodyConstraintsLast;

        for (int i = 0; i < colliderArray.Length; i++)
        {
            colliderArray[i].enabled = false;
        }

        if ((isVisible && meshRenderer.isVisible) || isTutorialTarget)
        {
            if(isTutorialTarget)
            {
                // Eating the current tutorial target stops the player, pauses the game and shows
                // the controls hint, which TutorialControls later resumes from.
                if(GameManager.Instance.tutorialLines.currentTarget == this)
                {
                    GameManager.Instance.tutorialLines.pauseCollider.enabled = false;
                    GameManager.Instance.playerController.Stop();
                    GameManager.Instance.PauseGame();

                    UIManager.Instance.tutorialPanel.OpenControlsInfo();
                    UIManager.Instance.tutorialPanel.TutorialTextCloseAnim();
                }
            }

            for (int i = 0; i < childMeshRenderers.Length; i++)
            {
                childMeshRenderers[i].material = snakeProperties.targetEatMaterial;
            }

            meshRenderer.material = snakeProperties.targetEatMaterial;

            thisTransform.localPosition = lastPosition;
            thisTransform.localEulerAngles = lastLocalEulerAngles;

            GameObject tempObject = PoolManager.Instance.Spawn(GameManager.TargetParticlePoolName, null);

            if (tempObject != null)
            {
                // The burst sits at the target's X/Z, a quarter of the player's height above the
                // player's Y.
                tempObject.transform.position = new Vector3(this.transform.position.x, GameManager.Instance.player.transform.position.y + GameManager.Instance.player.transform.localScale.y / 4, this.transform.position.z);

                // The effect scales with the score. eatScore 20 and targetParticleFactor 1 give
                // factor 1, so light particles range 0.0806–0.2844 in size, start at speed 0.651
                // and use a radius of 0.1.
                float factor = eatScore * GameManager.Instance.GetCurrentLevel().targetParticleFactor / 20;

                // The first child carries the light particles and the root system the dark ones;
                // only the root system is played here.
                tempParticleSystem = tempObject.transform.GetChild(0).GetComponent<ParticleSystem>();

                tempMainModule = tempParticleSystem.main;
                tempMainModule.startColor = snakeProperties.explosionLightParticle;

                tempMinMaxCurve = new ParticleSystem.MinMaxCurve(lightParticleFirstSize.x * factor, lightParticleFirstSize.y * factor);
                tempMainModule.startSize = tempMinMaxCurve;
                tempMinMaxCurve = new ParticleSystem.MinMaxCurve(lightParticleFirstSpeed.x * factor / 5, lightParticleFirstSpeed.y * factor / 5);
                tempMainModule.startSpeed = tempMinMaxCurve;

                tempShape = tempParticleSystem.shape;
                tempShape.radius = firstRadius * factor / 5;

                tempParticleSystem = tempObject.GetComponent<ParticleSystem>();
                tempMainModule = tempParticleSystem.main;

                tempMainModule.startColor = snakeProperties.explosionDarkParticle;

                tempMinMaxCurve = new ParticleSystem.MinMaxCurve(darkParticleFirstSize.x * factor, darkParticleFirstSize.y * factor);
                tempMainModule.startSize = tempMinMaxCurve;
                tempMinMaxCurve = new ParticleSystem.MinMaxCurve(darkParticleFirstSpeed.x * factor / 5, darkParticleFirstSpeed.y * factor / 5);
                tempMainModule.startSpeed = tempMinMaxCurve;

                tempShape = tempParticleSystem.shape;
                tempShape.radius = firstRadius * factor / 5;
                tempParticleSystem.Play();
                DOVirtual.DelayedCall(fallAnimTime, () =>
                {
                    PoolManager.Instance.Despawn(GameManager.TargetParticlePoolName, tempObject);
                });
            }

            // The fall runs for fallAnimTime while a random tilt of up to 20 degrees on X and Z
            // takes half as long. InQuad eases the whole sequence, and the renderers are disabled
            // when it completes.
            fallSequence = DOTween.Sequence()
                .Append(thisTransform.DOLocalMoveY(fallPositionY, fallAnimTime))
                .Join(thisTransform.DOLocalRotate(new Vector3(Random.Range(-20f, 20f), thisTransform.localEulerAngles.y, Random.Range(-20f, 20f)), fallAnimTime / 2, RotateMode.Fast))
                .SetEase(Ease.InQuad)
                .OnComplete(()=> 
                {
                    for (int i = 0; i < childMeshRenderers.Length; i++)
                    {
                        childMeshRenderers[i].enabled = false;
                    }
                    meshRenderer.enabled = false;
                });
        }
        else
        {
            // An off-screen eat skips the animation and goes straight to the fallen, hidden state.
            thisTransform.localPosition = new Vector3(thisTransform.localPosition.x, fallPositionY, thisTransform.localPosition.z);

            for (int i = 0; i < childMeshRenderers.Length; i++)
            {
                childMeshRenderers[i].enabled = false;
            }

            meshRenderer.enabled = false;
        }
    }

    /// <summary>
    /// Tints the target with the first snakeProperties entry's material without marking it eaten;
    /// ResetForGhost restores the opaque materials.
    /// </summary>
    public void EatWithGhost()
    {
        for (int i = 0; i < childMeshRenderers.Length; i++)
        {
            childMeshRenderers[i].material = GameManager.Instance.snakeProperties[0].targetEatMaterial;
        }

        meshRenderer.material = GameManager.Instance.snakeProperties[0].targetEatMaterial;
    }

    public void ResetForGhost()
    {
        for (int i = 0; i < childMeshRenderers.Length; i++)
        {
            childMeshRenderers[i].material = childOpaqueMaterials[i];
        }

        meshRenderer.material = opaqueMaterial;
    }

    public void DisableColliders()
    {
        for (int i = 0; i < colliderArray.Length; i++)
        {
            colliderArray[i].enabled = false;
        }
    }

    public void ActivateColliders()
    {
        for (int i = 0; i < colliderArray.Length; i++)
        {
            colliderArray[i].enabled = true;
        }
    }
}
