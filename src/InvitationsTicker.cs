/*
 * Polls the invitation service while a given screen stays current and flags invitations not seen
 * on the previous poll. The coroutine started by StartTicker waits FirstInvitationsCheckDelay
 * seconds. It then requests invitations and sleeps CheckForInvitationsSeconds between requests for
 * as long as the GameManager's next scene name equals ActiveScreenName.
 * HandleInvitationsGetSuccess compares this user's pending invitations with the last set and
 * toggles the notification object.
 */
using UnityEngine;
using System.Collections;
using online.common.services.invitation;
using System.Linq;
using online.client.bootstrap;

public class InvitationsTicker : MonoBehaviour
{
	public string ActiveScreenName {get; set;}
	public int FirstInvitationsCheckDelay {get; set;}
	public int CheckForInvitationsSeconds {get; set;}
	
	public GameObject m_NewInvitationsNotificationObject;
	
	private common.x.XHashSet<long> m_LastInvitationsToMe;
	
	private void Awake()
	{
		ActiveScreenName = null;
		FirstInvitationsCheckDelay = 10;
		// With these defaults the loop requests once and then sleeps for int.MaxValue seconds.
		// ActiveScreenName must also be set to match the next scene name, or the loop body never
		// runs.
		CheckForInvitationsSeconds = int.MaxValue;
		
		m_LastInvitationsToMe = new common.x.XHashSet<long>();
		
		m_NewInvitationsNotificationObject.SetActive(false);
	}
	
	public void StartTicker()
	{
		StartCoroutine(GetInvitationsTicker());
	}
	
	private IEnumerator GetInvitationsTicker()
	{
		yield return new WaitForSeconds(FirstInvitationsCheckDelay);
		
		while(Singleton<GameManager>.Instance.GetNextSceneName() == ActiveScreenName)
		{
			var invitationRequest = CarnageOnlineManager.Instance.Client.InvitationClient.Get();
			invitationRequest.WithFailureHandler(HandleServerCallGenericFailure);
			invitationRequest.WithSuccessHandler(HandleInvitationsGetSuccess);
			invitationRequest.Execute();
			
			yield return new WaitForSeconds(CheckForInvitationsSeconds);
		}
	}
	
	private void HandleInvitationsGetSuccess(InvitationGetResponse response)
	{
		var invitationsToMe = new common.x.XHashSet<long>();
		foreach(InvitationDTO dto in response.invites)
		{
			if(dto.status == InvitationStatus.Pending && dto.dest_user.id == CarnageOnlineManager.Instance.Client.UserId)
			{
				invitationsToMe.Add(dto.id);
			}
		}
		
		if(Singleton<GameManager>.Instance.GetNextSceneName() == ActiveScreenName)
		{
			// Shows the marker only when some id is new, e.g. last {5,7} and now {7,9} shows it
			// because of 9, while now {7} hides it; removed invitations do not count.
			if(Enumerable.Count(Enumerable.Except(invitationsToMe, m_LastInvitationsToMe)) > 0)
			{
				m_NewInvitationsNotificationObject.SetActive(true);
			}
			else
			{
				m_NewInvitationsNotificationObject.SetActive(false);
			}
			
			// The seen set is replaced only while on the active screen, so a reply that arrives
			// after leaving is ignored.
			m_LastInvitationsToMe = invitationsToMe;
		}
	}
	
	private bool HandleServerCallGenericFailure (IRequestInfo info, int reason, string description)
	{
		return true;
	}
}
