/*
 * Drops the player straight down each frame at 2 * jumpHeight / jumpDuration units per second
 * until the ground flag is set, then returns to Run. A D press switches to Fly or Jump when
 * allowed, and J starts an attack.
 */
using UnityEngine;

public class PlayerState_Fall : StateBase
{
    public override void Init(IStateMachineOwner owner, MyStateMachine stateMachine)
    {
        base.Init(owner, stateMachine);
    }

    public override void Enter()
    {
        base.Enter();
        stateMachine.animator.Play("Fall", 0, 0f);
    }

    public override void Update()
    {
        // Input is read before landing, so a D press on the landing frame still flies or jumps.
        if (AutoInputManager.GetKeyDown(KeyCode.D) || AutoInputManager.GetKeyDown("D"))
        {
            // 飞行
            if (PlayerControl.canFly)
            {
                stateMachine.ChangeState<PlayerState_Fly>((int)EState.eState_Fly);
                return;
            }

            // 跳跃
            if (PlayerControl.canJump)
            {
                stateMachine.ChangeState<PlayerState_Jump>((int)EState.eState_Jump);
                return;
            }
        }

        // 恢复到run状态
        if (PlayerControl.isGround)
        {
            // Landing wins over a J press in the same frame, so the player runs instead of
            // attacking.
            stateMachine.ChangeState<PlayerState_Run>((int)EState.eState_Run);
            return;
        }


        if (AutoInputManager.GetKeyDown(KeyCode.J) || AutoInputManager.GetKeyDown("J"))
        {
            stateMachine.ChangeState<PlayerState_Attack>((int)EState.eState_Attack);
            return;
        }

        // 朝下走
        stateMachine.animator.gameObject.transform.position -= new Vector3(0, (2 * PlayerControl.jumpHeight / PlayerControl.jumpDuration) * Time.deltaTime, 0);

        base.Update();
    }
}
