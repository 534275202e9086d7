/// <summary>
/// Game-wide events; listeners unsubscribe themselves when destroyed.
/// </summary>
public static class EventDelegate
{
    public delegate void CheatUnlockAction();
    public static event CheatUnlockAction OnCheatUnlock;

    // called from GameData when the cheat is activated
    public static void RaiseCheatUnlock()
    {
        if (OnCheatUnlock != null) OnCheatUnlock();
    }
}
