// Part of the stand-in for the game's server: matches, timed quests, fireteams and PvP.
using System;
using System.Collections.Generic;
using System.Linq;
using carnage.common.services.carnmatch;
using carnage.common.services.carnquest;
using carnage.common.services.fireteam;
using carnage.common.services.players;
using carnage.common.services.pvp;
using GameConst;
using online.common.services;
using online.common.services.itemtx;
using online.common.services.matches;
using Rules;

namespace Server
{
    /// <summary>
    /// The match routes. A campaign match costs its node's stamina; a won match gives the silver
    /// of its currency pickups and of its kills (each victim's value at its level times its
    /// currency ratio), their experience, its challenge's rewards, and keeps the best of the
    /// reported level progress and score. A timed quest (game data quests that roll sub-quests)
    /// lasts a day and gives its rewards in order as its sub-quests are done. A fireteam mission
    /// (a quest with a goal) runs for the tuned time once its owner starts it; its members add
    /// their progress, and when it ends each gets the completion rewards if the team reached the
    /// goal, and the minimum rewards if they did their part; leaving it costs the tuned skip price.
    /// PvP opponents are the other players nearest in victory points.
    /// </summary>
    public partial class GameServer
    {
        const int QuestHours = 24;
        const int PvPWinPoints = 10;
        const int PvPLossPoints = 5;
        const int PvPWinBloodOre = 10;

        readonly List<FireteamMissionDTO> fireteams = new List<FireteamMissionDTO>();

        void AddMatchRoutes()
        {
            On<CarnStartMatchRequest>(StartMatch);
            On<CarnReportMatchRequest>(ReportMatch);
            On<RespawnPlayerRequest>(Respawn);
            On<RefreshTimedQuestsRequest>((call, req) =>
            {
                CarnTimedQuestDTO quest = CurrentQuest(call.user, call.user.Active);
                return new RefreshTimedQuestsResponse { quest = quest, status = quest == null ? CarnQuestResponseStatus.Fail_Unknown : CarnQuestResponseStatus.Success };
            });
            On<PurchaseTimedQuestResetRequest>(RerollQuest);
            On<FireteamGetAllRequest>(GetFireteams);
            On<FireteamLeaveRequest>(LeaveFireteam);
            On<PlayerPvPStatsRequest>((call, req) => PlayerPvPStats(call.user));
            On<FindPvPOpponentRequest>(FindOpponent);
            On<CreatePvPMatchRequest>((call, req) =>
            {
                call.user.pvpMatch = new MatchState { id = NextId(), map = req.map };
                return new CreatedPvPMatchResponse { matchId = call.user.pvpMatch.id.ToString() };
            });
            On<PvPMatchReportRequest>(ReportPvPMatch);
        }

        #region Campaign matches

        object StartMatch(Call call, CarnStartMatchRequest req)
        {
            Account user = call.user;
            Character c = user.Active;
            Node node = RulesManager.instance.GetByID<Node>(req.nodeid, false);
            Tx tx = NewTx(user);
            user.match = null;
            if (node == null || node.missionList.Count == 0 || req.challengeIndex < 0 || req.challengeIndex >= node.missionList[0].challengeList.Count)
            {
                return new CarnStartMatchResponse { status = CarnMatchResponseStatus.Failure, txOuput = tx.Outputs() };
            }
            Dictionary<string, string> meta = req.meta ?? new Dictionary<string, string>();
            string fireteamId;
            FireteamMissionDTO fireteam = null;
            if (meta.TryGetValue(MatchMetaKeys.FireteamId, out fireteamId) && fireteamId != null)
            {
                fireteam = fireteams.FirstOrDefault(x => x.fireteamId.ToString() == fireteamId);
                if (fireteam == null || (fireteam.startDate.HasValue && FireteamEnd(fireteam) <= DateTime.UtcNow))
                {
                    return new CarnStartMatchResponse { status = CarnMatchResponseStatus.FireteamCompletedFailure, txOuput = tx.Outputs() };
                }
                if (Member(fireteam, user) == null && (!fireteam.isOpen || !fireteam.startDate.HasValue))
                {
                    return new CarnStartMatchResponse { status = CarnMatchResponseStatus.FireteamJoinFailure, txOuput = tx.Outputs() };
                }
            }
            Tx regen = NewTx(user);
            CollectStamina(user, regen, c);
            int cost = node.costs.Where(x => x.key == "Stamina").Sum(x => int.Parse(x.value));
            if (!tx.Add(CarnTxUtil.GetCharacterStaminaId(c.characterType), -cost, CarnTxUtil.GetCharacterResourceSlotId(c.characterType)))
            {
                return new CarnStartMatchResponse { status = CarnMatchResponseStatus.StaminaFailure, txOuput = Tx.Output(new[] { regen, tx }) };
            }
            if (fireteam != null)
            {
                JoinFireteam(fireteam, user, c);
            }
            user.match = new MatchState { id = NextId(), node = node, challengeIndex = req.challengeIndex, map = req.map, meta = meta };
            return new CarnStartMatchResponse { matchId = user.match.id.ToString(), status = CarnMatchResponseStatus.Success, txOuput = Tx.Output(new[] { regen, tx }) };
        }

        /// <summary>
        /// Settles the user's current match: the boosts used go, and a win pays out and keeps the
        /// level progress and score; quests and fireteams count the match either way.
        /// </summary>
        object ReportMatch(Call call, CarnReportMatchRequest req)
        {
            Account user = call.user;
            Character c = user.Active;
            MatchState match = user.match;
            Tx tx = NewTx(user);
            List<Reward> rewards = new List<Reward>();
            LevelProgress progress = null;
            CarnTimedQuestDTO quest = null;
            if (match != null && match.node != null && match.id.ToString() == req.matchId)
            {
                user.match = null;
                CarnEndOfMatchReport report = req.report ?? new CarnEndOfMatchReport();
                long resources = CarnTxUtil.GetCharacterResourceSlotId(c.characterType);
                foreach (KeyValuePair<long, int> used in report.boostsUsed ?? new Dictionary<long, int>())
                {
                    ItemInstanceDTO boost = user.InSlot(resources).FirstOrDefault(x => x.itemDef_id == used.Key);
                    if (boost != null)
                    {
                        tx.Add(used.Key, -Math.Min(boost.quantity, used.Value), resources);
                    }
                }
                SubmitMatchReportRequest.PlayerStat stat = (req.playerStats ?? new SubmitMatchReportRequest.PlayerStat[0]).FirstOrDefault(x => x.userId == user.id.ToString());
                if (stat != null && stat.outcome == MatchOutcome.Win)
                {
                    float silver = (report.levelPickups ?? new List<LevelPickup>()).Where(x => x.type == "Currency" || x.type == "CurrencyBonusFromWeapon").Sum(x => x.value * x.quantity);
                    float experience = 0;
                    // Each enemy wears the live events' enemy statuses once for each of the
                    // challenge's gameplays (CombatData.ApplyGameModeStatus); their XPPercent adds to
                    // the experience it gives.
                    Mission mission = match.node.missionList[0];
                    float xpPercent = mission.challengeList[match.challengeIndex].gameplayList.Count * RulesManager.instance.GetAllOfType<CarnageEventData>()
                        .SelectMany(x => x.enemyStatusNames).SelectMany(x => RulesManager.instance.GetByName<Status>(x).modifiers).Where(x => x.type == ModifierType.XPPercent).Sum(x => x.value);
                    foreach (MatchKillReport kill in report.matchKills ?? new List<MatchKillReport>())
                    {
                        Rules.Object victim = RulesManager.instance.GetByName<Rules.Object>(kill.name, false);
                        if (victim != null)
                        {
                            silver += victim.CalculateValue(kill.level) * victim.currencyRewardValueRatio * kill.quantity;
                            float expEarned = victim.CalculateValue(kill.level) * victim.expRewardValueRatio;
                            experience += (expEarned + expEarned * xpPercent * 0.01f) * kill.quantity;
                        }
                    }
                    tx.Add(CarnTxUtil.GetCurrencyDBID(Currency.Soft), (int)silver, CarnTxUtil.GetPlayerResourceSlotId());
                    AddExperience(c, experience);
                    rewards = mission.challengeList[match.challengeIndex].GenerateRewards(mission.id, match.node.GetMissionDifficultyLevel(0, match.challengeIndex), null);
                    foreach (Reward reward in rewards)
                    {
                        Grant(user, tx, c, reward, new List<Character>());
                    }
                    progress = KeepProgress(c, match.node, req.lvlProgress);
                    Stat score = (stat.stats ?? new Stat[0]).FirstOrDefault(x => x.name == "score");
                    if (score != null)
                    {
                        KeepScore(user, match, (int)score.value, req.doNotCreateLeaderboardEntry);
                    }
                }
                quest = ProgressQuest(user, c, report, tx);
                string fireteamId;
                FireteamMissionDTO fireteam = match.meta.TryGetValue(MatchMetaKeys.FireteamId, out fireteamId) ? fireteams.FirstOrDefault(x => x.fireteamId.ToString() == fireteamId) : null;
                FireteamMemberDTO member = fireteam == null ? null : Member(fireteam, user);
                if (member != null && FireteamEnd(fireteam) > DateTime.UtcNow)
                {
                    member.contribution += FireteamQuest(fireteam).GetProgress(report, null);
                }
            }
            c.storeItems = StoreItems(c);
            return new CarnReportMatchResponse
            {
                reportId = NextId().ToString(),
                itemTxOutput = tx.Outputs(),
                characterType = c.characterType,
                levelProgress = progress,
                storeItems = c.storeItems,
                questResults = quest,
                rewards = rewards.ToArray()
            };
        }

        /// <summary>
        /// The character's progress on the node, raised by what the report gives: more stars on a
        /// challenge, more missions and collectibles done.
        /// </summary>
        static LevelProgress KeepProgress(Character c, Node node, LevelProgress reported)
        {
            LevelProgress progress = c.GetLevelProgressForID(node.id);
            progress.characterType = c.characterType;
            if (reported != null)
            {
                for (int i = 0; i < reported.GetNumStarEntries(); i++)
                {
                    if (reported.stars[i] > progress.GetStarsForChallengeIndex(i))
                    {
                        progress.SetStarForIndex(i, reported.stars[i]);
                    }
                }
                foreach (string mission in reported.missions ?? new List<string>())
                {
                    progress.AddCompletedMission(mission);
                }
                foreach (string collectible in reported.collectibles ?? new List<string>())
                {
                    progress.SetCollectable(collectible, true);
                }
            }
            progress.levelShown = 1;
            return progress;
        }

        object Respawn(Call call, RespawnPlayerRequest req)
        {
            Account user = call.user;
            MatchState match = user.match;
            Tx tx = NewTx(user);
            if (match == null || match.id != req.matchId)
            {
                tx.refused = true;
                return new RespawnPlayerResponse { success = false, txOutput = tx.Outputs() };
            }
            // The client's price: the base, and the base times the scale for each respawn before.
            GameplayData tuning = GameTuningData.Get().gameplayData;
            int price = tuning.respawnInGameCost + tuning.respawnInGameCost * match.respawns * tuning.respawnInGameCostScalePerUse;
            bool paid = tx.Add(CarnTxUtil.GetCurrencyDBID(Currency.Hard), -price, CarnTxUtil.GetPlayerResourceSlotId());
            if (paid)
            {
                match.respawns++;
            }
            return new RespawnPlayerResponse { success = paid, txOutput = tx.Outputs() };
        }

        /// <summary>
        /// Keeps the user's best score on the node, and on the map's leaderboard unless asked not
        /// to, with the match's meta.
        /// </summary>
        void KeepScore(Account user, MatchState match, int score, bool noLeaderboard)
        {
            int best;
            if (!user.bestScores.TryGetValue(match.node.id, out best) || score > best)
            {
                user.bestScores[match.node.id] = score;
            }
            if (noLeaderboard || string.IsNullOrEmpty(match.map))
            {
                return;
            }
            Dictionary<long, LeaderboardEntry> board;
            if (!boards.TryGetValue(match.map, out board))
            {
                boards[match.map] = board = new Dictionary<long, LeaderboardEntry>();
            }
            LeaderboardEntry entry;
            if (!board.TryGetValue(user.id, out entry) || score > entry.statValue)
            {
                board[user.id] = new LeaderboardEntry { statValue = score, reportInfo = new LeaderboardEntry.ReportInfo { meta = match.meta } };
            }
        }

        #endregion

        #region Timed quests

        /// <summary>
        /// The character's timed quest, a new one when it has none running; null when the game
        /// data has no timed quests.
        /// </summary>
        CarnTimedQuestDTO CurrentQuest(Account user, Character c)
        {
            CarnTimedQuestDTO quest;
            if (user.quests.TryGetValue(c.id, out quest) && quest.endDate > DateTime.UtcNow)
            {
                return quest;
            }
            return NewQuest(user, c);
        }

        CarnTimedQuestDTO NewQuest(Account user, Character c)
        {
            List<QuestDescription> timedQuests = RulesManager.instance.GetAllOfType<QuestDescription>().Where(x => x.subQuestGenerator != null).ToList();
            if (timedQuests.Count == 0)
            {
                user.quests.Remove(c.id);
                return null;
            }
            DateTime now = DateTime.UtcNow;
            CarnTimedQuestDTO quest = new CarnTimedQuestDTO
            {
                id = NextId(),
                characterId = c.id,
                quest = timedQuests[random.Next(0, timedQuests.Count)].Generate(c.level, null, random),
                startDate = now,
                endDate = now.AddHours(QuestHours),
                isNewlyGenerated = 1,
                newRewards = new Reward[0]
            };
            user.quests[c.id] = quest;
            return quest;
        }

        object RerollQuest(Call call, PurchaseTimedQuestResetRequest req)
        {
            Account user = call.user;
            QuestData tuning = GameTuningData.Get().timedQuestData;
            Tx tx = NewTx(user);
            if (!tx.Add(CarnTxUtil.GetCurrencyDBID((Currency)Enum.Parse(typeof(Currency), tuning.reRollCurrency)), -tuning.reRollCost, CarnTxUtil.GetPlayerResourceSlotId()))
            {
                return new PurchaseTimedQuestResetResponse { status = CarnQuestResponseStatus.Fail_ItemTxSaidNo, txOutput = tx.Outputs(), reason = "not enough currency" };
            }
            CarnTimedQuestDTO quest = NewQuest(user, user.Active);
            return new PurchaseTimedQuestResetResponse { quest = quest, status = quest == null ? CarnQuestResponseStatus.Fail_Unknown : CarnQuestResponseStatus.Success, txOutput = tx.Outputs() };
        }

        /// <summary>
        /// Adds the match to the running quest's sub-quests and gives the rewards they have
        /// earned since the last match. The answer names them as the quest's new rewards; the kept
        /// quest, which the other routes answer, has none, so they are answered once.
        /// </summary>
        CarnTimedQuestDTO ProgressQuest(Account user, Character c, CarnEndOfMatchReport report, Tx tx)
        {
            CarnTimedQuestDTO quest;
            if (!user.quests.TryGetValue(c.id, out quest) || quest.endDate <= DateTime.UtcNow)
            {
                return null;
            }
            quest.isNewlyGenerated = 0;
            foreach (Quest subQuest in quest.quest.subQuests)
            {
                subQuest.UpdateProgress(report, null);
            }
            int done = Math.Min(quest.quest.subQuests.Count(x => x.progress >= x.GetProgressTarget()), quest.quest.rewards.Count);
            List<Reward> earned = new List<Reward>();
            for (; quest.numRewardsClaimed < done; quest.numRewardsClaimed++)
            {
                earned.Add(quest.quest.rewards[quest.numRewardsClaimed]);
                Grant(user, tx, c, earned.Last(), new List<Character>());
            }
            return new CarnTimedQuestDTO
            {
                id = quest.id,
                characterId = quest.characterId,
                quest = quest.quest,
                startDate = quest.startDate,
                endDate = quest.endDate,
                numRewardsClaimed = quest.numRewardsClaimed,
                newRewards = earned.ToArray()
            };
        }

        #endregion

        #region Fireteams

        static FireteamMemberDTO Member(FireteamMissionDTO fireteam, Account user)
        {
            return fireteam.members.FirstOrDefault(x => x.userId == user.id && x.isActive);
        }

        static DateTime FireteamEnd(FireteamMissionDTO fireteam)
        {
            return fireteam.endDate ?? fireteam.startDate.Value.AddSeconds(GameTuningData.Get().fireteamData.missionDuration);
        }

        static Quest FireteamQuest(FireteamMissionDTO fireteam)
        {
            return RulesManager.instance.GetByName<QuestDescription>(fireteam.mission).Generate(0, null);
        }

        /// <summary>
        /// The owner's first match starts the mission; anyone else joins it.
        /// </summary>
        static void JoinFireteam(FireteamMissionDTO fireteam, Account user, Character c)
        {
            if (Member(fireteam, user) == null)
            {
                fireteam.members = fireteam.members.Concat(new[] { new FireteamMemberDTO { fireteamId = fireteam.fireteamId, userId = user.id, characterId = c.id, isActive = true } }).ToArray();
            }
            if (!fireteam.startDate.HasValue && fireteam.creatorId == user.id)
            {
                fireteam.startDate = DateTime.UtcNow;
                fireteam.endDate = FireteamEnd(fireteam);
            }
        }

        /// <summary>
        /// A new mission the user owns, on a campaign node, when the user owns none that is live,
        /// and the game data has quests with a goal to make one of.
        /// </summary>
        void OwnFireteam(Account user)
        {
            List<QuestDescription> missions = RulesManager.instance.GetAllOfType<QuestDescription>().Where(x => x.subQuestGenerator == null && x.progressTarget > 0).ToList();
            List<Node> nodes = RulesManager.instance.GetAllOfType<Campaign>().SelectMany(x => x.nodeList).Where(x => x.missionList.Count > 0 && x.missionList[0].challengeList.Count > 0).ToList();
            if (missions.Count == 0 || nodes.Count == 0 || fireteams.Any(x => x.creatorId == user.id && Member(x, user) != null))
            {
                return;
            }
            FireteamData tuning = GameTuningData.Get().fireteamData;
            QuestDescription mission = missions[random.Next(0, missions.Count)];
            Node node = nodes[random.Next(0, nodes.Count)];
            int target = new Quest(mission.id, user.Active.level).GetProgressTarget();
            long id = NextId();
            fireteams.Add(new FireteamMissionDTO
            {
                fireteamId = id,
                creatorId = user.id,
                mapId = node.id,
                modifiers = node.missionList[0].challengeList[0].gameplayList.Select(x => x.name).ToArray(),
                mission = mission.name,
                goal = target * Math.Max(1, tuning.numberOfTotalSlots),
                minimumContribution = target,
                isOpen = true,
                members = new[] { new FireteamMemberDTO { fireteamId = id, userId = user.id, characterId = user.Active.id, isActive = true, isOwner = true } }
            });
        }

        /// <summary>
        /// Pays out the user's missions that have ended, lets go of those past their cooldown,
        /// and makes the user a new mission when it owns no live one.
        /// </summary>
        object GetFireteams(Call call, FireteamGetAllRequest req)
        {
            Account user = call.user;
            Character c = user.Active;
            FireteamData tuning = GameTuningData.Get().fireteamData;
            DateTime now = DateTime.UtcNow;
            Tx tx = NewTx(user);
            List<Reward> rewards = new List<Reward>();
            foreach (FireteamMissionDTO fireteam in fireteams.Where(x => x.startDate.HasValue && Member(x, user) != null && FireteamEnd(x) <= now))
            {
                FireteamMemberDTO member = Member(fireteam, user);
                if (!member.isCompletionRewardClaimed && fireteam.GetTotalProgress() >= fireteam.goal)
                {
                    member.isCompletionRewardClaimed = true;
                    rewards.AddRange(GrantLoot(user, tx, c, tuning.missionCompleteRewards, c.level, new List<Character>()));
                }
                if (!member.isMinimumRewardClaimed && member.contribution >= fireteam.minimumContribution)
                {
                    member.isMinimumRewardClaimed = true;
                    rewards.AddRange(GrantLoot(user, tx, c, tuning.minimumGoalCompleteRewards, c.level, new List<Character>()));
                }
                member.isActive = FireteamEnd(fireteam).AddSeconds(tuning.cooldownDuration) > now;
            }
            OwnFireteam(user);
            long[] friends = req.friends ?? new long[0];
            return new FireteamGetAllResponse
            {
                activeFireteams = Viewed(user, fireteams.Where(x => Member(x, user) != null)),
                availableFireteams = Viewed(user, fireteams.Where(x => friends.Contains(x.creatorId) && x.isOpen && x.startDate.HasValue && FireteamEnd(x) > now && Member(x, user) == null)),
                rewards = rewards.ToArray(),
                txOuput = tx.Outputs()
            };
        }

        object LeaveFireteam(Call call, FireteamLeaveRequest req)
        {
            Account user = call.user;
            FireteamMissionDTO fireteam = fireteams.FirstOrDefault(x => x.fireteamId == req.fireteamId);
            FireteamMemberDTO member = fireteam == null ? null : Member(fireteam, user);
            FireteamData tuning = GameTuningData.Get().fireteamData;
            Tx tx = NewTx(user);
            if (member == null || !tx.Add(CarnTxUtil.GetCurrencyDBID((Currency)Enum.Parse(typeof(Currency), tuning.skipCurrency)), -tuning.skipCost, CarnTxUtil.GetPlayerResourceSlotId()))
            {
                return new FireteamLeaveResponse { responseStatus = FTResponseStatus.Failure, activeFireteams = Viewed(user, fireteams.Where(x => Member(x, user) != null)), txOuput = tx.Outputs() };
            }
            member.isActive = false;
            OwnFireteam(user);
            return new FireteamLeaveResponse { activeFireteams = Viewed(user, fireteams.Where(x => Member(x, user) != null)), rewards = new Reward[0], txOuput = tx.Outputs() };
        }

        /// <summary>
        /// The missions as the user sees them: memberIndex is the user's place among the members.
        /// </summary>
        static FireteamMissionDTO[] Viewed(Account user, IEnumerable<FireteamMissionDTO> missions)
        {
            FireteamMissionDTO[] result = missions.ToArray();
            foreach (FireteamMissionDTO mission in result)
            {
                mission.memberIndex = Array.FindIndex(mission.members, x => x.userId == user.id && x.isActive);
            }
            return result;
        }

        #endregion

        #region PvP

        pvpCharacterDTO PvP(Account user, Character c)
        {
            pvpCharacterDTO stats;
            if (!user.pvp.TryGetValue(c.id, out stats))
            {
                user.pvp[c.id] = stats = new pvpCharacterDTO { userid = user.id, characterType = c.characterType, skills = new Dictionary<string, int>() };
            }
            stats.pvpPower = CarnTxUtil.GetCharacterEquipSlots(c.characterType).SelectMany(user.InSlot).Sum(x => (long)x.level);
            return stats;
        }

        int Rank(Account user)
        {
            return 1 + accounts.Values.Count(x => x.victoryPoints > user.victoryPoints);
        }

        CharacterPvPStatsResponse CharacterPvPStats(Account user, Character c)
        {
            pvpCharacterDTO stats = PvP(user, c);
            return new CharacterPvPStatsResponse
            {
                rank = Rank(user),
                victoryPoint = user.victoryPoints,
                characterName = CarnTxUtil.GetCharacterName(c.characterType),
                power = stats.pvpPower,
                skills = stats.skills,
                win = stats.win,
                loss = stats.loss
            };
        }

        PlayerPvPStatsResponse PlayerPvPStats(Account user)
        {
            Dictionary<string, pvpCharacterDTO> stats = user.player.characters.ToDictionary(x => CarnTxUtil.GetCharacterName(x.characterType), x => PvP(user, x));
            return new PlayerPvPStatsResponse
            {
                rank = Rank(user),
                victoryPoint = user.victoryPoints,
                allPower = stats.ToDictionary(x => x.Key, x => x.Value.pvpPower),
                allSkills = stats.ToDictionary(x => x.Key, x => x.Value.skills),
                allWin = stats.ToDictionary(x => x.Key, x => x.Value.win),
                allLoss = stats.ToDictionary(x => x.Key, x => x.Value.loss)
            };
        }

        /// <summary>
        /// A search costs the battle type's price in silver and gives the asked players, or the
        /// other players nearest in victory points (the last list again unless asked to refresh).
        /// </summary>
        object FindOpponent(Call call, FindPvPOpponentRequest req)
        {
            Account user = call.user;
            PvPBattleType battleType = RulesManager.instance.GetByID<PvPBattleType>(req.battleTypeID, false);
            Tx tx = NewTx(user);
            if (battleType == null)
            {
                return new FindPvPOpponentResponse { serverFailure = PvPServerFailure.BattleTypeIDFailure, txOutput = tx.Outputs() };
            }
            if (!tx.Add(CarnTxUtil.GetCurrencyDBID(Currency.Soft), -battleType.cost, CarnTxUtil.GetPlayerResourceSlotId()))
            {
                return new FindPvPOpponentResponse { serverFailure = PvPServerFailure.ItemTxFailure, txOutput = tx.Outputs() };
            }
            IEnumerable<Account> others = accounts.Values.Where(x => x != user && x.player != null);
            if (req.ids != null && req.ids.Length > 0)
            {
                user.opponents = others.Where(x => req.ids.Contains(x.id)).Select(Opponent).ToArray();
            }
            else if (req.refreshList || user.opponents.Length == 0)
            {
                user.opponents = others.OrderBy(x => Math.Abs(x.victoryPoints - user.victoryPoints))
                    .Take(GameTuningData.Get().pvpData.defaultOpponentToShow).Select(Opponent).ToArray();
            }
            return new FindPvPOpponentResponse { serverFailure = PvPServerFailure.None, opponents = user.opponents, txOutput = tx.Outputs() };
        }

        pvpOpponentDTO Opponent(Account other)
        {
            Character c = other.Active;
            pvpCharacterDTO stats = PvP(other, c);
            string name = CarnTxUtil.GetCharacterName(c.characterType);
            return new pvpOpponentDTO
            {
                playerName = other.player.PlayerName,
                victoryPoint = other.victoryPoints,
                userid = other.id,
                characterDataId = c.id,
                characterName = name,
                characterLevel = c.level,
                characterPower = stats.pvpPower,
                wargear = CarnTxUtil.GetCharacterEquipSlots(c.characterType).SelectMany(other.InSlot)
                    .ToDictionary(x => RulesManager.instance.GetByID<Rules.Object>(c.characterType).equipmentSlotList.First(s => Jenkins96.GetHash(name + "_" + s.slot) == x.itemSlot_id).slot,
                        x => RulesManager.instance.GetByID<Wargear>(CarnTxUtil.GetWargearId(x.itemDef_id)).name),
                bloodOreReward = PvPWinBloodOre,
                victoryPointsReward = PvPWinPoints,
                win = stats.win,
                loss = stats.loss
            };
        }

        /// <summary>
        /// A win gives victory points, blood ore and a skill point; a loss takes victory points.
        /// The answer carries the player's blood ore, changed or not, which the results show.
        /// </summary>
        object ReportPvPMatch(Call call, PvPMatchReportRequest req)
        {
            Account user = call.user;
            Character c = user.Active;
            pvpCharacterDTO stats = PvP(user, c);
            Tx tx = NewTx(user);
            long bloodOreId = CarnTxUtil.GetCurrencyDBID(Currency.Social);
            long earned = 0;
            if (user.pvpMatch != null && user.pvpMatch.id.ToString() == call.token)
            {
                user.pvpMatch = null;
                if (req.myOutcome == MatchOutcome.Win)
                {
                    stats.win++;
                    stats.skillPoints++;
                    earned = PvPWinPoints;
                    tx.Add(bloodOreId, PvPWinBloodOre, CarnTxUtil.GetPlayerResourceSlotId());
                }
                else if (req.myOutcome == MatchOutcome.Lose)
                {
                    stats.loss++;
                    earned = -Math.Min(user.victoryPoints, PvPLossPoints);
                }
                user.victoryPoints += earned;
            }
            tx.Add(bloodOreId, 0, CarnTxUtil.GetPlayerResourceSlotId());
            tx.Changed(user.First(bloodOreId));
            return new PvPMatchReportResponse { characterPvPStats = CharacterPvPStats(user, c), victoryPointsEarned = earned, txOutput = tx.Outputs() };
        }

        #endregion
    }
}
