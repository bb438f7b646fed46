using UnityEngine;

/// <summary>
/// A running score total plus the size of the most recent award.
/// </summary>
public class Scores : Singleton<Scores>
{
	private int m_score = 0;
    public int comboScoreForDisplay = 0; // score shown in the in-game hud
    public int comboStreakValueForDisplay = 0; // combo streak number shown in the in-game hud

    private int m_lastScore = 0;

    public int Score { get { return m_score; } }
    public int LastScore { get { return m_lastScore; } }

    public void Initialize()
    {
    }

    public void AddScorePoints( int points )
    {
        // Keeps only the latest award, not a running total.
        m_lastScore = points; //used for in game combo count hud
		m_score += points;
	}
}
