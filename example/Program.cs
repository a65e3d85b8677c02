// The host's part: loads the mod as MelonLoader does, builds a teleport zone as a map holds it, and feeds
// it the events read from standard input. Usage: dotnet run --project example -- LAYER [field=value ...]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using MelonLoader;
using ModThatIsNotMod.MonoBehaviours;
using StressLevelZero.Rig;
using StressLevelZero.VRMK;
using UnityEngine;
using welvaNor;

MelonInfoAttribute info = Assembly.LoadFrom(Path.Combine(AppContext.BaseDirectory, "welvaNor.dll")).GetCustomAttribute<MelonInfoAttribute>();
Console.WriteLine($"Loaded {info.Name} {info.Version} by {info.Author}");
((MelonMod)Activator.CreateInstance(info.SystemType)).OnApplicationStart();

RigManager rig = new GameObject("Rig").AddComponent<RigManager>();
GameObject[] targets = { new GameObject("TargetA"), new GameObject("TargetB") };
targets[0].transform.position = new Vector3(10, 0, 0);
targets[1].transform.position = new Vector3(0, 0, 20);
GameObject zone = new GameObject("Zone") { layer = LayerMask.NameToLayer(args.Length > 0 ? args[0] : "Default") };
zone.AddComponent<BoxCollider>().isTrigger = true;
zone.AddComponent<RFX4_TransformMotion>().EffectsOnCollision.AddRange(targets);
// Each later argument is split at its first '=' only, so a value may itself contain '='; an
// argument without '=' fails on pair[1], and a repeated field name makes ToDictionary throw.
CustomMonoBehaviourHandler.SavedFieldValues[zone] = args.Skip(1).Select(arg => arg.Split('=', 2)).ToDictionary(pair => pair[0], pair => pair[1]);
zone.AddComponent<TriggerTeleportPlayerToTarget>();
zone.SendMessage("Start");

Dictionary<string, Collider> colliders = new Dictionary<string, Collider>();
// The same name always gives back the same collider, so an exit reaches the object that entered.
Collider Named(string name) => colliders.TryGetValue(name, out Collider collider) ? collider : colliders[name] = new GameObject(name).AddComponent<BoxCollider>();
string line;
while ((line = Console.ReadLine()) != null)
{
    string[] words = line.Split(' ', 2);
    switch (words[0])
    {
        case "enter": zone.SendMessage("OnTriggerEnter", Named(words[1])); break;
        case "exit": zone.SendMessage("OnTriggerExit", Named(words[1])); break;
        // The seconds are parsed invariantly, so "wait 0.5" runs every Invoke due within half a
        // second.
        case "wait": MonoBehaviour.AdvanceTime(float.Parse(words[1], CultureInfo.InvariantCulture)); break;
        case "death": Player_Health.OnPlayerDeath?.Invoke(); break;
        default: Console.WriteLine("events: enter NAME, exit NAME, wait SECONDS, death"); break;
    }
    Console.WriteLine($"{line}: rig at {rig.transform.position}");
}
