/*
 * A pooled pickup that stores a value and a size, grows its scale by size, and, when given a
 * positive lifespan, fades out over its last five seconds and then deactivates itself. Initialize
 * starts the countdown. ReturnToPool clears the timer, flags, opacity and scale so the object can
 * be reused.
 */
using UnityEngine;

public class CollectibleItem : MonoBehaviour
{
    public int modelIndex;
    private float value;
    private int size;
    private float lifespan;

    private bool initialized;
    private float destructTimer;
    private float fadeTime;
    private bool fading;

    public float Value
    {
        get { return value; }
    }

    public int Size
    {
        get { return size; }
    }

    public void Initialize(float v, int s, float life)
    {
        initialized = true;
        value = v;
        size = s;
        lifespan = life;
        // Fading begins five seconds before expiry: a life of 20 gives a fadeTime of 15. A life
        // under 5 makes fadeTime negative, so the fade starts on the first frame.
        fadeTime = lifespan - 5;
        // This multiplies the current scale, so size 3 gives 1.2 times. ReturnToPool restores the
        // scale to one so the next use does not compound.
        transform.localScale *= 1 + (s - 1) * 0.1f;
    }

    private void Update()
    {
        // A lifespan of zero or less never expires.
        if (initialized && lifespan > 0)
        {
            destructTimer += Time.deltaTime;
            if (destructTimer >= fadeTime && !fading)
            {
                fading = true;
                iTween.FadeTo(gameObject, 0, 5);
            }

            if (destructTimer >= lifespan)
                ReturnToPool();
        }
    }

    public void ReturnToPool()
    {
        destructTimer = 0;
        initialized = false;
        fading = false;
        iTween.FadeTo(gameObject, 1, 0);
        transform.localScale = Vector3.one;
        gameObject.SetActive(false);
    }
}
