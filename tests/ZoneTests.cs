using System;
using System.Linq;
using ModThatIsNotMod.MonoBehaviours;
using StressLevelZero.Rig;
using UnityEngine;
using welvaNor;
using Xunit;
using Object = UnityEngine.Object;

// The stand-ins hold static state (clock, scene, death event, registrations).
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ZoneTests : IDisposable
{
    readonly GameObject rig = new GameObject("Rig");
    readonly GameObject first = new GameObject("First");
    readonly GameObject second = new GameObject("Second");
    GameObject zone;

    public ZoneTests()
    {
        new welvaNor.welvaNor().OnApplicationStart();
        rig.AddComponent<RigManager>();
        first.transform.position = new Vector3(1, 0, 0);
        second.transform.position = new Vector3(0, 2, 0);
    }

    public void Dispose()
    {
        Object.Destroy(rig);
        Object.Destroy(zone);
    }

    /// <summary>Builds the zone as a map does: trigger collider, targets, saved settings, the component, then Start.</summary>
    TriggerTeleportPlayerToTarget Build(string layer, params string[] settings)
    {
        zone = new GameObject("Zone") { layer = LayerMask.NameToLayer(layer) };
        zone.AddComponent<BoxCollider>().isTrigger = true;
        zone.AddComponent<RFX4_TransformMotion>().EffectsOnCollision.AddRange(new[] { first, second });
        CustomMonoBehaviourHandler.SavedFieldValues[zone] = settings.Select(s => s.Split('=')).ToDictionary(p => p[0], p => p[1]);
        TriggerTeleportPlayerToTarget trigger = zone.AddComponent<TriggerTeleportPlayerToTarget>();
        zone.SendMessage("Start");
        return trigger;
    }

    void Enter(string name) => zone.SendMessage("OnTriggerEnter", new GameObject(name).AddComponent<BoxCollider>());

    [Fact]
    public void FeetEnteringTeleportsTheRigToOneOfTheTargets()
    {
        Build("Default");
        Enter("Feet");
        Assert.Contains(rig.transform.position, new[] { first.transform.position, second.transform.position });
    }
}
