// Stand-in for RFX4_TransformMotion, the effects package's component; a map fills its EffectsOnCollision list.
using System.Collections.Generic;
using UnityEngine;

public class RFX4_TransformMotion : MonoBehaviour
{
    public List<GameObject> EffectsOnCollision = new List<GameObject>();
}
