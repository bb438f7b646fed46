/*
 * Fills one reward slot from a Reward (icon, rarity border and colours, name and quantity) and
 * toggles overlay objects for its display states. SetReward ends in the base state; callers then
 * add states, and buttonState routes the button's click to the overridable ButtonClicked.
 */
using UnityEngine;

public class RewardInstanceGUI : MonoBehaviour {
    public UISprite icon;
    public UISprite background;
    public UISprite frame;
    public UILabel name;
    public UILabel reward_quantity;
    public UIButton button;
    public GameObject state_button;    
    public GameObject state_new;
    public GameObject state_collected;

    /// <summary>
    /// Holds the last state passed to SetState; RemoveState does not change it.
    /// </summary>
    public RewardState currentState;

    public enum RewardState
    {
        baseState,
        buttonState,
        newState,
        collectedState,
        lockedState,
    }

    public virtual void SetReward(Reward reward, int quantity = 1)
    {
        WargearIconHelper.SetIcon(icon, reward.GetIcon());
        WargearIconHelper.SetFrameBorder(frame, reward.GetRarity());
        background.color = Singleton<GameManager>.Instance.SessionData.rarityColors.GetFrameColor( reward.GetRarity() );
        
        // Wargear shows its description in the name label; every other type shows its name.
        switch (reward.type)
        {
            case RewardType.WARGEAR:
                name.text = reward.GetDescription();
                break;
            default:
                name.text = reward.GetName();
                break;
        }
        name.color = Singleton<GameManager>.Instance.SessionData.rarityColors.GetNameColor(reward.GetRarity());
        // Quantity 3 shows "x3"; quantity 1 or less hides the label.
        reward_quantity.text = "x" + quantity;
        reward_quantity.gameObject.SetActive(quantity > 1);
        SetState(RewardState.baseState);
    }

    public void SetState(RewardState state)
    {
        // Apart from baseState, which hides every overlay and disables the button, each case only
        // turns its own overlay on, so states stack: newState then collectedState shows both.
        // lockedState changes nothing but currentState.
        switch (state)
        {
            case RewardState.baseState:
                state_button.SetActive(false);
                state_new.SetActive(false);
                state_collected.SetActive(false);
                button.enabled = false;
                break;
            case RewardState.buttonState:
                button.enabled = true;
                state_button.SetActive(true);
                // NGUI's EventDelegate.Set replaces the click list, so ButtonClicked, including a
                // subclass override, becomes the only handler.
                EventDelegate.Set(button.onClick, ButtonClicked);
                break;
            case RewardState.collectedState:
                state_collected.SetActive(true);
                break;
            case RewardState.newState:
                state_new.SetActive(true);
                break;
        }
        currentState = state;
    }

    public void RemoveState(RewardState state)
    {
        switch (state)
        {
            case RewardState.buttonState:
                button.enabled = false;
                state_button.SetActive(false);
                EventDelegate.Remove(button.onClick, ButtonClicked);
                break;
            case RewardState.collectedState:
                 state_collected.SetActive(false);
                break;
            case RewardState.newState:
                state_new.SetActive(false);
                break;
        }
    }

    public virtual void ButtonClicked()
    {
        state_new.SetActive(false);
    }
}
