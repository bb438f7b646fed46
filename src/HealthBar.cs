/*
 * Spawns a health bar widget from a prefab for its character and keeps it over the head bone.
 * Start instantiates the widget and parents it under HealthBarManager, queueing that step if the
 * manager isn't awake yet. Update shows the bar while the character is alive, hurt and not hidden,
 * and fades it once health holds steady. Subclasses override the prefab path and head offset.
 */
using UnityEngine;

public class HealthBar : MonoBehaviour
{
    public GameObject HealthBarPrefab;
    public GameObject HealthBarWidget;
    private UISlider m_HealthBarSlider;
    public UIWidget[] allTheArt;
    public float artAlpha = 1f;

    public float fadeAwayDelay = 2f;
    public float fadeAwayDuration = 2.5f;
    private float fadeAwayStartTime = 0f;
    private float lastSliderValue = 1f;

    private GameObject m_HeadBone;
    public bool isHidden = false;

    protected virtual string healthBarPrefabReference { get { return "Prefabs/HealthBarSmall"; } }

    protected Vector3 PositionOffsetVector = Vector3.zero;

    protected virtual Vector3 PositionOffset
    {
        get
        {
            // Zero means unset, so the default is filled in on first read; subclasses do the same
            // with their own default.
            if( PositionOffsetVector == Vector3.zero)
            {
                PositionOffsetVector = new Vector3(-1.1f, 1.5f,0.0f);
            }
            return PositionOffsetVector;
        }
    }

    private CombatData m_CD;

    void Start()
    {
        //Load resource
        HealthBarPrefab = (GameObject)Resources.Load(healthBarPrefabReference);

        //Instantiate
        HealthBarWidget = Instantiate(HealthBarPrefab) as GameObject;
        m_HealthBarSlider = HealthBarWidget.GetComponent<UISlider>();
        allTheArt = HealthBarWidget.GetComponent<ArtCollection>().uiWidgets;
        HealthBarWidget.SetActive(false);
        // Update returns early while this is null, so a character without this bone never shows a
        // bar.
        m_HeadBone = ComponentAccessor.GetAccessor(this.gameObject).characterManager.FindBoneGameObject("Head_joint");
        m_CD = ComponentAccessor.GetAccessor(this.gameObject).combatData;

        if (HealthBarManager.Instance != null) 
        {
            HealthBarManager.Instance.AddHealthBar(this);
            // Setting a transform's parent keeps world scale and changes local scale, so the
            // prefab's local scale is put back.
            HealthBarWidget.transform.localScale = HealthBarPrefab.transform.localScale;
         
        } else 
        {
            // The manager hasn't run Awake yet; this action parents and rescales the widget once
            // it does.
            HealthBarManager.actionsAfterReady.Add(() => 
            { 
                HealthBarManager.Instance.AddHealthBar(this);
                HealthBarWidget.transform.localScale = HealthBarPrefab.transform.localScale;
              
            });

        }
    }

    void OnDisable()
    {
        if (HealthBarWidget != null)
        {
            HealthBarWidget.SetActive(false);
        }
    }

    void Update()
    {

        //Only if valid
        if(m_HeadBone == null)
        {
            return;
        }

        //Only Manage if enabled
        if (HealthBarWidget.activeSelf == false)
        {
            //Check to see if I should turn on
            if ( m_CD.IsAlive && m_CD.CurrentHealthPercent < 100 && !isHidden)
            {
                HealthBarWidget.SetActive(true);
				// Showing restarts the fade timer at full opacity, so the bar stays solid for
				// fadeAwayDelay seconds.
				fadeAwayStartTime = Time.time + fadeAwayDelay;
				for ( int i = 0, imax = allTheArt.Length; i < imax; i++ ) {
					allTheArt[i].alpha = 1f;
				}
            }
        }
        else
        {
            //Check to see if I should turn off
            if (!m_CD.IsAlive || isHidden)
            {
                HealthBarWidget.SetActive(false);
            }
            else
            {
                //Update Slider
                m_HealthBarSlider.sliderValue = m_CD.CurrentHealthPercent * 0.01f;

                //Now position
                HealthBarWidget.transform.position = Utilities.WorldObjectHelpers.ConvertWorldPosToUIPos(m_HeadBone.transform.position + PositionOffset);

                // Z is zeroed in local space so the bar sits on its parent's plane whatever depth
                // the conversion gave.
                HealthBarWidget.transform.localPosition = new Vector3(
                    HealthBarWidget.transform.localPosition.x,
                    HealthBarWidget.transform.localPosition.y,
                    0);

				if ( m_HealthBarSlider.sliderValue == lastSliderValue ) {
					if ( Time.time > fadeAwayStartTime ) {
						// InverseLerp(1, 0, t) is 1 - t clamped to 0..1; with the 2.5 s duration,
						// 1.25 s into the fade the alpha is 0.5, and from 2.5 s on it is 0.
						artAlpha = Mathf.InverseLerp(1f, 0f, (Time.time - fadeAwayStartTime) / fadeAwayDuration);
						for ( int i = 0, imax = allTheArt.Length; i < imax; i++ ) {
							allTheArt[i].alpha = artAlpha;
						}
					}
				} else {
					// Any health change resets the fade so the bar shows fully for another
					// fadeAwayDelay.
					fadeAwayStartTime = Time.time + fadeAwayDelay;
					for ( int i = 0, imax = allTheArt.Length; i < imax; i++ ) {
						allTheArt[i].alpha = 1f;
					}
					
				}
				
				// Kept for next frame's comparison; its start value of 1 matches full health.
				lastSliderValue = m_HealthBarSlider.sliderValue;
            }
        }
    }
}
