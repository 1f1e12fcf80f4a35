/// <summary>
/// Player state ids, used as the state machine's cache keys.
/// </summary>
public enum EState
{
    eState_Run,
    eState_Jump,
    eState_Fall,
    eState_Attack,
    eState_Fly,
    eState_Dead
}
