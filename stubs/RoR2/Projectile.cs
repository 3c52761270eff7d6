// Stand-in for Risk of Rain 2's projectiles: the manager that fires them, their controller and ghost, damage,
// straight flight while enabled, and the impact components that act on meeting an enemy hurtbox or the ground.
using System.Linq;
using R2API;
using UnityEngine;

namespace RoR2.Projectile
{
    /// <summary>
    /// Fires projectiles by instantiating a prefab and copying the owner, team, damage and speed
    /// from a FireProjectileInfo onto its components. ProjectileController spawns a ghost that
    /// follows the projectile. On a collision with anything but its owner or its team, the
    /// controller passes the impact to every IProjectileImpactBehavior. Single-target impacts and
    /// overlap attacks build their damage from ProjectileDamage and copy modded damage types
    /// through DamageAPI.
    /// </summary>
    public struct FireProjectileInfo
    {
        public GameObject projectilePrefab, owner, target;
        public Vector3 position;
        public Quaternion rotation;
        public bool useSpeedOverride, useFuseOverride, crit;
        public float speedOverride, fuseOverride, damage, force;
        public DamageColorIndex damageColorIndex;
        public ProcChainMask procChainMask;
        public DamageType? damageTypeOverride;
    }

    public struct ProjectileImpactInfo { public Collider collider; public Vector3 estimatedPointOfImpact, estimatedImpactNormal; }
    public interface IProjectileImpactBehavior { void OnProjectileImpact(ProjectileImpactInfo impactInfo); }

    public class ProjectileManager
    {
        public static readonly ProjectileManager instance = new ProjectileManager();

        public void FireProjectile(GameObject prefab, Vector3 position, Quaternion rotation, GameObject owner, float damage, float force, bool crit,
            DamageColorIndex damageColorIndex = DamageColorIndex.Default, GameObject target = null, float speedOverride = -1f) =>
            FireProjectile(new FireProjectileInfo
            {
                projectilePrefab = prefab, position = position, rotation = rotation, owner = owner, damage = damage, force = force, crit = crit,
                damageColorIndex = damageColorIndex, target = target, useSpeedOverride = speedOverride != -1f, speedOverride = speedOverride
            });

        /// <summary>
        /// In this stub the projectile is only instantiated locally, and the info's target, fuse
        /// override and proc chain mask are ignored; the game also spawns it on the network from
        /// the server.
        /// </summary>
        public void FireProjectile(FireProjectileInfo info)
        {
            var go = Object.Instantiate(info.projectilePrefab, info.position, info.rotation);
            var controller = go.GetComponent<ProjectileController>();
            controller.owner = info.owner;
            var team = info.owner ? info.owner.GetComponent<TeamComponent>() : null;
            controller.teamIndex = team ? team.teamIndex : TeamIndex.None;
            var damage = go.GetComponent<ProjectileDamage>();
            if (damage)
            {
                damage.damage = info.damage;
                damage.crit = info.crit;
                damage.force = info.force;
                damage.damageColorIndex = info.damageColorIndex;
                if (info.damageTypeOverride.HasValue) damage.damageType = info.damageTypeOverride.Value;
            }
            var simple = go.GetComponent<ProjectileSimple>();
            if (simple && info.useSpeedOverride) simple.desiredForwardSpeed = info.speedOverride;
        }
    }

    public class ProjectileController : MonoBehaviour
    {
        public GameObject owner, ghostPrefab;
        public ProjectileGhostController ghost;
        public float procCoefficient = 1f;
        public TeamIndex teamIndex = TeamIndex.None;
        public GameObject Networkowner => owner;

        private void Start()
        {
            if (!ghostPrefab) return;
            ghost = Instantiate(ghostPrefab, transform.position, transform.rotation).GetComponent<ProjectileGhostController>();
            if (ghost) ghost.authorityTransform = transform;
        }
        private void OnDestroy() { if (ghost) Destroy(ghost.gameObject); }

        /// <summary>An impact with anything but the owner and its team: every impact component of the projectile acts.</summary>
        private void OnCollisionEnter(Collision collision)
        {
            var hb = collision.collider ? collision.collider.GetComponent<HurtBox>() : null;
            if (hb && (hb.healthComponent && hb.healthComponent.gameObject == owner || hb.teamIndex == teamIndex)) return;
            if (collision.collider && !hb && owner && collision.collider.transform.root == owner.transform.root) return;
            var info = new ProjectileImpactInfo { collider = collision.collider, estimatedPointOfImpact = collision.GetContact(0).point, estimatedImpactNormal = collision.GetContact(0).normal };
            foreach (var b in GetComponents<IProjectileImpactBehavior>().ToList()) b.OnProjectileImpact(info);
        }

        internal DamageInfo NewDamageInfo(Vector3 position)
        {
            var d = GetComponent<ProjectileDamage>();
            var info = new DamageInfo { attacker = owner, inflictor = gameObject, damage = d.damage, crit = d.crit, damageType = d.damageType, damageColorIndex = d.damageColorIndex, force = transform.forward * d.force, procCoefficient = procCoefficient, position = position };
            DamageAPI.CopyModdedDamageTypes(GetComponent<DamageAPI.ModdedDamageTypeHolderComponent>(), info);
            return info;
        }
    }

    public class ProjectileGhostController : MonoBehaviour
    {
        public Transform authorityTransform;
        private void Update()
        {
            if (!authorityTransform) return;
            transform.position = authorityTransform.position;
            transform.rotation = authorityTransform.rotation;
        }
    }

    public class ProjectileDamage : MonoBehaviour
    {
        public float damage, force;
        public bool crit;
        public DamageColorIndex damageColorIndex;
        public DamageType damageType;
    }

    /// <summary>Flies straight forward at its speed while enabled, for its lifetime.</summary>
    public class ProjectileSimple : MonoBehaviour
    {
        public float desiredForwardSpeed = 10f, lifetime = 5f;
        private float stopwatch;
        private void FixedUpdate()
        {
            var rb = GetComponent<Rigidbody>();
            if (rb) rb.velocity = transform.forward * desiredForwardSpeed;
            else transform.position += transform.forward * desiredForwardSpeed * Time.fixedDeltaTime;
            stopwatch += Time.fixedDeltaTime;
            if (stopwatch >= lifetime) Destroy(gameObject);
        }
    }

    /// <summary>Damages the one enemy it meets, then is destroyed (on the ground too, if destroyOnWorld).</summary>
    public class ProjectileSingleTargetImpact : MonoBehaviour, IProjectileImpactBehavior
    {
        public bool destroyOnWorld = true, destroyWhenNotAlive = true;
        public GameObject impactEffect;
        public string hitSoundString, enemyHitSoundString;
        private bool alive = true;

        public void OnProjectileImpact(ProjectileImpactInfo impactInfo)
        {
            if (!alive) return;
            var hb = impactInfo.collider ? impactInfo.collider.GetComponent<HurtBox>() : null;
            if (hb && hb.healthComponent)
            {
                var info = GetComponent<ProjectileController>().NewDamageInfo(impactInfo.estimatedPointOfImpact);
                hb.healthComponent.TakeDamage(info);
                GlobalEventManager.instance.OnHitEnemy(info, hb.healthComponent.gameObject);
                GlobalEventManager.instance.OnHitAll(info, hb.healthComponent.gameObject);
                if (!string.IsNullOrEmpty(enemyHitSoundString)) Util.PlaySound(enemyHitSoundString, gameObject);
            }
            else if (!destroyOnWorld) return;
            alive = false;
            if (impactEffect) EffectManager.SimpleImpactEffect(impactEffect, impactInfo.estimatedPointOfImpact, impactInfo.estimatedImpactNormal, true);
            Destroy(gameObject);
        }
    }

    /// <summary>Gives the body it hits a timed buff.</summary>
    public class ProjectileInflictTimedBuff : MonoBehaviour, IProjectileImpactBehavior
    {
        public BuffDef buffDef;
        public float duration;
        public void OnProjectileImpact(ProjectileImpactInfo impactInfo)
        {
            var hb = impactInfo.collider ? impactInfo.collider.GetComponent<HurtBox>() : null;
            if (hb && hb.healthComponent && hb.healthComponent.body) hb.healthComponent.body.AddTimedBuff(buffDef, duration);
        }
    }

    /// <summary>Fires an overlap attack over the projectile's hitbox group each step: each enemy is hit once.</summary>
    public class ProjectileOverlapAttack : MonoBehaviour
    {
        public float damageCoefficient = 1f, overlapProcCoefficient = 1f;
        private OverlapAttack attack;
        private void FixedUpdate()
        {
            var controller = GetComponent<ProjectileController>();
            var d = GetComponent<ProjectileDamage>();
            if (attack == null)
            {
                attack = new OverlapAttack
                {
                    attacker = controller.owner, inflictor = gameObject, teamIndex = controller.teamIndex, damage = d.damage * damageCoefficient, isCrit = d.crit,
                    damageType = d.damageType, procCoefficient = overlapProcCoefficient, hitBoxGroup = GetComponent<HitBoxGroup>(), forceVector = transform.forward * d.force
                };
                DamageAPI.CopyModdedDamageTypes(GetComponent<DamageAPI.ModdedDamageTypeHolderComponent>(), attack);
            }
            attack.Fire();
        }
    }
}
