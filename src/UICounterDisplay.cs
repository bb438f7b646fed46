/*
 * Counts a UILabel from one number to another over time. Display sets the range and duration, and
 * Update interpolates and formats each frame through the rules callbacks. Each frame that changes
 * the text fires a tick rule event, and finishing fires an end event and OnCounterFinished. The
 * start, tick and end events fire only when both a RulesHandle and a named ObjectDesc were found.
 */
using UnityEngine;
using Rules;

public class UICounterDisplay : MonoBehaviour
{
    /// <summary>
    /// With Speed, m_value is units per second; with Time, it is a fixed duration in seconds.
    /// </summary>
    public enum TickType
    {
        Speed,
        Time
    }

    public TickType m_tickType;
    public float    m_value = 10;
    public UILabel  m_label;

    public delegate void OnCounterFinishedDelegate();
    public OnCounterFinishedDelegate OnCounterFinished;

    private float m_time;
    private float m_timer;
    private float m_initialCount;
    private float m_finalCount;
    private bool  m_ticking;

    public string       m_rulesObjectName;
    private ObjectDesc  m_objectDesc;
    private RulesHandle m_rulesHandle;

    public void Awake()
    {
        // Taken from the same GameObject; if there is none, no rule events fire.
        m_rulesHandle = gameObject.GetComponent<RulesHandle>();
    }

    // Use this for initialization
    public void Start()
    {
        if (!string.IsNullOrEmpty(m_rulesObjectName))
        {
            m_objectDesc = RulesManager.instance.GetByName<ObjectDesc>(m_rulesObjectName);
        }
    }

    public void Display(float from, float to)
    {
        // Equal values are shown at once with no events and no OnCounterFinished.
        if (from == to)
        {
            m_ticking = false;
            m_timer   = 0;
            m_label.text = Rules.RulesManager.Instance().callbacks.GetDisplayNumber(from);
            return;
        }

        m_ticking       = true;
        m_initialCount  = from;
        m_finalCount    = to;

        switch (m_tickType)
        {
            case TickType.Speed:
                // Example: counting from 0 to 50 with m_value 10 takes 5 seconds.
                m_time = Mathf.Abs(m_finalCount - m_initialCount) / m_value;
                break;
            case TickType.Time:
                m_time = m_value;
                break;
        }

        if (m_objectDesc != null && m_rulesHandle != null)
        {
            m_rulesHandle.FireEventOnRuleList("ui_counter_start", m_objectDesc.ruleList);
        }
    }

    public void Update()
    {
        if (m_ticking)
        {
            m_timer += Time.deltaTime;

            // Mathf.Lerp clamps t to 0..1, and the cast truncates. At 2.3 s into that 0 to 50
            // count, the label shows 23.
            string currentString = Rules.RulesManager.Instance().callbacks.GetDisplayNumber((int)Mathf.Lerp(m_initialCount, m_finalCount, m_timer / m_time));

            if(!m_label.text.Equals(currentString))
            {
                if (m_objectDesc != null && m_rulesHandle != null)
                {
                    m_rulesHandle.FireEventOnRuleList("ui_counter_tick", m_objectDesc.ruleList);
                }

                m_label.text = currentString;
            }
            
            // Since t is clamped to 1, the last text shown is the final count before the finish
            // events fire.
            if (m_timer >= m_time)
            {
                m_ticking = false;
                m_timer   = 0;

                if (m_objectDesc != null && m_rulesHandle != null)
                {
                    m_rulesHandle.FireEventOnRuleList("ui_counter_end", m_objectDesc.ruleList);
                }

                if (OnCounterFinished != null)
                {
                    OnCounterFinished();
                }
            }
        }
    }
}
