using System.Collections.Generic;
using UnityEngine;

namespace GarlaTro.DropDischargeDisable
{
    /// <summary>
    /// Monitors revolvers for impact detection using Unity's collision system
    /// </summary>
    public class DropDischargeMonitor : MonoBehaviour
    {
        private static DropDischargeMonitor _instance;
        public static DropDischargeMonitor Instance
        {
            get
            {
                // Unity's == also reports a destroyed object as null, so a destroyed monitor is
                // recreated on the next access; DontDestroyOnLoad keeps it across scene loads.
                if (_instance == null)
                {
                    var go = new GameObject("DropDischargeMonitor");
                    _instance = go.AddComponent<DropDischargeMonitor>();
                    DontDestroyOnLoad(go);
                }
                return _instance;
            }
        }
        
        // Track monitored revolvers and their states
        private Dictionary<FistVR.SingleActionRevolver, RevolverState> monitoredRevolvers = new Dictionary<FistVR.SingleActionRevolver, RevolverState>();
        private List<FistVR.SingleActionRevolver> revolversToRemove = new List<FistVR.SingleActionRevolver>();
        private Dictionary<FistVR.SingleActionRevolver, bool> hasReportedDischarge = new Dictionary<FistVR.SingleActionRevolver, bool>();
        
        /// <summary>
        /// State tracking for individual revolvers
        /// </summary>
        private class RevolverState
        {
            public float LastCollisionTime { get; set; }
            public float LastVelocityMagnitude { get; set; }
            public bool WasRecentlyCollided { get; set; }
        }
        
        void Update()
        {
            // Clean up destroyed revolvers
            revolversToRemove.Clear();
            foreach (var kvp in monitoredRevolvers)
            {
                // A destroyed revolver compares equal to null but stays a dictionary key, so it is
                // collected here and removed after the loop, since a Dictionary cannot change
                // during enumeration.
                if (kvp.Key == null)
                {
                    revolversToRemove.Add(kvp.Key);
                }
            }
            
            foreach (var revolver in revolversToRemove)
            {
                monitoredRevolvers.Remove(revolver);
                hasReportedDischarge.Remove(revolver);
            }
            
            // Update states for existing revolvers
            foreach (var kvp in monitoredRevolvers)
            {
                UpdateRevolverState(kvp.Key, kvp.Value);
            }
        }
        
        /// <summary>
        /// Register a revolver for monitoring
        /// </summary>
        public void RegisterRevolver(FistVR.SingleActionRevolver revolver)
        {
            if (!monitoredRevolvers.ContainsKey(revolver))
            {
                monitoredRevolvers[revolver] = new RevolverState
                {
                    LastCollisionTime = Time.time,
                    LastVelocityMagnitude = 0f,
                    WasRecentlyCollided = false
                };
                
                DropDischargeDisablePlugin.LogInfo($"Registered revolver for drop discharge monitoring: {revolver.name}");
            }
        }
        
        /// <summary>
        /// Update revolver state tracking
        /// </summary>
        private void UpdateRevolverState(FistVR.SingleActionRevolver revolver, RevolverState state)
        {
            // Reset recent collision flag after some time
            if (state.WasRecentlyCollided && (Time.time - state.LastCollisionTime) > 1.0f)
            {
                state.WasRecentlyCollided = false;
                hasReportedDischarge[revolver] = false;
            }
        }
        
        /// <summary>
        /// Check if a collision should prevent revolver discharge
        /// </summary>
        /// <param name="revolver">The revolver being monitored</param>
        /// <param name="collision">The collision data</param>
        /// <returns>True if discharge should be prevented</returns>
        public bool ShouldPreventDischarge(FistVR.SingleActionRevolver revolver, Collision collision)
        {
            // Register the revolver if not already registered
            RegisterRevolver(revolver);
            
            // Get current state
            var state = monitoredRevolvers[revolver];
            var currentTime = Time.time;
            var currentVelocityMagnitude = collision.relativeVelocity.magnitude;
            
            // Update state
            state.LastCollisionTime = currentTime;
            state.LastVelocityMagnitude = currentVelocityMagnitude;
            state.WasRecentlyCollided = true;
            
            // Check if this revolver should cook off from drops
            bool hasTransferBarSafety = revolver.HasTransferBarSafety;
            
            // Get current chamber
            var chamber = revolver.Cylinder.Chambers[revolver.CurChamber];
            bool chamberLoaded = chamber.IsFull;
            bool chamberSpent = chamber.IsSpent;
            
            // Only apply drop discharge prevention to revolvers that can cook off from drops
            // (no transfer bar safety) with a loaded, non-spent chamber
            bool shouldApplyPrevention = !hasTransferBarSafety && chamberLoaded && !chamberSpent;
            if (!shouldApplyPrevention)
            {
                return false;
            }
            
            // Log collision for debugging
            bool significantCollision = currentVelocityMagnitude > 2.0f;
            
            // Report discharge prevention
            if (!hasReportedDischarge.ContainsKey(revolver))
            {
                hasReportedDischarge[revolver] = false;
            }
            
            // Logs once per burst of collisions until UpdateRevolverState resets the flag.
            if (significantCollision && !hasReportedDischarge[revolver])
            {
                DropDischargeDisablePlugin.LogInfo($"Drop discharge prevented for {revolver.name} (velocity: {currentVelocityMagnitude:F1} m/s)");
                hasReportedDischarge[revolver] = true;
            }
            
            // The prefix then skips the whole original OnCollisionEnter, not only its discharge
            // logic.
            return true;
        }
    }
}
