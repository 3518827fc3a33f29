/// <summary>
/// Event name strings for skill level-up, stage-up and resolve.
/// </summary>
public static class SkillItemsHelper_Event
{
    public static string SkillLevelUp = "SkillLevelUp";
    public static string SkillStageUp = "SkillStageUp";
    public static string SkillResolve = "SkillResolve";
}
