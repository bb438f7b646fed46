/*
 * Fills a fireteam mission panel from a FireteamMissionDTO. Both SetMissionInfo overloads show the
 * map group and localized name and return the rules Node found by dto.mapId. The one-argument
 * overload adds the progress from the last recorded match to the team total. The overload that
 * takes a slot state also sets the countdown, the progress bars, the member avatars and the
 * game-mode helpers. It stores the end time in timeStamp, which Update turns into a live countdown
 * every frame.
 */
using System.Collections.Generic;
using System.Linq;
using carnage.client;
using online.common.services;
using carnage.common.services.fireteam;
using GARLETOR;
using TalviNia;
using Rules;
using UnityEngine;

public class ActiveFireteamInfo : MonoBehaviour
{
    public UILabel CreatorName;
    public UILabel MissionName;
    public UILabel TimeDesLabel;
    public UILabel TimerLabel;
    public UILabel GlobalProgressLabel;
    public UILabel PlayerProgressLabel;
    public UILabel Goal;
    public UILabel MissionObjective;
    public UILabel MissionResult;
    public UILabel MissionTotalResult;

    public UISprite GlobalProgressBar;
    public UISprite PlayerProgressBar;
    public UISprite MinimumIndicator;

    public AttachToProgressBar ATPForIndicator;

    public GameObject GlobalProgressPointer;
    public GameObject PlayerProgressPointer;

    public List<FireteamPlayerIcon> Avatars;
    public List<GameModeHelper> gameModes;

    public GameObject ImperialGroup;
    public GameObject PortGroup;
    public GameObject CityGroup;
    public GameObject OutskirtsGroup;


    // Endtime of the fireteam
    private System.DateTime? timeStamp;

    void Start()
    {
        if (this.TimerLabel != null)
        {
            TimerLabel.text = "-- : -- : --";
        }
    }

    // Update is called once per frame
    void Update()
    {
        // timeStamp stays null, and the label keeps its placeholder, until the state overload gets
        // a date; the one-argument overload never sets it.
        if (timeStamp.HasValue && TimerLabel != null)
        {
            System.TimeSpan remainingTime = (System.DateTime)timeStamp - GARLETOR.Time.GetTime();
            // Only the Hours, Minutes and Seconds parts of the span are shown, each padded to two
            // digits, so 1 h 5 min 9 s reads "01 : 05 : 09 ".
            TimerLabel.text = string.Format("{0,2:D2} : {1,2:D2} : {2,2:D2} ", remainingTime.Hours, remainingTime.Minutes, remainingTime.Seconds);
        }
    }

    public Node SetMissionInfo(FireteamMissionDTO dto)
    {
        Node mission = RulesManager.Instance().GetByID<Node>(dto.mapId);

        // At most one of the four map groups is shown; a map name outside these four leaves all of
        // them hidden.
        ImperialGroup.SetActive(mission.map == "ImperialRuins");
        CityGroup.SetActive(mission.map == "ImperialVerthand");
        OutskirtsGroup.SetActive(mission.map == "ImperialVerthandOutskirts");
        PortGroup.SetActive(mission.map == "IceWorld");

        MissionName.text = LocManager.Instance.GetLocString(mission.locName.id);

        string questDescription = string.Empty;
        string minimumGoal = string.Empty;
        string progressResult = string.Empty;

        Quest missionQuest = dto.GetFireteamQuest(out questDescription,out minimumGoal,out progressResult);

        int progress = missionQuest.GetProgress(Singleton<MatchEventRecorder>.Instance.GetEndOfMatchReport(), GameManager.Instance.SessionData.InventoryPlayerObject.go);
        MissionObjective.text = questDescription;
        MissionResult.text = progress + " " + progressResult;

        // The match just played is added to the stored team total: 40 stored plus 7 earned now,
        // with a goal of 100, shows "47/100 " followed by the progress text.
        int total = (int)dto.GetTotalProgress() + progress;
        MissionTotalResult.text = total.ToString() + "/" + dto.goal + " " + progressResult;

        return mission;
    }

    public Node SetMissionInfo(FireteamMissionDTO dto, SlotAction state)
    {
        Node mission = RulesManager.Instance().GetByID<Node>(dto.mapId);

        ImperialGroup.SetActive(mission.map == "ImperialRuins");
        CityGroup.SetActive(mission.map == "ImperialVerthand");
        OutskirtsGroup.SetActive(mission.map == "ImperialVerthandOutskirts");
        PortGroup.SetActive(mission.map == "IceWorld");

        MissionName.text = LocManager.Instance.GetLocString(mission.locName.id);   

        bool forCoolDown = false;
        // When forCoolDown comes back true, the countdown is labelled as cooldown time; otherwise
        // the description label keeps its current text.
        timeStamp = dto.GetDate(Singleton<FireteamManager>.Instance.MissionDuration, Singleton<FireteamManager>.Instance.CooldownDuration,GARLETOR.Time.GetTime(),out forCoolDown);
        if (!timeStamp.HasValue)
        {
            TimerLabel.text = "-- : -- : --";
        }

        if (forCoolDown)
        {
            TimeDesLabel.text = LocManager.Instance.GetLocString("fireteam_cooldown_time_id");
        }


        float totalProgress = dto.GetTotalProgress();
        float playerProgress = dto.GetProgress(dto.memberIndex);
        GlobalProgressLabel.text = totalProgress.ToString();
        PlayerProgressLabel.text = playerProgress.ToString();
        Goal.text = dto.goal.ToString();

        // Fill is progress over goal, so 25 toward a goal of 100 gives 0.25; the player's bar uses
        // the same goal.
        GlobalProgressBar.fillAmount = (totalProgress / (float)dto.goal);

        PlayerProgressBar.fillAmount = (playerProgress / (float)dto.goal);
        MinimumIndicator.gameObject.SetActive(state == SlotAction.InProgress || state == SlotAction.Cooldown);

        // The global pointer is hidden when the player's progress equals the team total, as when
        // no one else has contributed yet.
        GlobalProgressPointer.SetActive(!(playerProgress == totalProgress));
        // This follows activeInHierarchy, not the indicator's own flag, so the pointer also hides
        // while any parent of the indicator is inactive.
        PlayerProgressPointer.SetActive(MinimumIndicator.gameObject.activeInHierarchy);


        // Places the minimum-contribution marker at its share of the goal: 10 of 100 gives 0.1.
        ATPForIndicator.SetRatio((float)dto.minimumContribution / (float)dto.goal);

        // i walks the avatar slots and j walks the members. An inactive member is skipped through
        // continue without using a slot. Slots left after the last member get an empty icon with
        // their own index.
        for (int i = 0, j = 0; i < Avatars.Count; j++)
        {
            if (j < dto.members.Length)
            {
                FireteamMemberDTO member = dto.members[j];
                string avatarID = member.userId.ToString();

                if (!member.isActive)
                    continue;

                UserInfo userInfo = null;

                if (avatarID == GameAccountManager.Instance.LoginUserId)
                {
                    userInfo = CarnageOnlineManager.Instance.Client.GetUserInfo();
                }
                else
                {
                    Singleton<FriendsList>.Instance.Friends.TryGetValue(avatarID, out userInfo);
                }
                // Get users
                if (member.isOwner)
                {
                    // The owner always ends up in slot 0. If an earlier active member already
                    // filled slot 0, that member's texture is first copied into this slot, then
                    // slot 0 is overwritten with the owner.
                    if (i != 0)
                    {
                        Avatars[i].SetIcon(Avatars[0].PlayerIcon.mainTexture);
                    }

                    Avatars[0].SetIcon(userInfo, -1);
                    // Falls back to the raw user id when the owner is neither the logged-in user
                    // nor in the friends list.
                    CreatorName.text = (userInfo == null ? ("User: " + member.userId) : userInfo.displayName);
                }
                else
                {
                    Avatars[i].SetIcon(userInfo, -1);   // Set the icon of the corresponding user
                }

            }
            else
            {
                Avatars[i].SetIcon(null, i);   // Set the icon of the corresponding user 
            }
            i++;
        }

        List<Rules.ChallengeGameplay> modifiers = dto.GetGameModes();
        // Helpers take the modifiers in order; spare helpers are hidden and modifiers beyond the
        // helper count are not shown.
        for (int i = 0; i < gameModes.Count; i++)
        {
            if (i < modifiers.Count)
            {
                gameModes[i].SetGameplayModifier(modifiers[i]);
                gameModes[i].gameObject.SetActive(true);
            }
            else
            {
                gameModes[i].gameObject.SetActive(false);
            }
        }

        return mission;
    }

}
