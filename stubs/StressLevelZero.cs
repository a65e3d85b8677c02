// Stand-in for the game's own types that the mod uses: the player's rig and the player's death event.
using System;
using UnityEngine;

namespace StressLevelZero.Rig
{
    public class RigManager : MonoBehaviour
    {
        public void Teleport(Vector3 position, bool zeroVelocity)
        {
            transform.position = position;
        }
    }
}

namespace StressLevelZero.VRMK
{
    public class Player_Health
    {
        /// <summary>Raised by the host when the player dies.</summary>
        public static Action OnPlayerDeath;
    }
}
