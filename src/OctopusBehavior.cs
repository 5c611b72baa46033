/*
 * Moves a trigger rigidbody toward the player while hunting and back to its home point otherwise.
 * While the player has no shell, a timer of random length (5 s at first) switches to hunting. Any
 * frame with a shell cancels the hunt and restarts the timer. A trigger contact while the player
 * is unshelled tweens the octopus object with a bounce. GameManager calls Reset, Stop and Retreat
 * and raises moveSpeed.
 */
using System.Collections;
using UnityEngine;

public class OctopusBehavior : MonoBehaviour
{
    public GameObject octopus;
    public float moveSpeed = 1.0f;
    public float minDelay = 1f;
    public float maxDelay = 3f;

    private float baseSpeed;
    private Vector3 octoPos;

    Rigidbody triggerRB;
    /// <summary>
    /// The tween moves the object to y 0 over 1.5 seconds with a bounce ease.
    /// </summary>
    Hashtable octoTween = iTween.Hash("y", 0f, "time", 1.5f, "easetype", iTween.EaseType.easeOutBounce);


    private bool hunting;
    private Vector3 homePosition;

    private Vector3 playerPos;
    private Vector3 moveDir;

    private float delay;
    private float delayTimer;

    private void Awake()
    {
        // This keeps the starting speed so Reset can undo the per-round increases.
        baseSpeed = moveSpeed;
        octoPos = octopus.transform.localPosition;
        triggerRB = GetComponent<Rigidbody>();
        homePosition = transform.position;
        delay = 5;
    }

    private void Update()
    {
        if (GameManager.Instance.IsPlaying)
        {
            if (GameManager.Instance.player.IsShelled)
            {
                delayTimer = 0;
                hunting = false;
                GetNextDelayInterval();
            }
            else
            {
                delayTimer += Time.deltaTime;
                if (delayTimer >= delay)
                {
                    delayTimer = 0;
                    // Once hunting, it keeps hunting until the player is shelled. Later timer
                    // expiries only pick a new delay.
                    hunting = true;
                    GetNextDelayInterval();
                }
            }

            if (hunting)
            {
                Hunt();
            }
            else
            {
                Retreat();
            }
        }
    }

    void GetNextDelayInterval()
    {
        delay = Random.Range(minDelay, maxDelay);
    }

    public void Reset()
    {
        Stop();
        hunting = false;
        moveSpeed = baseSpeed;
        transform.position = homePosition;
        octopus.transform.localPosition = octoPos;
        delayTimer = 0;
        GetNextDelayInterval();
    }

    void Hunt()
    {
        playerPos = GameManager.Instance.GetPlayerPosition();

        // Within 0.2 units it stops instead of hovering around the player.
        if (Vector3.Distance(playerPos, transform.position) > 0.2f)
        {
            // The target is flattened to this object's height, so movement stays horizontal.
            playerPos.y = transform.position.y;
            moveDir = (playerPos - transform.position).normalized;

            // Lerping by deltaTime closes only a small share of the gap each frame, about 1.7% at
            // 60 fps, so the chase speeds up gradually.
            triggerRB.velocity = Vector3.Lerp(triggerRB.velocity, moveDir * moveSpeed, Time.deltaTime);
        }
        else
        {
            Stop();
        }
    }

    public void Retreat()
    {
        if (Vector3.Distance(homePosition, transform.position) > 0.2f)
        {
            moveDir = (homePosition - transform.position).normalized;
            // Retreat sets its velocity at once, at half the hunting speed.
            triggerRB.velocity = moveDir * moveSpeed * 0.5f;
        }
        else
        {
            Stop();
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!GameManager.Instance.player.IsShelled)
            iTween.MoveTo(octopus, octoTween);
    }


    public void Stop()
    {
        triggerRB.velocity = Vector3.zero;
    }
}
