/*
 * Teleports the player when something enters a trigger collider on this object, with a chance
 * roll, an optional delay and optional re-arming. Start reads the destinations and an optional
 * required activator from a transform-motion component, destroys that component, then collects
 * this object's trigger colliders. OnTriggerEnter filters the entering collider by this object's
 * layer and the collider's name, latches isTriggered, then runs HandleTrigger at once or through
 * Invoke. HandleTrigger teleports through the rig manager, and HandleTriggerRepeat decides whether
 * the latch clears at once or in a delayed TriggerReset. OnTriggerExit can cancel a pending
 * delayed teleport, and player death can clear the latch.
 */
using ModThatIsNotMod;
using System;
using MelonLoader;
using System.Collections.Generic;
using UnityEngine;
using StressLevelZero.Rig;
using Object = UnityEngine.Object;
using StressLevelZero.VRMK;
using ModThatIsNotMod.MonoBehaviours;

namespace welvaNor
{
    public class TriggerTeleportPlayerToTarget : MonoBehaviour
    {
        // SETTINGS
        public TriggerRepeat triggerRepeat;
        /// <summary>
        /// When true, a player death clears the latch whatever the repeat mode is; any pending
        /// Invoke calls keep running.
        /// </summary>
        public bool resetOnPlayerDeath = false;
        /// <summary>
        /// Seconds before TriggerReset re-arms under TriggerRepeat.Always; 0 re-arms immediately
        /// without cycling colliders.
        /// </summary>
        public float triggerRepeatDelay = 1f;
        public bool cycleCollidersOnRepeat = false;
        /// <summary>
        /// Seconds before HandleTrigger runs; 0 or less teleports in the same call.
        /// </summary>
        public float triggerDelay = 0;
        public bool cancelTriggerDelayedActionOnExit = false;
        /// <summary>
        /// Compared against Random.value * 100, so 25 fires when value &lt; 0.25 and 0 never fires.
        /// </summary>
        public int percentChanceToTrigger = 100;

        public int triggerPermsGridInt = 0;
        public int triggerCategoryGridInt = 0;
        /// <summary>
        /// Honoured only when Start finds a non-null slot 1, and that object then also serves as
        /// the second teleport target.
        /// </summary>
        public bool uniqueActivatorOnly = false;
        /// <summary>
        /// Set on each entry or exit from the collider at hand: true when it is named Inventory,
        /// Feet or Knee.
        /// </summary>
        bool playerIsCollider = false;

        /// <summary>
        /// Latched: once a layer check sets these, nothing in this class sets them back to false.
        /// </summary>
        bool playerOnlyAllowed = false;
        bool enemyOnlyAllowed = false;

        List<BoxCollider> triggerBoxes = new List<BoxCollider>();
        List<SphereCollider> triggerSpheres = new List<SphereCollider>();
        List<CapsuleCollider> triggerCapsules = new List<CapsuleCollider>();
        /// <summary>
        /// Blocks further entries until cleared by repeat logic, exit cancellation or player death.
        /// </summary>
        bool isTriggered = false;
        /// <summary>
        /// True once a teleport has run in the current cycle; OnTriggerExit uses it so that it does
        /// not re-arm after the teleport.
        /// </summary>
        bool triggerHasBeenHandled = false;

        void OnEnable()
        {
            Player_Health.OnPlayerDeath += new Action(CMIHookOnPlayerDeath);
        }

        void OnDisable()
        {
            Player_Health.OnPlayerDeath -= new Action(CMIHookOnPlayerDeath);
        }

        private Transform teleportTarget;
        private Transform teleportTargetTheSecond;
        private RigManager rigManager;
        GameObject uniqueActivatorObj;

        void Start()
        {
            // Seeds Unity's shared random state from the low 32 bits of the clock ticks, which
            // affects every other user of UnityEngine.Random.
            UnityEngine.Random.InitState((int)DateTime.Now.Ticks);
            RFX4_TransformMotion _rfx4TransformMotion = GetComponent<RFX4_TransformMotion>();
            // The transform-motion component holds the configuration: slot 0 is the first
            // destination and slot 1, which may be missing or empty, is the second.
            teleportTarget = _rfx4TransformMotion.EffectsOnCollision[0].transform;
            teleportTargetTheSecond = _rfx4TransformMotion.EffectsOnCollision.Count > 1 ? _rfx4TransformMotion.EffectsOnCollision[1]?.transform : null;

            // Setup unique activator object
            if (uniqueActivatorOnly == true && _rfx4TransformMotion.EffectsOnCollision.Count > 1 && _rfx4TransformMotion.EffectsOnCollision[1] != null)
            {
                uniqueActivatorObj = _rfx4TransformMotion.EffectsOnCollision[1];
            }
            else
            {
                uniqueActivatorObj = null;
            }

            // Removed once its references are copied; later code uses only the cached transforms
            // and activator.
            UnityEngine.Object.Destroy(_rfx4TransformMotion);

            // Only colliders on this object itself are collected, not those on children;
            // TriggerReset cycles these lists.
            foreach (BoxCollider col in transform.GetComponents<BoxCollider>())
            {
                if (col && col.isTrigger)
                {
                    if (!triggerBoxes.Contains(col))
                    {
                        triggerBoxes.Add(col);
                    }
                }
            }

            foreach (SphereCollider col in transform.GetComponents<SphereCollider>())
            {
                if (col && col.isTrigger)
                {
                    if (!triggerSpheres.Contains(col))
                    {
                        triggerSpheres.Add(col);
                    }
                }
            }

            foreach (CapsuleCollider col in transform.GetComponents<CapsuleCollider>())
            {
                if (col && col.isTrigger)
                {
                    if (!triggerCapsules.Contains(col))
                    {
                        triggerCapsules.Add(col);
                    }
                }
            }

            // If the hands do not exist yet, the rig is looked up at the first teleport instead.
            if (ModThatIsNotMod.Player.handsExist)
            {
                rigManager = ModThatIsNotMod.Player.GetRigManager().GetComponent<RigManager>();
            }
        }

        /// <summary>
        /// Holds the most recent collider seen by enter or exit, shared by both handlers.
        /// </summary>
        Collider collidedWithTriggerObj;
        public void OnTriggerEnter(Collider other)
        {

            // The layer checked is this trigger's own layer, not the entering object's.
            string layer = LayerMask.LayerToName(this.gameObject.layer);
            collidedWithTriggerObj = other;

            // Exact, case-sensitive name match; any object with one of these names counts as the
            // player.
            playerIsCollider = collidedWithTriggerObj.name == "Inventory" || collidedWithTriggerObj.name == "Feet" || collidedWithTriggerObj.name == "Knee";

            if (layer == "FeetOnly" || layer == "HandOnly")
                playerOnlyAllowed = true;

            if (layer == "EnemyColliders")
                enemyOnlyAllowed = true;

            // Layer Conditions
            if (playerOnlyAllowed == true && playerIsCollider == false)
            {
                return;
            }

            if (enemyOnlyAllowed == true && playerIsCollider == true)
            {
                return;
            }

            // Matching is by name only, so any object sharing the activator's name passes.
            if (uniqueActivatorOnly == true && uniqueActivatorObj != null)
            {
                if (uniqueActivatorObj.name != collidedWithTriggerObj.name)
                {
                    TriggerTeleportPlayerToTarget.MapLogger.Log("An object: " + collidedWithTriggerObj.name + " attempted to activate a unique-activator-only trigger: " + this.gameObject.name);
                    return;
                }
            }

            if (!isTriggered)
            {
                isTriggered = true;

                // Check for percentage chance
                if (UnityEngine.Random.value * 100 < percentChanceToTrigger)
                {
                    if (triggerDelay > 0)
                    {
                        // Invoke looks the method up by its string name, so renaming HandleTrigger
                        // breaks this silently.
                        Invoke("HandleTrigger", triggerDelay);
                    }
                    else
                    {
                        HandleTrigger();
                    }
                }
                else
                {
                    HandleTriggerRepeat();
                }
            }
        }

        void HandleTrigger()
        {
            // Set before teleporting so that an exit during or after this cycle leaves the latch
            // to the repeat logic.
            triggerHasBeenHandled = true;
            TeleportPlayerToTarget();
            HandleTriggerRepeat();
        }

        private void TeleportPlayerToTarget()
        {
            // Lazy lookup for triggers started before the player's hands existed.
            if (rigManager == null)
            {
                rigManager = ModThatIsNotMod.Player.GetRigManager().GetComponent<RigManager>();
            }

            // Unity's bool conversion also treats a destroyed target as missing.
            if (teleportTarget)
            {
                if (teleportTargetTheSecond)
                {
                    // Even odds between the two destinations; for example, Random.value 0.3 gives
                    // 30 < 50 and picks the second target.
                    if (UnityEngine.Random.value * 100 < 50f)
                    {
                        TriggerTeleportPlayerToTarget.MapLogger.Log("Teleporting to second target: " + teleportTargetTheSecond.name);
                        rigManager.Teleport(teleportTargetTheSecond.position, true);
                    }
                    else
                    {
                        TriggerTeleportPlayerToTarget.MapLogger.Log("Teleporting to first target: " + teleportTarget.name);
                        rigManager.Teleport(teleportTarget.position, true);
                    }
                }
                else
                {
                    TriggerTeleportPlayerToTarget.MapLogger.Log("TELEPORT: Player to Destination: " + teleportTarget.name);
                    rigManager.Teleport(teleportTarget.position, true);
                }
            }
            else
            {
                TriggerTeleportPlayerToTarget.MapLogger.Log("Couldn't find teleportTarget for " + this.gameObject.name);
            }
        }

        void HandleTriggerRepeat()
        {
            // No repeat
            if (triggerRepeat == TriggerRepeat.Never)
            {
                // Keeps the latch set, so this trigger fires once until death or exit cancellation
                // clears it.
                isTriggered = true;

            }
            // With repeat
            else if (triggerRepeat == TriggerRepeat.Always)
            {
                if (triggerRepeatDelay == 0)
                {
                    isTriggered = false;
                }
                else
                {
                    // TriggerReset is also invoked by name.
                    Invoke("TriggerReset", triggerRepeatDelay);
                }
            }
        }

        /// <summary>
        /// Runs after triggerRepeatDelay and clears all per-cycle state so the next entry can fire.
        /// </summary>
        void TriggerReset()
        {
            if (cycleCollidersOnRepeat == true)
            {
                // Turning each trigger collider off and on again lets Unity report bodies still
                // inside as entering again, so a player who never left can re-fire it.
                foreach (BoxCollider col in triggerBoxes)
                {
                    if (col.isTrigger)
                    {
                        col.enabled = false;
                        col.enabled = true;
                    }
                }

                foreach (SphereCollider col in triggerSpheres)
                {
                    if (col.isTrigger)
                    {
                        col.enabled = false;
                        col.enabled = true;
                    }
                }

                foreach (CapsuleCollider col in triggerCapsules)
                {
                    if (col.isTrigger)
                    {
                        col.enabled = false;
                        col.enabled = true;
                    }
                }
            }
            playerIsCollider = false;
            triggerHasBeenHandled = false;
            isTriggered = false;
        }

        /// <summary>
        /// Runs the same layer, name and activator filters as entry, so only a collider that could
        /// have fired the trigger can cancel it.
        /// </summary>
        public void OnTriggerExit(Collider other)
        {
            string layer = LayerMask.LayerToName(this.gameObject.layer);
            collidedWithTriggerObj = other;

            playerIsCollider = collidedWithTriggerObj.name == "Inventory" || collidedWithTriggerObj.name == "Feet" || collidedWithTriggerObj.name == "Knee";

            if (layer == "FeetOnly" || layer == "HandOnly")
                playerOnlyAllowed = true;

            if (layer == "EnemyColliders")
                enemyOnlyAllowed = true;

            // Layer Conditions
            if (playerOnlyAllowed == true && playerIsCollider == false)
            {
                return;
            }

            if (enemyOnlyAllowed == true && playerIsCollider == true)
            {
                return;
            }

            // As on entry, only the unique activator may cancel.
            if (uniqueActivatorOnly == true && uniqueActivatorObj != null)
            {
                if (uniqueActivatorObj.name != collidedWithTriggerObj.name)
                {
                    TriggerTeleportPlayerToTarget.MapLogger.Log("An object: " + collidedWithTriggerObj.name + " attempted to activate a unique-activator-only trigger: " + this.gameObject.name);
                    return;
                }
            }

            if (cancelTriggerDelayedActionOnExit == true)
            {
                // Cancels only a delayed HandleTrigger; a scheduled TriggerReset still re-arms.
                CancelInvoke("HandleTrigger");

                // Only re-arms if the teleport has not happened yet; after a teleport,
                // HandleTriggerRepeat decides.
                if (!triggerHasBeenHandled)
                {
                    isTriggered = false;
                }
            }
        }

        /// <summary>
        /// Subscribed in OnEnable and removed in OnDisable, so disabled triggers are not reset by a
        /// death.
        /// </summary>
        void CMIHookOnPlayerDeath()
        {
            if (resetOnPlayerDeath == true)
            {
                isTriggered = false;
            }
        }

        /// <summary>
        /// Il2Cpp-injected types need this pointer constructor so the runtime can wrap native
        /// instances.
        /// </summary>
        public TriggerTeleportPlayerToTarget(System.IntPtr intPtr) : base(intPtr)
        {
        }

        private void Awake()
        {
            // Awake runs before Start, so the settings that Start reads, such as
            // uniqueActivatorOnly, are in place by then.
            CustomMonoBehaviourHandler.SetFieldValues(this);
        }

        public static class MapLogger
        {
            /// <summary>
            /// Forwards to MelonLogger.Msg so that all trigger messages go to the mod loader's
            /// console.
            /// </summary>
            public static void Log(string args)
            {
                MelonLogger.Msg(args);
            }
        }

        /// <summary>
        /// Always is the first member and therefore the default value; Never keeps the trigger
        /// latched after its first activation.
        /// </summary>
        public enum TriggerRepeat
        {
            Always, Never
        }
    }
}
