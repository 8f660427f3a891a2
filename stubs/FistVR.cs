// Stand-in for the game H3VR (FistVR), which cannot be had here: only the members that the plugin, the example
// and the tests use, and the game's impact handler that the plugin patches.
using UnityEngine;

namespace FistVR
{
    public class FVRFireArmChamber
    {
        public bool IsFull;
        public bool IsSpent;
    }

    public class SingleActionRevolverCylinder
    {
        public FVRFireArmChamber[] Chambers;
    }

    public class SingleActionRevolver : MonoBehaviour
    {
        public bool HasTransferBarSafety;
        public SingleActionRevolverCylinder Cylinder;
        public int CurChamber;

        // Without a transfer bar, a hard impact fires the live round in the chamber under the hammer.
        private void OnCollisionEnter(Collision col)
        {
            if (HasTransferBarSafety || col.relativeVelocity.magnitude <= 2f)
                return;
            var chamber = Cylinder.Chambers[CurChamber];
            if (chamber.IsFull && !chamber.IsSpent)
                chamber.IsSpent = true;
        }
    }
}
