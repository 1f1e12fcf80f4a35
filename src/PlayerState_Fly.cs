/*
 * Keeps the player in flight while D is held, and ends the flight on release or once it has passed
 * its end. Enter snaps the player to the ground position, plays Fly, scores the start marker
 * through FlyStartTrigger and sets MapControl.isMapMoveY. Update only reads isFlyEnd and
 * isFlyOver; this state never changes them.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerState_Fly : StateBase
{
    public override void Init(IStateMachineOwner owner, MyStateMachine stateMachine)
    {
        base.Init(owner, stateMachine);
    }

    public override void Enter()
    {
        base.Enter();
        // Kills any jump tween and snaps to the start position so the flight begins from a known
        // height.
        stateMachine.animator.gameObject.transform.DOKill();
        stateMachine.animator.gameObject.transform.position = PlayerControl.originPosition;//保险

        stateMachine.animator.Play("Fly", 0, 0f);
        stateMachine.animator.gameObject.GetComponent<PlayerControl>().FlyStartTrigger();
        // Set on entry; nothing in this state clears it.
        MapControl.isMapMoveY = true;
    }

    public override void Update()
    {
        // Releasing D in the end section scores the end marker and then lands or jumps. Releasing
        // it earlier drops the player into Fall without scoring.
        if (AutoInputManager.GetKeyUp(KeyCode.D) || AutoInputManager.GetKeyUp("D"))
        {
            // 取消了飞行，如果处于飞行尾段则取消
            if (PlayerControl.isFlyEnd)
            {
                stateMachine.animator.gameObject.GetComponent<PlayerControl>().FlyEndTrigger();
                if (PlayerControl.isGround)
                {
                    stateMachine.ChangeState<PlayerState_Run>((int)EState.eState_Run);
                    return;
                }
                else
                {
                    // In the air after a successful release, Jump rises to jumpPosition and then
                    // falls back to the ground height.
                    stateMachine.ChangeState<PlayerState_Jump>((int)EState.eState_Jump);
                    return;
                }
            }
            else
            {
                stateMachine.ChangeState<PlayerState_Fall>((int)EState.eState_Fall);
                return;
            }
        }
        else
        {
            // 飞行过了控制范围了，走完最后逻辑后再回正

            if (PlayerControl.isFlyOver)
            {
                // Holding D past the end ends the flight the same way, except that in the air the
                // player falls instead of jumping.
                stateMachine.animator.gameObject.GetComponent<PlayerControl>().FlyEndTrigger();
                if (PlayerControl.isGround)
                {
                    stateMachine.ChangeState<PlayerState_Run>((int)EState.eState_Run);
                    return;
                }
                else
                {
                    stateMachine.ChangeState<PlayerState_Fall>((int)EState.eState_Fall);
                    return;
                }
            }    
        }

        base.Update();
    }
}
