/*
 * Runs the plugin through the engine classes. Each test builds a revolver with a live round under
 * the hammer, sends it a collision the way Unity would, and checks the round's state and the
 * plugin's log output. The static constructor loads the plugin once for the whole class and sends
 * the console into one shared writer. Log assertions therefore search text written by every test,
 * and unique revolver names keep one test's reports apart.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using FistVR;
using GarlaTro.DropDischargeDisable;
using UnityEngine;
using Xunit;

public class DropDischargeTests
{
    private static readonly StringWriter Log = new StringWriter();

    // Loaded once, as BepInEx does: Awake applies the patches.
    static DropDischargeTests()
    {
        // ManualLogSource writes to the console, so the redirect must come before the plugin is
        // added for its log lines to be captured.
        Console.SetOut(Log);
        new GameObject("BepInEx_Manager").AddComponent<DropDischargeDisablePlugin>();
    }

    // A live round sits in chamber 1, under the hammer; chamber 0 is empty.
    private static SingleActionRevolver Revolver(string name, bool transferBar = false, bool full = true, bool spent = false)
    {
        var revolver = new GameObject(name).AddComponent<SingleActionRevolver>();
        revolver.HasTransferBarSafety = transferBar;
        revolver.Cylinder = new SingleActionRevolverCylinder { Chambers = new[] { new FVRFireArmChamber(), new FVRFireArmChamber { IsFull = full, IsSpent = spent } } };
        revolver.CurChamber = 1;
        return revolver;
    }

    private static Collision Hit(float speed) => new Collision { relativeVelocity = new Vector3(0f, -speed, 0f) };

    private static void Drop(SingleActionRevolver revolver, float speed) => revolver.SendMessage("OnCollisionEnter", Hit(speed));

    /// <summary>
    /// The trailing space stops a name from also matching a longer name that starts with it.
    /// </summary>
    private static int Reports(SingleActionRevolver revolver) => Regex.Matches(Log.ToString(), $"prevented for {revolver.name} ").Count;

    [Fact]
    public void DroppedRevolverWithoutTransferBarKeepsItsRound()
    {
        var revolver = Revolver("Colt SAA");
        Drop(revolver, 6f);
        Assert.False(revolver.Cylinder.Chambers[1].IsSpent);
        Assert.Contains("Drop discharge prevented for Colt SAA (velocity: 6.0 m/s)", Log.ToString());
    }

    [Fact]
    public void TransferBarEmptyOrSpentChamberLetsTheGameHandlerRun()
    {
        foreach (var revolver in new[] { Revolver("Blackhawk", transferBar: true), Revolver("Empty", full: false), Revolver("Spent", spent: true) })
            Assert.False(DropDischargeMonitor.Instance.ShouldPreventDischarge(revolver, Hit(6f)), revolver.name);
    }

    [Fact]
    public void FailureInTheCheckIsLoggedAndTheGameHandlerStillRuns()
    {
        var revolver = Revolver("No cylinder");
        revolver.Cylinder = null;
        // SendMessage invokes with DoNotWrapExceptions, so the handler's failure on the null
        // cylinder arrives as a plain NullReferenceException.
        Assert.Throws<NullReferenceException>(() => Drop(revolver, 6f)); // thrown by the game's handler
        Assert.Contains("Error in collision prevention: Object reference not set", Log.ToString());
    }

    [Fact]
    public void PreventedDropIsReportedOnceEachDrop()
    {
        var revolver = Revolver("Schofield");
        Drop(revolver, 6f);
        Drop(revolver, 4f);
        Assert.Equal(1, Reports(revolver));
        // This moves Time.time on by 1.5 s. The 1 m/s hit after it adds no report, and only the
        // next 6 m/s hit counts as a second drop.
        Engine.RunFrame(1.5f);
        Drop(revolver, 1f);
        Assert.Equal(1, Reports(revolver));
        Drop(revolver, 6f);
        Assert.Equal(2, Reports(revolver));
        Assert.False(revolver.Cylinder.Chambers[1].IsSpent);
    }
}
