/*
 * Parents all health bar widgets through a static instance set in Awake. Bars started earlier
 * queue actions in actionsAfterReady, which Awake runs in order and then clears.
 */
using UnityEngine;
using System.Collections.Generic;

public class HealthBarManager : MonoBehaviour
{
    private static HealthBarManager _instance = null;
    public static HealthBarManager Instance
    {
        get
        {
            return _instance;
        }
    }

    public static List<System.Action> actionsAfterReady = new List<System.Action>();

    void Awake()
    {
        _instance = this;
        // Count is read once, so actions added during the loop don't run and are removed by Clear.
        for (int it = 0, max = actionsAfterReady.Count; it < max; it++) 
        {
            if (actionsAfterReady[it] != null) 
            {
                actionsAfterReady[it].Invoke();
            }
        }
        actionsAfterReady.Clear();
    }
    // Use this for initialization
    void Start()
    {

    }

    public void AddHealthBar(HealthBar hb)
    {
        hb.HealthBarWidget.transform.parent = this.transform;

    }


    // Update is called once per frame
    void Update()
    {

    }
}
