// Replacement for ModThatIsNotMod, the modding library: finds the player's rig in the scene, registers
// the mod's components with the IL2CPP stand-in and restores the field values a map saved for an object.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using StressLevelZero.Rig;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ModThatIsNotMod
{
    public static class Player
    {
        public static bool handsExist => Object.FindObjectOfType<RigManager>();

        public static GameObject GetRigManager()
        {
            return Object.FindObjectOfType<RigManager>()?.gameObject;
        }
    }
}

namespace ModThatIsNotMod.MonoBehaviours
{
    public static class CustomMonoBehaviourHandler
    {
        /// <summary>The field values a map saved for an object, as field name to text; the host fills it.</summary>
        public static readonly Dictionary<GameObject, Dictionary<string, string>> SavedFieldValues = new Dictionary<GameObject, Dictionary<string, string>>();

        public static void RegisterMonoBehaviourInIl2Cpp<T>() where T : MonoBehaviour
        {
            GameObject.injectedTypes.Add(typeof(T));
        }

        public static void SetFieldValues(MonoBehaviour monoBehaviour)
        {
            if (!SavedFieldValues.TryGetValue(monoBehaviour.gameObject, out var values))
                return;
            Type type = monoBehaviour.GetType();
            foreach (var (name, text) in values)
            {
                FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) ?? throw new MissingFieldException(type.Name, name);
                field.SetValue(monoBehaviour, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, text) : Convert.ChangeType(text, field.FieldType, CultureInfo.InvariantCulture));
            }
        }
    }
}
