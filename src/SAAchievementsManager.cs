/// <summary>
/// A singleton component that, as shown, holds no state and has only an empty constructor.
/// </summary>
public class SAAchievementsManager : GSingletonMono<SAAchievementsManager>
{
    public SAAchievementsManager()
    {
    }
}
