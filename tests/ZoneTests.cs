using System;
using System.IO;
using System.Linq;
using ModThatIsNotMod.MonoBehaviours;
using StressLevelZero.Rig;
using StressLevelZero.VRMK;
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
    readonly StringWriter log = new StringWriter();
    GameObject zone;
    /// <summary>
    /// When set, replaces the default target list of first and second for later Build calls; a null
    /// entry stands for a slot the map left empty.
    /// </summary>
    GameObject[] slots;

    public ZoneTests()
    {
        // The mod is started before any zone is built, since AddComponent refuses project types
        // missing from the IL2CPP registry.
        new welvaNor.welvaNor().OnApplicationStart();
        rig.AddComponent<RigManager>();
        first.transform.position = new Vector3(1, 0, 0);
        second.transform.position = new Vector3(0, 2, 0);
        Console.SetOut(log);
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
        zone.AddComponent<RFX4_TransformMotion>().EffectsOnCollision.AddRange(slots ?? new[] { first, second });
        // Split has no limit here, so a setting keeps only the text between its first and second
        // '='.
        CustomMonoBehaviourHandler.SavedFieldValues[zone] = settings.Select(s => s.Split('=')).ToDictionary(p => p[0], p => p[1]);
        TriggerTeleportPlayerToTarget trigger = zone.AddComponent<TriggerTeleportPlayerToTarget>();
        zone.SendMessage("Start");
        return trigger;
    }

    /// <summary>
    /// Each call makes a new collider object, so two Enter("Feet") calls pass two different objects
    /// that share a name.
    /// </summary>
    void Enter(string name) => zone.SendMessage("OnTriggerEnter", new GameObject(name).AddComponent<BoxCollider>());

    void Exit(string name) => zone.SendMessage("OnTriggerExit", new GameObject(name).AddComponent<BoxCollider>());

    /// <summary>Whether the rig left the origin since the last call; puts it back there.</summary>
    bool Moved()
    {
        // The default Vector3 is the origin and no target sits there, so any teleport shows as a
        // move.
        bool moved = !rig.transform.position.Equals(default(Vector3));
        rig.transform.position = default;
        return moved;
    }

    [Fact]
    public void FeetEnteringTeleportsTheRigToOneOfTheTargets()
    {
        Build("Default");
        Enter("Feet");
        Assert.Contains(rig.transform.position, new[] { first.transform.position, second.transform.position });

        // The rig appears after the zone starts.
        Object.Destroy(rig.GetComponent<RigManager>());
        Build("Default");
        rig.AddComponent<RigManager>();
        // Clears the first teleport so that only the coming Enter can move the rig.
        Moved();
        Enter("Feet");
        Assert.True(Moved());
    }

    [Fact]
    public void SavedSettingsReachTheComponentAndTheSettingsComponentIsRemoved()
    {
        // With a zero percent chance neither entry moves the rig, even though a zero repeat delay
        // leaves the zone free to fire twice.
        Build("Default", "percentChanceToTrigger=0", "triggerRepeatDelay=0");
        Enter("Feet");
        Enter("Feet");
        Assert.False(Moved());
        Assert.Null(zone.GetComponent<RFX4_TransformMotion>());
    }

    [Fact]
    public void DelayedTeleportWaitsForTheDelay()
    {
        Build("Default", "triggerDelay=1");
        Enter("Feet");
        // The teleport falls due at one second: after 0.5 nothing has run, and the second 0.5
        // brings the clock to 1.0, which runs it.
        MonoBehaviour.AdvanceTime(0.5f);
        Assert.False(Moved());
        MonoBehaviour.AdvanceTime(0.5f);
        Assert.True(Moved());
    }

    [Fact]
    public void WithoutTheSecondTargetTheRigGoesToTheFirst()
    {
        Build("Default", "triggerRepeatDelay=0");
        // The list still holds second, but a destroyed object tests false, so each of the eight
        // entries must pick first.
        Object.Destroy(second);
        for (int i = 0; i < 8; i++)
        {
            Enter("Feet");
            Assert.Equal(first.transform.position, rig.transform.position);
        }

        // The map fills one slot, or leaves the second empty.
        foreach (GameObject[] oneTarget in new[] { new[] { first }, new[] { first, null } })
        {
            // The list holds only first, or first and null.
            slots = oneTarget;
            Build("Default", "uniqueActivatorOnly=true");
            Moved();
            Enter("Feet");
            Assert.Equal(first.transform.position, rig.transform.position);
        }
    }

    [Fact]
    public void WithoutTheFirstTargetTheRigStaysAndItIsLogged()
    {
        Build("Default");
        Object.Destroy(first);
        Enter("Feet");
        Assert.False(Moved());
        Assert.Contains("Couldn't find teleportTarget for Zone", log.ToString());
    }

    [Fact]
    public void LayerRules()
    {
        // On FeetOnly, only the collider named Feet moves the rig; Head is ignored before and
        // after it.
        Build("FeetOnly", "triggerRepeatDelay=0");
        Enter("Head");
        Assert.False(Moved());
        Enter("Feet");
        Assert.True(Moved());
        Enter("Head");
        Assert.False(Moved());

        // On EnemyColliders the rule is reversed: Feet is ignored and Head moves the rig.
        Build("EnemyColliders", "triggerRepeatDelay=0");
        Enter("Feet");
        Assert.False(Moved());
        Enter("Head");
        Assert.True(Moved());
    }

    [Fact]
    public void RepeatRules()
    {
        Build("Default", "triggerRepeat=Never");
        Enter("Feet");
        Assert.True(Moved());
        // With Never, even five seconds later a second entry does nothing.
        MonoBehaviour.AdvanceTime(5);
        Enter("Feet");
        Assert.False(Moved());

        Build("Default", "triggerRepeatDelay=0");
        Enter("Feet");
        Moved();
        Enter("Feet");
        Assert.True(Moved());

        // Trace: entry at time 0 teleports; at 1 s the two-second repeat delay still blocks; at 2
        // s the entry fires again.
        Build("Default", "triggerRepeatDelay=2");
        Enter("Feet");
        Moved();
        MonoBehaviour.AdvanceTime(1);
        Enter("Feet");
        Assert.False(Moved());
        MonoBehaviour.AdvanceTime(1);
        Enter("Feet");
        Assert.True(Moved());
    }

    [Fact]
    public void LeavingCancelsOnlyTheDelayedTeleport()
    {
        Build("Default", "triggerDelay=1", "cancelTriggerDelayedActionOnExit=true");
        Enter("Feet");
        // Leaving before the one-second delay cancels the teleport, so two seconds pass with no
        // move.
        Exit("Feet");
        MonoBehaviour.AdvanceTime(2);
        Assert.False(Moved());
        Enter("Feet");
        MonoBehaviour.AdvanceTime(1);
        Assert.True(Moved());
        // This exit comes after the teleport ran, so nothing is left to cancel, and the zone can
        // fire again on the next entry.
        Exit("Feet");
        MonoBehaviour.AdvanceTime(2);
        Enter("Feet");
        MonoBehaviour.AdvanceTime(1);
        Assert.True(Moved());
    }

    [Fact]
    public void OnlyTheUniqueActivatorActivatesAndCancels()
    {
        Build("Default", "uniqueActivatorOnly=true", "triggerDelay=1", "triggerRepeatDelay=0", "cancelTriggerDelayedActionOnExit=true");
        Enter("Feet");
        MonoBehaviour.AdvanceTime(1);
        Assert.False(Moved());
        // Feet is not the unique activator, so after the delay the rig stays and the attempt is
        // logged.
        Assert.Contains("An object: Feet attempted to activate", log.ToString());
        Enter("Second");
        // The exit of Feet leaves the delayed teleport that Second started in place, so it runs
        // after one second.
        Exit("Feet");
        MonoBehaviour.AdvanceTime(1);
        Assert.True(Moved());
        Enter("Second");
        // Second's own exit does cancel its delayed teleport.
        Exit("Second");
        MonoBehaviour.AdvanceTime(1);
        Assert.False(Moved());
    }

    [Fact]
    public void DeathReArmsOnlyAnEnabledZoneThatResetsOnDeath()
    {
        TriggerTeleportPlayerToTarget trigger = Build("Default", "triggerRepeat=Never", "resetOnPlayerDeath=true");
        Enter("Feet");
        Moved();
        // Death re-arms a Never zone that has resetOnPlayerDeath, so the next entry teleports
        // again.
        Player_Health.OnPlayerDeath();
        Enter("Feet");
        Assert.True(Moved());
        trigger.enabled = false;
        // A disabled zone is not re-armed by death, so the entry after it does nothing.
        Player_Health.OnPlayerDeath();
        Enter("Feet");
        Assert.False(Moved());

        Build("Default", "triggerRepeat=Never");
        Enter("Feet");
        Moved();
        // Without resetOnPlayerDeath, death leaves the Never zone spent.
        Player_Health.OnPlayerDeath();
        Enter("Feet");
        Assert.False(Moved());
    }
}
