using UnityEngine;

public class BeamLogic : MonoBehaviour
{
    private float m_flScaleSpeed = 0.8f;

    private float m_flDeathTime;

    private LineRenderer m_LineRenderer;
    
    // Start is called before the first frame update
    void Start()
    {
        m_LineRenderer = gameObject.GetComponent<LineRenderer>();
    }

    // Update is called once per frame
    void Update()
    {
        // The beam widens by 0.8 units of width multiplier per second for its short life.
        m_LineRenderer.widthMultiplier += m_flScaleSpeed * Time.deltaTime;
        if (Time.time >= m_flDeathTime)
        {
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Takes an absolute Time.time value, not a duration; until set, the death time is zero and the
    /// beam is destroyed on its first Update.
    /// </summary>
    public void SetDeathTime(float flDeathTime)
    {
        m_flDeathTime = flDeathTime;
    }
}
