using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace GarlaTro.DropDischargeDisable
{
	/// <summary>
	/// Prevents single-action revolvers from discharging when dropped by:
	/// - Revolvers without transfer bar safety devices
	/// - Only affects revolvers that can cook off from drops (no transfer bar, loaded chamber)
	/// </summary>
	[BepInPlugin("GarlaTro.DropDischargeDisable", "Drop Discharge Disable", "1.0.2")]
	[BepInProcess("h3vr.exe")]
	public class DropDischargeDisablePlugin : BaseUnityPlugin
	{
		private static ManualLogSource _logger;
		private Harmony harmony;

		/// <summary>
		/// Hides the inherited instance Logger with a static one so patch and monitor code can log;
		/// it stays null until Awake stores the logger.
		/// </summary>
		internal static new ManualLogSource Logger => _logger;

		private void Awake()
		{
			if (base.Logger != null)
			{
				_logger = base.Logger;
			}

			Logger.LogInfo("Initializing Drop Discharge Disable plugin");

			// Apply Harmony patches
			harmony = new Harmony("GarlaTro.DropDischargeDisable");
			// PatchAll finds the HarmonyPatch classes in this assembly, which installs the
			// OnCollisionEnter prefix.
			harmony.PatchAll();

			Logger.LogInfo("Applied Harmony patches");
		}

		/// <summary>
		/// These helpers drop the message rather than throw when called before Awake.
		/// </summary>
		public static void LogInfo(string message)
		{
			if (_logger != null)
				_logger.LogInfo(message);
		}

		public static void LogWarning(string message)
		{
			if (_logger != null)
				_logger.LogWarning(message);
		}

		public static void LogError(string message)
		{
			if (_logger != null)
				_logger.LogError(message);
		}

		private void OnDestroy()
		{
			Logger.LogInfo("Drop Discharge Disable plugin object destroyed (patches stay applied)");
		}
	}
}
