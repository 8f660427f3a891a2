using HarmonyLib;
using UnityEngine;

namespace GarlaTro.DropDischargeDisable.Patches
{
    /// <summary>
    /// Prevents revolver discharge by intercepting collision events
    /// </summary>
    [HarmonyPatch(typeof(FistVR.SingleActionRevolver), "OnCollisionEnter")]
    public static class SingleActionRevolverCollisionPatches
    {
        /// <summary>
        /// Harmony binds col by parameter name to the original method; returning false skips the
        /// original.
        /// </summary>
        static bool Prefix(FistVR.SingleActionRevolver __instance, Collision col)
        {
            try
            {
                if (DropDischargeMonitor.Instance == null)
                {
                    return true;
                }
                
                // Check if this collision should prevent discharge
                bool shouldPrevent = DropDischargeMonitor.Instance.ShouldPreventDischarge(__instance, col);
                return !shouldPrevent; // Skip the original when preventing discharge
            }
            catch (System.Exception e)
            {
                DropDischargeDisablePlugin.LogError($"Error in collision prevention: {e.Message}");
                return true; // Allow normal flow on error
            }
        }
    }
}
