/*
 * Mod entry point: the assembly attribute registers it with BuildInfo's metadata, and at startup
 * it registers the trigger component with Il2Cpp so scenes can create it.
 */
using MelonLoader;
using ModThatIsNotMod.MonoBehaviours;
using System;
using UnityEngine;
using StressLevelZero.VRMK;
using StressLevelZero.Rig;
using Object = UnityEngine.Object;
using ModThatIsNotMod;

[assembly: MelonInfo(typeof(welvaNor.welvaNor), welvaNor.BuildInfo.Name, welvaNor.BuildInfo.Version, welvaNor.BuildInfo.Author, welvaNor.BuildInfo.DownloadLink)]

namespace welvaNor
{
    public class welvaNor : MelonMod
    {
        public override void OnApplicationStart()
        {
            // Register MonobehaviorTypes
            CustomMonoBehaviourHandler.RegisterMonoBehaviourInIl2Cpp<TriggerTeleportPlayerToTarget>();
        }
    }
}
