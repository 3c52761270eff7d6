/*
 * Runs one hit of a two-step melee combo as a player state. OnEnter derives swing timing from
 * attack speed and builds an overlap attack for the current step. FixedUpdate marks the hit window
 * on the animator, fires the attack on the authority, and holds a hit pause that freezes the
 * state's own stopwatch. Near the end it either queues the next step as a new instance or returns
 * to the main state. Only the step index is serialized, so every copy of the state plays the same
 * swing.
 */
using EntityStates;
using R2API.Networking.Interfaces;
using RoR2;
using System;
using UnityEngine;
using UnityEngine.Networking;

namespace Escanor
{
	public class Primary : BaseState
	{
		/// <summary>
		/// Steps run in order; the follow-up state is created with comboState + 1, so Attack2 ends
		/// the chain.
		/// </summary>
		public enum ComboState
		{
			Attack1,
      Attack2
		}

    private float stopwatch;
    private float attackDuration;
    private float earlyExitDuration;
    private Animator animator;
    private OverlapAttack overlapAttack;
    private float hitPauseTimer;
    private bool isInHitPause;
    private bool hasSwung;
    private bool hasHit;

    /// <summary>
    /// Lets the airborne hop on hit happen once per state instance.
    /// </summary>
    private bool hop = true;
    public GameObject swingEffectPrefab = null;

    internal ComboState comboState;
    private Vector3 characterForward;
    private string slashChildName;

    private BaseState.HitStopCachedState hitStopCachedState;
    public GameObject hitEffectPrefab;
    public string attackSoundString;
    public bool punch = false;
    private string attackAnimation;
    /// <summary>
    /// Virtual so subclasses can tune damage and timing; the chaining code instantiates GetType(),
    /// so a subclass keeps its overrides on later steps.
    /// </summary>
    public virtual float comboDamageCoefficient() => 3f;
    public virtual float baseComboAttackDuration() => 0.55f;
    private float swingtimer;
    private TrailRenderer trail;
    public virtual DamageType damageType() => DamageType.Generic;

    public override void OnEnter()
    {
      base.OnEnter();
      this.StartAimMode(2f, false);
      this.stopwatch = 0.0f;
      // Example: attack speed 1.1 gives 0.55 / 1.1 = 0.5 s, and the early-exit margin below
      // becomes 0.125 s.
      this.attackDuration = this.baseComboAttackDuration() / this.attackSpeedStat;
      this.earlyExitDuration = this.attackDuration * 0.25f;
      this.animator = this.GetModelAnimator();
      bool animatormoving = animator.GetBool("isMoving");
      bool grounded = animator.GetBool("isGrounded");
      this.swingtimer = 0f;
      this.animator.SetFloat("Swing.active", 0f);
      attackSoundString = "Play_Escanor_Slash_Swing";
      hitEffectPrefab = Prefabs.axeHitEffect;
      // Both steps use the "Swing" hitbox group; the steps differ in animation, and Attack2 can
      // use punch sound and effects.
      switch (this.comboState)
      {
        case ComboState.Attack1:
          this.overlapAttack = this.InitMeleeOverlap(comboDamageCoefficient(), this.hitEffectPrefab, this.GetModelTransform(), "Swing");
          attackAnimation = "SwingR";
					break;
        case ComboState.Attack2:
          if (punch)
					{
            hitEffectPrefab = Prefabs.punchHitEffect;
            attackSoundString = "Play_Escanor_Punch_Swing";
          }
          this.overlapAttack = this.InitMeleeOverlap(comboDamageCoefficient(), this.hitEffectPrefab, this.GetModelTransform(), "Swing");
          attackAnimation = "SwingL";
					break;
      }
      slashChildName = "SwingMuzzle";
      // While moving or airborne, only the gesture layer plays, so the legs keep their locomotion;
      // when standing on the ground, the whole body swings.
      if (animatormoving || !grounded)
      {
        PlayCrossfade("Gesture, Override", attackAnimation, "M1", attackDuration, 0.2f);
      }
      else
      {
        PlayCrossfade("FullBody, Override", attackAnimation, "M1", attackDuration, 0.2f);
      }
      base.characterBody.SetAimTimer(attackDuration + 1f);
      this.overlapAttack.damageType = this.damageType();
      this.overlapAttack.hitEffectPrefab = this.hitEffectPrefab;

      // The blade trail shows on every step unless punch is set, and then only on Attack1.
      if ((this.punch && this.comboState == ComboState.Attack1) || !this.punch)
      {
        this.trail = base.FindModelChild("bladeMuzzle").GetComponentInChildren<TrailRenderer>();
        this.trail.time = 0.5f;
        this.trail.emitting = true;
      }
    }
    public override void OnExit()
    {
      // The trail is only assigned on steps that use the blade, so it can be null here.
      if (this.trail)
        this.trail.emitting = false;
      base.OnExit();
    }

    public override void FixedUpdate()
    {
      base.FixedUpdate();
      // Pressing another skill cancels the swing on the authority, but the overlap attack still
      // fires once, so the swing is not lost.
      if (base.isAuthority && (base.inputBank.skill2.down || base.inputBank.skill3.down || base.inputBank.skill4.down))
      {
        overlapAttack.Fire();
        outer.SetNextStateToMain();
        return;
      }
      base.characterBody.isSprinting = false;
      this.hitPauseTimer -= Time.fixedDeltaTime;
      // With the 0.5 s example, the parameter reads 0.2 between 0.125 s and 0.375 s and 0 outside
      // that window.
      this.animator.SetFloat("Swing.active", base.fixedAge >= this.earlyExitDuration && base.fixedAge <= this.attackDuration - this.earlyExitDuration ? 0.2f : 0.0f);

      if (base.isAuthority)
      {
        // The Swing.active parameter is passed so the base helper can gate hits on the window set
        // above.
        bool hit = base.FireMeleeOverlap(overlapAttack, this.animator, "Swing.active", EntityStates.Merc.GroundLight.forceMagnitude);
        this.hasHit |= hit;
        if (hit)
        {
          if (hop && !isGrounded)
          {
            SmallHop(characterMotor, EntityStates.Merc.Assaulter.smallHopVelocity / attackSpeedStat);
            hop = false;
          }
          // A hit during an active pause does not restart the timer, so overlapping hits cannot
          // stack pauses.
          if (!this.isInHitPause)
          {
            this.hitStopCachedState = base.CreateHitStopCachedState(base.characterMotor, this.animator, "M1");
            this.hitPauseTimer = EntityStates.Merc.GroundLight.hitPauseDuration / attackSpeedStat;
            this.isInHitPause = true;
          }
        }
        if (this.hitPauseTimer <= 0f && this.isInHitPause)
        {
          base.ConsumeHitStopCachedState(this.hitStopCachedState, base.characterMotor, this.animator);
          this.isInHitPause = false;
        }
      }
      // hasSwung makes the swing sound, voice line and self-push happen once per step, on the
      // first tick the window opens.
      if (this.animator.GetFloat("Swing.active") > 0f && !this.hasSwung)
      {
        Util.PlayAttackSpeedSound(attackSoundString, base.gameObject, attackSpeedStat);
        // RangeInt(0, 100) returns 0 to 99, so values 0 to 39 give a 40 percent chance of the
        // voice line.
        if (RoR2.RoR2Application.rng.RangeInt(0, 100) < 40)
        {
          AkSoundEngine.PostEvent(Sounds.Play_Escanor_VO_EscanorGrunts, base.gameObject);
        }
        HealthComponent healthComponent = base.characterBody.healthComponent;
        CharacterDirection direction = base.characterBody.GetComponent<CharacterDirection>();
        // The self-push is applied only on the server, scaled down by attack speed, along the
        // body's facing.
        if (healthComponent && NetworkServer.active)
          healthComponent.TakeDamageForce(EntityStates.Merc.GroundLight.selfForceMagnitude / attackSpeedStat * direction.forward, true, false);
        this.hasSwung = true;
      }
      // The stopwatch pauses during a hit pause, which lengthens the state by the pause time;
      // meanwhile movement and the M1 playback parameter are held at zero.
      if (!this.isInHitPause)
      {
        this.stopwatch += Time.fixedDeltaTime;
      }
      else
      {
        this.characterMotor.velocity = Vector3.zero;
        this.animator.SetFloat("M1", 0f);
      }
      // The chaining window opens at attackDuration minus earlyExitDuration; with the example,
      // 0.375 s.
      if (isAuthority && stopwatch >= (attackDuration - earlyExitDuration))
      {
        if (base.inputBank.skill1.down && comboState != ComboState.Attack2)
        {
          Primary escanorAttack = (Primary)Activator.CreateInstance(GetType());
          escanorAttack.comboState = this.comboState + 1;
          escanorAttack.punch = punch;
          outer.SetNextState(escanorAttack);
        }
        else if (this.stopwatch >= this.attackDuration)
        {
          outer.SetNextStateToMain();
        }
      }
    }

    public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Skill;

    /// <summary>
    /// Only comboState travels over the network, as a byte, so the step index must fit in one byte.
    /// </summary>
    public override void OnSerialize(NetworkWriter writer)
    {
      base.OnSerialize(writer);
      writer.Write((byte)this.comboState);
    }

    public override void OnDeserialize(NetworkReader reader)
    {
      base.OnDeserialize(reader);
      this.comboState = (ComboState)reader.ReadByte();
    }
  }
}
