/*
 * Shows one sub-quest row with its objective, "progress/target" text and a completion marker. It
 * also shows a "new" marker that a button click or disabling the row hides.
 */
using UnityEngine;

public class QuestContent : MonoBehaviour
{

	//inspector
	public UILabel m_ObjectiveLabel;
	public UILabel m_ProgressLabel;

	public GameObject m_CompleteState;
	public GameObject m_NewState;
	public UIButton m_Button;// for removing new tag


	void OnDisable()
	{
		m_NewState.SetActive(false);
	}

	// Use this for initialization
	void Start()
	{
		EventDelegate.Set(m_Button.onClick, ButtonClicked);
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}

	public void SetQuest(Quest quest)
	{
		m_NewState.SetActive(QuestManager.Instance.isNew);

		if (quest != null)
		{
			m_ObjectiveLabel.text = quest.GetLocDescription();

			int target = quest.GetProgressTarget();
			m_ProgressLabel.text = quest.progress + "/" + target;

			// For progress 3 with a target of 5, the label reads "3/5" and the row is not
			// complete. At 5 or more it is marked complete.
			m_CompleteState.SetActive(quest.progress >= target);
		}
	}

	public void ButtonClicked()
	{
		m_NewState.SetActive(false);
	}
}
