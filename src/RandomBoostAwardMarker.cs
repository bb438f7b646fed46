/*
 * Hides every assigned boost object at start, then watches for any player coming within distance
 * of the marker. The first time one does, SelectBoost runs once and the marker stops checking.
 * ForceDrop decides the outcome: Currency rolls the loot table and shows the boost objects its
 * results name, and Performance shows PerformanceBoost directly.
 */
using System.Globalization;
using UnityEngine;
using Rules;

public class RandomBoostAwardMarker : MonoBehaviour
{
    /// <summary>
    /// Squared form of distance, computed once in Start so Update can compare sqrMagnitude without
    /// a square root. The default of 60 gives 3600.
    /// </summary>
    float distanceSqr;

    public float distance = 60.0f;

    public GameObject GrenadeBoost;
    public GameObject RageBoost;
    public GameObject HealthPackBoost;
    public GameObject CurrencyBoost;
    public GameObject PerformanceBoost;
    public enum ForceDropItem
    {
        None,
        Rage,
        Grenade,
        HealthPack,
        RollNoEnrage,
        Currency,
        Performance
    }
    public ForceDropItem ForceDrop = ForceDropItem.None;

    private bool _triggered = false;
    private string LootTable = "boostsFullConsolationPrize";

    // Use this for initialization
    void Start ()
    {
        distanceSqr = (distance * distance);

        if (GrenadeBoost != null)
        {
            GrenadeBoost.SetActive(false);
        }
        if (RageBoost != null)
        {
            RageBoost.SetActive(false);
        }
        if (HealthPackBoost != null)
        {
            HealthPackBoost.SetActive(false);
        }
        if (CurrencyBoost != null)
        {
            CurrencyBoost.SetActive(false);
        }
        if (PerformanceBoost != null)
        {
            PerformanceBoost.SetActive(false);
        }

    }
	
	// Update is called once per frame
	void Update ()
    {
        if (_triggered == false && LevelManager.Exists)
        {
            // Players are checked in list order and the loop stops at the first one in range. The
            // break and the _triggered flag keep SelectBoost from running more than once.
            for (int i = 0; i < LevelManager.Instance.Players.Count; i++)
            {
                float shortestDistanceSqr = (LevelManager.Instance.Players[i].go.transform.position - transform.position).sqrMagnitude;

                if (shortestDistanceSqr <= distanceSqr)
                {
                    SelectBoost();
                    _triggered = true;
                    break;
                }
            }
        }
    }

    void SelectBoost()
    {
        if (ForceDrop == ForceDropItem.Currency)
        {
            LootTable = "boostsFullConsolationPrize";
            RollForBoost();
        }
        else if (ForceDrop == ForceDropItem.Performance)
        {
            PerformanceBoost.SetActive(true);
        }
    }

    void RollForBoost()
    {
        Rules.Loot loot = RulesManager.Instance().GetByName<Rules.Loot>(LootTable, true);

        CombatData player = LevelManager.Instance.MainPlayer.combatData;

        // Executes the table at the current level for the main player. Each result can activate
        // one boost, so several results can show several boosts.
        var results = loot.ExecuteComplex(
        LevelManager.Instance.CurrentLevel,
        LevelManager.Instance.MainPlayer.go);


        for (int j = 0; j < results.Count; ++j)
        {
            string spawn = "";

            // A missing Spawn key leaves the empty default, which matches none of the names and
            // falls through to the currency branch.
            spawn = results[j].rewards.GetMaybe("Spawn", spawn);
            if (spawn.Equals("rageBoost"))
            {
                RageBoost.SetActive(true);
            }
            else if (spawn.Equals("grenadeBoost"))
            {
                GrenadeBoost.SetActive(true);
            }
            else if (spawn.Equals("healthBoost"))
            {
                HealthPackBoost.SetActive(true);
            }
            else
            {
                float currency_amount = 0.0f;
                // Parsed with the invariant culture so a value like 12.5 reads the same on any
                // locale. A missing or unparsable value leaves 0 and shows nothing. A positive
                // amount is scaled by ProgressionScale for the current level and stored on the
                // marker.
                float.TryParse(results[j].rewards.GetMaybe("Currency"), NumberStyles.Float, CultureInfo.InvariantCulture, out currency_amount);
                if (currency_amount > 0.0f)
                {
                    if (CurrencyBoost != null)
                    {
                        CurrencyBoost.SetActive(true);
                        var cb = CurrencyBoost.GetComponent<BoostAwardMarker>();
                        cb.currencyValue = GameManager.Instance.ProgressionScale(currency_amount, LevelManager.Instance.CurrentLevel, LevelManager.Instance.MainPlayer.go);
                    }
                }

            }
        }
    }

    public void OnDrawGizmos()
    {
        // Draws a translucent cyan sphere with a green wire outline, both of radius 1 and not the
        // trigger distance.
        Gizmos.color = new Color(0, 1, 1, .75f);
        Gizmos.DrawSphere(transform.position, 1.0f);

        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, 1.0f);
    }
}
