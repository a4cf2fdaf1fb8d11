/// <summary>
/// One player's result as listed on the end screen.
/// </summary>
public class PlayerFinalScore
{
    public int id;
    public float runTime;
    public int hitCounter;

    public PlayerFinalScore(int id, float runTime, int hitCounter)
    {
        this.id = id;
        this.runTime = runTime;
        this.hitCounter = hitCounter;
    }

    /// <summary>
    /// Shorter time first, so a retired run (float.MaxValue) comes last; fewer hits break a tie.
    /// </summary>
    public static int CompareScoresByScoringStandard(PlayerFinalScore a, PlayerFinalScore b)
    {
        int byTime = a.runTime.CompareTo(b.runTime);
        return byTime != 0 ? byTime : a.hitCounter.CompareTo(b.hitCounter);
    }
}
