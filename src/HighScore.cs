/// <summary>
/// One entry of a leaderboard as GameCenterWrapper caches it (stored with XmlSerializer).
/// </summary>
public class HighScore
{
	public string playerId;
	public string alias;
	public int score;
}
