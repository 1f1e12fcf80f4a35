/*
 * Pins the player to the ground position and starts the other states. D flies if flight is allowed
 * and otherwise jumps, without checking canJump; J attacks; a cleared ground flag drops into Fall.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerState_Run : StateBase
{
    public override void Init(IStateMachineOwner owner, MyStateMachine stateMachine)
    {
        base.Init(owner, stateMachine);
    }

    public override void Enter()
    {
        base.Enter();
        stateMachine.animator.Play("Run", 0, 0f);
        // Stops any jump or return tween that is still running, so it cannot move the player after
        // landing.
        stateMachine.animator.gameObject.transform.DOKill();
        stateMachine.animator.gameObject.transform.position = PlayerControl.originPosition;//用于返回初始位置的保险
    }

    public override void Update()
    {
        // Re-pinned every frame, so nothing else can shift the player while running.
        stateMachine.animator.gameObject.transform.position = PlayerControl.originPosition;//用于返回初始位置的保险

        // D is checked before J, so pressing both in one frame jumps or flies.
        if(AutoInputManager.GetKeyDown(KeyCode.D) || AutoInputManager.GetKeyDown("D"))
        {
            if (PlayerControl.canFly)
            {
                stateMachine.ChangeState<PlayerState_Fly>((int)EState.eState_Fly);
                return;
            }
            else 
            {
                stateMachine.ChangeState<PlayerState_Jump>((int)EState.eState_Jump);
                return;
            }
        }

        if (AutoInputManager.GetKeyDown(KeyCode.J) || AutoInputManager.GetKeyDown("J"))
        {
            stateMachine.ChangeState<PlayerState_Attack>((int)EState.eState_Attack);
            return;
        }

        if (!PlayerControl.isGround)
        {
            stateMachine.ChangeState<PlayerState_Fall>((int)EState.eState_Fall);
            return;
        }

        base.Update();
    }
}
