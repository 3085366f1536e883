using UnityEngine;

public class Artifact
{
    /// <summary>
    /// Bonuses grow with ArtifactCount: 1 or more doubles gold, 2 or more adds crit, Cp and
    /// evasion, 3 or more adds HP and attack, 4 or more makes the player immortal, and 5 or more
    /// enables JinBoss.
    /// </summary>
    public static int Gold()
    {
        return UserData.ArtifactCount > 0 ? 2 : 1;
    }

    public static int Cri()
    {
        return UserData.ArtifactCount > 1 ? 5 : 0;
    }

    public static int Cp()
    {
        return UserData.ArtifactCount > 1 ? 10 : 0;
    }

    public static int Evs()
    {
        return UserData.ArtifactCount > 1 ? 5 : 0;
    }

    public static int Hp()
    {
        return UserData.ArtifactCount > 2 ? 1000 : 0;
    }

    public static int Atk()
    {
        return UserData.ArtifactCount > 2 ? 50 : 0;
    }

    public static bool Immortal()
    {
        return UserData.ArtifactCount > 3;
    }

    public static bool JinBoss()
    {
        return UserData.ArtifactCount > 4;
    }
}
