/*
 * Owns the player's state machine and the static flags, positions and marker references that the
 * PlayerState classes read and write. Awake derives the ground and jump positions, resets all six
 * flags and enters Run. Start sets jumpDuration from the song BPM, so it is zero until then.
 * Update drives the current state. The Jump and Fly states call the trigger methods to score
 * points, spawn particles and hide markers. BackToOrignPosition returns the player to the start
 * point through the Dead state.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerControl : MonoBehaviour, IStateMachineOwner
{
    [HideInInspector]
    public MyStateMachine stateMachine;

    /// <summary>
    /// Static so the states can read it; Awake copies it from jumpHeight_input.
    /// </summary>
    public static float jumpHeight;
    [Header("跳跃高度")]
    public float jumpHeight_input = 0.44f;
    public static float jumpDuration;
    /// <summary>
    /// Ground position captured in Awake; Run pins the player here, and jumps land back on its
    /// height.
    /// </summary>
    public static Vector3 originPosition;
    /// <summary>
    /// Top of a jump: originPosition raised by jumpHeight, 0.44 above the ground with the default
    /// input.
    /// </summary>
    public static Vector3 jumpPosition;

    public static bool isGround;
    public static bool canJump;
    public static bool canFly;
    public static bool isFlyEnd;
    public static bool isFlyOver;
    public static bool isAttackActive;

    [Header("受击事件")]
    public VoidEventSO hitEvent;

    [Header("地面检测")]
    public BoxCollider2D groundCollider2D;

    [Header("身体检测")]
    public CapsuleCollider2D bodyCollider2D;

    [Header("攻击检测")]
    public PolygonCollider2D attackCollider2D;

    public static Transform jumpMarkTransform;
    [Header("跳跃事件粒子特效")]
    public GameObject jumpParticleObject;

    public static Transform flyStartTransform;
    public static Transform flyEndTransform;
    [Header("飞行事件粒子")]
    public GameObject flyParticleObject;

    void Awake()
    {
        jumpHeight = jumpHeight_input;
        originPosition = transform.position;
        jumpPosition = originPosition + new Vector3(0, jumpHeight, 0);

        isGround = true;
        canJump = true;
        canFly = false;
        isFlyEnd = false;
        isFlyOver = false;
        isAttackActive = false;

        stateMachine = new MyStateMachine();
        // Init must run before ChangeState, because the states that ChangeState creates are bound
        // to this machine and its animator.
        stateMachine.Init(this, GetComponent<Animator>());
        stateMachine.ChangeState<PlayerState_Run>((int)EState.eState_Run);
    }

    private void Start()
    {
        // Length of each half of a jump in seconds: at 120 BPM it is 30 / 120 = 0.25, so rising
        // and falling together last one beat.
        jumpDuration = 30f / AudioManager.BPM;
    }

    private void OnEnable()
    {
        // While this component is enabled, each raised hit event adds 10 points and switches the
        // attack collider off.
        hitEvent.OnEventRaised += HitSuccess;
    }

    private void OnDisable()
    {
        hitEvent.OnEventRaised -= HitSuccess;
    }

    // Update is called once per frame
    void Update()
    {
        stateMachine.Update();
    }

    // 检测是否碰到terrorErea会调用的函数
    public void BackToOrignPosition()
    {
        // Kills any jump or return tween still moving the player, so only the return tween below
        // sets the position.
        transform.DOKill();

        // 暂停访问接口
        stateMachine.animator.speed = 0;
        groundCollider2D.enabled = false;
        bodyCollider2D.enabled = false;
        attackCollider2D.enabled = false;

        // Cleared so the triggers spawn no particles and hide no markers until new markers are
        // assigned.
        jumpMarkTransform = null;
        flyStartTransform = null;
        flyEndTransform = null;

        // Leaving the current state runs its Exit first, so an attack in progress also switches
        // its collider off.
        stateMachine.ChangeState<PlayerState_Dead>((int)EState.eState_Dead);
        // 播放PLayerState_Dead动画并执行回归初始位置和朝向
        transform.DOMove(originPosition, MapControl.backMoveDuration)
            .OnComplete(() =>
            {
                // 恢复
                stateMachine.animator.speed = 1;
                // Only the ground and body colliders are restored here; the attack collider stays
                // off until the next Attack turns it on.
                stateMachine.ChangeState<PlayerState_Run>((int)EState.eState_Run);
                groundCollider2D.enabled = true;
                bodyCollider2D.enabled = true;
                isGround = true;
            });
    }

    // 攻击击中敌人后会收到事件信号并调用，暂停碰撞检测防止后续依然触发检测导致多次叠加
    public void HitSuccess()
    {
        // Turning the collider off ends this swing's hits. Because isAttackActive stays true, the
        // Attack state does not turn it back on in the same swing.
        UIManager.currentScore += 10;
        attackCollider2D.enabled = false;
    }

    // 当碰到jumpMark会调用的事件
    public void JumpTrigger()
    {
        // Hiding the mark and clearing the reference means each jump mark scores only once.
        if (jumpMarkTransform != null && jumpMarkTransform.gameObject.activeSelf)
        {
            UIManager.currentScore += 10;
            Instantiate(
                jumpParticleObject, 
                jumpMarkTransform.position, 
                jumpParticleObject.transform.rotation, 
                jumpMarkTransform.parent
            );
            jumpMarkTransform.gameObject.SetActive(false);
            jumpMarkTransform = null;
        }
    }

    public void FlyStartTrigger()
    {
        // Points are added before the check, so this scores even when no fly marker is set.
        UIManager.currentScore += 10;
        if (flyStartTransform != null && flyStartTransform.gameObject.activeSelf)
        {
            Instantiate(
                flyParticleObject,
                flyStartTransform.position,
                flyParticleObject.transform.rotation,
                flyStartTransform.parent
            );
            // A zero-length fade makes the start marker invisible at once but leaves it active;
            // FlyEndTrigger deactivates it later.
            flyStartTransform.gameObject.GetComponent<SpriteRenderer>().DOFade(0.0f, 0.0f);
        }
    }

    public void FlyEndTrigger()
    {
        UIManager.currentScore += 10;
        if (flyEndTransform != null && flyEndTransform.gameObject.activeSelf)
        {
            Instantiate(
                flyParticleObject,
                flyEndTransform.position,
                flyParticleObject.transform.rotation,
                flyStartTransform.parent
            );
            flyStartTransform.gameObject.SetActive(false);
            flyStartTransform = null;
            flyEndTransform = null;
        }
    }
}
