using System.Collections.Generic;
using UnityEngine;

public enum DecalTypes
{
    DECAL_BURN = 0
};

/// <summary>
/// One placed decal: full colour for its duration, then its alpha fades to zero over the fade
/// duration.
/// </summary>
public class Decal
{
    public GameObject m_DecalObject;
    public SpriteRenderer m_SpriteRenderer;
    public float m_flDuration;
    public float m_flFadeDuration;
    public float m_flStartTime;
}

public class DecalManager : MonoBehaviour
{
    public static DecalManager m_DecalManager;

    [Header("Prefabs"), Tooltip("Prefab to use for burn marks left where the beam hits.")]
    public GameObject m_BurnDecalPrefab;

    private List<Decal> m_ActiveDecals = new List<Decal>();

    void Awake()
    {
        m_DecalManager = this;
    }

    /// <summary>
    /// Places a copy of the type's prefab at the point, scaled to the size, optionally turned to a
    /// random angle and attached to the object so it follows it.
    /// </summary>
    public void CreateNewDecal(Vector3 vecPosition, float flSize, bool bRandomRotation, DecalTypes decalType, GameObject attachObject, float flDuration, float flFadeDuration, bool bAttachToObject)
    {
        GameObject decalPrefab = null;
        switch (decalType)
        {
            case DecalTypes.DECAL_BURN:
                decalPrefab = m_BurnDecalPrefab;
                break;
        }

        GameObject decalObject = Instantiate(decalPrefab);
        decalObject.transform.position = vecPosition;
        decalObject.transform.localScale = new Vector3(flSize, flSize, 1.0f);

        if (bRandomRotation)
        {
            decalObject.transform.eulerAngles = new Vector3(0.0f, 0.0f, Random.Range(0.0f, 360.0f));
        }

        if (bAttachToObject)
        {
            decalObject.transform.parent = attachObject.transform;
        }

        Decal newDecal = new Decal();
        newDecal.m_DecalObject = decalObject;
        newDecal.m_SpriteRenderer = decalObject.GetComponent<SpriteRenderer>();
        newDecal.m_flDuration = flDuration;
        newDecal.m_flFadeDuration = flFadeDuration;
        newDecal.m_flStartTime = Time.time;

        m_ActiveDecals.Add(newDecal);
    }

    // Update is called once per frame
    void Update()
    {
        for (int iLoop = 0; iLoop < m_ActiveDecals.Count; iLoop++)
        {
            Decal decal = m_ActiveDecals[iLoop];

            // Fade runs from 1 at the end of the duration to 0 after the fade duration.
            float flFadeStartTime = decal.m_flStartTime + decal.m_flDuration;
            float flAlpha = Mathf.Min(1.0f, 1.0f - ((Time.time - flFadeStartTime) / decal.m_flFadeDuration));

            //Remove it, it has faded to nothing
            if (flAlpha <= 0.0f)
            {
                Destroy(decal.m_DecalObject);
                m_ActiveDecals.RemoveAt(iLoop);
                iLoop--;
                continue;
            }

            Color decalColor = decal.m_SpriteRenderer.color;
            decal.m_SpriteRenderer.color = new Color(decalColor.r, decalColor.g, decalColor.b, flAlpha);
        }
    }
}
