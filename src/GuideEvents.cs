/// <summary>
/// Event names for tutorial steps.
/// </summary>
public class GuideEvents
{
    public static string Main_Start_guide = "Main_Start_guide";
    public static string Fire_Joy_guide = "Fire_Joy_guide";
    public static string Fire_PuGong_guide = "Fire_PuGong_guide";
}
