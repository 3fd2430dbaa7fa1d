/// <summary>
/// Player state that other scripts read.
/// </summary>
public static class PlayerStats
{
    public static bool inDialogue; //True while a dialogue or an overlay holds the player.
}
