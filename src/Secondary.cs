/*
 * Implements two forms of the secondary skill, each as a chain of player states. The dash form
 * faces the aim direction and pushes the body forward along an ease-in-out curve while it records
 * enemies in a sphere. It hands off to a fiery follow-up as soon as it records an enemy, or when
 * its time runs out. The alternate form has a selection state that shows an arc to an aimed ground
 * point and stores the arc's vertices on EscanorBehaviour. A leap state then moves the body along
 * those vertices and hands off to a slam follow-up. Skill locking and camera zoom start in the
 * dash state and are undone only in its follow-up's OnExit.
 */
using EntityStates;
using RoR2;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

#region Dash
namespace Escanor
{
  class Secondary : MeleeSkillState
  {
    /// <summary>
    /// duration caps how long the dash lasts, and dashDelay holds back motion and hit checks for
    /// its first 0.2 s.
    /// </summary>
    private float duration = 0.6f;
    /// <summary>
    /// Each enemy health component is recorded once, so the hit effect and sound play once per
    /// target.
    /// </summary>
    private List<HealthComponent> hitlist = new List<HealthComponent>();
    private float dashDelay = 0.2f;
    private AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    private Vector3 direction;
    private float speedMult;
    public override void OnEnter()
    {
      base.OnEnter();
      if (NetworkServer.active) { characterBody.AddTimedBuff(Prefabs.speed, 3.6f); }
      hopVelocity = 0;
      damage = 1.5f;
      if (modelTransform)
      {
        hitBoxGroup = Array.Find(modelTransform.GetComponents<HitBoxGroup>(), (HitBoxGroup element) => element.groupName == "Dash");
      }
      attack = NewOverlapAttack();
      PlayAnimation("Gesture, Override", "BufferEmpty");
      PlayAnimation("FullBody, Override", "BufferEmpty");
      PlayAnimation("FullBody, Override", "BlazingSun", "M2", 1.0f);
      LockSkills();
      ZoomOut();
      if (characterDirection)
      {
        // The aim direction is flattened to the ground plane; if the aim points straight up or
        // down, the flattened vector is zero and direction stays zero, so the dash adds no motion.
        Vector2 v = Util.Vector3XZToVector2XY(GetAimRay().direction);
        if (v != Vector2.zero)
        {
          v.Normalize();
          Vector3 joystick = new Vector3(v.x, 0, v.y).normalized;
          characterDirection.moveVector = joystick;
          direction = characterDirection.moveVector;
          inputBank.moveVector = characterDirection.moveVector;
        }
      }
      // Move speed is clamped, so very slow or very fast bodies still dash a bounded distance.
      speedMult = Mathf.Clamp(moveSpeedStat, 7f, 18f);
      StartAimMode(5f, true);
      animator.SetBool("skip", false);
    }

    public override void FixedUpdate()
    {
      base.FixedUpdate();
      if (fixedAge >= dashDelay)
      {
        // The "skip" animator flag, reset in OnEnter, doubles as a once-only guard for the voice
        // line.
        if (!animator.GetBool("skip"))
        {
					animator.SetBool("skip", true);
          AkSoundEngine.PostEvent(Sounds.Play_Escanor_VO_BlazingSun, base.gameObject);
        }

        // The search radius is the body radius plus 4, on the precise entity layer, so hurtboxes
        // of nearby bodies are found.
        Collider[] colliders = Physics.OverlapSphere(transform.position, characterBody.radius + 4, LayerIndex.entityPrecise.mask);
        for (int i = 0; i < colliders.Length; i++)
        {
          HurtBox hurtBox = colliders[i].GetComponent<HurtBox>();
          // Keeps only other, living enemies with a body and team that are not already in hitlist.
          if (hurtBox && hurtBox.healthComponent != healthComponent && hurtBox.healthComponent.alive && hurtBox.healthComponent.body && hurtBox.healthComponent.body.teamComponent && TeamMask.GetEnemyTeams(teamComponent.teamIndex).HasTeam(hurtBox.healthComponent.body.teamComponent.teamIndex) && !hitlist.Contains(hurtBox.healthComponent))
          {
            hitlist.Add(hurtBox.healthComponent);
            EffectManager.SimpleEffect(Prefabs.Load<GameObject>("RoR2/Base/Common/VFX/OmniImpactVFXSlash.prefab"), hurtBox.transform.position, Quaternion.identity, false);
            AkSoundEngine.PostEvent(Sounds.Play_Escanor_Punch_Hit, hurtBox.healthComponent.gameObject);
          }
        }

        if (characterMotor)
        {
          // Velocity is zeroed each tick so motion comes only from root motion. Example: speedMult
          // 7 at fixedAge 0.3 gives curve(0.5) = 0.5, so 30 * 7 * 0.5 = 105 units per second,
          // times the tick length.
          characterMotor.velocity = Vector3.zero;
          float curveValue = curve.Evaluate(fixedAge / duration);
          characterMotor.rootMotion += this.direction * 30f * speedMult * curveValue * Time.fixedDeltaTime;
        }
        if (isAuthority)
        {
          attack.Fire();
        }
      }
      // Any recorded enemy ends the dash at once; otherwise it ends at 0.6 s. Both paths lead to
      // the follow-up.
      if (hitlist.Count > 0 && isAuthority)
      {
        outer.SetNextState(new SecondaryFollowup());
      }
      else if (fixedAge >= duration && isAuthority)
      {
        outer.SetNextState(new SecondaryFollowup());
      }
    }
    public override void OnExit()
    {
      base.OnExit();
    }
    public override InterruptPriority GetMinimumInterruptPriority()
    {
      return InterruptPriority.Vehicle;
    }
  }

  class SecondaryFollowup : MeleeSkillState
  {
    /// <summary>
    /// The flames and damage start 0.3 s in, and the state ends at 0.75 s.
    /// </summary>
    private float fireDelay = 0.3f;
    private float duration = 0.75f;
    private bool spawnEffect = true;
    public override void OnEnter()
    {
      base.OnEnter();
      animator.SetTrigger("trigger");
      hopVelocity = 0f;
      damage = 2.5f;
      animParameter = "";
      hitPauseDuration = 0f;
      hitEffectPrefab = null;
      if (modelTransform)
      {
        hitBoxGroup = Array.Find(modelTransform.GetComponents<HitBoxGroup>(), (HitBoxGroup element) => element.groupName == "Fire");
      }
      // The overlap attack is only built on the authority, which is also the only place it is
      // fired.
      if (isAuthority)
      {
        attack = NewOverlapAttack();
        // A strong upward force plus ignite lets the follow-up launch and burn targets.
        attack.forceVector = Vector3.up * 4500f;
        attack.damageType = DamageType.IgniteOnHit;
      }
    }

    public override void FixedUpdate()
    {
      base.FixedUpdate();
      characterMotor.velocity = Vector3.zero;
      if (fixedAge >= fireDelay)
      {
        if (spawnEffect)
        {
					spawnEffect = false;
          AkSoundEngine.PostEvent(Sounds.Play_Escanor_BlazingSun_Hit, base.gameObject);
          // The flame effect sits 2 units below the body and 5 units along the move vector,
          // rotated to point upward.
          Vector3 v = new Vector3(transform.position.x, transform.position.y - 2, transform.position.z);
          GameObject flameEffect = UnityEngine.Object.Instantiate(Prefabs.Load<GameObject>("RoR2/Base/Lemurian/FlamebreathEffect.prefab"), v + characterDirection.moveVector * 5, Quaternion.identity);
          flameEffect.transform.rotation = Quaternion.Euler(-90f, 0f, 0f);
          flameEffect.transform.localScale = new Vector3(2f, 2f, 3f);
          flameEffect.GetComponent<ScaleParticleSystemDuration>().newDuration = duration;
          ParticleSystem[] particleSystems = flameEffect.GetComponentsInChildren<ParticleSystem>();
          // Hierarchy scaling makes the particles follow the enlarged local scale set above.
          for (int i = 0; i < particleSystems.Length; i++)
          {
            ParticleSystem.MainModule main = particleSystems[i].main;
            main.scalingMode = ParticleSystemScalingMode.Hierarchy;
          }
          // The effect is destroyed after the state's duration, which matches the particle
          // duration set above.
          UnityEngine.Object.Destroy(flameEffect, duration);
        }
        if (isAuthority)
        {
          // The overlap attack fires every tick after the delay.
          hitCallback = attack.Fire();
        }
      }
      if (fixedAge >= duration && isAuthority)
        outer.SetNextStateToMain();
    }

    public override void OnExit()
    {
      // Undoes the LockSkills and ZoomOut done in the dash state's OnEnter.
      ZoomIn();
      UnlockSkills();
      base.OnExit();
    }
    public override InterruptPriority GetMinimumInterruptPriority()
    {
      return InterruptPriority.Vehicle;
    }
  }
}
#endregion

#region Alt
namespace Escanor
{
  class SecondaryAltSelect : GenericCharacterMain
  {
    private EscanorBehaviour behaviour;
    public Vector3 pos;
    private GameObject areaIndicator;
    public GameObject lineIndicator;
    private Transform lineEndTransform;
    private BezierCurveLine bezier;
    private LineRenderer line;
    private MeshRenderer mesh;
    /// <summary>
    /// Set when the aim ray misses the world or a middle segment of the arc hits world geometry.
    /// </summary>
    private bool invalidSelection;
    public override void OnEnter()
    {
      base.OnEnter();
      behaviour = base.GetComponent<EscanorBehaviour>();
      // The indicators exist only on the authority, so bezier stays null elsewhere and the release
      // check below never runs there.
      if (isAuthority)
      {
        areaIndicator = UnityEngine.Object.Instantiate(EntityStates.Huntress.ArrowRain.areaIndicatorPrefab, base.gameObject.transform);
        areaIndicator.transform.localScale = Vector3.one * 12;

        mesh = areaIndicator.GetComponentsInChildren<MeshRenderer>()[0];

        this.lineIndicator = UnityEngine.Object.Instantiate(Escanor.Prefabs.lineIndicator, base.transform.position, Quaternion.identity, base.gameObject.transform);
        this.lineEndTransform = this.lineIndicator.transform.GetChild(0);
        this.bezier = this.lineIndicator.GetComponent<BezierCurveLine>();
        this.line = this.lineIndicator.GetComponent<LineRenderer>();
      }
    }

    public override void Update()
    {
      base.Update();
      if (isAuthority && areaIndicator && lineIndicator && bezier && line && mesh)
      {
        float maxDistance = 80;
        float rayRadius = 0;
        RaycastHit hit;
        // The ray is adjusted for the camera rig and may reach 80 units plus the returned radius,
        // against world geometry only.
        if (Physics.Raycast(CameraRigController.ModifyAimRayIfApplicable(base.GetAimRay(), base.gameObject, out rayRadius), out hit, maxDistance + rayRadius, LayerIndex.world.mask))
        {
          line.material = Escanor.Prefabs.baseArcMat;
          mesh.material = Escanor.Prefabs.baseIndicatorMat;
          pos = hit.point;
          areaIndicator.transform.position = hit.point;
          // The area indicator is aligned to the surface normal, so it lies flat on slopes and
          // walls.
          areaIndicator.transform.up = hit.normal;

          if (lineEndTransform)
          {
            lineEndTransform.position = hit.point;
          }

          invalidSelection = false;
        }
        else
        {
          invalidSelection = true;
          line.material = Escanor.Prefabs.redArcMat;
          mesh.material = Escanor.Prefabs.redIndicatorMat;
        }

        for (int i = 0; i < bezier.vertexList.Length; i++)
        {
          // Segments from vertex i to i+1 are tested only for i from 4 to Length - 4, so the first
          // and last few vertices near the body and the target are not checked.
          if (i >= 4 && i <= bezier.vertexList.Length - 4)
          {
            RaycastHit raycastHit;
            Vector3 start = bezier.vertexList[i];
            Vector3 end = bezier.vertexList[i + 1];
            if (Physics.Raycast(start, (end - start).normalized, out raycastHit, Vector3.Distance(start, end), LayerIndex.world.mask))
            {
              invalidSelection = true;
              line.material = Escanor.Prefabs.redArcMat;
              mesh.material = Escanor.Prefabs.redIndicatorMat;
            }
          }
        }
      }

      if (!inputBank.skill2.down && bezier)
      {
        // pos keeps the last valid hit, so it is zero only if nothing was ever hit; an invalid
        // current selection also cancels. On cancel, the secondary skill is Reset and control
        // returns to the main state.
        if (pos == Vector3.zero || invalidSelection)
        {
          skillLocator.secondary.Reset();
          outer.SetNextStateToMain();
        }
        else
        {
           // The arc's vertex array is handed over as the leap path; its last vertex is the target
           // point.
           behaviour.positions = bezier.vertexList;
           outer.SetNextState(new SecondaryAlt());
        }
      }
    }

    public override void OnExit()
    {
      if (areaIndicator)
      {
        Destroy(areaIndicator);
      }
      if (lineIndicator)
      {
        Destroy(lineIndicator);
      }
      base.OnExit();
    }

    public override InterruptPriority GetMinimumInterruptPriority()
    {
      return InterruptPriority.Vehicle;
    }
  }

  class SecondaryAlt : MeleeSkillState
  {
    private float duration = 1f;
    /// <summary>
    /// Declared but not read in the shown code.
    /// </summary>
    private List<HealthComponent> hitlist = new List<HealthComponent>();
    private float forwardSpeed = 9.6f;
    private float upSpeed = 7.4f;
    private float downSpeed = 15f;
    private AnimationCurve curve = AnimationCurve.EaseInOut(0, 0, 1, 1);

    private Vector3 direction;
    private CameraTargetParams.AimRequest aimRequest;
    private bool booleann;
    private int index;

    private float distance;
    private bool skip;
    private Vector3 endPos;

    public override void OnEnter()
    {
      base.OnEnter();
      AkSoundEngine.PostEvent(Sounds.Play_Escanor_VO_ElegantBlow, base.gameObject);
      animator.SetBool("skip", false);
      PlayAnimation("Gesture, Override", "BufferEmpty");
      PlayAnimation("FullBody, Override", "BufferEmpty");
      PlayAnimation("FullBody, Override", "ElegantBlow");
      if (cameraTargetParams)
      {
        this.aimRequest = cameraTargetParams.RequestAimType(CameraTargetParams.AimType.Aura);
      }
      if (isAuthority)
      {
        // The last path vertex is the landing point, and the straight distance to it scales the
        // interpolation below.
        endPos = behaviour.positions[behaviour.positions.Length - 1];
        distance = Vector3.Distance(endPos, transform.position);
        Vector3 targetDirection = (endPos - transform.position).normalized;

        if (characterDirection)
        {
          Vector2 v = Util.Vector3XZToVector2XY(targetDirection);
          if (v != Vector2.zero)
          {
            v.Normalize();
            Vector3 joystick = new Vector3(v.x, 0, v.y).normalized;
            characterDirection.moveVector = joystick;
            direction = characterDirection.moveVector;
          }
        }
      }

      // Forcing the body off the ground keeps the grounded check below from ending the leap at
      // once; IgnoreFallDamage is cleared in OnExit.
      characterMotor.Motor.ForceUnground();
      characterBody.isSprinting = true;
      characterBody.bodyFlags |= RoR2.CharacterBody.BodyFlags.IgnoreFallDamage;
    }

    public override void Update()
    {
      base.Update();
    }

    public override void OnSerialize(NetworkWriter writer)
    {
      base.OnSerialize(writer);
      writer.Write(skip);
    }

    public override void OnDeserialize(NetworkReader reader)
    {
      base.OnDeserialize(reader);
      skip = reader.ReadBoolean();
    }
    public override void FixedUpdate()
    {
      base.FixedUpdate();
      if (isAuthority)
      {
        // Stops driving the body if the path is empty; the increment guard below keeps index at
        // most Length - 1.
        if (behaviour.positions.Length == 0 || index == behaviour.positions.Length)
        {
          return;
        }
        // The leap ends once the body is grounded after 0.2 s, or when it comes within 3 units of
        // the landing point.
        if ((fixedAge >= 0.2f && isGrounded) || Vector3.Distance(endPos, transform.position) <= 3f)
        {
					outer.SetNextState(new SecondaryAltFollowup());
          return;
        }
        float curveValue = curve.Evaluate(fixedAge / duration);
        // Vector3.Lerp clamps its factor to 1, so once 600 * distance * curveValue reaches 1 the
        // body is placed exactly on the current vertex. Example: with distance 20, any curve value
        // above about 0.000083 snaps it there.
        characterMotor.Motor.SetPosition(Vector3.Lerp(transform.position, behaviour.positions[index], 600 * distance * curveValue), true);

        // Advancing needs an exact position match, which the clamped Lerp gives; index stops at
        // the last vertex.
        if (transform.position == behaviour.positions[index] && index < (behaviour.positions.Length - 1))
        {
          index++;
        }
        // Once index reaches 74, skip latches true, and after that the animator flag is set every
        // tick.
        if (index == 74 && !skip)
				{
          skip = true;
				}
        if (skip)
				{
          animator.SetBool("skip", true);
        }
      }

      characterMotor.velocity = Vector3.zero;
      characterBody.isSprinting = true;
    }
    public override void OnExit()
    {
      base.OnExit();
      if (cameraTargetParams)
      {
        this.aimRequest.Dispose();
      }
      characterBody.bodyFlags &= ~RoR2.CharacterBody.BodyFlags.IgnoreFallDamage;
    }
    public override InterruptPriority GetMinimumInterruptPriority()
    {
      return InterruptPriority.Vehicle;
    }
  }

  class SecondaryAltFollowup : MeleeSkillState
  {
    /// <summary>
    /// The slam state lasts 0.6 s before returning to main.
    /// </summary>
    private float duration = 0.6f;
    public override void OnEnter()
    {
      base.OnEnter();
      animator.SetBool("skip", true);
      animator.SetTrigger("trigger");
      AkSoundEngine.PostEvent(Sounds.Play_Escanor_ElegantBlow_Slam, base.gameObject);
      // Fall damage is ignored again here, since the leap state clears the flag in its OnExit.
      characterBody.bodyFlags |= RoR2.CharacterBody.BodyFlags.IgnoreFallDamage;
      float radius = 12f;
      EffectData effectData = new EffectData
      {
        origin = transform.position,
        scale = radius
      };
      EffectManager.SpawnEffect(Escanor.Prefabs.slamEffect, effectData, false);
      if (isAuthority)
      {
        // The blast deals 7.5 times damage, with no falloff, within the same 12-unit radius as the
        // effect, and never hits the attacker.
        new BlastAttack
        {
          attacker = gameObject,
          baseDamage = damageStat * 7.5f,
          baseForce = 4400,
          crit = RollCrit(),
          damageType = DamageType.Generic,
          falloffModel = BlastAttack.FalloffModel.None,
          procCoefficient = 1f,
          radius = radius,
          position = transform.position,
          attackerFiltering = AttackerFiltering.NeverHitSelf,
          teamIndex = teamComponent.teamIndex
        }.Fire();
      }
    }

    public override void FixedUpdate()
    {
      base.FixedUpdate();

      if (fixedAge >= duration && isAuthority)
        outer.SetNextStateToMain();
    }

    public override void OnExit()
    {
      base.OnExit();
      // The power buff is added server-side as the slam ends and lasts 2 s.
      if (NetworkServer.active)
      {
        characterBody.AddTimedBuff(Escanor.Prefabs.power, 2.0f);
      }
      characterBody.bodyFlags &= ~RoR2.CharacterBody.BodyFlags.IgnoreFallDamage;
    }
    public override InterruptPriority GetMinimumInterruptPriority()
    {
      return InterruptPriority.Vehicle;
    }
  }
}
#endregion
