/*
 * Shows a small block meter near a character's head while a block is active, and hides the
 * character's green health bar meanwhile. Start builds the widget from a resource prefab only
 * inside a level, finds the head bone or falls back to a root bone, and parents the widget under
 * the health bar manager, deferring that until the manager exists. Each frame, Update reads the
 * block modifiers to toggle the widget and, while it is shown, sets its fill and screen position.
 */
using UnityEngine;
using Rules;

public class BlockBar : MonoBehaviour 
{
    public GameObject blockBarPrefab;
    public GameObject blockBarWidget;
    private UISlider  blockBarSlider;
    private HealthBar healthBar;
    private GameObject headBone;
    private CombatData combatData;

    public Vector3 positionOffset = new Vector3(-1.1f, 1.5f, 0f);

    private bool blockActive = false;
    
    private float blockValue = 1f;

    private void Start()
    {
        if (LevelManager.Exists)
        {
            blockBarPrefab = (GameObject)Resources.Load("Prefabs/BlockBarSmall");
            blockBarWidget = (GameObject)Instantiate(blockBarPrefab);
            blockBarSlider = blockBarWidget.GetComponent<UISlider>();
            blockBarWidget.SetActive(false);
            headBone = ComponentAccessor.GetAccessor(this.gameObject).characterManager.FindBoneGameObject("Head_joint");

            if (headBone == null)
            {
                headBone = ComponentAccessor.GetAccessor(this.gameObject).characterManager.FindBoneGameObject("CenterRoot_joint");
            }

            combatData = ComponentAccessor.GetAccessor(this.gameObject).combatData;

            healthBar = this.GetComponent<HealthBarGreen>();

            if (HealthBarManager.Instance != null)
            {
                blockBarWidget.transform.parent = HealthBarManager.Instance.transform;
                // Reapplying the prefab's scale after reparenting keeps the widget at prefab size
                // under the manager.
                blockBarWidget.transform.localScale = blockBarPrefab.transform.localScale; // ugh.
            }
            else
            {
                // If the manager has no instance yet, the same parenting is queued to run once it
                // is ready.
                HealthBarManager.actionsAfterReady.Add(() =>
                    {
                        blockBarWidget.transform.parent = HealthBarManager.Instance.transform;
                        blockBarWidget.transform.localScale = blockBarPrefab.transform.localScale; // ugh.
                    });
            }
        }
        else
        {
            // Outside a level nothing is built, so the component turns itself off.
            enabled = false;
        }
    }

    private void Update()
    {
        if (combatData == null || combatData.rulesMixin == null)
        {
            // Without combat data or its rules mixin the bar cannot be driven, so the component
            // disables itself.
            enabled = false;
            return;
        }

        blockActive = (combatData.rulesMixin.GetModifier(ModifierType.Block) > 0);
        blockValue = combatData.rulesMixin.GetModifier(ModifierType.BlockValue);

        if (!blockBarWidget.activeSelf)
        {
            // The bar shows only while the character is alive and blocking, and the block value
            // still exceeds the damage taken while blocking; the hide test below is the exact
            // opposite.
            if (combatData.IsAlive && blockActive && blockValue > combatData.m_damageWhileBlocking)
            {
                blockBarWidget.SetActive(true);
                if (healthBar != null)
                {
                    healthBar.isHidden = true;
                }
            }
        }
        else
        {
            if (!combatData.IsAlive || !blockActive || blockValue <= combatData.m_damageWhileBlocking)
            {
                blockBarWidget.SetActive(false);
                if (healthBar != null)
                {
                    healthBar.isHidden = false;
                }
            }
            else
            {
                // This is the remaining block fraction: a block value of 100 with 25 damage taken
                // gives 0.75.
                blockBarSlider.sliderValue = (blockValue - combatData.m_damageWhileBlocking) / blockValue;

                blockBarWidget.transform.position = Utilities.WorldObjectHelpers.ConvertWorldPosToUIPos(headBone.transform.position + positionOffset);

                // z is reset to 0 after the world-to-UI conversion so the widget stays on its
                // parent's plane.
                blockBarWidget.transform.localPosition = new Vector3(blockBarWidget.transform.localPosition.x, blockBarWidget.transform.localPosition.y, 0);
            }
        }
    }
}
