/*
 * A short-lived afterimage that counts its lifetime down each frame and destroys itself once the
 * lifetime goes negative. While a scale duration is set, it scales linearly from the start scale
 * toward the end scale. CreatePhantom sets the lifetime and scale right after instantiating,
 * before Start records the creation time.
 */
using UnityEngine;

public class PhantomPlayer : MonoBehaviour
{
    private SpriteRenderer m_SpriteRenderer;

    private float m_flLifetime;

    private float m_flCreationTime;
    private float m_flStartScale;
    private float m_flEndScale;
    private float m_flScaleDuration;

    // Start is called before the first frame update
    void Start()
    {
        m_SpriteRenderer = gameObject.GetComponent<SpriteRenderer>();

        m_flCreationTime = Time.time;
    }

    // Update is called once per frame
    void Update()
    {
        m_flLifetime -= Time.deltaTime;

        if (m_flScaleDuration > 0.0f)
        {
            // Example: start 1, end 1.8, duration 0.15; at 0.075 s after creation the scale is 0.8
            // * 0.5 + 1 = 1.4.
            float flCurrentScale = ((m_flEndScale - m_flStartScale) * ((Time.time - m_flCreationTime) / m_flScaleDuration)) + m_flStartScale;
            transform.localScale = new Vector3(flCurrentScale, flCurrentScale, 1.0f);
        }

        //Time to destroy ourself?
        if (m_flLifetime < 0.0f)
        {
            Destroy(gameObject);
        }
    }

    public void SetLifeTime(float flLifetime)
    {
        m_flLifetime = flLifetime;
    }

    public void SetScaleInfo(float flStartScale, float flEndScale, float flDuration)
    {
        m_flStartScale = flStartScale;
        m_flEndScale = flEndScale;
        m_flScaleDuration = flDuration;

        transform.localScale = new Vector3(flStartScale, flStartScale, 1.0f);
    }
}
