// Does the host's part that BepInEx and Unity do in the game: load the plugin, drop two revolvers, quit.
using FistVR;
using GarlaTro.DropDischargeDisable;
using UnityEngine;

var host = new GameObject("BepInEx_Manager");
host.AddComponent<DropDischargeDisablePlugin>();

foreach (var transferBar in new[] { false, true })
{
    var revolver = new GameObject(transferBar ? "Ruger Blackhawk" : "Colt Single Action Army").AddComponent<SingleActionRevolver>();
    revolver.HasTransferBarSafety = transferBar;
    // CurChamber stays 0, so this one live round sits under the hammer.
    revolver.Cylinder = new SingleActionRevolverCylinder { Chambers = new[] { new FVRFireArmChamber { IsFull = true } } };
    // 6 m/s is above the game handler's 2 m/s threshold.
    revolver.SendMessage("OnCollisionEnter", new Collision { relativeVelocity = new Vector3(0f, -6f, 0f) });
    Engine.RunFrame(0.02f);
    System.Console.WriteLine($"{revolver.name}: round {(revolver.Cylinder.Chambers[0].IsSpent ? "fired" : "still loaded")}");
}

Object.Destroy(host);
