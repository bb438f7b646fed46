/*
 * Holds one challenge read from deserialized JSON, and builds the JSON used to name a challenge
 * level. The string constants are the keys used in both directions, and CHALLENGE_STATES turns
 * status words into ChallengeState values. Every field is readonly and set once in the
 * constructor.
 */
using System.Collections.Generic;
using System.Text;

public class ChallengeData
{
    // Challenge States
    public enum ChallengeState
    {        
        NewChallengeWaiting,
        Accepted,        
        YouWon,
        YouDrew,
        YouLost,
        YouRejected
    };       

    public readonly string otherSocialID;
    public readonly int challengeID;
    public readonly int otherChallengeID;
    public readonly string challengeDate;
    public readonly ChallengeState status;
    public readonly string completionDate;
    public readonly bool madeByMe;
    public readonly bool claimed;
    public readonly int challengeLevelID;        
    public readonly int challengeLevel;

    public const string OTHER_SOCIAL_ID = "OtherSocialID";
    public const string CHALLENGE_ID = "ChallengeID";
    public const string OTHER_CHALLENGE_ID = "OtherChallengeID";
    public const string CHALLENGE_DATE = "ChallengeDate";
    public const string STATUS = "Status";
    public const string ATTEMPT_DATE = "CompletionDate";
    public const string MADE_BY_ME = "IsCreator";
    public const string CLAIMED = "Claimed";
    public const string CHALLENGE_LEVEL_ID = "LevelId";        
    public const string CHALLENGE_LEVEL = "Level";    

    /// <summary>
    /// Status lookup is case-sensitive, so a status of "won" throws KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<string, ChallengeState> CHALLENGE_STATES;

    static ChallengeData()
    {
        CHALLENGE_STATES = new Dictionary<string, ChallengeState>();

        // Assumes English
        CHALLENGE_STATES = new Dictionary<string, ChallengeState>();

        CHALLENGE_STATES.Add("New", ChallengeState.NewChallengeWaiting);
        CHALLENGE_STATES.Add("Accepted", ChallengeState.Accepted);
        CHALLENGE_STATES.Add("Won", ChallengeState.YouWon);
        CHALLENGE_STATES.Add("Drew", ChallengeState.YouDrew);
        CHALLENGE_STATES.Add("Lost", ChallengeState.YouLost);
        CHALLENGE_STATES.Add("Rejected", ChallengeState.YouRejected);
    }

    /// <summary>
    /// Builds the challenge from deserialized json data.
    /// </summary>
    public ChallengeData(object rawData)
    {
        // Every key must be present, or a KeyNotFoundException is thrown. If rawData is not a
        // Dictionary<string, object>, anObject is null and the first lookup throws
        // NullReferenceException.
        var anObject = rawData as Dictionary<string, object>;         

        otherSocialID = System.Convert.ToString(anObject[OTHER_SOCIAL_ID]);
        challengeID = System.Convert.ToInt32(anObject[CHALLENGE_ID]);
        otherChallengeID = System.Convert.ToInt32(anObject[OTHER_CHALLENGE_ID]);
        challengeDate = System.Convert.ToString(anObject[CHALLENGE_DATE]);
        status = CHALLENGE_STATES[System.Convert.ToString(anObject[STATUS])];
        completionDate = System.Convert.ToString(anObject[ATTEMPT_DATE]);
        // IsCreator and Claimed arrive as numbers, and only exactly 1 counts as true; 0 or 2 give
        // false.
        madeByMe = (System.Convert.ToInt32(anObject[MADE_BY_ME]) == 1);
        claimed = (System.Convert.ToInt32(anObject[CLAIMED]) == 1);
        challengeLevelID = System.Convert.ToInt32(anObject[CHALLENGE_LEVEL_ID]);
        challengeLevel = System.Convert.ToInt32(anObject[CHALLENGE_LEVEL]);
    }

    /// <summary>
    /// Serialize the challenge details to a json string.
    /// </summary>
    public static string SerializeChallengeDetails(int challengeLevelID)
    {
        // Writes an object whose only key is LevelId, so 42 becomes LevelId: 42, using JsonFx
        // default writer settings.
        var jsonRoot = new Dictionary<string, object>();
        jsonRoot.Add(CHALLENGE_LEVEL_ID, challengeLevelID);

        JsonFx.Json.JsonWriterSettings writerSettings = new JsonFx.Json.JsonWriterSettings();
        StringBuilder stringBuilder = new StringBuilder();

        JsonFx.Json.JsonWriter json = new JsonFx.Json.JsonWriter(stringBuilder, writerSettings);
        json.Write(jsonRoot);

        return stringBuilder.ToString();
    }
}
