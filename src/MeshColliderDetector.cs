/*
 * On a collision with an object tagged Target that has a Target component not yet eaten, adds that
 * target's eat score to the owning snake. It then despawns the target with the snake's skin
 * properties.
 */
using UnityEngine;

public class MeshColliderDetector : MonoBehaviour
{
	private Snake ownerSnake;

	private Snake collidedSnake;

	private Target collidedTarget;

	private void Awake()
	{
		ownerSnake = transform.parent.GetComponentInChildren<Snake>();
	}

	private void OnCollisionEnter(Collision collision)
	{
		if (!collision.gameObject.CompareTag("Target"))
		{
			return;
		}
		collidedTarget = collision.gameObject.GetComponent<Target>();
		if (collidedTarget != null && !collidedTarget.isEaten)
		{
			ownerSnake.AddEatScore(collidedTarget.eatScore, false, false);
			collidedTarget.Despawn(ownerSnake.equippedSkin.properties, true);
		}
	}
}
