/*
 * Shows the chosen skin's head model, taken from the skin pool, under modelParent, and repaints
 * the preview body parts with that skin's material and mesh. Each SetSnake returns the previous
 * head to the pool and replaces it. While the object is enabled and the head has an Animator, a
 * looping tween fires the "Attack" trigger every three seconds, and disabling the object kills
 * that loop.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ChooseSkin : MonoBehaviour
{
    public List<MeshRenderer> bodyPartMeshRendererList;
    public List<MeshFilter> bodyPartMeshFilterList;
    public Transform modelParent;

    Renderer[] headModelRendererArray;
    Transform headModel;
    Animator headAnimator;

    string skinUUID;

    Sequence headAnimationTween;

    private void OnEnable() 
    {
        if (headAnimationTween != null && headAnimationTween.IsActive()) {
            headAnimationTween.Kill();
        }

        if(headAnimator != null)
        {
            // One delayed call looped forever gives a trigger every 3 seconds.
            headAnimationTween = DOTween.Sequence().Append(DOVirtual.DelayedCall(3, () => { headAnimator.SetTrigger("Attack"); })).SetLoops(-1);
        }
    }

    private void OnDisable() 
    {
        if (headAnimationTween != null && headAnimationTween.IsActive()) {
            headAnimationTween.Kill();
        }
    }

    public void SetSnake(SkinController skinController)
    {
        if(headModel != null)
        {
            // The layer on the head and its renderers is reset before despawning, so the pooled
            // object does not go back to the pool with the ChooseSkin layer.
            headModel.gameObject.layer = 0;
            headModelRendererArray = headModel.GetComponentsInChildren<Renderer>();

            for (int i = 0; i < headModelRendererArray.Length; i++)
            {
                headModelRendererArray[i].gameObject.layer = 0;
            }

            SkinPoolManager.Instance.Despawn(skinUUID, headModel.gameObject);
        }

        skinUUID = skinController.UUID;
        headModel = SkinPoolManager.Instance.Spawn(skinController.UUID, modelParent).transform;

        headModel.localPosition = Vector3.zero;
        headModel.localRotation = Quaternion.identity;
        headModel.localScale = Vector3.one;

        headAnimator = headModel.GetComponentInChildren<Animator>();

        // The loop bound to the old Animator is killed before a loop starts for the new head.
        if (headAnimationTween != null && headAnimationTween.IsActive()) {
            headAnimationTween.Kill();
        }

        if(headAnimator != null && headAnimator.isActiveAndEnabled) 
        {
            headAnimationTween = DOTween.Sequence().Append(DOVirtual.DelayedCall(3, () => { headAnimator.SetTrigger("Attack"); })).SetLoops(-1);
        }

        int skinLayer = LayerMask.NameToLayer("ChooseSkin");

        headModel.gameObject.layer = skinLayer;
        headModelRendererArray = headModel.GetComponentsInChildren<Renderer>();

        for (int i = 0; i < headModelRendererArray.Length; i++)
        {
            headModelRendererArray[i].gameObject.layer = skinLayer;
        }

        if(skinController.isDefaultSkin)
        {
            // Default skins put the material on the first child's MeshRenderer, so the head must
            // have such a child.
            headModel.GetChild(0).GetComponent<MeshRenderer>().material = skinController.properties.snakeMaterial;
        }

        for (int i = 0; i < bodyPartMeshRendererList.Count; i++)
        {
            bodyPartMeshRendererList[i].material = skinController.properties.snakeMaterial;
            // bodyPartMeshFilterList is indexed up to the renderer list's count, so it must be at
            // least as long.
            bodyPartMeshFilterList[i].mesh = skinController.cubeMesh;
        }
    }
}
