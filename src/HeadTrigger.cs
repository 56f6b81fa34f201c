/*
 * Watches the head's trigger for body segments of its own snake and passes each contact's position
 * and segment order to the parent Snake's CheckJointPoints. A 0.3 second window, restarted on
 * every contact, suppresses repeat calls for segments within four places of the previous one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HeadTrigger : MonoBehaviour 
{
    private Snake mySnake;
    private SnakeBody collidedBodyPart;
    private bool checkedJointPoints;
    private int lastCollidedBodyPartOrder;
    private WaitForSeconds wfs = new WaitForSeconds(.3f);
    private Coroutine checkedJointPointsTimerCoroutine;

    void Awake()
    {
        mySnake = transform.parent.GetComponent<Snake>();
    }

    void OnEnable()
    {
        checkedJointPoints = false;
        lastCollidedBodyPartOrder = 0;
    }
    
    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("BodyPart"))
        {
            collidedBodyPart = other.GetComponent<SnakeBody>();
            // A segment counts only if it shares the head's grandparent as parent, and segments of
            // order 0 to 2, right behind the head, are ignored.
            if (collidedBodyPart != null && other.transform.parent == transform.parent.parent && collidedBodyPart.myOrder > 2)
            {
                // Example: with the last contact at order 10 and the window still open, order 13
                // is skipped but order 15 is forwarded.
                if (!checkedJointPoints || lastCollidedBodyPartOrder == 0 ||
                    lastCollidedBodyPartOrder < collidedBodyPart.myOrder - 4 ||
                    lastCollidedBodyPartOrder > collidedBodyPart.myOrder + 4)
                {
                    mySnake.CheckJointPoints(collidedBodyPart.transform.position, collidedBodyPart.myOrder);
                }
                if (checkedJointPointsTimerCoroutine != null)
                {
                    StopCoroutine(checkedJointPointsTimerCoroutine);
                }
                checkedJointPointsTimerCoroutine = StartCoroutine(CheckedJointPointsTimer());
                lastCollidedBodyPartOrder = collidedBodyPart.myOrder;
            }
        }
    }
    
    IEnumerator CheckedJointPointsTimer()
    {
        checkedJointPoints = true;
        yield return wfs;
        checkedJointPoints = false;
    }
}
